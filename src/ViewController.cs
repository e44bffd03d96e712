/*
 * Drives the export screens' user interface: it refreshes labels, the results table and progress
 * bars, searches the folder tree and collects the selected folders, shows end-of-export alerts,
 * and creates IMAP folder paths. Worker code stores text and numbers in shared fields, such as the
 * *StatusUpdateStr strings, the progress values and the per-file count lists. It then has the
 * matching update method run on the main thread, as ThreadInitializaion does with
 * BeginInvokeOnMainThread. The numeric iExportType set by GetSelectedExportType chooses the alert
 * wording and decides whether a local destination folder is opened at the end. Remote folder paths
 * are created either through an Aspose.Email client or through the MailKit client that
 * MailKitLogin connects.
 */
using System;
using System.IO;
using System.Net.Mail;
using Foundation;
using AppKit;
using System.Collections.Generic;
using System.Diagnostics;
using MailKit;
using MailKit.Net.Imap;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO.Compression;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Copies Tab2StatusUpdateStr into the Tab2 wait label. Any failure is logged instead of
        /// thrown, so a UI problem cannot abort whoever queued the update.
        /// </summary>
        public void Tab2ScanInProgressStatusUpdate()
        {
            try
            {
                Tab2WaitMessage.StringValue = Tab2StatusUpdateStr;
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        /// <summary>
        /// Shows Tab4ContactStatusUpdateStr after a "Contact : " prefix in Tab4StatusText3. The
        /// calendar, mail and item updates write to the same label, so the label shows whichever of
        /// them ran last.
        /// </summary>
        public void Tab4ContactsStatusUpdate()
        {
            try
            {
                string strContactStatus = "Contact : ";
                strContactStatus += Tab4ContactStatusUpdateStr;
                Tab4StatusText3.StringValue = strContactStatus;
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        /// <summary>
        /// Works like the contact update, but with a "Calendar : " prefix, and writes to the same
        /// shared Tab4StatusText3 label.
        /// </summary>
        public void Tab4CalendarStatusUpdate()
        {
            try
            {
                string strCalendarStatus = "Calendar : ";
                strCalendarStatus += Tab4CalendarStatusUpdateStr;
                Tab4StatusText3.StringValue = strCalendarStatus;
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        /// <summary>
        /// Works like the contact update, but with a "Mail : " prefix, and overwrites whatever the
        /// other Tab4StatusText3 writers left there.
        /// </summary>
        public void Tab4EmailStatusUpdate()
        {
            try
            {
                string strMailStatus = "Mail : ";
                strMailStatus += Tab4EmailStatusUpdateStr;
                Tab4StatusText3.StringValue = strMailStatus;
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }


        /// <summary>
        /// Puts the item count in its own label and the item text in Tab4StatusText3, which
        /// replaces any contact, calendar or mail line shown there.
        /// </summary>
        public void Tab4ItemStatusUpdate()
        {
            Tab4ItemCountStatusText.StringValue = Tab4ItemCountStatusUpdateStr;
            Tab4StatusText3.StringValue = Tab4ItemStatusUpdateStr;
        }

        /// <summary>
        /// Shows the current folder name in Tab4StatusText2 and the folder count in its own label.
        /// It only reflects what those two strings hold at the moment it runs.
        /// </summary>
        public void Tab4FolderStatusUpdate()
        {
            try
            {
                Tab4StatusText2.StringValue = Tab4FolderStatusUpdateStr;
                Tab4FolderCountStatusText.StringValue = Tab4FolderCountStatusUpdateStr;
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        /// <summary>
        /// Shows the file count and the current file text. ThreadInitializaion blanks both strings
        /// and then queues this method so the labels clear.
        /// </summary>
        public void Tab4FileStatusUpdate()
        {
            try
            {
                Tab4FileCountStatusText.StringValue = Tab4FilesCountStatusUpdateStr;
                Tab4StatusText.StringValue = Tab4FileStatusUpdateStr;
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.Tab2ScanInProgressStatusUpdate func");
            }
        }

        /// <summary>
        /// Reloads the outline from its data source, then expands the root and each direct child.
        /// The false argument means no expansion is recursive, so this call opens only the first
        /// two levels.
        /// </summary>
        public void RefreshTab2()
        {
            try
            {
                Tab2OutlineView.ReloadData();
                Tab2OutlineView.ExpandItem(nodeTree, false);
                if (nodeTree.HasChildren)
                {
                    foreach (Node n in nodeTree.leaf)
                    {
                        Tab2OutlineView.ExpandItem(n, false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.RefreshTab2 func");
            }

        }
        public void ShowAllNodes(Node node)
        {
            try
            {
                if (node.HasChildren && node.Parent != null)
                {
                    foreach (Node n in node.leaf)
                    {
                        ShowAllNodes(n);
                    }
                }
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.ShowAllNodes func");
            }
        }

        /// <summary>
        /// Resolves the parent path of folder, relative to root, to the deepest matching node. The
        /// result goes back through node, and the method returns 1 if at least one segment matched.
        /// For example, root "/m" and folder "/m/Inbox/Work/a" give the segments "Inbox", "Work"
        /// and "a". If both "Inbox" and "Work" are found, node ends at Work, foundLevel is 2 and
        /// the result is 1.
        /// </summary>
        public int FindNode(ref Node node, string root, string folder, ref int foundLevel)
        {
            try
            {
                // Removes root plus the one separator after it. A folder shorter than that makes
                // Remove throw, and the catch turns that into a return of 0.
                string test = folder.Remove(0, root.Length + 1);
                string[] strList = test.Split('/');
                int listCnt = strList.Length;
                int found = 0;
                foundLevel = 0;
                Node lastFinalNode = null;
                int i = 0;
                // The last segment is never searched, so only the parent folders are resolved. A
                // single-segment path skips the loop, leaves node unchanged and returns 0.
                for (i = 0; i < listCnt - 1; i++)
                {
                    // searchFolder leaves its loop as soon as found is 1, so found has to be reset
                    // before every search.
                    found = 0;
                    // Each search starts at the node found for the previous segment, so the
                    // segments must nest. searchFolder checks that start node itself first, so a
                    // segment that repeats its parent's name resolves to the parent again.
                    node = searchFolder(node, strList[i], ref found);

                    // Stops at the first missing segment. foundLevel keeps the number of segments
                    // matched before it.
                    if (node == null)
                    {
                        found = 0;
                        break;
                    }
                    lastFinalNode = node;
                    foundLevel += 1;
                }
                // Restores node to the last match, because the failed search left it null. When
                // nothing matched, node holds that failed result and the method returns 0.
                if (foundLevel != 0)
                {
                    node = lastFinalNode;
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.FindNode func");
                return 0;
            }
        }

        /// <summary>
        /// Searches depth-first, checking a node before its children in child order, for a node
        /// whose Name equals folder exactly, and returns the first match. A match sets found to 1,
        /// and that flag tells each level of the recursion to stop.
        /// </summary>
        public Node searchFolder(Node node, string folder, ref int found)
        {
            try
            {
                if (node == null)
                {
                    return null;
                }
                if (node.Name == folder)
                {
                    found = 1;
                    return node;
                }
                if (node.HasChildren)
                {
                    foreach (Node n in node.leaf)
                    {
                        Node nRet = searchFolder(n, folder, ref found);
                        // The loop tests found rather than nRet, so it ends after the first
                        // subtree that holds a match. If found is already 1 on entry, the loop
                        // returns after the first child whatever it found, which is why callers
                        // pass 0.
                        if (found == 1)
                        {
                            return nRet;
                        }
                    }

                }
                return null;
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.searchFolder func");
                return null;
            }
        }

        /// <summary>
        /// Adds a "FileIndex:FullName" entry to inputListFin for each node under Root whose State
        /// is 2 and whose iCount is above zero. Root itself is never added, but its children are
        /// visited. For example, FileIndex 3 and FullName "/Inbox" give "3:/Inbox". The list is not
        /// cleared here, so each call appends again.
        /// </summary>
        public void GetSelectedItems(Node node)
        {
            try
            {
                if (node.Name == "Root")
                {
                    if (node.State == 2)
                    {

                        if (!node.HasChildren)
                        {
                        }
                    }
                }
                else if (node.HasChildren)
                {
                    // A qualifying folder that has children is added and then still recursed into,
                    // so a folder and its selected subfolders can both appear.
                    if (node.State == 2 && node.iCount > 0)
                    {
                        string folder = node.FileIndex.ToString();
                        folder += ":";
                        folder += node.FullName;
                        inputListFin.Add(folder);


                    }
                }
                else
                {
                    if (node.State == 2 && node.iCount > 0)
                    {
                        string folder = node.FileIndex.ToString();
                        folder += ":";
                        folder += node.FullName;
                        inputListFin.Add(folder);

                    }
                    return; // If leaf node, no more recursion
                }
                foreach (Node n in node.leaf)
                {
                    GetSelectedItems(n);
                }
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.GetSelectedItems func");
            }
        }



        /// <summary>
        /// Walks up from the file's directory and collects the trailing chain of directories whose
        /// names end in ".mbox", outermost first, each followed by "/". For example,
        /// "/a/b/Inbox.mbox/Sub.mbox/mbox" gives "Inbox.mbox/Sub.mbox/". The walk stops at "b", and
        /// a file whose parent is not an .mbox directory gives "".
        /// </summary>
        public string getDestDir(string strPath)
        {
            string destDir;

            string parDir = new System.IO.FileInfo(strPath).DirectoryName;
            destDir = "";

            while (true)
            {
                int Len = parDir.Length;

                int lastpos = parDir.LastIndexOf('/');
                string parDirName = parDir.Substring(lastpos + 1);

                // The comparison is ordinal and case-sensitive, so a directory named "Inbox.MBOX"
                // ends the walk.
                if (!parDirName.EndsWith(".mbox", StringComparison.Ordinal))
                {
                    break;
                }

                // Each new name is put in front, so the outermost .mbox directory ends up first in
                // the result.
                destDir = parDirName + "/" + destDir;
                // Cuts the "/" and the name just read, which leaves the parent directory for the
                // next pass.
                parDir = parDir.Remove(lastpos, parDirName.Length + 1);
            }

            return destDir;
        }



        /// <summary>
        /// Hides the window's close button. ShowXButton shows it again, and both completion methods
        /// call ShowXButton first.
        /// </summary>
        public void HideXButton()
        {
            NSWindowButton xButton = NSWindowButton.CloseButton;
            View.Window.StandardWindowButton(xButton).Hidden = true;
        }

        public void ShowXButton()
        {
            NSWindowButton xButton = NSWindowButton.CloseButton;
            View.Window.StandardWindowButton(xButton).Hidden = false;
        }

        /// <summary>
        /// Rebuilds the Tab4 results table from parallel per-file lists. Row i takes the name and
        /// counts at index i of each list.
        /// </summary>
        public void UpdateExportStatus()
        {
            try
            {
                Tab4DataSourceObj.Tab4TableList.Clear();
                for (int i = 0; i < iFileCountForDispaly; i++)
                {
                    // A row is added only once every list has an entry at index i. A file whose
                    // counts are still being filled is skipped until all of them exist, so
                    // iFileCountForDispaly can be larger than the number of rows shown.
                    if (inputOSTFilesList.Count >= (i + 1) &&
                    TotEmailCountList.Count >= (i + 1) &&
                    TotContactCountList.Count >= (i + 1) &&
                    TotCalendarCountList.Count >= (i + 1) &&
                    TotOtherCountList.Count >= (i + 1) &&
                    ExportedStatusList.Count >= (i + 1))
                    {
                        // Drops the first character of the stored entry before showing it. An
                        // empty entry would make Remove throw, and the catch would log it and stop
                        // the rebuild there.
                        string FileName = inputOSTFilesList[i].Remove(0, 1);
                        Tab4DataSourceObj.Tab4TableList.Add(new Tab4Table(FileName,
                                                          TotEmailCountList[i].ToString(),
                                                          TotContactCountList[i].ToString(),
                                                          TotCalendarCountList[i].ToString(),
                                                          TotOtherCountList[i].ToString(),
                                                          ExportedStatusList[i]));
                    }
                }

                this.Tab4Table.DataSource = Tab4DataSourceObj;
                // Each call assigns a new delegate that wraps the same data source object.
                this.Tab4Table.Delegate = new Tab4TableDelegate(Tab4DataSourceObj);
                this.Tab4Table.ReloadData();
                // Scrolls to the row for the last file counted for display.
                this.Tab4Table.ScrollRowToVisible(iFileCountForDispaly - 1);

                // The total file count is shown apart from the table rows and uses iFileCount, not
                // the display count.
                Tab4FileCount.DoubleValue = iFileCount;
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in UpdateExportStatus func");
            }
        }

        /// <summary>
        /// This method and UpdateIntermediateProgressBar write to the same bar, so the bar shows
        /// whichever of FileProgress or IntermediateProgress was pushed last.
        /// </summary>
        public void UpdateProgressBar()
        {
            try
            {
                Tab4ProgressBar.DoubleValue = FileProgress;
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in UpdateProgressBar func");
            }
        }

        /// <summary>
        /// Shares Tab4ProgressBar with UpdateProgressBar, so an intermediate value replaces the
        /// per-file value until the next update.
        /// </summary>
        public void UpdateIntermediateProgressBar()
        {
            try
            {
                Tab4ProgressBar.DoubleValue = IntermediateProgress;
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in UpdateIntermediateProgressBar func");
            }

        }
        public void UpdateIntermediateProgressBarLevel2()
        {
        }

        /// <summary>
        /// Shows strExpString in a blocking critical alert. The button code it returns is not used.
        /// </summary>
        public void OnExceptionRaisedInThread()
        {
            var alert = new NSAlert
            {
                AlertStyle = NSAlertStyle.Critical,
                Icon = NSImage.ImageNamed(NSImageName.Caution),
                MessageText = strExpString
            };

            nint n = alert.RunModal();
        }

        /// <summary>
        /// Restores the controls after an export, sets the bar to 100 and shows a completed or
        /// aborted alert. It may then show the trial notice, open the saving log and open the local
        /// destination folder, in that order.
        /// </summary>
        public void OnExportComplete()
        {
            try
            {
                ShowXButton();
                BackButton.Enabled = true;
                StopButton.Title = "Show Report";
                Tab4ProgressBar.DoubleValue = 100;
                string strMessageInfo = "";
                string strSucessInfo = "";

                // Gmail, 11 (the code GetSelectedExportType gives "Outlook.com"), Yahoo, Office
                // 365 and IMAP have no local folder to point to, so their messages leave out
                // strDestFilePath.
                if (iExportType == Constants.GMAIL || iExportType == 11 || iExportType == Constants.YAHOO || iExportType == Constants.OFFICE365 || iExportType == Constants.IMAP)
                {
                    strMessageInfo = "PST/OST file conversion aborted. Please check destination folder ";
                    strSucessInfo = "PST/OST file conversion completed successfully. Please check destination folder ";
                }
                else
                {
                    strMessageInfo = "PST/OST file conversion aborted. Please check destination folder " + strDestFilePath;
                    strSucessInfo = "PST/OST file conversion completed successfully. Please check destination folder " + strDestFilePath;
                }

                NSAlert alert;
                // StopFlag picks the aborted or the completed wording and icon. Both alerts get
                // the same Ok and Cancel buttons.
                if (StopFlag == true)
                {
                    alert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = strMessageInfo,
                        Icon = NSImage.ImageNamed(NSImageName.Caution),
                        MessageText = "Conversion Aborted"
                    };
                }
                else
                {
                    alert = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = strSucessInfo,
                        Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
                        MessageText = "Conversion Complete"
                    };
                }
                alert.AddButton("Ok");
                alert.AddButton("Cancel");
                var result = alert.RunModal();

                // The trial notice appears after the first alert, whichever button was pressed,
                // whenever strProductType is "1".
                if (strProductType == "1")
                {
                    var alertDone = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "This will convert first 25 items in trial edition. Purchase licensed edition for converting all data.",
                        Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
                        MessageText = "Trial version"
                    };
                    var nRetDone = alertDone.RunModal();
                }

                // 1000 is the result of the first button added, "Ok". That choice opens
                // SavingLog.txt under the Desktop TalsaTix folder.
                if (result == 1000)
                {
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    path += "/TalsaTix/PSTConverter/SavingLog.txt";

                    // Opening the log has its own try, so a failure here is logged and the
                    // destination folder below is still opened.
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
                    }
                    catch (System.Exception ex)
                    {
                        string exString = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + exString + " in OEC01");
                    }
                }
                // This is the negation of the online-target test above, so only local exports open
                // strDestFilePathForDisplay through the shell. A failure there falls to the outer
                // catch.
                if (iExportType != Constants.IMAP && iExportType != Constants.GMAIL && iExportType != 11 && iExportType != Constants.YAHOO && iExportType != Constants.OFFICE365)
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strDestFilePathForDisplay) { UseShellExecute = true });
                }
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in OEC02");
            }
        }

        /// <summary>
        /// Same flow as OnExportComplete, but with a single error message. For local targets it
        /// also opens strDestFilePathTab3 (a null path treated as empty) through the shell, after
        /// the destination folder.
        /// </summary>
        public void OnExportCompleteInCaseOfError()
        {
            try
            {
                ShowXButton();
                BackButton.Enabled = true;
                StopButton.Title = "Show Report";
                Tab4ProgressBar.DoubleValue = 100;
                string strMessageInfo = "";

                // Uses the same online and local split as OnExportComplete. StopFlag is not
                // checked, so the single "Aborted" alert is shown either way.
                if (iExportType == Constants.GMAIL || iExportType == 11 || iExportType == Constants.YAHOO || iExportType == Constants.OFFICE365 || iExportType == Constants.IMAP)
                {
                    strMessageInfo = "PST/OST file conversion is not complete due to some error. Please check destination folder ";
                }
                else
                {
                    strMessageInfo = "PST/OST file conversion is not complete due to some error. Please check destination folder " + strDestFilePath;
                }

                var alert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Informational,
                    InformativeText = strMessageInfo,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = "Aborted"
                };
                alert.AddButton("Ok");
                alert.AddButton("Cancel");
                var result = alert.RunModal();

                if (strProductType == "1")
                {
                    var alertDone = new NSAlert
                    {
                        AlertStyle = NSAlertStyle.Informational,
                        InformativeText = "This will convert first 25 items in trial edition. Purchase licensed edition for converting all data.",
                        Icon = NSImage.ImageNamed(NSImageName.StatusAvailable),
                        MessageText = "Trial version"
                    };
                    var nRetDone = alertDone.RunModal();
                }

                // As in OnExportComplete, 1000 is the code for the first button, "Ok", so only
                // that choice opens the saving log.
                if (result == 1000)
                {
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    path += "/TalsaTix/PSTConverter/SavingLog.txt";

                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
                    }
                    catch (System.Exception ex)
                    {
                        string exString = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + exString + " OECICOE01");
                    }
                }
                if (iExportType != Constants.IMAP && iExportType != Constants.GMAIL && iExportType != 11 && iExportType != Constants.YAHOO && iExportType != Constants.OFFICE365)
                {
                    // If opening the display path throws, the outer catch skips opening
                    // strDestFilePathTab3 as well.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strDestFilePathForDisplay) { UseShellExecute = true });
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(strDestFilePathTab3 ?? "") { UseShellExecute = true });
                }
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in OECICOE02");
            }
        }

        /// <summary>
        /// Turns the popup's title into the numeric export type that the completion and IMAP alert
        /// checks compare against. For example, "Outlook.com" gives 11. Titles must match exactly,
        /// and an unknown title leaves iExportType as it was.
        /// </summary>
        public void GetSelectedExportType()
        {
            string selectedExportType = PopupExportType.SelectedItem.Title;

            switch (selectedExportType)
            {
                case "PST": iExportType = 0; break;
                case "EML": iExportType = 1; break;
                case "EMLX": iExportType = 2; break;
                case "MSG": iExportType = 3; break;
                case "MBOX": iExportType = 4; break;
                case "HTML": iExportType = 5; break;
                case "MHT": iExportType = 6; break;
                case "CSV": iExportType = 7; break;
                case "vCard": iExportType = 8; break;
                case "ICS": iExportType = 9; break;
                case "Gmail": iExportType = 10; break;
                case "Outlook.com": iExportType = 11; break;
                case "Yahoo": iExportType = 12; break;
                case "PDF": iExportType = 13; break;
                case "Thunderbird": iExportType = 14; break;
                case "Office 365": iExportType = 15; break;
                case "IMAP": iExportType = 16; break;
                case "DOC": iExportType = 17; break;
                case "TXT": iExportType = 18; break;
                case "OLM": iExportType = 19; break;
                default: break;
            }
        }


        /// <summary>
        /// Reverses GetSelectedExportType. For example, 4 gives "MBOX", and a code outside 0–19
        /// gives a single space, not an empty string.
        /// </summary>
        public string GetExportTypeString(int ExportType)
        {
            string strReturn = " ";
            switch (ExportType)
            {
                case 0: strReturn = "PST"; break;
                case 1: strReturn = "EML"; break;
                case 2: strReturn = "EMLX"; break;
                case 3: strReturn = "MSG"; break;
                case 4: strReturn = "MBOX"; break;
                case 5: strReturn = "HTML"; break;
                case 6: strReturn = "MHT"; break;
                case 7: strReturn = "CSV"; break;
                case 8: strReturn = "vCard"; break;
                case 9: strReturn = "ICS"; break;
                case 10: strReturn = "Gmail"; break;
                case 11: strReturn = "Outlook.com"; break;
                case 12: strReturn = "Yahoo"; break;
                case 13: strReturn = "PDF"; break;
                case 14: strReturn = "Thunderbird"; break;
                case 15: strReturn = "Office 365"; break;
                case 16: strReturn = "IMAP"; break;
                case 17: strReturn = "DOC"; break;
                case 18: strReturn = "TXT"; break;
                case 19: strReturn = "OLM"; break;
                default: break;
            }
            return strReturn;
        }
        public void Tab2ShowBusyCursor()
        {
            Tab2WaitCursor.Hidden = false;
            Tab2WaitCursor.StartAnimation(this);
        }

        /// <summary>
        /// Stops the animation but leaves Hidden as it is, unlike HideFirstProgressBar, which also
        /// hides its indicator.
        /// </summary>
        public void Tab2StopBusyCursor()
        {
            Tab2WaitCursor.StopAnimation(this);
        }

        public void ShowFirstProgressBar()
        {
            FirstProgressBar.Hidden = false;
            FirstProgressBar.StartAnimation(this);
        }

        /// <summary>
        /// Stops the animation before hiding, the reverse of the order in ShowFirstProgressBar.
        /// </summary>
        public void HideFirstProgressBar()
        {
            FirstProgressBar.StopAnimation(this);
            FirstProgressBar.Hidden = true;
        }

        /// <summary>
        /// Resets the per-run counters, the seven count and status lists, SkipFile and the six Tab4
        /// status strings, then queues three label refreshes so the labels clear.
        /// BeginInvokeOnMainThread returns at once and the delegates read the fields when they run.
        /// A worker that sets new strings before then has its values shown instead of blanks.
        /// </summary>
        public void ThreadInitializaion()
        {
            iFileCount = 0;
            iFileCountForDispaly = 0;
            TotFilesCountList.Clear();
            TotEmailCountList.Clear();
            TotContactCountList.Clear();
            TotCalendarCountList.Clear();
            TotOtherCountList.Clear();
            TotExportedCountList.Clear();
            ExportedStatusList.Clear();
            SkipFile = false;
            Tab4ItemStatusUpdateStr = "";
            Tab4ItemCountStatusUpdateStr = "";
            Tab4FilesCountStatusUpdateStr = "";
            Tab4FileStatusUpdateStr = "";
            Tab4FolderCountStatusUpdateStr = "";
            Tab4FolderStatusUpdateStr = "";
            BeginInvokeOnMainThread(delegate { Tab4FileStatusUpdate(); });
            BeginInvokeOnMainThread(delegate { Tab4FolderStatusUpdate(); });
            BeginInvokeOnMainThread(delegate { Tab4ItemStatusUpdate(); });
        }

        /// <summary>
        /// Clears the same seven lists as ThreadInitializaion but leaves the counters, SkipFile and
        /// the status strings alone. Any exception is swallowed without logging.
        /// </summary>
        public void ResetMemory()
        {
            try
            {
                TotFilesCountList.Clear();
                TotEmailCountList.Clear();
                TotContactCountList.Clear();
                TotCalendarCountList.Clear();
                TotOtherCountList.Clear();
                TotExportedCountList.Clear();
                ExportedStatusList.Clear();
            }

            catch
            {
            }
        }

        /// <summary>
        /// Starts with the plain IMAP wording and replaces it with a service-specific one. The
        /// checks run in order, so a later match would overwrite an earlier one, and types that
        /// match none keep the IMAP wording.
        /// </summary>
        public void IMAPLoginAlert()
        {
            try
            {
                string strMessageInfo = "Email or password is wrong. Please enter valid IMAP Email Address or Password.";

                if (iExportType == Constants.GMAIL)
                {
                    strMessageInfo = "Email or password is wrong. Please enter valid Gmail Address or Password.";
                }
                if (iExportType == 11)
                {
                    strMessageInfo = "Email or password is wrong. Please enter valid Outlook.com Address or Password.";
                }
                if (iExportType == Constants.YAHOO)
                {
                    strMessageInfo = "Email or password is wrong. Please enter valid Yahoo mail Address or Password.";
                }
                if (iExportType == Constants.OFFICE365)
                {
                    strMessageInfo = "Email or password is wrong. Please enter valid Office 365 Address or Password.";
                }
                var alert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    InformativeText = strMessageInfo,
                    MessageText = "Authentication failed",
                };

                alert.RunModal();
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.ILA01");
            }
        }

        /// <summary>
        /// Uses the same order of wording overrides as IMAPLoginAlert, this time asking for a valid
        /// host address under the same "Authentication failed" title.
        /// </summary>
        public void IMAPTimeOutAlert()
        {
            try
            {
                string strMessageInfo = "Please enter valid IMAP host address.";
                if (iExportType == Constants.GMAIL)
                {
                    strMessageInfo = "Please enter valid Gmail host address.";
                }
                if (iExportType == 11)
                {
                    strMessageInfo = "Please enter valid Outlook.com host address.";
                }
                if (iExportType == Constants.YAHOO)
                {
                    strMessageInfo = "Please enter valid Yahoo mail host address.";
                }
                if (iExportType == Constants.OFFICE365)
                {
                    strMessageInfo = "Please enter valid Office 365 address.";
                }
                var alert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    InformativeText = strMessageInfo,
                    MessageText = "Authentication failed",
                };

                alert.RunModal();
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.ITOA01");
            }
        }

        /// <summary>
        /// Uses the same override pattern again, asking the user to check the connection or the
        /// host address.
        /// </summary>
        public void IMAPAlert()
        {
            try
            {
                string strMessageInfo = "Please check your internet connection or IMAP host address.";
                if (iExportType == Constants.GMAIL)
                {
                    strMessageInfo = "Please check your internet connection or Gmail host address.";
                }
                if (iExportType == 11)
                {
                    strMessageInfo = "Please check your internet connection or outlook.com host address.";
                }
                if (iExportType == Constants.YAHOO)
                {
                    strMessageInfo = "Please check your internet connection or Yahoo mail host address.";
                }
                if (iExportType == Constants.OFFICE365)
                {
                    strMessageInfo = "Please check your internet connection or Office 365 host address.";
                }
                var alert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    InformativeText = strMessageInfo,
                    MessageText = "Authentication failed",
                };

                alert.RunModal();
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.IA01");
            }
        }

        /// <summary>
        /// Enables Back and disables Stop, so the user can leave Tab4 but cannot stop the run.
        /// </summary>
        public void EnableTab4BackButton()
        {
            BackButton.Enabled = true;
            StopButton.Enabled = false;
        }

        /// <summary>
        /// Creates each missing level of a '/'-separated path on the server through the
        /// Aspose.Email client. It returns 0 and writes the server-side path back into dir, or
        /// returns 1 and leaves dir unchanged. For example, "Inbox/Work" with the delimiter "."
        /// checks "Inbox" and then "Inbox.Work", creating either one if it is missing, and sets dir
        /// to "Inbox.Work".
        /// </summary>
        public int CreateIMAPFolder(ref string dir, Aspose.Email.Clients.Imap.ImapClient imapClient)
        {
            int slashIndex = 0;
            string remainingPath = dir;
            string newSubFolder = "";
            try
            {
                while (slashIndex != -1)
                {
                    slashIndex = remainingPath.IndexOf('/');
                    if (slashIndex != -1)
                    {
                        string segment = remainingPath.Substring(0, slashIndex);
                        // The first segment is used as it is, and later ones are joined with the
                        // server's Delimiter, because the server's hierarchy separator need not be
                        // '/'.
                        if (newSubFolder.Length <= 0)
                            newSubFolder = segment;
                        else
                            newSubFolder = newSubFolder + imapClient.Delimiter + segment;

                        string strCurPath = imapClient.CurrentFolder;
                        // Only missing levels are created, and levels that already exist are used
                        // as they are.
                        if (!imapClient.ExistFolder(newSubFolder))
                        {
                            try
                            {
                                imapClient.CreateFolder(newSubFolder);
                            }
                            catch (System.Exception ex)
                            {
                                string exString = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exString + " in VC.CIF01");
                                // The whole exception text, message and stack, is upper-cased, so
                                // the match ignores case. On that rejection the level is tried
                                // once more with "1" appended. That new name then becomes the
                                // prefix for deeper levels, so "Inbox" would become "Inbox1" and
                                // the next level "Inbox1.Work".
                                if (exString.ToUpper().Contains("NAME NOT ALLOWED"))
                                {
                                    try
                                    {
                                        newSubFolder = newSubFolder + "1";
                                        imapClient.CreateFolder(newSubFolder);
                                    }
                                    catch (System.Exception ex1)
                                    {
                                        string exString1 = string.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + exString1 + " in VC.CIF0101");
                                        return 1;
                                    }
                                }
                                else
                                {
                                    return 1;
                                }
                            }
                        }
                        // Drops the segment just handled and its slash, leaving the rest of the
                        // path for the next pass.
                        remainingPath = remainingPath.Remove(0, slashIndex + 1);
                    }
                    else
                    {
                        // No slash is left, so this is the final segment, and every path through
                        // this branch ends the loop with a break or a return.
                        if (newSubFolder.Length <= 0)
                            newSubFolder = remainingPath;
                        else
                            newSubFolder = newSubFolder + imapClient.Delimiter + remainingPath;

                        if (!imapClient.ExistFolder(newSubFolder))
                        {
                            try
                            {
                                imapClient.CreateFolder(newSubFolder);
                                break;
                            }
                            catch (System.Exception ex)
                            {
                                string exString = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exString + " in VC.CIF02");

                                if (exString.ToUpper().Contains("NAME NOT ALLOWED"))
                                {
                                    try
                                    {
                                        newSubFolder = newSubFolder + "1";
                                        imapClient.CreateFolder(newSubFolder);
                                    }
                                    catch (System.Exception ex1)
                                    {
                                        string exString1 = string.Format("{0} exception caught", ex1);
                                        Log.WriteErrorLog(" " + exString1 + " in VC.CIF0101");
                                        return 1;
                                    }
                                }
                                else
                                {
                                    return 1;
                                }
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.CIF03");
                return 1;
            }
            // dir is written only on success. It may contain "1" suffixes added by the retries
            // above.
            dir = newSubFolder;
            return 0;
        }

        /// <summary>
        /// Walks the same kind of '/'-separated path as CreateIMAPFolder, but through MailKit and
        /// relative to each folder reached, creating missing levels on the way. The folder reached
        /// last is left in folderMK, dir is not changed, and the method returns 0 on success or 1
        /// on failure. For example, "Inbox/Work" looks up Inbox under the namespace root, then Work
        /// under Inbox.
        /// </summary>
        public int CreateMKIMAPFolder(ref string dir, MailKit.Net.Imap.ImapClient imapClient)
        {
            int slashIndex = 0;
            string remainingPath = dir;
            string newSubFolder = "";

            // Starts from the first personal namespace. This lookup sits before the try, so an
            // exception from it reaches the caller instead of becoming a return of 1.
            folderMK = imapClient.GetFolder(imapClient.PersonalNamespaces[0]);
            try
            {

                while (slashIndex != -1)
                {
                    slashIndex = remainingPath.IndexOf('/');
                    if (slashIndex != -1)
                    {
                        string segment = remainingPath.Substring(0, slashIndex);
                        if (newSubFolder.Length <= 0)
                            newSubFolder = segment;
                        else
                            newSubFolder = segment;

                        IMailFolder Folder1 = null;
                        try
                        {
                            // Any exception from the lookup, including the one MailKit raises for
                            // a folder that does not exist, is logged and treated as a missing
                            // folder.
                            Folder1 = folderMK.GetSubfolder(newSubFolder);
                        }
                        catch (System.Exception ex)
                        {
                            string exString = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exString + " in VC.CMKIF01");
                            Folder1 = null;
                        }
                        if (Folder1 == null)
                        {
                            try
                            {
                                // Creates the child under the current folder, and true lets the
                                // child hold messages. folderMK moves to the new folder so the
                                // next segment nests inside it. folderMKRoot records only
                                // intermediate folders created here, never the final one.
                                folderMK = folderMK.Create(newSubFolder, true);
                                folderMKRoot = folderMK;
                            }
                            catch (System.Exception ex)
                            {
                                string exString = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exString + " in VC.CMKIF02");
                                return 1;
                            }
                        }
                        else
                        {
                            folderMK = Folder1;
                        }
                        // Drops the segment just handled and its slash before the next lookup.
                        remainingPath = remainingPath.Remove(0, slashIndex + 1);
                    }
                    else
                    {
                        if (newSubFolder.Length <= 0)
                            newSubFolder = remainingPath;
                        else
                            newSubFolder = remainingPath;

                        IMailFolder Folder2 = null;
                        try
                        {
                            Folder2 = folderMK.GetSubfolder(newSubFolder);
                        }
                        catch (System.Exception ex)
                        {
                            string exString = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exString + " in VC.CMKIF03");
                            Folder2 = null;
                        }
                        if (Folder2 == null)
                        {
                            try
                            {
                                // After the final level is created or found, folderMK points to
                                // the target folder for the caller to use.
                                folderMK = folderMK.Create(newSubFolder, true);
                                break;
                            }
                            catch (System.Exception ex)
                            {
                                string exString = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exString + " in VC.CMKIF04");
                                return 1;
                            }
                        }
                        else
                        {
                            folderMK = Folder2;
                        }
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.CMKIF05");
                return 1;
            }

            return 0;
        }

        public void MboxErrorAlert()
        {
            try
            {
                var alert = new NSAlert
                {
                    AlertStyle = NSAlertStyle.Warning,
                    Icon = NSImage.ImageNamed(NSImageName.Caution),
                    MessageText = "Error in creating mbox file.",
                };
                alert.RunModal();
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.MEA01");
            }
        }

        /// <summary>
        /// Splits a path on '/'. For example, "a/b" gives ["a","b"], and a leading slash adds an
        /// empty first element. A null dir throws inside the try and the method returns null.
        /// </summary>
        public string[] getSubDirInfo(string dir)
        {
            try
            {
                return dir.Split('/');
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.GSDI01");
                return null;
            }
        }

        /// <summary>
        /// Connects and signs in a new MailKit client stored in imapClientMK, using the IMAPHost,
        /// IMAPPort, IMAPEmail and IMAPPass fields. It returns 0 on success and 1 if any step
        /// throws.
        /// </summary>
        public int MailKitLogin()
        {
            try
            {
                int iPort = 993;

                // The value 993 is always overwritten here. A non-numeric IMAPPort makes Parse
                // throw, and the catch returns 1.
                iPort = int.Parse(IMAPPort);

                imapClientMK = new MailKit.Net.Imap.ImapClient();

                // The server certificate is accepted only when validation reported no SSL policy
                // errors.
                imapClientMK.ServerCertificateValidationCallback = (s, c, h, e) => e == SslPolicyErrors.None;

                // SslOnConnect starts TLS as soon as the connection opens, so the port has to be
                // one that expects an immediate TLS handshake.
                imapClientMK.Connect(IMAPHost, iPort, MailKit.Security.SecureSocketOptions.SslOnConnect);

                // If sign-in fails, imapClientMK still refers to this new client, which may
                // already be connected.
                imapClientMK.Authenticate(IMAPEmail, IMAPPass);
            }
            catch (System.Exception ex)
            {
                string exString = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exString + " in VC.MKL01");
                return 1;
            }
            return 0;
        }
    }
}
