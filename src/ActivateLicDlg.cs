using System;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	/// <summary>
	/// The licence dialog, shown through the LicModalSegue from ActLic. HideActButton is raised only
	/// after an accepted activation has written the config entry.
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
	}
}
