/*
 * Writes contact and calendar items as CSV records through the shared csvWriter, stamps
 * semi-transparent red text on every page of a PDF and then puts the stamped copy under the
 * original file name, and handles several window actions. Each CSV method writes its fields in a
 * fixed column order and ends the record with NextRecord, so the caller is responsible for any
 * header row and for flushing the writer. The outlet properties are bound to the window's
 * controls. BackButtonClick steps the tab view back one page. EMonthClick keeps the end-day list
 * valid for the chosen month and year.
 */
using System;
using Foundation;
using AppKit;
using Aspose.Email.Mapi;

using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Font;
using iText.Kernel.Colors;
using iText.Layout.Element;
using iText.Kernel.Pdf.Extgstate;
using iText.Layout.Properties;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// Writes one contact as a CSV record. Fields are written strictly left to right, and any
		/// column with no data gets a single-space placeholder, so later fields stay aligned with
		/// their columns. Each group of related fields has its own try, and the catch writes one
		/// placeholder for each field in that group.
		/// </summary>
		private string GetCSVString(MapiContact mapiMessageItem, string fileName)
		{
			// Returned unchanged as an empty string; the record itself goes only to csvWriter.
			string gotDetails = string.Empty;
			try
			{
				// Title, first, middle and last name, suffix
				try
				{
					// If NameInfo is null, evaluating this first argument throws before anything
					// is written, so the catch's five placeholders replace the whole name group.
					csvWriter.WriteField(mapiMessageItem.NameInfo.DisplayNamePrefix);
					csvWriter.WriteField(mapiMessageItem.NameInfo.GivenName);
					csvWriter.WriteField(mapiMessageItem.NameInfo.MiddleName);
					csvWriter.WriteField(mapiMessageItem.NameInfo.Surname);
					csvWriter.WriteField(mapiMessageItem.NameInfo.Generation);

				}
				catch
				{
					// One placeholder for each of the five name fields: prefix, given, middle,
					// surname and generation.
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
				}

				try
				{
					//Work Company
					csvWriter.WriteField(mapiMessageItem.ProfessionalInfo.CompanyName);
					//Work department
					csvWriter.WriteField(mapiMessageItem.ProfessionalInfo.DepartmentName);
					//Work Job Title
					csvWriter.WriteField(mapiMessageItem.ProfessionalInfo.Title);
				}
				catch
				{
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
				}

				// Work address Street
				try
				{
					csvWriter.WriteField(mapiMessageItem.PhysicalAddresses.WorkAddress.Street);
				}
				catch
				{
					csvWriter.WriteField(" ");
				}
				// Work address P.O. box
				csvWriter.WriteField(" ");
				// Work address extended
				csvWriter.WriteField(" ");

				// Work address City
				try
				{
					// A null WorkAddress throws here before City is written, so the four
					// placeholders in the catch stand in for City, State, zip and Country.
					csvWriter.WriteField(mapiMessageItem.PhysicalAddresses.WorkAddress.City);
					// Work address State
					csvWriter.WriteField(mapiMessageItem.PhysicalAddresses.WorkAddress.StateOrProvince);
					// Work address zip
					csvWriter.WriteField(mapiMessageItem.PhysicalAddresses.WorkAddress.PostalCode);
					// Work address Country
					csvWriter.WriteField(mapiMessageItem.PhysicalAddresses.WorkAddress.Country);
				}
				catch
				{
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
				}



				// Home address street
				try
				{
					csvWriter.WriteField(mapiMessageItem.PhysicalAddresses.HomeAddress.Street);
				}
				catch
				{
					csvWriter.WriteField(" ");
				}
				// Home address P.O. box
				csvWriter.WriteField(" ");
				// Home address extended
				csvWriter.WriteField(" ");
				// Home address City
				try
				{
					csvWriter.WriteField(mapiMessageItem.PhysicalAddresses.HomeAddress.City);
					// Home address State
					csvWriter.WriteField(mapiMessageItem.PhysicalAddresses.HomeAddress.StateOrProvince);
					// Home address zip
					csvWriter.WriteField(mapiMessageItem.PhysicalAddresses.HomeAddress.PostalCode);
					// Home address Country
					csvWriter.WriteField(mapiMessageItem.PhysicalAddresses.HomeAddress.Country);
				}
				catch
				{
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
				}


				// Other address street
				csvWriter.WriteField(" ");
				// Other address P.O. box
				csvWriter.WriteField(" ");
				// Other address extended
				csvWriter.WriteField(" ");
				// Other address City
				csvWriter.WriteField(" ");
				// Other address State
				csvWriter.WriteField(" ");
				// Other address zip
				csvWriter.WriteField(" ");
				// Other address Country
				csvWriter.WriteField(" ");
				// Unlabelled blank column; removing it would shift every later field one column to
				// the left.
				csvWriter.WriteField(" ");


				// Fax and work phone share one try, so the catch writes two placeholders.
				try
				{
					//Work fax
					csvWriter.WriteField(mapiMessageItem.ElectronicAddresses.BusinessFax.FaxNumber);
					// Work phone
					csvWriter.WriteField(mapiMessageItem.Telephones.BusinessTelephoneNumber);
				}
				catch
				{
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");

				}

				// Work phone 2
				csvWriter.WriteField(" ");
				// Work phone 3
				csvWriter.WriteField(" ");
				// Work mobile phone
				csvWriter.WriteField(" ");
				// Work pager phone
				csvWriter.WriteField(" ");
				// Unlabelled blank column, kept only for alignment with the columns that follow.
				csvWriter.WriteField(" ");
				try
				{
					//Home phone
					csvWriter.WriteField(mapiMessageItem.Telephones.HomeTelephoneNumber);
				}
				catch
				{
					csvWriter.WriteField(" ");
				}
				// Home phone 2
				csvWriter.WriteField(" ");
				// Home phone 3
				csvWriter.WriteField(" ");
				try
				{
					//Mobile phone
					csvWriter.WriteField(mapiMessageItem.Telephones.MobileTelephoneNumber);
				}
				catch
				{
					csvWriter.WriteField(" ");
				}
				// Unlabelled blank column between mobile and other phone.
				csvWriter.WriteField(" ");
				try
				{
					//Other phone
					csvWriter.WriteField(mapiMessageItem.Telephones.OtherTelephoneNumber);
				}
				catch
				{
					csvWriter.WriteField(" ");
				}
				// Other phone 2
				csvWriter.WriteField(" ");
				// Other mobile
				csvWriter.WriteField(" ");
				// Other pager
				csvWriter.WriteField(" ");
				// Callback phone
				csvWriter.WriteField(" ");
				// Car phone
				csvWriter.WriteField(" ");
				// Company main phone
				csvWriter.WriteField(" ");
				// The date is written with its ToString text; a failure while reading it leaves a
				// single-space field.
				try
				{
					// Anniversary
					csvWriter.WriteField(mapiMessageItem.Events.WeddingAnniversary.ToString());
				}
				catch
				{
					csvWriter.WriteField(" ");
				}

				// Assistant phone
				csvWriter.WriteField(" ");
				// Assistant
				csvWriter.WriteField(" ");
				try
				{
					// Birthday
					csvWriter.WriteField(mapiMessageItem.Events.Birthday.ToString());
				}
				catch
				{
					csvWriter.WriteField(" ");
				}
				// Business Address PO Box
				csvWriter.WriteField(" ");
				// Categories
				csvWriter.WriteField(" ");
				// Children
				csvWriter.WriteField(" ");
				// Unlabelled blank column before the e-mail address.
				csvWriter.WriteField(" ");
				try
				{
					//E-mail Address
					csvWriter.WriteField(mapiMessageItem.ElectronicAddresses.Email1.EmailAddress);
				}
				catch
				{
					csvWriter.WriteField(" ");
				}

				// E-mail Type
				csvWriter.WriteField("SMTP");
				// E-mail Display name
				csvWriter.WriteField(" ");
				// E-mail 2 Address
				csvWriter.WriteField(" ");
				// E-mail 2 Type
				csvWriter.WriteField(" ");
				// E-mail 2 Display name
				csvWriter.WriteField(" ");
				// E-mail 3 Address
				csvWriter.WriteField(" ");
				// E-mail 3 Type
				csvWriter.WriteField(" ");
				// E-mail 3 Display name
				csvWriter.WriteField(" ");
				// Gender
				try
				{
					csvWriter.WriteField(mapiMessageItem.PersonalInfo.Gender.ToString());
				}
				catch
				{
					csvWriter.WriteField(" ");
				}

				// Government ID Number
				csvWriter.WriteField(" ");
				// Hobby
				csvWriter.WriteField(" ");
				// Initials
				csvWriter.WriteField(" ");
				// Internet Free Busy
				csvWriter.WriteField(" ");
				// Keywords
				csvWriter.WriteField(" ");
				// Mileage
				csvWriter.WriteField(" ");
				// Notes
				csvWriter.WriteField(" ");
				// Office Location
				csvWriter.WriteField(" ");
				// Organizational ID Number
				csvWriter.WriteField(" ");
				// Unlabelled blank column just before the three notes columns.
				csvWriter.WriteField(" ");

				// Notes always take exactly three columns. Example with 70000 characters: the loop
				// writes 31000, then 31000, leaving 8000, which is written as the third field.
				// With 100000 characters, three 31000 chunks are written and the last 7000
				// characters are dropped. A null Notes value throws on Length and goes to the
				// catch.
				try
				{
					//Notes, split into at most three fields of 31000 characters
					string strPersonalInfoNotesFile = mapiMessageItem.PersonalInfo.Notes;

					string strDataChk = strPersonalInfoNotesFile;
					int strDataLen = strPersonalInfoNotesFile.Length;
					int strCountField = 0;
					// Notes of 31000 characters or fewer skip the loop and fill only one column.
					if(strDataLen > 31000)
					{
						while(strDataLen > 31000)
						{
							// Stops after three chunks, so any text beyond 93000 characters is not
							// written.
							if (strCountField > 2)
							{
								break;
							}
							string data = strDataChk.Substring(0, 31000);
							csvWriter.WriteField(data);
							strCountField++;
							// Remove is applied to strPersonalInfoNotesFile, which is set equal to
							// strDataChk at the end of each pass, so each pass cuts the next 31000
							// characters.
							strDataChk = strPersonalInfoNotesFile.Remove(0, 31000);
							strDataLen = strDataChk.Length;
							strPersonalInfoNotesFile = strDataChk;
						}
						strPersonalInfoNotesFile = strDataChk;
						// After the loop the remainder is at most 31000 characters, unless the
						// loop broke early. It is written only if a column is still free.
						if(strCountField < 3)
						{
							csvWriter.WriteField(strPersonalInfoNotesFile);
							strCountField++;
						}
					}
					else
					{
						csvWriter.WriteField(strPersonalInfoNotesFile);
						strCountField++;
					}
					// Pads to three notes columns: one written field needs two blanks, two written
					// fields need one.
					if (strCountField == 1)
					{
						csvWriter.WriteField(" ");
						csvWriter.WriteField(" ");
					}
					if (strCountField == 2)
					{
						csvWriter.WriteField(" ");
					}
				}
				catch
				{
					// Notes that cannot be read still take their three columns.
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
					csvWriter.WriteField(" ");
				}

			}
			catch
			{
				// Nothing to do here
			}

			// Runs even after the outer catch, so every call ends exactly one record, even when it
			// is incomplete.
			csvWriter.NextRecord();
			return gotDetails;
		}


		/// <summary>
		///  This function writes the details of the passed Calendar as a CSV record
		///  </summary>

		private string GetCalendarCSVString(MapiCalendar mapiMessageItem)
		{
			// Stays empty; the record is written only through csvWriter.
			string gotDetails = string.Empty;

			try
			{
				// Column order is Subject, Start, End, All-Day, Reminder, Reminder time, two
				// blanks, Billing, Category, Location, Mileage.
				try
				{ // Subject
					csvWriter.WriteField(mapiMessageItem.Subject);
				}
				catch
				{ // Empty field for Subject
					csvWriter.WriteField(" ");
				}

				try
				{ // Start date
					// Converted to DateTime and formatted with ToString, which follows the current
					// culture's date and time format.
					DateTime sdate = Convert.ToDateTime(mapiMessageItem.StartDate);
					csvWriter.WriteField(sdate.ToString());
				}
				catch
				{ // Empty field for Start Date
					csvWriter.WriteField(" ");
				}

				try
				{ // End date
					DateTime edate = Convert.ToDateTime(mapiMessageItem.EndDate);
					csvWriter.WriteField(edate.ToString());
				}
				catch
				{ // Empty field for End Date
					csvWriter.WriteField(" ");
				}

				try
				{ // All-Day
					// Written with bool.ToString, so the column holds "True" or "False".
					bool allday = mapiMessageItem.IsAllDay;
					csvWriter.WriteField(allday.ToString());
				}
				catch
				{ // Empty field for All-Day
					csvWriter.WriteField(" ");
				}

				try
				{ // Reminder
					// The reminder flag is written as ON or OFF rather than as a boolean.
					if (mapiMessageItem.ReminderSet)
					{
						csvWriter.WriteField("ON"); // Enable field
					}
					else
					{
						csvWriter.WriteField("OFF"); // Disable field
					}
				}
				catch
				{ // Empty field for Reminder
					csvWriter.WriteField(" ");
				}

				try
				{ // Reminder Date/Time
					string reminderAlarm = mapiMessageItem.ReminderFileParameter;
					csvWriter.WriteField(reminderAlarm);
				}
				catch
				{ // Empty field for Reminder Date/Time
					csvWriter.WriteField(" ");
				}

				// Two blank columns between the reminder time and Billing.
				csvWriter.WriteField(" ");
				csvWriter.WriteField(" ");

				try
				{ // Billing
					string Billing_Iscs = mapiMessageItem.Billing;
					csvWriter.WriteField(Billing_Iscs);
				}
				catch
				{ // Empty field for Billing
					csvWriter.WriteField(" ");
				}
				try
				{ // Category
					string[] Category_Iscs = mapiMessageItem.Categories;
					// Only the first category is written; a null or empty array throws and leaves
					// a blank field.
					csvWriter.WriteField(Category_Iscs[0]);
				}
				catch
				{ // Empty field for Category
					csvWriter.WriteField(" ");
				}


				try
				{ // Location
					string Location_Iscs = mapiMessageItem.Location;
					csvWriter.WriteField(Location_Iscs);

				}
				catch
				{ // Empty field for Location
					csvWriter.WriteField(" ");
				}


				try
				{ // Mileage
					string Mileage_Iscs = mapiMessageItem.Mileage;
					csvWriter.WriteField(Mileage_Iscs);
				}
				catch
				{ // Empty field for Mileage
					csvWriter.WriteField(" ");
				}

			}
			catch
			{
				// nothing to do here
			}

			// Ends the record whether or not any field failed.
			csvWriter.NextRecord();
			return gotDetails;
		}

		/// <summary>
		/// Stamps text on every page into a copy whose name ends in "1.pdf", deletes the original,
		/// and moves the copy to the original path. strFile must be at least four characters long,
		/// or Remove throws before any file is touched.
		/// </summary>
		protected void WaterMarkPdf(string strFile)
		{
			// Drops the last four characters, the ".pdf" extension, then appends "1.pdf": "a.pdf"
			// becomes "a1.pdf".
			string pdfNewName = strFile.Remove(strFile.Length - 4);
			pdfNewName = pdfNewName + "1.pdf";
			// The reader and the writer use different paths because iText writes a new file while
			// it reads the source.
			PdfDocument doc = new PdfDocument(new PdfReader(strFile), new PdfWriter(pdfNewName));
			PdfCanvas canvas = new PdfCanvas(doc.GetFirstPage().NewContentStreamBefore(), new PdfResources(), doc);
			// One Helvetica font object is created before the loop and reused on every page.
			PdfFont fontHelvetica = PdfFontFactory.CreateFont(iText.IO.Font.FontProgramFactory.CreateFont("Helvetica"));
			int n = doc.GetNumberOfPages();
			// iText numbers pages from 1, so the loop runs from 1 up to n inclusive.
			for (int i = 1; i <= n; i++)
			{
				// A canvas built from the page adds content after the page's existing drawing, so
				// the text appears on top of it.
				PdfCanvas over = new PdfCanvas(doc.GetPage(i));
				over.SetFillColor(ColorConstants.RED);
				Paragraph p = new Paragraph("www.talsatix.com").SetFont(fontHelvetica).SetFontSize(30);
				// SaveState and RestoreState keep the 50% fill opacity and red fill limited to
				// this text.
				over.SaveState();
				PdfExtGState gs1 = new PdfExtGState();
				gs1.SetFillOpacity(0.5f);
				over.SetExtGState(gs1);
				// Places the paragraph at x 297, y 450 in PDF points from the lower-left corner,
				// centred horizontally with its top at y, with no rotation, laid out against the
				// default page size.
				new iText.Layout.Canvas(over, doc.GetDefaultPageSize()).ShowTextAligned(p, 297, 450, 1, TextAlignment.CENTER, VerticalAlignment.TOP, 0);
				over.RestoreState();
			}
			// Close flushes the new file and releases both files, which must happen before they
			// are deleted or moved.
			doc.Close();
			// Deleting the original first frees its name, so Move can put the stamped copy there.
			System.IO.File.Delete(strFile);
			System.IO.File.Move(pdfNewName, strFile);
			System.IO.File.Delete(pdfNewName);
		}

		#region "Outlets"

		/// <summary>
		/// Outlets are set when the view loads from its interface file; the actions below depend on
		/// them being set.
		/// </summary>
		[Outlet]
		NSButton ActLic { get; set; }

		[Outlet]
		NSButton BackButton { get; set; }

		[Outlet]
		NSButton bSplitIcs { get; set; }

		[Outlet]
		NSButton CheckPST1 { get; set; }

		[Outlet]
		NSButton CheckPst2 { get; set; }

		[Outlet]
		NSPopUpButton CheckPST3 { get; set; }

		[Outlet]
		NSComboBox ComboExportType { get; set; }

		[Outlet]
		NSComboBox ComboNameCon { get; set; }

		[Outlet]
		NSTextField DestPathField { get; set; }

		[Outlet]
		NSPopUpButton EDate { get; set; }

		[Outlet]
		NSPopUpButton EMonth { get; set; }

		[Outlet]
		NSPopUpButton EYear { get; set; }

		[Outlet]
		NSProgressIndicator FirstProgressBar { get; set; }

		[Outlet]
		NSPopUpButton IcsSplitPopup { get; set; }

		[Outlet]
		NSButton NextButton { get; set; }

		[Outlet]
		NSPopUpButtonCell PopupCellExportType { get; set; }

		[Outlet]
		NSPopUpButton PopupExportType { get; set; }

		[Outlet]
		NSPopUpButton PopupNameCon { get; set; }

		[Outlet]
		NSTextField ProdNameLabelText1 { get; set; }

		[Outlet]
		NSTextField ProdNameLabelText2 { get; set; }

		[Outlet]
		NSPopUpButton SDate { get; set; }

		[Outlet]
		NSPopUpButton SMonth { get; set; }

		[Outlet]
		NSButton StopButton { get; set; }

		[Outlet]
		NSPopUpButton SYear { get; set; }

		[Outlet]
		NSTabViewItem Tab1 { get; set; }

		[Outlet]
		NSButton Tab1AddFiles { get; set; }

		[Outlet]
		NSButton Tab1AddFolder { get; set; }

		[Outlet]
		NSProgressIndicator Tab1BusyCursor { get; set; }

		[Outlet]
		NSButton Tab1Remove { get; set; }

		[Outlet]
		NSButton Tab1RemoveAll { get; set; }

		[Outlet]
		NSTableView Tab1Table { get; set; }

		[Outlet]
		NSTableColumn Tab1TableColumn1 { get; set; }

		[Outlet]
		NSTabViewItem Tab2 { get; set; }

		[Outlet]
		NSOutlineView Tab2OutlineView { get; set; }

		[Outlet]
		NSButton Tab2StopButton { get; set; }

		[Outlet]
		NSOutlineView Tab2Table { get; set; }

		[Outlet]
		NSTableColumn Tab2TableColumn1 { get; set; }

		[Outlet]
		NSProgressIndicator Tab2WaitCursor { get; set; }

		[Outlet]
		NSTextField Tab2WaitMessage { get; set; }

		[Outlet]
		NSTextField Tab2WaitMessage2 { get; set; }

		[Outlet]
		NSTabViewItem Tab3 { get; set; }

		[Outlet]
		NSTabViewItem Tab31 { get; set; }

		[Outlet]
		NSButton Tab31Check1 { get; set; }

		[Outlet]
		NSButton Tab31Check1DateRangeCheck { get; set; }

		[Outlet]
		NSButton Tab31Check1ExAttCheck { get; set; }

		[Outlet]
		NSButton Tab31Check1ExEmFolCheck { get; set; }

		[Outlet]
		NSButton Tab31Check1ExFolCheck { get; set; }

		[Outlet]
		NSTextField Tab31Check1ExFolText { get; set; }

		[Outlet]
		NSButton Tab31Check1FromCheck { get; set; }

		[Outlet]
		NSTextField Tab31Check1FromText { get; set; }

		[Outlet]
		NSButton Tab31Check1InAttCheck { get; set; }

		[Outlet]
		NSButton Tab31Check1SubCheck { get; set; }

		[Outlet]
		NSTextField Tab31Check1SubText { get; set; }

		[Outlet]
		NSButton Tab31Check1ToCheck { get; set; }

		[Outlet]
		NSTextField Tab31Check1ToText { get; set; }

		[Outlet]
		NSBox Tab3Box2 { get; set; }

		[Outlet]
		NSButton Tab3Box2DestBrowseButton { get; set; }

		[Outlet]
		NSTextField Tab3Box2DestEdit { get; set; }

		[Outlet]
		NSTextField Tab3Box2DestText { get; set; }

		[Outlet]
		NSButton Tab3Box2THelp { get; set; }

		[Outlet]
		NSBox Tab3Box3 { get; set; }

		[Outlet]
		NSPopUpButton Tab3Box3C2 { get; set; }

		[Outlet]
		NSTextField Tab3Box3Text { get; set; }

		[Outlet]
		NSBox Tab3Box4 { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditEmail { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditHost { get; set; }

		[Outlet]
		NSSecureTextField Tab3Box4EditPassword { get; set; }

		[Outlet]
		NSTextField Tab3Box4EditPort { get; set; }

		[Outlet]
		NSTextField Tab3Box4TeaxPass { get; set; }

		[Outlet]
		NSTextField Tab3Box4Text { get; set; }

		[Outlet]
		NSTextField Tab3Box4TextEmail { get; set; }

		[Outlet]
		NSTextField Tab3Box4TextHost { get; set; }

		[Outlet]
		NSTextField Tab3Box4TextPort { get; set; }

		[Outlet]
		NSButton Tab3DefaultFolder { get; set; }

		[Outlet]
		NSButton Tab3SingleVCF { get; set; }

		[Outlet]
		NSTabViewItem Tab4 { get; set; }

		[Outlet]
		NSTextField Tab4FileCount { get; set; }

		[Outlet]
		NSTextField Tab4FileCountStatusText { get; set; }

		[Outlet]
		NSTextField Tab4FolderCountStatusText { get; set; }

		[Outlet]
		NSTextField Tab4ItemCountStatusText { get; set; }

		[Outlet]
		NSProgressIndicator Tab4ProgressBar { get; set; }

		[Outlet]
		NSTextField Tab4StatusText { get; set; }

		[Outlet]
		NSTextField Tab4StatusText2 { get; set; }

		[Outlet]
		NSTextField Tab4StatusText3 { get; set; }

		[Outlet]
		NSTableView Tab4Table { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn1 { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn2 { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn3 { get; set; }

		[Outlet]
		NSTableColumn Tab4TableColumn4 { get; set; }

		[Outlet]
		NSTabView TabView { get; set; }

		#endregion

		#region "Functions"

		[Action("AboutUsButtonClick:")]
		void AboutUsButtonClick(NSObject sender)
		{			
		}

		/// <summary>
		/// Moves back one step in the tab sequence. Each check is independent and returns after a
		/// match, so only one transition runs per click. Any exception is logged with its own code,
		/// shown in an alert, and ends the handler.
		/// </summary>
		[Action("BackButtonClick:")]
		void BackButtonClick(NSObject sender)
		{
			/////// Tab 2 to Tab 1/////
			try
			{
				// check whether tab is second
				if (TabView.Selected == Tab2)
				{
					// Tab2 goes back to the first tab. The back and stop buttons are hidden there.
					NSTabViewItem nextItem = TabView.Item(0); //set the index of selected tab
					TabView.Select(nextItem); //switch the tab to selected tab
					BackButton.Enabled = false;
					BackButton.Hidden = true;
					StopButton.Hidden = true;
					NextButton.Enabled = true;
					NextButton.Hidden = false;
					NextButton.Title = "Next";
					Tab2StopButton.Enabled = true;
					// Clears the stop flag and the loaded node tree, so the tree is rebuilt when
					// the user moves forward again.
					Tab2StopFlag = 0;
					nodeTree.NodeList.Clear();
					Tab2OutlineView.ReloadData();
					return;
				}
			}
			catch (Exception ex)
			{
				// The full exception text is both logged and shown; the suffix identifies which
				// transition failed.
				string msg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + msg + " in VC.BBC01");
				var alert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = msg
				};
				alert.RunModal();
				return;
			}
			///// Tab 3 to Tab 2/////
			try
			{
				// check whether tab is third
				if (TabView.Selected == Tab3)
				{
					// Tab3 goes back to index 1, which is Tab2.
					NSTabViewItem nextItem = TabView.Item(1); //set the index of selected tab
					TabView.Select(nextItem); //switch the tab to selected tab
					BackButton.Enabled = true;
					BackButton.Hidden = false;
					StopButton.Hidden = true;
					NextButton.Enabled = true;
					NextButton.Hidden = false;
					NextButton.Title = "Next";
					return;
				}
			}
			catch (Exception nexe)
			{
				string msg = string.Format("{0} exception caught", nexe);
				Log.WriteErrorLog(" " + msg + " in VC.BBC02");
				var alert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = msg
				};
				alert.RunModal();
				return;
			}
			///// Email to Tab 3/////
			try
			{
				// check whether tab is fourth
				if (TabView.Selected == Tab31)
				{
					// Tab31 goes back to index 2, which is Tab3.
					NSTabViewItem nextItem = TabView.Item(2); //set the index of selected tab
					TabView.Select(nextItem); //switch the tab to selected tab
					BackButton.Enabled = true;
					BackButton.Hidden = false;
					StopButton.Hidden = true;
					NextButton.Enabled = true;
					NextButton.Hidden = false;
					NextButton.Title = "Next";
					return;
				}
			}
			catch (Exception exe)
			{
				string msg = string.Format("{0} exception caught", exe);
				Log.WriteErrorLog(" " + msg + " in VC.BBC03");
				var alert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = msg
				};
				alert.RunModal();
				return;
			}
			////// Forth tab////

			try
			{
				// check whether tab is fifth
				if (TabView.Selected == Tab4)
				{
					// Tab4 goes back to index 3, where Next is relabelled "Export" because that
					// tab starts the export.
					NSTabViewItem nextItem = TabView.Item(3); //set the index of selected tab
					TabView.Select(nextItem); //switch the tab to selected tab
					NextButton.Title = "Export";
					BackButton.Enabled = true;
					BackButton.Hidden = false;
					StopButton.Hidden = true;
					StopButton.Title = "Stop";
					NextButton.Enabled = true;
					NextButton.Hidden = false;
				}
			}
			catch (Exception e)
			{
				string msg = string.Format("{0} exception caught", e);
				Log.WriteErrorLog(" " + msg + " in VC.BBC04");
				var alert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed(NSImageName.Caution),
					MessageText = msg
				};
				alert.RunModal();
			}
		}

		[Action("BrowseButtonClick:")]
		void BrowseButtonClick(NSObject sender)
		{
			// Lets the user pick one folder as the export destination; files cannot be chosen.
			try
			{
				var openPanel = NSOpenPanel.OpenPanel;
				openPanel.CanChooseFiles = false;
				openPanel.AllowsMultipleSelection = false;
				openPanel.CanChooseDirectories = true;
				// A result of 1 means the user confirmed; cancelling leaves the previous
				// destination unchanged.
				if (openPanel.RunModal() == 1)
				{
					var url = openPanel.Url;
					var destFolder = url.Path;
					DestPathField.StringValue = destFolder;
					// Kept in sync with the text field, because the export reads the destination
					// from strDestFilePathTab3.
					strDestFilePathTab3 = destFolder;
				}
			}
			catch (Exception ex)
			{
				string msg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + msg + " in BrowseButtonClick func");
				var alert = new NSAlert()
				{
					AlertStyle = NSAlertStyle.Warning,
					MessageText = "Error003: Error occured during destination folder selection. " + msg + " Desktop has been set as a destination folder.",
					Icon = NSImage.ImageNamed(NSImageName.Caution)
				};
				alert.RunModal();
				// On failure both the field and the stored path fall back to the Desktop, as the
				// alert tells the user.
				DestPathField.StringValue = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				strDestFilePathTab3 = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			}
		}

		[Action("BuyButtonClick:")]
		void BuyButtonClick(NSObject sender)
		{
			try
			{
				// UseShellExecute hands the URL to the system, which opens it in the default
				// browser. Failures are only logged.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Constants.BUYURL) { UseShellExecute = true }); //open the url in a browser
			}
			catch (Exception ex)
			{
				string msg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + msg + " in VC.BuyBottonClick func");
			}
		}

		/// <summary>
		/// Limits the end day list to 29 days in February of a leap year and to 28 days
		/// in February of other years, and restores days 29 to 31 for the other months.
		/// </summary>
		/// <param name="sender"></param>
		[Action("EMonthClick:")]
		void EMonthClick(NSObject sender)
		{
			if (EMonth.SelectedItem.Title == "Feb")
			{
				int isLeap = int.Parse(EYear.SelectedItem.Title);
				// Gregorian rule: 2024 is a leap year (divisible by 4, not by 100); 1900 is not
				// (divisible by 100, not by 400); 2000 is (divisible by 400).
				if ((isLeap % 4 == 0 && isLeap % 100 != 0) || (isLeap % 400 == 0))
				{
					if (int.Parse(EDate.SelectedItem.Title) > 29)
					{
						// Moves a selection past day 29 to index 28, which is day 29 when the list
						// starts at 1, before days 30 and 31 are removed.
						EDate.SelectItem(28);
					}
					try { EDate.RemoveItem("30"); } catch { }
					try { EDate.RemoveItem("31"); } catch { }

				}
				else
				{
					if (int.Parse(EDate.SelectedItem.Title) > 28)
					{
						// Non-leap February: a selection past day 28 moves to index 27, which is
						// day 28.
						EDate.SelectItem(27);
					}
					try { EDate.RemoveItem("29"); } catch { }
					try { EDate.RemoveItem("30"); } catch { }
					try { EDate.RemoveItem("31"); } catch { }
				}
			}
			else
			{
				// Saves the selected index before the days are added back. The list is then
				// reselected by that index, so the chosen day stays selected.
				var dindex = EDate.IndexOfSelectedItem;
				try { EDate.AddItem("29"); } catch { }
				try { EDate.AddItem("30"); } catch { }
				try { EDate.AddItem("31"); } catch { }
				EDate.SelectItem(dindex);
			}
		}
		#endregion
	}
}
