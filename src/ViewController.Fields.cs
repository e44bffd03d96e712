using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		#region Fields
		// Inputs: inputList holds each added path (folders with a "_D" suffix); the scan fills the
		// index-aligned inputOSTFilesList ("0"/"1" + path), inputListFinRoot and TotFolderCountList.
		List<string> inputList = new List<string> ();
		List<string> inputOSTFilesList = new List<string> ();
		List<string> inputListFinRoot = new List<string> ();
		List<string> inputListFin = new List<string> ();
		List<string> inputListFinCount = new List<string> ();
		List<string> ExcludeFolderList = new List<string> ();
		List<string> ExportedStatusList = new List<string> ();
		List<int> TotFolderCountList = new List<int> ();
		List<int> TotFilesCountList = new List<int> ();
		List<int> TotEmailCountList = new List<int> ();
		List<int> TotContactCountList = new List<int> ();
		List<int> TotCalendarCountList = new List<int> ();
		List<int> TotOtherCountList = new List<int> ();
		List<int> TotExportedCountList = new List<int> ();

		Node nodeTree = new Node { Name = "Root", FullName = "Root" };
		Tab1TableDataSource Tab1DataSourceObj = new Tab1TableDataSource ();
		Tab4TableDataSource Tab4DataSourceObj = new Tab4TableDataSource ();

		// Licence: "1" is the trial until a genuine config entry says otherwise.
		string strProductType = "1";
		string CONFIGFILEPATH = Environment.GetFolderPath (Environment.SpecialFolder.UserProfile) + "/Library/Application Support/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR;
		string CONFIGFILENAMEWITHPATH;

		// Filters, set by GetTab3Filters.
		bool bMessageFilter, bExFolFilter, bExAttFilter, bInAttFilter;

		// Export options and state.
		int iExportType, SelectedNamingCon, splitIcsValue;
		bool bSelectedChcekBox1Val, bDefaultFolder, bSplitICSFlag, singleVCFFlag, StopFlag, SkipFile;
		string strDestFilePath, strDestFilePathForDisplay, strDestFilePathTab3;
		string strICSFileName, strPrevPath = "";
		string emlFilePath = Path.GetTempPath () + "TalsaTix/eml/upload.eml";
		string TBProfilePath;
		int NoTBBaseFolderFlag, TBInstallFlag, Tab2StopFlag;
		string Tab2StatusUpdateStr = "";
		string strExpString = "";

		// Online targets.
		string IMAPEmail, IMAPPass, IMAPHost, IMAPPort = "993";
		int iIMAPLoginType, iIMAPFolderCount, IMAPAppendAlertReturnFlag;
		string strDelimeter, strIMAPFolder, strIMAPFolderRoot;
		Aspose.Email.Clients.Imap.ImapClient imapClient;
		MailKit.Net.Imap.ImapClient imapClientMK;
		MailKit.IMailFolder folderMK, folderMKRoot;

		// Writers shared by the export helpers.
		NReco.Csv.CsvWriter csvWriter;
		StreamWriter streamWr;
		Aspose.Email.Storage.Pst.FolderInfo folderInfo_WriteBkp;

		// Progress and counts.
		int ProgressValue, IntermediateProgressValue, IntermediateProgress, FileProgress;
		int iFileCount, iFileCountForDispaly, iCurFoldersCountInOST;
		int iTotMailConverted, iTotContactConverted, iTotCalendarConverted;
		int iTotEmailInSourceFile, iTotContactInSourceFile, iTotCalendarInSourceFile;
		string Tab4FileStatusUpdateStr = "", Tab4FilesCountStatusUpdateStr = "", Tab4FolderStatusUpdateStr = "", Tab4FolderCountStatusUpdateStr = "";
		string Tab4ItemStatusUpdateStr = "", Tab4ItemCountStatusUpdateStr = "";
		string Tab4ContactStatusUpdateStr = "", Tab4CalendarStatusUpdateStr = "", Tab4EmailStatusUpdateStr = "";
		#endregion

		public ViewController (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Binds the tables and lays out Tab3 and Tab31 for the default type, as the handlers do
		/// when the user changes them.
		/// </summary>
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			CONFIGFILENAMEWITHPATH = CONFIGFILEPATH + "/" + Constants.CONFIGFILE;
			Tab1Table.DataSource = Tab1DataSourceObj;
			Tab1Table.Delegate = new Tab1TableDelegate (Tab1DataSourceObj);
			Tab2OutlineView.DataSource = new Tab2TableDataSource (nodeTree);
			Tab2OutlineView.Delegate = new Tab2OutlineDelegate ();
			PopupExportTypeClick (null);
			Tab31Check1Click (null);
			SplitIcsClick (null);
		}

		/// <summary>
		/// The licence check at start: a missing config file is reported and offers ActLic; the
		/// product type is then read as the licence dialog's callback reads it.
		/// </summary>
		public override void ViewWillAppear ()
		{
			base.ViewWillAppear ();
			CheckProductType ();
			ReadProductType ();
		}

		/// <summary>True when the path (a folder with its "_D" suffix) is already an input.</summary>
		public bool FindFileInInputList (string name)
		{
			return inputList.Contains (name);
		}

		public void SetWindowTitle (string title)
		{
			if (View.Window != null)
				View.Window.Title = title;
		}

		/// <summary>
		/// The Local Folders mail folder of Thunderbird's default profile, named in profiles.ini in
		/// the user's Library/Thunderbird folder, or "Not Found".
		/// </summary>
		public string FindThunderbirdPath ()
		{
			try {
				string tbDir = Environment.GetFolderPath (Environment.SpecialFolder.UserProfile) + "/Library/Thunderbird";
				string profilePath = null, defaultPath = null;
				bool relative = true, isDefault = false;
				foreach (string raw in File.ReadAllLines (tbDir + "/profiles.ini").Append ("[end]")) {
					string line = raw.Trim ();
					if (line.StartsWith ("[")) {
						if (profilePath != null && (isDefault || defaultPath == null))
							defaultPath = relative ? tbDir + "/" + profilePath : profilePath;
						profilePath = null;
						relative = true;
						isDefault = false;
					} else if (line.StartsWith ("Path="))
						profilePath = line.Substring (5);
					else if (line.StartsWith ("IsRelative="))
						relative = line.Substring (11) != "0";
					else if (line == "Default=1")
						isDefault = true;
				}
				string local = defaultPath + "/Mail/Local Folders";
				if (defaultPath != null && Directory.Exists (local))
					return local;
			} catch (Exception ex) {
				string strEx = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strEx + " in VC.FindThunderbirdPath func");
			}
			return "Not Found";
		}
	}
}
