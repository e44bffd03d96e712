/*
 * Drives an About dialog whose controller fills its labels from the static Constants values and
 * opens web links through the shell when its buttons fire actions. AwakeFromNib runs first and
 * only recolours the product label by the global mode flag. ViewWillAppear then sets the texts and
 * hides the window's zoom button. The presenting controller stores itself in Presentor so that OK
 * can dismiss the dialog. Constants is a shared bag of mutable static settings, client handles and
 * export-type codes that any code may read or change.
 */
using System;
using System.Diagnostics;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	[Register ("AboutUsDlg")]
	public class AboutUsDlg : NSViewController
	{
		#region Constructors
		NSViewController _presentor;
		/// <summary>
		/// Set by the code that presents the dialog; OkButtonClick dismisses through it, so it must
		/// be assigned before OK is clicked.
		/// </summary>
		public NSViewController Presentor {
			get { return _presentor; }
			set { _presentor = value; }
		}

		/// <summary>
		/// Called by the runtime when the controller is created from its storyboard or nib; the
		/// handle wraps the native object.
		/// </summary>
		public AboutUsDlg (IntPtr handle) : base (handle)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			try
			{
				// Mode 2 makes the product label white, and any other value keeps the colour set
				// in the nib. Errors are logged rather than thrown, so the dialog still loads.
				if (Constants.iBKModeG == 2)
				{
					ProdNameLabelText.TextColor = NSColor.White;
				}
			}
			catch (Exception ex )
			{
				string msg = String.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" "+msg+" in VC.AFN0102");
			}
		}

		public override void ViewWillAppear()
		{
			base.ViewWillAppear ();
			try
			{
				ProdNameLabelText.StringValue = Constants.PRODUCTNAMEFORIMAGE1;
				// Relies on the view already being in a window. If this throws, the catch below
				// skips every text assignment that follows.
				View.Window.StandardWindowButton (NSWindowButton.ZoomButton).Hidden = true;
				// The demo name is the default. strProdTypeG "2" selects the standard name and "3"
				// the pro name. Any other value, such as "4" or an empty string, keeps the demo
				// name.
				string strPrdoName = Constants.PRODUCTNAMEDEMO;

				if(Constants.strProdTypeG == "1")
				{
					strPrdoName = Constants.PRODUCTNAMEDEMO;
				}

				if(Constants.strProdTypeG == "2")
				{
					strPrdoName = Constants.STANDARD_PRODUCTNAME;
				}

				if(Constants.strProdTypeG == "3")
				{
					strPrdoName = Constants.PRO_PRODUCTNAME;
				}

				Text1.StringValue = strPrdoName;
				Text2.StringValue = Constants.ABOUTUS_TEXT2;
			}
			catch
			{

			}
		}

		public override void ViewWillDisappear ()
		{
			base.ViewWillDisappear ();
		}
		#endregion

		#region Outlets
		[Outlet]
		NSTextField ProdNameLabelText { get; set; }

		[Outlet]
		NSTextField Text1 { get; set; }

		[Outlet]
		NSTextField Text2 { get; set; }

		[Outlet]
		NSTextField Text3 { get; set; }
		#endregion

		/// <summary>
		/// Each link action hands its URL to the shell with UseShellExecute, so the system's
		/// default handler opens it. Failures are written to the error log, not thrown.
		/// </summary>
		[Action ("AboutBoxURL1:")]
		void AboutBoxURL1(NSObject sender)
		{
			try
			{
				Process.Start (new ProcessStartInfo (Constants.WEBSITE) { UseShellExecute = true });
			}
			catch(Exception er)
			{
				string msg = String.Format ("{0} exception caught", er);
				Log.WriteErrorLog (" "+msg+" in AUD.001 func");
			}
		}
		[Action ("AboutBoxURL2:")]
		void AboutBoxURL2(NSObject sender)
		{
			try
			{
				Process.Start (new ProcessStartInfo (Constants.SUPPORTURL) { UseShellExecute = true });
			}
			catch(Exception er)
			{
				string msg = String.Format ("{0} exception caught", er);
				Log.WriteErrorLog (" "+msg+" in AUD.001 func");
			}
		}
		[Action ("AboutBoxURL3:")]
		void AboutBoxURL3(NSObject sender)
		{
			try
			{
				Process.Start (new ProcessStartInfo (Constants.BUYURL) { UseShellExecute = true });
			}
			catch(Exception er)
			{
				string msg = String.Format ("{0} exception caught", er);
				Log.WriteErrorLog (" "+msg+" in AUD.001 func");
			}
		}
		/// <summary>
		/// Has no catch, so Presentor must be set when this runs.
		/// </summary>
		[Action ("OkButtonClick:")]
		void OkButtonClick(NSObject sender)
		{
			Presentor.DismissViewController (this);
		}

		/// <summary>
		/// Disposes each outlet's native wrapper and clears the reference. The null checks make a
		/// second call do nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (ProdNameLabelText != null) {
				ProdNameLabelText.Dispose ();
				ProdNameLabelText = null;
			}

			if (Text1 != null) {
				Text1.Dispose ();
				Text1 = null;
			}

			if (Text2 != null) {
				Text2.Dispose ();
				Text2 = null;
			}

			if (Text3 != null) {
				Text3.Dispose ();
				Text3 = null;
			}
		}
	}
	/// <summary>
	/// Every field is static, so an assignment changes the value for every reader. Only the
	/// export-type and login-type codes are const.
	/// </summary>
	public class Constants
	{
		public Constants ()
		{
		}
		public static string ENC_DEC_KEY = "YOUR_ENC_DEC_KEY";
		public static string PRODUCTROOTDIR = "TalsaTix";
		public static string PRODUCTNAME = "TalsaTix PST Converter v25.12.1";
		public static string PRODUCTNAMEDEMO = "TalsaTix PST Converter v25.12.1 (Demo)";
		public static string PRODUCTNAMEDIR = "PSTConverter";
		public static string PRODUCTNAMEFORIMAGE1 = "TalsaTix PST Converter";
		public static string PRODUCTNAMEFORIMAGE2 = "CONVERTS PST AND OST FILES";
		public static string FILEEXT = "pst";
		public static string CONFIGFILE = "Config.plist";
		public static int HASHCODE1 = 679;
		public static int HASHCODE2 = 680;

		/// <summary>
		/// Mode flag read by AwakeFromNib; only the value 2 changes the label colour.
		/// </summary>
		public static int iBKModeG = 1;

		/// <summary>
		/// Kept as a string and compared with "1", "2" and "3" in ViewWillAppear to choose the
		/// product name shown.
		/// </summary>
		public static string strProdTypeG = "1";
		public static string STANDARD_PRODUCTNAME = "TalsaTix PST Converter v25.12.1 (Standard)";
		public static string PRO_PRODUCTNAME = "TalsaTix PST Converter v25.12.1 (PRO)";
		public static string WEBSITE = "https://www.talsatix.example";
		public static string HELPURL = "https://www.talsatix.example/pst/converter/";
		public static string SUPPORTURL = "https://www.talsatix.example/support.html";
		public static string BUYURL = "https://www.talsatix.example/pst/converter/";
		public static string ABOUTUS_VERSION = "TalsaTix PST Converter Version 25.12.1";
		public static string ABOUTUS_COPYRIGHT = "Copyright (C) 2025 TalsaTix";
		public static string ABOUTUS_TEXT2 = "Copyright 2025 TalsaTix";
		public static string ABOUTUS_TEXT3 = "";
		public static string SECURITY_KEY ="YOUR_SECURITY_KEY";
		public static string TAB3_TB_HELP_TEXT = "Thunderbird is not installed on this system. Converted messages will be stored in your selected destination path. Please select the desired destination.";

		//IMAP Configurations
		public static string GMAIL_HOST = "imap.gmail.com";
		public static string GMAIL_DOMAIN = "@gmail.com";
		public static string GMAIL_PORT = "993";

		public static string YAHOO_HOST = "imap.mail.yahoo.com";
		public static string YAHOO_DOMAIN = "@yahoo.com";
		public static string YAHOO_PORT = "993";

		public static string OUTLOOK_HOST = "outlook.office365.com";
		public static string OUTLOOK_DOMAIN = "@outlook.com";
		public static string OUTLOOK_PORT = "993";
	
		/// <summary>
		/// These shared client and token fields start as null, so code that reads them must handle
		/// the unset case.
		/// </summary>
		public static Microsoft.Graph.GraphServiceClient graphClientTar;
		public static GraphTokenProviderTar tokenProviderTar;
        public static Microsoft.Identity.Client.AuthenticationResult resultTar = null;
        public static Aspose.Email.Clients.Graph.IGraphClient clientTar = null;

        //For Directory Token API calls
        public static string DT = "common";		//Directory Tenant
		public static string DC = "YOUR_CLIENT_ID";	//Directory client
		public static string TC = "YOUR_CLIENT_SECRET";	//Directory Client Secret value
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		public static string parentContactFolder = string.Empty;
		public static int iAsyncThreadRet;

		//Export types, as GetSelectedExportType numbers the popup titles
		public const int PST = 0;
		public const int ICS = 9;
		public const int GMAIL = 10;
		public const int YAHOO = 12;
		public const int MBOX = 14;
		public const int OFFICE365 = 15;
		public const int IMAP = 16;
		public const int OLM = 19;
		/// <summary>No popup title gives this type, so the AOL branches never run.</summary>
		public const int AOL = -1;

		//Which IMAP client logged in: Aspose's or MailKit's
		public const int IMAPLOGINTYPE = 1;
		public const int IMAPLOGINTYPEMK = 2;

		public static string SEPARATORFORWARDSLASH_STR = "/";
		public static string SEPARATORDOT_STR = ".";
		public static string SEPARATORSPACE_STR = " ";
		public static string SEPARATORDOUBLESPACE_STR = "  ";
		public static string SEPARATORCOLUMN_STR = ":";
		public static string SEPARATORDASH_STR = "-";
	}
}
