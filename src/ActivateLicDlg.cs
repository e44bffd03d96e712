using System;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	/// <summary>
	/// The licence dialog, shown through the LicModalSegue from ActLic. Activate asks the licence
	/// server with the key; only an accepted activation writes the config entry and raises
	/// HideActButton. A refusal is shown and changes nothing.
	/// </summary>
	[Register ("ActivateLicDlg")]
	public class ActivateLicDlg : NSViewController
	{
		NSViewController _presentor;
		public NSViewController Presentor {
			get { return _presentor; }
			set { _presentor = value; }
		}

		public event EventHandler HideActButton;

		public ActivateLicDlg (IntPtr handle) : base (handle)
		{
		}

		#region Outlets
		[Outlet]
		NSTextField LicenceKeyField { get; set; }
		#endregion

		[Action ("ActivateButtonClick:")]
		void ActivateButtonClick (NSObject sender)
		{
			try
			{
				string strKey = LicenceKeyField.StringValue.Trim ();
				LicenceServer.Activation activation = LicenceServer.LicenceClient.Activate (Constants.PRODUCTNAMEDIR, strKey);
				if (!activation.Accepted)
				{
					var alert = new NSAlert () {
						AlertStyle = NSAlertStyle.Warning,
						Icon = NSImage.ImageNamed (NSImageName.Caution),
						MessageText = "Activation failed",
						InformativeText = activation.Message
					};
					alert.RunModal ();
					return;
				}
				ViewController viewController = (ViewController)Presentor;
				viewController.CreateConfigFile (Constants.CONFIGFILE);
				viewController.AddEntryInToConfigFile ("PType:" + activation.ProductType);
				HideActButton?.Invoke (this, EventArgs.Empty);
				Presentor.DismissViewController (this);
			}
			catch (Exception ex)
			{
				string msg = String.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + msg + " in ALD.001 func");
			}
		}

		[Action ("CancelButtonClick:")]
		void CancelButtonClick (NSObject sender)
		{
			Presentor.DismissViewController (this);
		}
	}
}
