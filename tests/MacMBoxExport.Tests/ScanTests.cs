/*
 * These tests check the Tab2 scan. After inputs are added on Tab1 and Next is clicked, the window
 * lists each readable store as a tree of ticked folders under an unticked Root. Each test scripts
 * an App and mostly reads the last shown window through Last. Ticking decides whether Next moves
 * on to the export type, while Back, Stop and unreadable input each change what the tree holds.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MacMBoxExport.Tests
{
	/// <summary>The scan of the PST/OST files and the folder choice on Tab2.</summary>
	public class ScanTests
	{
		static readonly string Enron = Path.Combine (App.TestData, "enron.pst");
		static readonly string Ost = Path.Combine (App.TestData, "pstextractortest@outlook.com.ost");
		/// <summary>
		/// Folder path as toggle commands take it, starting at the tree's Root node.
		/// </summary>
		const string Mlokay = "Root/enron.pst/Personal folders/lokay-m/MLOKAY (Non-Privileged)";
		/// <summary>
		/// Every folder under the sample store; toggling them all unticks the whole tree.
		/// </summary>
		static readonly string [] EnronFolders = { "Root/enron.pst/Personal folders", "Root/enron.pst/Personal folders/lokay-m", Mlokay, Mlokay + "/Personal", Mlokay + "/Sent Items", Mlokay + "/Systems", Mlokay + "/TW-Commercial Group" };

		/// <summary>
		/// Text from the last WINDOW onward, i.e. the latest shown window; LastIndexOf gives -1 and
		/// Substring throws if nothing was shown.
		/// </summary>
		static string Last (string output) => output.Substring (output.LastIndexOf ("WINDOW"));

		[Fact]
		public void ScanShowsEachFileWithItsFolders ()
		{
			string output = Last (new App ().Run ($"pick {Enron} {Ost}", "click Tab1AddFiles", "click NextButton", "wait", "show"));
			Assert.Contains ("selected Folders (item 1)", output);
			// Each level is indented two more spaces, and Root stays unticked while the stores are
			// ticked.
			Assert.Contains ("    [ ] Root\n      [x] enron.pst\n        [x] Personal folders\n          [x] lokay-m\n            [x] MLOKAY (Non-Privileged)\n              [x] Personal\n", output);
			// An OST shows a node of its own name under the file node.
			Assert.Contains ("      [x] pstextractortest@outlook.com.ost\n        [x] pstextractortest@outlook.com.ost\n          [x] Calendar\n            [x] United States holidays\n", output);
			Assert.Contains ("[x] Inbox", output);
			Assert.Contains ("NextButton button \"Next\"\n", output);
		}

		[Fact]
		public void TickedFoldersGoOnAndNoneStaysOnTab2 ()
		{
			var app = new App ();
			string output = app.Run ($"pick {Enron}", "click Tab1AddFiles", "click NextButton", "wait", $"toggle {Mlokay}/Systems", "show", $"toggle {Mlokay}/Systems", "show", "click NextButton", "show");
			// The lookahead keeps WINDOW at the start of each piece, and piece 0 holds any text
			// before the first window, so pieces 1 to 3 are the three shows.
			var windows = Regex.Split (output, "(?=WINDOW)");
			Assert.Contains ("[ ] Systems", windows [1]);
			Assert.Contains ("[x] Systems", windows [2]);
			// A ticked folder lets Next reach Export type (item 2).
			Assert.Contains ("selected Export type (item 2)", windows [3]);

			output = new App ().Run (new [] { $"pick {Enron}", "click Tab1AddFiles", "click NextButton", "wait" }.Concat (EnronFolders.Select (f => "toggle " + f)).Concat (new [] { "click NextButton", "show" }).ToArray ());
			Assert.Contains ("ALERT You have not selected any files or folders.", output);
			// With nothing ticked, Next alerts and stays on Folders (item 1).
			Assert.Contains ("selected Folders (item 1)", Last (output));
		}

		[Fact]
		public void AddedFolderIsScannedForFilesBelowIt ()
		{
			var app = new App ();
			string sub = Path.Combine (app.Home, "mail", "2001");
			Directory.CreateDirectory (sub);
			// An upper-case .PST in a nested folder is still found.
			File.Copy (Enron, Path.Combine (sub, "copy.PST"));
			File.WriteAllText (Path.Combine (sub, "notes.txt"), "not mail");
			string output = Last (app.Run ($"pick {Path.Combine (app.Home, "mail")}", "click Tab1AddFolder", "click NextButton", "wait", "show"));
			Assert.Contains ("[x] copy.PST\n        [x] Personal folders", output);
			Assert.DoesNotContain ("notes.txt", output);
		}

		[Fact]
		public void FileThatIsNotAPstIsLeftOutAndLogged ()
		{
			var app = new App ();
			string bad = Path.Combine (app.Home, "x.pst");
			File.WriteAllText (bad, "plain text");
			string output = Last (app.Run ($"pick {bad} {Enron}", "click Tab1AddFiles", "click NextButton", "wait", "show"));
			Assert.DoesNotContain ("x.pst", output);
			Assert.Contains ("[x] enron.pst", output);
			Assert.Contains ("x.pst is left out", File.ReadAllText (Path.Combine (app.ReportFolder, "ErrorLog.txt")));
			// The file after it takes the first index, so its folders are found by the export.
			app.Export ($"{bad} {Enron}", "EML");
			Assert.Contains ("enron.pst | 49 | 0 | 0 | 0 | Complete", app.Output);
			Assert.DoesNotContain ("x.pst |", app.Output);
		}

		[Fact]
		public void StopEndsTheScanEarly ()
		{
			var app = new App ();
			string folder = Path.Combine (app.Home, "many");
			Directory.CreateDirectory (folder);
			// Eight copies give the scan enough work that Stop lands before it ends.
			for (int i = 0; i < 8; i++)
				File.Copy (Enron, Path.Combine (folder, $"e{i}.pst"));
			string output = Last (app.Run ($"pick {folder}", "click Tab1AddFolder", "click NextButton", "click Tab2StopButton", "wait", "show"));
			Assert.Contains ("File(s) scanning stopped", output);
			// Fewer than eight stores listed shows the scan ended early.
			Assert.True (Regex.Matches (output, @"\] e\d\.pst").Count < 8);
		}

		[Fact]
		public void BackClearsTheTreeAndReturnsToTab1 ()
		{
			string output = new App ().Run ($"pick {Enron}", "click Tab1AddFiles", "click NextButton", "wait", "click BackButton", "click NextButton", "wait", "show");
			// Back then Next rescans into an emptied tree, so the store is listed once, not twice.
			Assert.Single (Regex.Matches (Last (output), @"\] enron\.pst"));
			output = Last (new App ().Run ($"pick {Enron}", "click Tab1AddFiles", "click NextButton", "wait", "click BackButton", "show"));
			Assert.Contains ("selected Files (item 0)", output);
			// Tab1 shows no Back button.
			Assert.DoesNotContain ("BackButton", output);
		}
	}
}
