using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using AppKit;
using Foundation;
using Aspose.Email.Storage.Pst;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		/// <summary>
		/// The scan: each input file, and each .pst/.ost file under an added folder, is opened and
		/// gets a node with its folders below it. Only files that open take a file index; their
		/// entries in inputOSTFilesList, inputListFinRoot and TotFolderCountList stay aligned.
		/// </summary>
		void bkThreadTab1Next_DoWork (object sender, DoWorkEventArgs e)
		{
			List<Node> fileNodes = new List<Node> ();
			try {
				inputOSTFilesList.Clear ();
				inputListFinRoot.Clear ();
				TotFolderCountList.Clear ();
				foreach (string input in inputList.ToList ()) {
					if (Tab2StopFlag == 1)
						break;
					if (input.EndsWith ("_D")) {
						string root = input.Substring (0, input.Length - 2).TrimEnd ('/');
						var files = Directory.EnumerateFiles (root, "*", SearchOption.AllDirectories)
							.Where (f => f.EndsWith (".pst", StringComparison.OrdinalIgnoreCase) || f.EndsWith (".ost", StringComparison.OrdinalIgnoreCase))
							.OrderBy (f => f, StringComparer.Ordinal);
						foreach (string file in files) {
							if (Tab2StopFlag == 1)
								break;
							ScanFile ("1" + file, root, fileNodes);
						}
					} else {
						ScanFile ("0" + input, Path.GetDirectoryName (input), fileNodes);
					}
				}
			} catch (Exception ex) {
				string strEx = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strEx + " in VC.Scan01");
			} finally {
				BeginInvokeOnMainThread (() => {
					foreach (Node fileNode in fileNodes) {
						fileNode.Parent = nodeTree;
						nodeTree.leaf.Add (fileNode);
					}
					RefreshTab2 ();
					Tab2StopBusyCursor ();
					Tab2WaitCursor.Hidden = true;
					Tab2StopButton.Enabled = false;
					Tab2WaitMessage2.StringValue = Tab2StopFlag == 1 ? "File(s) scanning stopped" : "File(s) scanning completed";
					NextButton.Enabled = true;
				});
			}
		}

		/// <summary>Opens one file (entry is its "0"/"1" flag and path) and adds it, or logs why not.</summary>
		void ScanFile (string entry, string root, List<Node> fileNodes)
		{
			string path = entry.Substring (1);
			Tab2StatusUpdateStr = path;
			BeginInvokeOnMainThread (() => { Tab2ScanInProgressStatusUpdate (); });
			try {
				using (PersonalStorage pst = PersonalStorage.FromFile (path, false)) {
					int fileIndex = inputOSTFilesList.Count;
					FolderInfo rootFolder = pst.RootFolder;
					string rootName = rootFolder.DisplayName.Length > 0 ? rootFolder.DisplayName : "Root";
					Node fileNode = new Node (Path.GetFileName (path), path, 0, 0, 0, fileIndex, 0) { State = 2 };
					int folderCount = 0;
					AddFolderNode (fileNode, rootFolder, rootName, rootName, fileIndex, ref folderCount);
					if (Tab2StopFlag == 1)
						return;
					inputOSTFilesList.Add (entry);
					inputListFinRoot.Add (root);
					TotFolderCountList.Add (folderCount);
					fileNodes.Add (fileNode);
				}
			} catch (Exception ex) {
				string strEx = string.Format ("{0} exception caught", ex);
				Log.WriteErrorLog (" " + strEx + " in VC.Scan02 (" + path + " is left out)");
			}
		}

		/// <summary>Adds the folder under parent, with FullName the tree path the export walks.</summary>
		void AddFolderNode (Node parent, FolderInfo folder, string name, string treePath, int fileIndex, ref int folderCount)
		{
			folderCount++;
			Node node = new Node (name, treePath, folderCount, parent.Fid, 0, fileIndex, folder.ContentCount) { State = 2, Parent = parent };
			parent.leaf.Add (node);
			if (!folder.HasSubFolders)
				return;
			foreach (FolderInfo sub in folder.GetSubFolders ()) {
				if (Tab2StopFlag == 1)
					return;
				AddFolderNode (node, sub, sub.DisplayName, treePath + "/" + sub.DisplayName, fileIndex, ref folderCount);
			}
		}
	}

	/// <summary>
	/// Gives each Tab2 row a checkbox titled with the node's name, ticked when its State is 2; a
	/// click ticks or unticks that row only.
	/// </summary>
	public class Tab2OutlineDelegate : NSOutlineViewDelegate
	{
		public override NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			Node node = (Node)item;
			NSButton check = new NSButton ();
			check.SetButtonType (NSButtonType.Switch);
			check.Title = node.Name;
			check.State = node.State == 2 ? NSCellStateValue.On : NSCellStateValue.Off;
			check.Activated += (s, e) => node.State = check.State == NSCellStateValue.On ? 2 : 0;
			return check;
		}
	}
}
