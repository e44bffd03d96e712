/*
 * Handles three button actions of a tabbed, step-by-step view controller: opening the help link,
 * keeping the day popup in step with the chosen year and month, and moving forward through the
 * tabs. NextButtonClick checks which tab is showing, validates that tab's input, selects the next
 * tab by index and sets the Back, Stop and Next buttons for it. Leaving the first tab starts a
 * background scan. Leaving the options tab stores the account or destination details in controller
 * fields, builds a time-stamped output folder and starts an export worker. Each step catches its
 * own exceptions and writes them to the error log under a short code; NextButtonClick also shows
 * most of them in a modal alert.
 */
using System;
using System.IO;
using System.ComponentModel;
using AppKit;
using CoreFoundation;
using Foundation;
using System.Data;
using ObjCRuntime;
using System.Linq;

//
//  ViewController.cs
using Path = System.IO.Path;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
   {
      //
      // Handler for Help button click.
      //
      [Export("HelpButtonClick:")]
       private void HelpButtonClick(NSObject sender)
      {
         try
         {
            // UseShellExecute hands the address to the shell so the default browser opens it,
            // rather than running it as a program.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Constants.HELPURL) { UseShellExecute = true });
         }
         catch (Exception ex)
         {
            // A failure here is only logged, so the user sees no message if the link cannot be
            // opened.
            string msg = String.Format("{0} exception caught", ex);
            Log.WriteErrorLog(" " + msg + " in VC.HelpButtonClick func");
         }
      }

      //
      // Handler for Exp Year Popup button click.  To set right values for the day of month.
       //
       [Export("EYearClick:")]
      private void EYearClick(NSObject sender)
      {
         try
         {
            // A year title that is not a number throws here and is caught by the outer handler,
            // which logs it as EC13.
            int year = int.Parse(this.EYear.SelectedItem.Title);

            // This is the Gregorian leap-year rule, because && binds tighter than ||: divisible by
            // 4 and not by 100, or divisible by 400. For example, 2024 passes the first test, 1900
            // fails both (divisible by 100 but not 400), and 2000 passes the second.
            if (((year % 4) == 0) && ((year % 100) != 0) || ((year % 400) == 0))
            {
               // The month is matched by its exact title, so only an item titled "Feb" takes the
               // February branch.
               if (this.EMonth.SelectedItem.Title == "Feb")
               {
                  // In a leap February, a selected day of 30 or 31 moves to index 28; with days
                  // listed from 1, that is day 29.
                  if (int.Parse(this.EDate.SelectedItem.Title) > 29)
                  {
                     try
                     {
                        // The day is moved before 30 and 31 are removed below, so the popup is
                        // never left pointing at a removed item.
                        this.EDate.SelectItem(28);
                     }
                     catch (Exception ex)
                     {
                        string msg = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + msg + " in EC01");
                     }

                  }
                  else
                  {
                     try
                     {
                        // Day 29 is put back in case the year was just changed from a non-leap
                        // year, when it had been removed. Adding a title that is already present
                        // replaces it at the end of the list.
                        this.EDate.AddItem("29");
                     }
                     catch (Exception ex)
                     {
                        string msg = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + msg + " in EC02");
                     }
                  }
                  try
                  {
                     // Each removal has its own try, so if one fails the next one still runs.
                     this.EDate.RemoveItem("30");
                  }
                  catch (Exception ex)
                  {
                     string msg = String.Format("{0} exception caught", ex);
                     Log.WriteErrorLog(" " + msg + " in EC03");
                  }
                  try
                  {
                     this.EDate.RemoveItem("31");
                  }
                  catch (Exception ex)
                  {
                     string msg = String.Format("{0} exception caught", ex);
                     Log.WriteErrorLog(" " + msg + " in EC04");
                  }
               }
               else
               {
                  // The index is saved because re-adding titles that are already present moves
                  // them. Restoring it afterwards keeps the same day position selected.
                  nint selectedIndex = this.EDate.IndexOfSelectedItem;
                  try
                  {
                     // For months other than February in a leap year, only 30 and 31 are restored;
                     // 29 is still in the list from either branch.
                     this.EDate.AddItem("30");
                  }
                  catch (Exception ex)
                  {
                     string msg = String.Format("{0} exception caught", ex);
                     Log.WriteErrorLog(" " + msg + " in EC05");
                  }
                  try
                  {
                     this.EDate.AddItem("31");
                  }
                  catch (Exception ex)
                  {
                     string msg = String.Format("{0} exception caught", ex);
                     Log.WriteErrorLog(" " + msg + " in EC06");
                  }
                  this.EDate.SelectItem(selectedIndex);
               }
            }
            else
            {
               if (this.EMonth.SelectedItem.Title == "Feb")
               {
                  // In a non-leap February, a day above 28 is moved to index 27, which is day 28
                  // when the list starts at 1.
                  if (int.Parse(this.EDate.SelectedItem.Title) > 28)
                  {
                     // This selection has no try of its own, so a failure here skips the three
                     // removals below and is logged as EC13.
                     this.EDate.SelectItem(27);
                  }
                  try
                  {
                     // A non-leap February keeps days 1 to 28 only, so 29, 30 and 31 are all
                     // removed.
                     this.EDate.RemoveItem("29");
                  }
                  catch (Exception ex)
                  {
                     string msg = String.Format("{0} exception caught", ex);
                     Log.WriteErrorLog(" " + msg + " in EC07");
                  }
                  try
                  {
                     this.EDate.RemoveItem("30");
                  }
                  catch (Exception ex)
                  {
                     string msg = String.Format("{0} exception caught", ex);
                     Log.WriteErrorLog(" " + msg + " in EC08");
                  }
                  try
                  {
                     this.EDate.RemoveItem("31");
                  }
                  catch (Exception ex)
                  {
                     string msg = String.Format("{0} exception caught", ex);
                     Log.WriteErrorLog(" " + msg + " in EC09");
                  }

               }
               else
               {
                  // A non-February month in a non-leap year needs all three late days added back;
                  // the selection is restored by index afterwards, as in the leap-year branch.
                  nint selectedIndex = this.EDate.IndexOfSelectedItem;
                  try
                  {
                     this.EDate.AddItem("29");
                  }
                  catch (Exception ex)
                  {
                     string msg = String.Format("{0} exception caught", ex);
                     Log.WriteErrorLog(" " + msg + " in EC10");
                  }
                  try
                  {
                     this.EDate.AddItem("30");
                  }
                  catch (Exception ex)
                  {
                     string msg = String.Format("{0} exception caught", ex);
                     Log.WriteErrorLog(" " + msg + " in EC11");
                  }
                  try
                  {
                     this.EDate.AddItem("31");
                  }
                  catch (Exception ex)
                  {
                     string msg = String.Format("{0} exception caught", ex);
                     Log.WriteErrorLog(" " + msg + " in EC12");
                  }
                  this.EDate.SelectItem(selectedIndex);
               }
            }
         }
         catch (Exception ex)
         {
            string msg = String.Format("{0} exception caught", ex);
            Log.WriteErrorLog(" " + msg + " in EC13");
         }

      } //End of EYearClick

      //
      // Handler for Next button click
      //
      [Export("NextButtonClick:")]
      private void NextButtonClick(NSObject sender)
      {
         // Each tab has its own guarded block. Every block that matches returns, so a single click
         // moves forward only one tab, even though the newly selected tab would match the next
         // check.
         try
         {
            if (TabView.Selected == this.Tab1)
            {
               // An empty list of chosen inputs keeps the user on the first tab and only shows a
               // warning.
               if (Tab1DataSourceObj.Tab1TableList.Count == 0)
               {
                  NSAlert msgBox = new NSAlert()
                  {
                     AlertStyle = NSAlertStyle.Warning,
                     MessageText = "You have not selected any files or folders.",
                     Icon = NSImage.ImageNamed(NSImageName.Caution)
                  };
                  msgBox.RunModal();
               }
               else
               {
                  // Next is disabled here, before the tab switch, and set again below. It is not
                  // turned back on anywhere in this branch while the scan runs.
                  NextButton.Enabled = false;

                  Tab2WaitCursor.Hidden = false;
                  this.Tab2ShowBusyCursor();

                  // Tabs are chosen by position (1, 2, 3 and 4 in this method), so the tab order
                  // in the view must match these indexes.
                  NSTabViewItem tab2 = TabView.Item(1);
                  TabView.Select(tab2);

                  BackButton.Enabled = true;
                  BackButton.Hidden = false;

                  StopButton.Enabled = true;
                  // Stop is enabled but hidden during the scan step.
                  StopButton.Hidden = true;

                  NextButton.Enabled = false;
                  NextButton.Hidden = false;
                  NextButton.Title = "Next";

                  Tab2WaitMessage2.StringValue = "File(s) scanning is in progress";
                  Tab2WaitMessage.StringValue = " ";

                  // The worker only has a DoWork handler attached here. RunWorkerAsync returns at
                  // once, so the click handler ends while the scan runs on a background thread.
                  BackgroundWorker bwobject = new BackgroundWorker();

                  bwobject.DoWork += bkThreadTab1Next_DoWork;
                  bwobject.RunWorkerAsync();
               }
               // Without this return, the code would go on to the Tab2 check, which now matches
               // because the tab was just switched.
               return;
            }
         }
         catch (Exception ex)
         {
            // On failure the busy cursor is stopped and Next is re-enabled so the user can try
            // again. The return keeps the later tab checks from running.
            this.Tab2StopBusyCursor();
            NextButton.Enabled = true;
            string msg = String.Format("{0} exception caught", ex);
            Log.WriteErrorLog(" " + msg + " in VC.NBC01");
            NSAlert msgBox = new NSAlert()
            {
               AlertStyle = NSAlertStyle.Warning,
               Icon = NSImage.ImageNamed(NSImageName.Caution),
               MessageText = msg
            };
            msgBox.RunModal();
            return;
         }

         //Tab2
         try
         {
            if (TabView.Selected == this.Tab2)
            {
                // Both lists are cleared before GetSelectedItems refills them from nodeTree, so
                // items left over from an earlier pass through this tab are not kept.
                inputListFin.Clear();
                inputListFinCount.Clear();
                GetSelectedItems(nodeTree);

                // If the tree yields nothing, the user stays on this tab and the options tab is
                // not shown.
                if (inputListFin.Count <= 0)
                {
                    NSAlert msgBox1 = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        MessageText = "You have not selected any files or folders."
                    };
                    msgBox1.RunModal();
                }
                else
                {
                   // Moving to the options tab leaves Next enabled, because that tab needs no
                   // background work first.
                   NSTabViewItem tab3 = TabView.Item(2);
                   TabView.Select(tab3);

                   BackButton.Enabled = true;
                   BackButton.Hidden = false;
                   StopButton.Hidden = true;

                   NextButton.Enabled = true;
                   NextButton.Hidden = false;
                   NextButton.Title = "Next";
                }
                return;
            }
         }
         catch (Exception ex)
         {
             string msg = String.Format("{0} exception caught", ex);
             Log.WriteErrorLog(" " + msg + " in VC.NBC02");
             NSAlert msgBox = new NSAlert()
             {
                 AlertStyle = NSAlertStyle.Warning,
                 Icon = NSImage.ImageNamed(NSImageName.Caution),
                 MessageText = msg
             };
             msgBox.RunModal();
             return;
         }

         try
         {
            // The tab at index 2 has no checks of its own. Leaving it relabels Next as "Export",
            // because the following tab starts the export.
            if (TabView.Selected == this.Tab3)
            {
               NSTabViewItem tab31 = TabView.Item(3);
               TabView.Select(tab31);

               BackButton.Enabled = true;
               BackButton.Hidden = false;
               StopButton.Hidden = true;

               NextButton.Enabled = true;
               NextButton.Hidden = false;
               NextButton.Title = "Export";

               return;
            }
         }
         catch (Exception ex)
         {
            string msg = String.Format("{0} exception caught", ex);
            Log.WriteErrorLog(" " + msg + " in VC.NBC03");
            NSAlert msgBox = new NSAlert()
            {
               AlertStyle = NSAlertStyle.Warning,
               Icon = NSImage.ImageNamed(NSImageName.Caution),
               MessageText = msg
            };
            msgBox.RunModal();
            return;
         }

         try
         {
         // The final options tab validates the input, prepares the shared state and starts the
         // export worker.
         if (TabView.Selected == this.Tab31)
         {
            bool bTab3GetFiltersStatus;

            try
            {
               // A false result keeps the user on this tab. An exception, by contrast, is only
               // logged, and the code carries on to the checks below.
               bTab3GetFiltersStatus = GetTab3Filters();
               if (bTab3GetFiltersStatus == false)
               {
                  return;
               }
            }
           catch (Exception ex)
            {
               string msg = String.Format("{0} exception caught", ex);
               Log.WriteErrorLog(" " + msg + " in VC.NBC04.001");
            }

            // The result table is emptied and given a fresh delegate and reload before the worker
            // starts adding rows to it.
            Tab4DataSourceObj.Tab4TableList.Clear();
            this.Tab4Table.DataSource = Tab4DataSourceObj;
            this.Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
            this.Tab4Table.ReloadData();


            // The export type decides what is required. IMAP needs email, password, host and port;
            // Gmail and Yahoo need email and password; Outlook.com and Office 365 need only email;
            // every other type needs a destination path.
            string IMAPFlag = PopupExportType.SelectedItem.Title;
            if (IMAPFlag == "IMAP")
            {
               // The empty check uses the raw text, but the values are stored trimmed. A field
               // holding only spaces therefore passes the check and is stored as an empty string.
               if (Tab3Box4EditEmail.StringValue.Length == 0)
               {
                  NSAlert msgBox = new NSAlert()
                  {
                     AlertStyle = NSAlertStyle.Warning,
                     Icon = NSImage.ImageNamed(NSImageName.Caution),
                     InformativeText = "You have not entered IMAP email address.",
                     MessageText = "Details Missing"
                  };
                  msgBox.RunModal();
                  return;
               }
               if (Tab3Box4EditPassword.StringValue.Length == 0)
               {
                  NSAlert msgBox = new NSAlert()
                  {
                     AlertStyle = NSAlertStyle.Warning,
                     Icon = NSImage.ImageNamed(NSImageName.Caution),
                     InformativeText = "You have not entered IMAP password.",
                     MessageText = "Details Missing"
                  };
                  msgBox.RunModal();
                  return;
               }
               if (Tab3Box4EditHost.StringValue.Length == 0)
               {
                  NSAlert msgBox = new NSAlert()
                  {
                     AlertStyle = NSAlertStyle.Warning,
                     Icon = NSImage.ImageNamed(NSImageName.Caution),
                     InformativeText = "You have not entered IMAP host.",
                     MessageText = "Details Missing"
                  };
                  msgBox.RunModal();
                  return;
               }
               if (Tab3Box4EditPort.StringValue.Length == 0)
               {
                  NSAlert msgBox = new NSAlert()
                  {
                     AlertStyle = NSAlertStyle.Warning,
                     Icon = NSImage.ImageNamed(NSImageName.Caution),
                     InformativeText = "You have not entered IMAP port.",
                     MessageText = "Details Missing"
                  };
                  msgBox.RunModal();
                  return;
               }
               // The trimmed values are kept in controller fields rather than passed to the worker
               // directly.
               IMAPEmail = Tab3Box4EditEmail.StringValue.Trim();
               IMAPPass = Tab3Box4EditPassword.StringValue.Trim();
               IMAPHost = Tab3Box4EditHost.StringValue.Trim();
               IMAPPort = Tab3Box4EditPort.StringValue.Trim();

            }
            else if (IMAPFlag == "Gmail")
            {
               if (Tab3Box4EditEmail.StringValue.Length == 0)
               {
                  NSAlert msgBox = new NSAlert()
                  {
                     AlertStyle = NSAlertStyle.Warning,
                     Icon = NSImage.ImageNamed(NSImageName.Caution),
                     MessageText = "Details Missing",
                     InformativeText = "You have not entered Gmail email address."
                  };
                  msgBox.RunModal();
                  return;
               }
               if (Tab3Box4EditPassword.StringValue.Length == 0)
               {
                  NSAlert msgBox = new NSAlert()
                  {
                     AlertStyle = NSAlertStyle.Warning,
                     Icon = NSImage.ImageNamed(NSImageName.Caution),
                     InformativeText = "You have not entered Gmail password.",
                     MessageText = "Details Missing"
                  };
                  msgBox.RunModal();
                  return;
               }
               IMAPEmail = Tab3Box4EditEmail.StringValue.Trim();
               IMAPPass = Tab3Box4EditPassword.StringValue.Trim();

            }
            else if (IMAPFlag == "Yahoo")
            {
               if (Tab3Box4EditEmail.StringValue.Length == 0)
               {
                  NSAlert msgBox = new NSAlert()
                  {
                     AlertStyle = NSAlertStyle.Warning,
                     Icon = NSImage.ImageNamed(NSImageName.Caution),
                     MessageText = "Details Missing",
                     InformativeText = "You have not entered Yahoo email address."
                  };
                  msgBox.RunModal();
                  return;
               }
               if (Tab3Box4EditPassword.StringValue.Length == 0)
               {
                  NSAlert msgBox = new NSAlert()
                  {
                     AlertStyle = NSAlertStyle.Warning,
                     Icon = NSImage.ImageNamed(NSImageName.Caution),
                     InformativeText = "You have not entered Yahoo email password.",
                     MessageText = "Details Missing"
                  };
                  msgBox.RunModal();
                  return;
               }
               IMAPEmail = Tab3Box4EditEmail.StringValue.Trim();
               IMAPPass = Tab3Box4EditPassword.StringValue.Trim();
            }
            else if (IMAPFlag == "Outlook.com")
            {
                if (Tab3Box4EditEmail.StringValue.Length == 0)
                {
                    NSAlert msgBox = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        MessageText = "Details Missing",
                        InformativeText = "You have not entered Outlook.com email address."
                    };
                    msgBox.RunModal();
                    return;
                }
                IMAPEmail = Tab3Box4EditEmail.StringValue.Trim();
            }
            else if (IMAPFlag == "Office 365")
            {
                if (Tab3Box4EditEmail.StringValue.Length == 0)
                {
                    NSAlert msgBox = new NSAlert()
                    {
                        AlertStyle = NSAlertStyle.Warning,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        MessageText = "Details Missing",
                        InformativeText = "You have not entered Office 365 email address."
                    };
                    msgBox.RunModal();
                    return;
                }
                IMAPEmail = Tab3Box4EditEmail.StringValue.Trim();
            }
            else
            {
               // Only the types not named above reach this branch, including Thunderbird. The
               // check reads DestPathField, while the output path below is built from
               // strDestFilePathTab3.
               if (DestPathField.StringValue.Length == 0)
               {
                  NSAlert msgBox = new NSAlert()
                  {
                     AlertStyle = NSAlertStyle.Warning,
                     Icon = NSImage.ImageNamed(NSImageName.Caution),
                     MessageText = "Details Missing",
                     InformativeText = "You have not selected destination path."
                  };
                  msgBox.RunModal();
                  return;
               }
            }

            NSTabViewItem tab4 = TabView.Item(4);
            TabView.Select(tab4);

            // During the export, Back is disabled but still visible, Stop is shown and Next is
            // hidden, so Stop is the only usable button.
            this.FirstProgressBar.Hidden = false;
            this.FirstProgressBar.StartAnimation(this);

            BackButton.Enabled = false;
            BackButton.Hidden = false;
            StopButton.Hidden = false;
            StopButton.Enabled = true;

            NextButton.Enabled = false;
            NextButton.Hidden = true;

            // The counters and status are reset so that a second export in the same session starts
            // from zero.
            iFileCount = 0;
            Tab4ProgressBar.DoubleValue = 0;
            Tab4FileCount.DoubleValue = 0; //Zero
            Tab4StatusText.StringValue = "";

            IntermediateProgress = 0;

            GetSelectedExportType();


            // Checkbox states are copied into bool fields before the worker starts.
            if (CheckPST1.State == NSCellStateValue.On)
            {
               bSelectedChcekBox1Val = true;
            }
            else
            {
               bSelectedChcekBox1Val = false;
            }

            // The name is reset to empty before each export starts.
            strICSFileName = String.Empty;
            if (bSplitIcs.State == NSCellStateValue.On)
            {
               bSplitICSFlag = true;

               // "500 KB" maps to 0 and "1 MB" maps to 1. Any other title, or an unchecked split
               // box, leaves splitIcsValue at its earlier value.
               if (IcsSplitPopup.SelectedItem.Title == "500 KB")
               {
                    splitIcsValue = 0;
               }
                if (IcsSplitPopup.SelectedItem.Title == "1 MB")
               {
                    splitIcsValue = 1;
                }

            }
            else
            {
               bSplitICSFlag = false;
            }

            try
            {
               if (Tab3DefaultFolder.State == NSCellStateValue.On)
               {
                  bDefaultFolder = true;
               }
               else
               {
                  bDefaultFolder = false;
               }
            }
            catch (Exception ex)
            {
               string msg = String.Format("{0} exception caught", ex);
               Log.WriteErrorLog(" " + msg + " in NBC0202 func");
            }

            // For a popup with no selected item, IndexOfSelectedItem is -1, and that value is
            // stored as is.
            SelectedNamingCon = (int)PopupNameCon.IndexOfSelectedItem;

            // The stop flag is cleared before the worker starts, so a Stop from an earlier run
            // does not end this one.
            StopFlag = false;

             DateTime dateTime = DateTime.Now;
             // Index 15 picks one of the current culture's standard date-time formats, so the
             // shape of the folder name depends on the user's locale; a slash in it becomes "-"
             // so that it stays one folder.
             string dateTimeToString = dateTime.GetDateTimeFormats()[15].ToString().Replace("/", "-");

             // The stamp becomes a subfolder of the base path. For example, a base of "Out" and a
             // stamp containing "5/3/2024" give "Out/5-3-2024 …", because the slashes were
             // replaced above.
             strDestFilePath = strDestFilePathTab3 + "/" + dateTimeToString;

            //Create destination directory here.
             if (PopupExportType.SelectedItem.Title != "IMAP" && PopupExportType.SelectedItem.Title != "Thunderbird" && PopupExportType.SelectedItem.Title != "Gmail" && PopupExportType.SelectedItem.Title != "Outlook.com" && PopupExportType.SelectedItem.Title != "Yahoo" && PopupExportType.SelectedItem.Title != "Office 365")
             {

             // A folder is created only for file-based types. IMAP, Thunderbird, Gmail,
             // Outlook.com, Yahoo and Office 365 skip this step.
             try
             {
                Directory.CreateDirectory(strDestFilePath);
            }
            catch (Exception ex)
             {
                string msg = String.Format("{0} exception caught", ex);
                 Log.WriteErrorLog(" " + msg + " in VC.NBC04");
                // If the folder cannot be created, output falls back to the base path without the
                // time-stamped subfolder.
                strDestFilePath = strDestFilePathTab3;
            } //End of catch

             }

             // The path as finally chosen, including any fallback, is the one kept for display.
             strDestFilePathForDisplay = strDestFilePath;

             HideXButton();

             BackgroundWorker bwobject = new BackgroundWorker();
             // Outlook.com and Office 365 use a separate worker handler (the EWS one); every other
             // type shares the general handler.
             if (PopupExportType.SelectedItem.Title == "Outlook.com" || PopupExportType.SelectedItem.Title == "Office 365")
             {
                bwobject.DoWork += bkThreadTab4Next_DoWorkEWS;
             }
             else
             {
                 bwobject.DoWork += bkThreadTab4Next_DoWork;
             }
            bwobject.RunWorkerAsync();

            if (Tab3SingleVCF.State == NSCellStateValue.On)
         {
            singleVCFFlag = true;
         }
         else
         {
            singleVCFFlag = false;
         }

         } //end of next press in tab31
         }
         catch (Exception ex)
         {
            // On failure the progress bar is hidden and the error is shown, but the buttons keep
            // the state set above.
            HideFirstProgressBar();
            string msg = String.Format("{0} exception caught", ex);
            Log.WriteErrorLog(" " + msg + " in VC.NBC05");
            NSAlert msgBox = new NSAlert()
            {
               AlertStyle = NSAlertStyle.Warning,
               Icon = NSImage.ImageNamed(NSImageName.Caution),
               MessageText = msg
            };
            msgBox.RunModal();
         }

      } //End of NextButtonClick

   } // End of VC


} //End of MacMBoxExport
