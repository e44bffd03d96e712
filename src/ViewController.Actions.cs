/*
 * Action handlers for the macOS export window. Choosing an export type shows or hides the
 * destination and account fields, and the Thunderbird type also fills in a destination path. The
 * start-date popups keep the day list matched to the chosen month and leap year. The input list on
 * tab 1 is built and trimmed through inputList and Tab1DataSourceObj.Tab1TableList, which are
 * always changed together so their indexes line up. The stop and checkbox handlers only set flags
 * or enable, disable and toggle other controls.
 */
using System;
using System.Diagnostics;
using AppKit;
using Foundation;
using System.IO;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;
using MailKit;
using Aspose.Email;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Clients;
using System.Net.Http;
using MimeKit;
using Security;
using Microsoft.Identity.Client;

namespace MacMBoxExport {
	public partial class ViewController : NSViewController {

		/// <summary>
		/// Every control is first put back into one base layout: destination and options boxes
		/// shown, account box hidden, PST checks disabled, ICS split and single vCard hidden. Each
		/// branch then changes only what its export type needs, so a branch that does not mention a
		/// control inherits the base setting. CheckPst2 and CheckPST3 are only disabled here,
		/// whatever the type.
		/// </summary>
		[Action ("PopupExportTypeClick:")]
		private void PopupExportTypeClick (Foundation.NSObject sender) {

			try {
				Tab3Box2.Hidden = false;
				Tab3Box2DestText.Hidden = false;
				Tab3Box2DestEdit.Hidden = false;
				Tab3Box2DestBrowseButton.Hidden = false;
				Tab3Box3.Hidden = false;
				Tab3Box3C2.Hidden = false;
				Tab3Box3Text.Hidden = false;
				Tab3Box4.Hidden = true;
				CheckPST1.Enabled = false;
				CheckPst2.Enabled = false;
				CheckPST3.Enabled = false;
				Tab3Box4EditEmail.Hidden = true;
				Tab3Box4EditPassword.Hidden = true;
				Tab3Box4TeaxPass.Hidden = true;
				Tab3Box4TextEmail.Hidden = true;
				Tab3Box4Text.Hidden = true;
				Tab3Box4TextHost.Hidden = true;
				Tab3Box4EditHost.Hidden = true;
				Tab3Box4TextPort.Hidden = true;
				Tab3Box4EditPort.Hidden = true;
				Tab3DefaultFolder.Hidden = true;
				bSplitIcs.Hidden = true;
				IcsSplitPopup.Hidden = true;
				Tab3SingleVCF.Hidden = true;

				// PST is the only type that enables CheckPST1; it also locks the naming-convention
				// popup.
				if (PopupExportType.SelectedItem.Title == "PST") {
					CheckPST1.Enabled = true;
					PopupNameCon.Enabled = false;
					Tab3SingleVCF.Hidden = true;
				} else if (PopupExportType.SelectedItem.Title == "ICS" || PopupExportType.SelectedItem.Title == "vCard" || PopupExportType.SelectedItem.Title == "CSV" || PopupExportType.SelectedItem.Title == "MBOX" || PopupExportType.SelectedItem.Title == "OLM") {
					CheckPST1.Enabled = false;
					PopupNameCon.Enabled = false;
					if (PopupExportType.SelectedItem.Title == "vCard") {
						Tab3SingleVCF.Hidden = false;
					} else {
						Tab3SingleVCF.Hidden = true;
					}
				} else if (PopupExportType.SelectedItem.Title == "Thunderbird") {
					PopupNameCon.Enabled = false;
				} else if (PopupExportType.SelectedItem.Title == "IMAP") {
					Tab3Box2.Hidden = true;
					Tab3Box2DestText.Hidden = true;
					Tab3Box2DestEdit.Hidden = true;
					Tab3Box2DestBrowseButton.Hidden = true;
					Tab3Box3.Hidden = true;
					Tab3Box3C2.Hidden = true;
					Tab3Box3Text.Hidden = true;
					Tab3Box4.Hidden = false;
					Tab3Box4Text.Hidden = false;
					Tab3Box4Text.StringValue = "Enter IMAP details";
					Tab3Box4EditEmail.Hidden = false;
					Tab3Box4EditPassword.Hidden = false;
					Tab3Box4TeaxPass.Hidden = false;
					Tab3Box4TextEmail.Hidden = false;
					Tab3Box4TextHost.Hidden = false;
					Tab3Box4EditHost.Hidden = false;
					Tab3Box4TextPort.Hidden = false;
					Tab3Box4EditPort.Hidden = false;
					Tab3DefaultFolder.Hidden = false;
				} else if (PopupExportType.SelectedItem.Title == "Gmail") {
					Tab3Box2.Hidden = true;
					Tab3Box2DestText.Hidden = true;
					Tab3Box2DestEdit.Hidden = true;
					Tab3Box2DestBrowseButton.Hidden = true;
					Tab3Box3.Hidden = true;
					Tab3Box3C2.Hidden = true;
					Tab3Box3Text.Hidden = true;
					Tab3Box4.Hidden = false;
					Tab3Box4Text.Hidden = false;
					Tab3Box4Text.StringValue = "Enter Gmail details";

					Tab3Box4EditEmail.Hidden = false;
					Tab3Box4EditPassword.Hidden = false;
					Tab3Box4TeaxPass.Hidden = false;
					Tab3Box4TextEmail.Hidden = false;
					Tab3Box4TextHost.Hidden = true;
					Tab3Box4EditHost.Hidden = true;
					Tab3Box4TextPort.Hidden = true;
					Tab3Box4EditPort.Hidden = true;
					Tab3DefaultFolder.Hidden = false;
				} else if (PopupExportType.SelectedItem.Title == "Yahoo") {
					Tab3Box2.Hidden = true;
					Tab3Box2DestText.Hidden = true;
					Tab3Box2DestEdit.Hidden = true;
					Tab3Box2DestBrowseButton.Hidden = true;
					Tab3Box3.Hidden = true;
					Tab3Box3C2.Hidden = true;
					Tab3Box3Text.Hidden = true;
					Tab3Box4.Hidden = false;
					Tab3Box4Text.Hidden = false;
					Tab3Box4Text.StringValue = "Enter Yahoo details";
					Tab3Box4EditEmail.Hidden = false;
					Tab3Box4EditPassword.Hidden = false;
					Tab3Box4TeaxPass.Hidden = false;
					Tab3Box4TextEmail.Hidden = false;
					Tab3Box4TextHost.Hidden = true;
					Tab3Box4EditHost.Hidden = true;
					Tab3Box4TextPort.Hidden = true;
					Tab3Box4EditPort.Hidden = true;
					Tab3DefaultFolder.Hidden = false;
				} else if (PopupExportType.SelectedItem.Title == "Outlook.com") {
					Tab3Box2.Hidden = true;
					Tab3Box2DestText.Hidden = true;
					Tab3Box2DestEdit.Hidden = true;
					Tab3Box2DestBrowseButton.Hidden = true;
					Tab3Box3.Hidden = true;
					Tab3Box3C2.Hidden = true;
					Tab3Box3Text.Hidden = true;
					Tab3Box4.Hidden = false;
					Tab3Box4Text.Hidden = false;
					Tab3Box4Text.StringValue = "Enter Outlook.com details";
					Tab3Box4EditEmail.Hidden = false;
					Tab3Box4EditPassword.Hidden = true;
					Tab3Box4TeaxPass.Hidden = true;
					Tab3Box4TextEmail.Hidden = false;
					Tab3Box4TextHost.Hidden = true;
					Tab3Box4EditHost.Hidden = true;
					Tab3Box4TextPort.Hidden = true;
					Tab3Box4EditPort.Hidden = true;
					Tab3DefaultFolder.Hidden = false;
				} else if (PopupExportType.SelectedItem.Title == "Office 365") {
					Tab3Box2.Hidden = true;
					Tab3Box2DestText.Hidden = true;
					Tab3Box2DestEdit.Hidden = true;
					Tab3Box2DestBrowseButton.Hidden = true;
					Tab3Box3.Hidden = true;
					Tab3Box3C2.Hidden = true;
					Tab3Box3Text.Hidden = true;
					Tab3Box4.Hidden = false;
					Tab3Box4Text.Hidden = false;
					Tab3Box4Text.StringValue = "Enter Office 365 details";
					Tab3Box4EditEmail.Hidden = false;
					Tab3Box4EditPassword.Hidden = true;
					Tab3Box4TeaxPass.Hidden = true;
					Tab3Box4TextEmail.Hidden = false;
					Tab3Box4TextHost.Hidden = true;
					Tab3Box4EditHost.Hidden = true;
					Tab3Box4TextPort.Hidden = true;
					Tab3Box4EditPort.Hidden = true;
					Tab3DefaultFolder.Hidden = false;
				} else {
					CheckPST1.Enabled = false;
					PopupNameCon.Enabled = true;
					Tab3SingleVCF.Hidden = true;
				}
				// FindThunderbirdPath signals failure with the literal "Not Found". On success
				// that path becomes both the stored destination and the shown one. On failure
				// TBInstallFlag is set to 1, the field is cleared and the help text and a modal
				// warning are shown.
				if (PopupExportType.SelectedItem.Title == "Thunderbird") {
					var strTB = FindThunderbirdPath();
					if (strTB != "Not Found") {
						strDestFilePathTab3 = strTB;
						DestPathField.StringValue = strTB;
						Tab3Box2THelp.Hidden = true;
					} else {
						TBInstallFlag = 1;
						DestPathField.StringValue = "";
						Tab3Box2THelp.Hidden = false;
						NSAlert alert = new NSAlert() {
							AlertStyle = NSAlertStyle.Warning,
							Icon = NSImage.ImageNamed (NSImageName.Caution),
							MessageText = Constants.TAB3_TB_HELP_TEXT
						};
						alert.RunModal ();
					}
				} else {
					Tab3Box2THelp.Hidden = true;
					strDestFilePathTab3 = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
					DestPathField.StringValue = strDestFilePathTab3;
				}
			} catch (Exception ex) {
				string strErrorMessage = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strErrorMessage + " in PopupExportTypeClick func");
			}
			// This sits in its own try so the ICS split controls can still be shown after the
			// block above throws. Errors here are ignored.
			try {
				if (PopupExportType.SelectedItem.Title == "ICS") {
					bSplitIcs.Hidden = false;
					IcsSplitPopup.Hidden = false;
				}
			} catch {
			}
		}

		/// <summary>
		/// Only the start-date popups are trimmed here. Days are assumed listed in order "1", "2",
		/// …, so index n holds day n+1. The leap rule is: divisible by 4 and not by 100, or
		/// divisible by 400. For example 2024 and 2000 are leap years, 1900 is not.
		/// </summary>
		[Action ("SMonthClick:")]
		private void SMonthClick (Foundation.NSObject sender) {
			if (SMonth.SelectedItem.Title == "Feb") {
				int year = int.Parse (SYear.SelectedItem.Title);
				if (((year % 4 == 0) && (year % 100 != 0)) || (year % 400 == 0)) {
					// In a leap February a day above 29 is moved to index 28, that is day "29",
					// before 30 and 31 are removed.
					if (int.Parse (SDate.SelectedItem.Title) > 29) {
						SDate.SelectItem (28);
					}

					// Each remove is wrapped on its own, so a day already missing does not stop
					// the rest.
					try {
						SDate.RemoveItem ("30");

					} catch {
					}
					try {
						SDate.RemoveItem ("31");

					} catch {
					}
				} else {

					// In a common year a day above 28 falls back to index 27, day "28". For
					// example 2023 with day 30 ends on 28, and 29–31 are then dropped.
					if (int.Parse (SDate.SelectedItem.Title) > 28) {
						SDate.SelectItem (27);
					}
					try {
						SDate.RemoveItem ("29");

					} catch {

					}
					try {
						SDate.RemoveItem ("30");

					} catch {

					}
					try {
						SDate.RemoveItem ("31");

					} catch {

					}
				}
			} else {
				// For months other than February, 29–31 are appended back. The selected index is
				// saved first and reselected after, so the chosen day stays put while the list
				// changes.
				var lastItemIndex = SDate.IndexOfSelectedItem;
				try {
					SDate.AddItem ("29");


				} catch {
				}
				try {
					SDate.AddItem ("30");

				} catch {

				}
				try {
					SDate.AddItem ("31");

				} catch {

				}
				SDate.SelectItem (lastItemIndex);
			}
		}

		[Action ("SplitIcsClick:")]
		private void SplitIcsClick (Foundation.NSObject sender) {
			// A state of 0 means the checkbox is off, and the split-size popup is then locked.
			if (bSplitIcs.State == 0) {
				IcsSplitPopup.Enabled = false;
			} else {
				IcsSplitPopup.Enabled = true;
			}
		}

		/// <summary>
		/// The button title decides what it does: while a run shows "Stop" it asks for
		/// confirmation; once it reads "Show Report" it opens the log.
		/// </summary>
		[Action ("StopButtonClick:")]
		private void StopButtonClick (Foundation.NSObject sender) {
			try {
				if (StopButton.Title == "Stop") {
					NSAlert alert = new NSAlert () {
						AlertStyle = NSAlertStyle.Informational,
						InformativeText = "Are you sure, you want to stop ?",
						Icon = NSImage.ImageNamed (NSImageName.Caution),
						MessageText = "Aborted"
					};
					alert.AddButton ("Ok");
					alert.AddButton ("Cancel");
					// 1000 is the return value for the first added button, "Ok". Only then is
					// StopFlag raised; Cancel leaves it unchanged.
					if (alert.RunModal () == 1000) {
						StopFlag = true;
					}
				} else if (StopButton.Title == "Show Report") {
					// The report is the SavingLog.txt under the Desktop folder, opened through the
					// shell with its default app.
					Process.Start (new ProcessStartInfo (Environment.GetFolderPath (Environment.SpecialFolder.Desktop) + "/TalsaTix/PSTConverter/SavingLog.txt") { UseShellExecute = true });
				}
			} catch (Exception ex) {
				string errorMsg = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + errorMsg + " in VC.T4StopButtonClick func");
			}
		}

		/// <summary>
		/// Opens the support URL through the shell, so the default browser handles it. A failure is
		/// only logged.
		/// </summary>
		[Action ("SuportBottonClick:")]
		private void SuportBottonClick (Foundation.NSObject sender) {
			try {
				Process.Start (new ProcessStartInfo (Constants.SUPPORTURL) { UseShellExecute = true });
			} catch (Exception ex) {
				string errorMsg = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + errorMsg + " in VC.SuportBottonClick func");
			}
		}

		/// <summary>
		/// This mirrors SMonthClick but runs when the year changes, so February may need day 29
		/// added back or removed.
		/// </summary>
		[Action ("SYearClick:")]
		void SYearClick (Foundation.NSObject sender) {
			int year = int.Parse (SYear.SelectedItem.Title);
			if (((year % 4 == 0) && (year % 100 != 0)) || (year % 400 == 0)) {
				//leap year
				if (SMonth.SelectedItem.Title == "Feb") {
					// In a leap February a day above 29 moves to index 28 ("29"). Otherwise "29"
					// is appended back, since a common-year February had removed it. For example,
					// going from Feb 2023 (1–28) to 2024 restores 29.
					if (int.Parse (SDate.SelectedItem.Title) > 29) {
						try {
							SDate.SelectItem (28);

						} catch {

						}
					} else {
						try {
							SDate.AddItem ("29");

						} catch {

						}
					}
					try {
						SDate.RemoveItem ("30");

					} catch {

					}
					try {
						SDate.RemoveItem ("31");

					} catch {

					}
				} else {
					// In a leap year outside February only 30 and 31 are appended. The selected
					// index is saved and restored around the change.
					var lastItemIndex = SDate.IndexOfSelectedItem;
					try {
						SDate.AddItem ("30");

					} catch {

					}
					try {
						SDate.AddItem ("31");

					} catch {

					}
					SDate.SelectItem (lastItemIndex);
				}
			} else {
				//not leap year
				if (SMonth.SelectedItem.Title == "Feb") {
					// A common-year February caps the day at index 27 ("28") and drops 29–31. For
					// example, going from Feb 29, 2024 to 2023 selects 28.
					if (int.Parse (SDate.SelectedItem.Title) > 28) {
						SDate.SelectItem (27);
					}
					try {
						SDate.RemoveItem ("29");

					} catch {

					}
					try {
						SDate.RemoveItem ("30");

					} catch {

					}
					try {
						SDate.RemoveItem ("31");

					} catch {

					}
				} else {
					// In a common year outside February all of 29–31 are appended back, keeping
					// the selected index.
					var lastItemIndex = SDate.IndexOfSelectedItem;
					try {
						SDate.AddItem ("29");

					} catch {

					}
					try {
						SDate.AddItem ("30");
					} catch {

					}
					try {
						SDate.AddItem ("31");

					} catch {

					}
					SDate.SelectItem (lastItemIndex);

				}

			}
		}

		/// <summary>
		/// A result of 1 from RunModal means the user pressed OK; any other result leaves the lists
		/// unchanged. Every accepted file is added to inputList and the table list in the same
		/// step, so a row index means the same entry in both.
		/// </summary>
		[Action ("Tab1AddFilesClick:")]
		private void Tab1AddFilesClick (Foundation.NSObject sender) {
			try {
				var openPanel = NSOpenPanel.OpenPanel;
				openPanel.CanChooseFiles = true;
				openPanel.AllowsMultipleSelection = true;
				openPanel.CanChooseDirectories = false;
				if (openPanel.RunModal () == 1) {
					var url = openPanel.Urls;
					int flag = 0;
					foreach (var filePath in url) {
						string name = filePath.Path;
						// A file that is not a .pst or .ost is left out, and the warning below shows.
						if (!name.EndsWith (".pst", StringComparison.OrdinalIgnoreCase) && !name.EndsWith (".ost", StringComparison.OrdinalIgnoreCase)) {
							flag = 1;
							continue;
						}
						// FindFileInInputList stops the same path from being added twice, so
						// choosing a file again does nothing.
						if (!FindFileInInputList (name)) {
							inputList.Add (name);
							Tab1DataSourceObj.Tab1TableList.Add (new Tab1Table (name));
						}

					}

					// One warning is shown after the loop however many files were rejected, and
					// the valid files in the same selection are still added.
					if (flag == 1) {
						var alert1 = new NSAlert () {
							AlertStyle = NSAlertStyle.Warning,
							Icon = NSImage.ImageNamed (NSImageName.Caution),
							MessageText = "Please add valid pst/ost file."
						};
						alert1.RunModal ();
					}

					// The data source and a new delegate are set again before the reload, so the
					// table picks up the changed list.
					this.Tab1Table.DataSource = this.Tab1DataSourceObj;
					this.Tab1Table.Delegate = new Tab1TableDelegate (Tab1DataSourceObj);
					this.Tab1Table.ReloadData ();
				}
			} catch (NullReferenceException ex) {
				string errorMsg = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + errorMsg + " in VC.Tab1AddFilesClick01 func");
				var alert1 = new NSAlert () {
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					MessageText = errorMsg
				};
				alert1.RunModal ();
			} catch (ArgumentNullException ex) {
				string errorMsg = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + errorMsg + " in VC.Tab1AddFilesClick02 func");
				var alert1 = new NSAlert () {
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					MessageText = errorMsg
				};
				alert1.RunModal ();
			} catch (Exception ex) {
				string errorMsg = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + errorMsg + " in VC.Tab1AddFilesClick03 func");
				var alert1 = new NSAlert () {
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					MessageText = errorMsg
				};
				alert1.RunModal ();
			}

		}

		/// <summary>
		/// Folders go into inputList with a "_D" suffix, while the table shows the plain path. For
		/// example /Users/x/Mail is stored as "/Users/x/Mail_D". The duplicate check uses the
		/// suffixed name, so re-adding the same folder is skipped, and no extension filter applies
		/// to folders.
		/// </summary>
		[Action ("Tab1AddFolderClick:")]
		private void Tab1AddFolderClick (Foundation.NSObject sender) {
			try {
				var openPanel = NSOpenPanel.OpenPanel;
				openPanel.CanChooseFiles = false;
				openPanel.AllowsMultipleSelection = true;
				openPanel.CanChooseDirectories = true;
				if (openPanel.RunModal () == 1) {
					var url = openPanel.Urls;
					foreach (var folderPath in url) {
						string name = folderPath.Path;
						string name1 = name;
						name += "_D";
						if (!FindFileInInputList (name)) {
							inputList.Add (name);
							Tab1DataSourceObj.Tab1TableList.Add (new Tab1Table (name1));
						}
					}
					this.Tab1Table.DataSource = this.Tab1DataSourceObj;
					this.Tab1Table.Delegate = new Tab1TableDelegate (Tab1DataSourceObj);
					this.Tab1Table.ReloadData ();
				}
			} catch (NullReferenceException ex) {

				string errorMsg = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + errorMsg + " in VC.Tab1AddFolderClick01 func");

				var alert1 = new NSAlert () {
					AlertStyle = NSAlertStyle.Warning,
					MessageText = errorMsg,
					Icon = NSImage.ImageNamed (NSImageName.Caution)
				};
				alert1.RunModal ();

			} catch (ArgumentNullException ex) {

				string errorMsg = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + errorMsg + " in VC.Tab1AddFolderClick02 func");

				var alert1 = new NSAlert () {
					AlertStyle = NSAlertStyle.Warning,
					MessageText = errorMsg,
					Icon = NSImage.ImageNamed (NSImageName.Caution)
				};
				alert1.RunModal ();

			} catch (Exception ex) {

				string errorMsg = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + errorMsg + " in VC.Tab1AddFolderClick03 func");

				var alert1 = new NSAlert () {
					AlertStyle = NSAlertStyle.Warning,
					MessageText = errorMsg,
					Icon = NSImage.ImageNamed (NSImageName.Caution)
				};
				alert1.RunModal ();

			}
		}

		/// <summary>
		/// Both lists are cleared, so indexes stay paired; the table is reloaded in between.
		/// </summary>
		[Action ("Tab1RemoveAllClick:")]
		private void Tab1RemoveAllClick (Foundation.NSObject sender) {
			try {
				Tab1DataSourceObj.Tab1TableList.Clear ();

				this.Tab1Table.DataSource = this.Tab1DataSourceObj;
				this.Tab1Table.Delegate = new Tab1TableDelegate (Tab1DataSourceObj);
				this.Tab1Table.ReloadData ();
				inputList.Clear ();
			} catch (Exception ex) {
				string errorMsg = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + errorMsg + " in VC.Tab1RemoveAllClick func");
				var alert1 = new NSAlert () {
					AlertStyle = NSAlertStyle.Warning,
					MessageText = errorMsg,
					Icon = NSImage.ImageNamed (NSImageName.Caution)
				};
				alert1.RunModal ();
			}
		}

		/// <summary>
		/// Selected rows come in ascending order, and each removal shifts later rows up by one, so
		/// j already-removed rows are subtracted. For example, selecting rows 1 and 3 of [a,b,c,d]
		/// removes b, then index 2 (d), leaving [a,c]. The same index is applied to inputList,
		/// which relies on both lists having the same order.
		/// </summary>
		[Action ("Tab1RemoveClick:")]
		private void Tab1RemoveClick (Foundation.NSObject sender) {
			try {
				var selectedRows = this.Tab1Table.SelectedRows;
				if (selectedRows.Count == 0) {
					var alert = new NSAlert () {
						AlertStyle = NSAlertStyle.Warning,
						MessageText = "You have not selected any files or folders.",
						Icon = NSImage.ImageNamed (NSImageName.Caution)
					};
					alert.RunModal ();
					return;
				}
				int j = 0;
				foreach (int selectedRow in selectedRows) {
					inputList.RemoveAt (selectedRow - j);
					Tab1DataSourceObj.Tab1TableList.RemoveAt (selectedRow - j);
					j++;
				}
				this.Tab1Table.DataSource = this.Tab1DataSourceObj;
				this.Tab1Table.Delegate = new Tab1TableDelegate (Tab1DataSourceObj);
				this.Tab1Table.ReloadData ();
			} catch (Exception ex) {
				string errorMsg = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + errorMsg + " in VC.Tab1RemoveClick func");
				var alert1 = new NSAlert () {
					AlertStyle = NSAlertStyle.Warning,
					MessageText = errorMsg,
					Icon = NSImage.ImageNamed (NSImageName.Caution)
				};
				alert1.RunModal ();
			}
		}

		/// <summary>
		/// A confirmed "Ok" (return 1000) sets Tab2StopFlag to 1; Cancel leaves it as it was.
		/// </summary>
		[Action ("Tab2StopButtonClick:")]
		private void Tab2StopButtonClick (Foundation.NSObject sender) {
			NSAlert alert = new NSAlert () {
				AlertStyle = NSAlertStyle.Informational,
				InformativeText = "Are you sure, you want to stop ?",
				Icon = NSImage.ImageNamed (NSImageName.Caution),
				MessageText = "Aborted"
			};
			alert.AddButton ("Ok");
			alert.AddButton ("Cancel");
			if (alert.RunModal () == 1000) {
				Tab2StopFlag = 1;
			}
		}

		/// <summary>
		/// On enables every filter control and Off disables every one. A mixed state matches
		/// neither branch and changes nothing.
		/// </summary>
		[Action ("Tab31Check1Click:")]
		private void Tab31Check1Click (Foundation.NSObject sender) {
			var customFilterFlag = Tab31Check1.State;
			if (customFilterFlag == NSCellStateValue.On) {
				Tab31Check1DateRangeCheck.Enabled = true;
				Tab31Check1FromCheck.Enabled = true;
				Tab31Check1FromText.Enabled = true;
				SDate.Enabled = true;
				EDate.Enabled = true;
				SMonth.Enabled = true;
				EMonth.Enabled = true;
				SYear.Enabled = true;
				EYear.Enabled = true;
				Tab31Check1ToCheck.Enabled = true;
				Tab31Check1ToText.Enabled = true;
				Tab31Check1SubCheck.Enabled = true;
				Tab31Check1SubText.Enabled = true;
				Tab31Check1ExEmFolCheck.Enabled = true;
				Tab31Check1ExFolCheck.Enabled = true;
				Tab31Check1ExFolText.Enabled = true;
				Tab31Check1ExAttCheck.Enabled = true;
				Tab31Check1InAttCheck.Enabled = true;
			}
			if (customFilterFlag == NSCellStateValue.Off) {
				Tab31Check1DateRangeCheck.Enabled = false;
				Tab31Check1FromCheck.Enabled = false;
				Tab31Check1FromText.Enabled = false;
				SDate.Enabled = false;
				EDate.Enabled = false;
				SMonth.Enabled = false;
				EMonth.Enabled = false;
				SYear.Enabled = false;
				EYear.Enabled = false;
				Tab31Check1ToCheck.Enabled = false;
				Tab31Check1ToText.Enabled = false;
				Tab31Check1SubCheck.Enabled = false;
				Tab31Check1SubText.Enabled = false;
				Tab31Check1ExEmFolCheck.Enabled = false;
				Tab31Check1ExFolCheck.Enabled = false;
				Tab31Check1ExFolText.Enabled = false;
				Tab31Check1InAttCheck.Enabled = false;
				Tab31Check1ExAttCheck.Enabled = false;
			}
		}

		/// <summary>
		/// Checking exclude-attachments unchecks include-attachments so both can't be on together.
		/// Unchecking one never checks the other.
		/// </summary>
		[Action ("Tab31Check1ExAttClick:")]
		private void Tab31Check1ExAttClick (Foundation.NSObject sender) {
			if (Tab31Check1ExAttCheck.State == NSCellStateValue.On) {
				Tab31Check1InAttCheck.State = NSCellStateValue.Off;
			}
		}

		/// <summary>
		/// This is the mirror of Tab31Check1ExAttClick: checking include clears exclude.
		/// </summary>
		[Action ("Tab31Check1InAttClick:")]
		private void Tab31Check1InAttClick (Foundation.NSObject sender) {
			if (Tab31Check1InAttCheck.State == NSCellStateValue.On) {
				Tab31Check1ExAttCheck.State = NSCellStateValue.Off;
			}
		}
	}
}
