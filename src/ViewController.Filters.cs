using System;
using System.Linq;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		// The Tab31 criteria CheckMessageSave applies; set by GetTab3Filters.
		bool bDateFilter, bFromFilter, bToFilter, bSubjectFilter;
		DateTime dtFilterStart, dtFilterEnd;
		string strFromFilter = "", strToFilter = "", strSubjectFilter = "";

		/// <summary>
		/// Reads the Tab31 filters into the flags the export reads. Every flag is reset first. False,
		/// after a "Details Missing" alert, when a ticked filter has no text or the dates are reversed.
		/// </summary>
		public bool GetTab3Filters ()
		{
			bMessageFilter = bExFolFilter = bExAttFilter = bInAttFilter = false;
			bDateFilter = bFromFilter = bToFilter = bSubjectFilter = false;
			ExcludeFolderList.Clear ();
			if (Tab31Check1.State != NSCellStateValue.On)
				return true;

			string missing = null;
			if (Tab31Check1DateRangeCheck.State == NSCellStateValue.On) {
				bDateFilter = true;
				dtFilterStart = new DateTime (int.Parse (SYear.SelectedItem.Title), (int)SMonth.IndexOfSelectedItem + 1, int.Parse (SDate.SelectedItem.Title));
				dtFilterEnd = new DateTime (int.Parse (EYear.SelectedItem.Title), (int)EMonth.IndexOfSelectedItem + 1, int.Parse (EDate.SelectedItem.Title));
				if (dtFilterStart > dtFilterEnd)
					missing = "The start date is after the end date.";
			}
			if (Tab31Check1FromCheck.State == NSCellStateValue.On) {
				bFromFilter = true;
				strFromFilter = Tab31Check1FromText.StringValue.Trim ();
				if (strFromFilter.Length == 0)
					missing = "Please enter the From text.";
			}
			if (Tab31Check1ToCheck.State == NSCellStateValue.On) {
				bToFilter = true;
				strToFilter = Tab31Check1ToText.StringValue.Trim ();
				if (strToFilter.Length == 0)
					missing = "Please enter the To text.";
			}
			if (Tab31Check1SubCheck.State == NSCellStateValue.On) {
				bSubjectFilter = true;
				strSubjectFilter = Tab31Check1SubText.StringValue.Trim ();
				if (strSubjectFilter.Length == 0)
					missing = "Please enter the Subject text.";
			}
			if (Tab31Check1ExFolCheck.State == NSCellStateValue.On) {
				bExFolFilter = true;
				ExcludeFolderList.AddRange (Tab31Check1ExFolText.StringValue.Split (',').Select (f => f.Trim ()).Where (f => f.Length > 0));
				if (ExcludeFolderList.Count == 0)
					missing = "Please enter the folders to exclude, separated by commas.";
			}
			bExAttFilter = Tab31Check1ExAttCheck.State == NSCellStateValue.On;
			bInAttFilter = Tab31Check1InAttCheck.State == NSCellStateValue.On;
			bMessageFilter = bDateFilter || bFromFilter || bToFilter || bSubjectFilter;

			if (missing != null) {
				NSAlert alert = new NSAlert () {
					AlertStyle = NSAlertStyle.Warning,
					Icon = NSImage.ImageNamed (NSImageName.Caution),
					MessageText = "Details Missing",
					InformativeText = missing
				};
				alert.RunModal ();
				return false;
			}
			return true;
		}

		/// <summary>
		/// True when the message passes every ticked criterion: From, To and Subject each contain
		/// their text (ignoring case), and the date falls within the range, both days included.
		/// </summary>
		public bool CheckMessageSave (string from, string to, string subject, DateTime date)
		{
			if (bFromFilter && (from ?? "").IndexOf (strFromFilter, StringComparison.OrdinalIgnoreCase) < 0)
				return false;
			if (bToFilter && (to ?? "").IndexOf (strToFilter, StringComparison.OrdinalIgnoreCase) < 0)
				return false;
			if (bSubjectFilter && (subject ?? "").IndexOf (strSubjectFilter, StringComparison.OrdinalIgnoreCase) < 0)
				return false;
			if (bDateFilter && (date < dtFilterStart || date >= dtFilterEnd.AddDays (1)))
				return false;
			return true;
		}
	}
}
