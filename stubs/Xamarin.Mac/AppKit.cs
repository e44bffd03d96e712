// Stand-in for Xamarin.Mac (AppKit): controls are plain objects holding the state the program sets and reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
	public enum NSAlertStyle { Warning, Informational, Critical }
	public enum NSCellStateValue { Off = 0, On = 1, Mixed = -1 }
	public enum NSLineBreakMode { ByWordWrapping, CharWrapping, Clipping, TruncatingHead, TruncatingTail, TruncatingMiddle }
	public enum NSWindowButton { CloseButton, MiniaturizeButton, ZoomButton }
	public enum NSButtonType { MomentaryPushIn = 7, Switch = 3 }

	public class NSImage : NSObject
	{
		public string Name { get; private set; }
		/// <summary>
		/// Always returns a new image carrying the name, whereas AppKit gives null for a name it
		/// has no image for.
		/// </summary>
		public static NSImage ImageNamed (string name) => new NSImage { Name = name };
	}

	public static class NSImageName
	{
		public static string Caution => "NSCaution";
		public static string StatusAvailable => "NSStatusAvailable";
	}

	public class NSColor : NSObject
	{
		public string Name { get; private set; }
		public static NSColor Clear => new NSColor { Name = "clear" };
		public static NSColor White => new NSColor { Name = "white" };
	}

	public class NSCell : NSObject
	{
		public NSLineBreakMode LineBreakMode { get; set; }
	}

	public class NSPopUpButtonCell : NSCell { }

	public class NSMenuItem : NSObject
	{
		public NSMenuItem (string title) { Title = title; }
		public string Title { get; set; }
	}

	public class NSView : NSObject
	{
		public NSView () { }
		public NSView (IntPtr handle) : base (handle) { }
		public bool Hidden { get; set; }
		public string Identifier { get; set; }
		public string ToolTip { get; set; }
		public NSView Superview { get; internal set; }
		public List<NSView> Subviews { get; } = new List<NSView> ();
		internal NSWindow window;
		public NSWindow Window => window ?? Superview?.Window;

		/// <summary>
		/// The view is not taken out of a former superview's Subviews, unlike AppKit, which removes
		/// it from the old superview first.
		/// </summary>
		public void AddSubview (NSView view)
		{
			view.Superview = this;
			Subviews.Add (view);
		}
	}

	/// <summary>A control sends its action (a selector on a target, or the Activated event) when clicked.</summary>
	public class NSControl : NSView
	{
		public bool Enabled { get; set; } = true;
		public string StringValue { get; set; } = "";
		public double DoubleValue {
			get { double.TryParse (StringValue, out var d); return d; }
			set { StringValue = value.ToString (); }
		}
		public NSCell Cell { get; } = new NSCell ();
		public event EventHandler Activated;
		internal Action<NSObject> Action;

		internal void SendAction ()
		{
			Action?.Invoke (this);
			Activated?.Invoke (this, EventArgs.Empty);
		}
	}

	public class NSButton : NSControl
	{
		public string Title { get; set; } = "";
		public NSCellStateValue State { get; set; }
		internal bool IsCheckbox;
		internal NSStoryboardSegueTemplate Segue;

		public void SetButtonType (NSButtonType type) { IsCheckbox = type == NSButtonType.Switch; }
	}

	public class NSPopUpButton : NSButton
	{
		public List<NSMenuItem> Items { get; } = new List<NSMenuItem> ();
		public nint IndexOfSelectedItem { get; private set; } = -1;
		public NSMenuItem SelectedItem => IndexOfSelectedItem >= 0 && IndexOfSelectedItem < Items.Count ? Items [(int)IndexOfSelectedItem] : null;

		/// <summary>
		/// A title that is already present is ignored here; AppKit removes the existing item and
		/// adds the new one at the end.
		/// </summary>
		public void AddItem (string title)
		{
			if (Items.Any (i => i.Title == title))
				return;
			Items.Add (new NSMenuItem (title));
			if (IndexOfSelectedItem < 0)
				IndexOfSelectedItem = 0;
		}

		public void RemoveItem (string title)
		{
			int index = Items.FindIndex (i => i.Title == title);
			if (index < 0)
				return;
			Items.RemoveAt (index);
			if (IndexOfSelectedItem >= Items.Count || index < IndexOfSelectedItem)
				IndexOfSelectedItem = Math.Max (IndexOfSelectedItem - 1, Items.Count > 0 ? 0 : -1);
		}

		/// <summary>
		/// An index of -1 leaves the selection as it is, whereas AppKit clears the selection.
		/// </summary>
		public void SelectItem (nint index)
		{
			if (index >= 0 && index < Items.Count)
				IndexOfSelectedItem = index;
		}
	}

	public class NSTextField : NSControl
	{
		public NSColor BackgroundColor { get; set; }
		public NSColor TextColor { get; set; }
		public bool Bordered { get; set; }
		public bool Editable { get; set; } = true;
		public bool Selectable { get; set; } = true;
	}

	public class NSSecureTextField : NSTextField { }
	public class NSComboBox : NSTextField { }
	public class NSBox : NSView
	{
		public string Title { get; set; } = "";
	}

	public class NSProgressIndicator : NSView
	{
		public double DoubleValue { get; set; }
		public bool Animating => MainLoop.IsAnimating (this);
		public void StartAnimation (NSObject sender) => MainLoop.SetAnimating (this, true);
		public void StopAnimation (NSObject sender) => MainLoop.SetAnimating (this, false);
	}

	public class NSTabViewItem : NSObject
	{
		public string Label { get; set; } = "";
		public NSView View { get; set; } = new NSView ();
	}

	public class NSTabView : NSView
	{
		public List<NSTabViewItem> Items { get; } = new List<NSTabViewItem> ();
		public NSTabViewItem Selected { get; private set; }
		public NSTabViewItem Item (nint index) => Items [(int)index];
		/// <summary>
		/// Only records the item; AppKit also shows the item's view in place of the previous one.
		/// </summary>
		public void Select (NSTabViewItem item) { Selected = item; }
	}

	public class NSTableColumn : NSObject
	{
		public string Title { get; set; } = "";
		public string Identifier { get; set; } = "";
	}

	public class NSTableViewDataSource : NSObject
	{
		public virtual nint GetRowCount (NSTableView tableView) => 0;
	}

	public class NSTableViewDelegate : NSObject
	{
		public virtual bool ShouldSelectRow (NSTableView tableView, nint row) => true;
		public virtual NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
	}

	public class NSTableView : NSControl
	{
		public List<NSTableColumn> Columns { get; } = new List<NSTableColumn> ();
		public NSTableViewDataSource DataSource { get; set; }
		public NSTableViewDelegate Delegate { get; set; }
		public bool AllowsMultipleSelection { get; set; }
		internal readonly SortedSet<nuint> selection = new SortedSet<nuint> ();
		public NSIndexSet SelectedRows => new NSIndexSet (selection);

		/// <summary>
		/// Reloading clears the selection here; AppKit keeps the selected rows across a reload.
		/// </summary>
		public void ReloadData () { selection.Clear (); }
		/// <summary>
		/// Does nothing here; AppKit scrolls the row into view.
		/// </summary>
		public void ScrollRowToVisible (nint row) { }
		/// <summary>No cell views are kept for reuse here, so every row builds its own.</summary>
		public NSView MakeView (string identifier, NSObject owner) => null;

		internal void SelectRow (nuint row)
		{
			if (Delegate != null && !Delegate.ShouldSelectRow (this, (nint)row))
				return;
			if (!AllowsMultipleSelection)
				selection.Clear ();
			selection.Add (row);
		}
	}

	public class NSOutlineViewDataSource : NSObject
	{
		public virtual nint GetChildrenCount (NSOutlineView outlineView, NSObject item) => 0;
		public virtual NSObject GetChild (NSOutlineView outlineView, nint childIndex, NSObject item) => null;
		public virtual bool ItemExpandable (NSOutlineView outlineView, NSObject item) => false;
		public virtual NSObject GetObjectValue (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
	}

	public class NSOutlineViewDelegate : NSObject
	{
		public virtual NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
	}

	public class NSOutlineView : NSTableView
	{
		public new NSOutlineViewDataSource DataSource { get; set; }
		public new NSOutlineViewDelegate Delegate { get; set; }
		/// <summary>Text mode shows every row, so there is nothing to expand.</summary>
		public void ExpandItem (NSObject item, bool expandChildren) { }
	}

	public class NSWindow : NSObject
	{
		readonly Dictionary<NSWindowButton, NSButton> buttons = new Dictionary<NSWindowButton, NSButton> ();
		public string Title { get; set; } = "";
		public NSViewController ContentViewController { get; internal set; }
		/// <summary>
		/// Any of the three buttons is made on first request and then reused, whereas AppKit
		/// returns null for a button the window lacks.
		/// </summary>
		public NSButton StandardWindowButton (NSWindowButton button)
		{
			if (!buttons.TryGetValue (button, out var b))
				buttons [button] = b = new NSButton { Title = button.ToString () };
			return b;
		}
	}

	public class NSStoryboardSegue : NSObject
	{
		public NSStoryboardSegue (string identifier, NSObject source, NSObject destination)
		{
			Identifier = identifier;
			SourceController = source;
			DestinationController = destination;
		}
		public string Identifier { get; }
		public NSObject SourceController { get; }
		public NSObject DestinationController { get; }
	}

	public class NSViewController : NSObject
	{
		public NSViewController () { }
		public NSViewController (IntPtr handle) : base (handle) { }
		public NSView View { get; set; } = new NSView ();
		public string Title { get; set; }

		public virtual void AwakeFromNib () { }
		public virtual void ViewDidLoad () { }
		public virtual void ViewWillAppear () { }
		public virtual void ViewDidAppear () { }
		public virtual void ViewWillDisappear () { }
		public virtual void PrepareForSegue (NSStoryboardSegue segue, NSObject sender) { }

		/// <summary>Closes the window that shows the given controller.</summary>
		public void DismissViewController (NSViewController viewController) => Host.Close (viewController);
	}

	public class NSAlert : NSObject
	{
		readonly List<string> buttons = new List<string> ();
		public NSAlertStyle AlertStyle { get; set; }
		public NSImage Icon { get; set; }
		public string MessageText { get; set; } = "";
		public string InformativeText { get; set; } = "";
		public void AddButton (string title) => buttons.Add (title);

		/// <summary>Prints the alert and returns the answer the user queued (1000, the first button, when none).</summary>
		public nint RunModal ()
		{
			nint answer = Host.NextAnswer ();
			Console.WriteLine ($"ALERT {MessageText} | {InformativeText} -> {answer}");
			return answer;
		}
	}

	public class NSOpenPanel : NSObject
	{
		public static NSOpenPanel OpenPanel => new NSOpenPanel ();
		public bool CanChooseFiles { get; set; } = true;
		public bool CanChooseDirectories { get; set; }
		public bool AllowsMultipleSelection { get; set; }
		public NSUrl [] Urls { get; private set; } = new NSUrl [0];
		public NSUrl Url => Urls.FirstOrDefault ();

		/// <summary>Returns 1 (OK) with the paths of the user's waiting `pick`, else 0 (Cancel).</summary>
		public nint RunModal ()
		{
			var paths = Host.NextPick ();
			if (paths == null)
				return 0;
			Urls = paths.Select (p => new NSUrl (p)).ToArray ();
			return 1;
		}
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching (NSNotification notification) { }
		public virtual void WillTerminate (NSNotification notification) { }
	}

	public class NSApplication : NSObject
	{
		public static NSApplication SharedApplication { get; } = new NSApplication ();
		public NSApplicationDelegate Delegate { get; set; }
		/// <summary>
		/// Does nothing here; AppKit brings the application to the front.
		/// </summary>
		public void ActivateIgnoringOtherApps (bool flag) { }
		/// <summary>Nothing to set up here: the main loop starts with Main.</summary>
		public static void Init () { }
		public static void Main (string [] args) => Host.Run (args);
	}
}
