/*
 * These tests check Tab1 and the controls around it: the opening layout, adding and removing rows,
 * the About window, the buttons that open web pages, and the two log files. Each test scripts a
 * fresh App. It then reads the App's Output, its Opened record of pages in click order, or its
 * report folder.
 */
using System.IO;
using Xunit;

namespace MacMBoxExport.Tests
{
	/// <summary>The window's first step: Tab1, About, Help, Buy, Support, the report log.</summary>
	public class WindowTests
	{
		[Fact]
		public void OpensOnTab1WithItsButtons ()
		{
			string output = new App ().Run ("show");
			Assert.Contains ("WINDOW TalsaTix PST Converter v25.12.1 (Demo)", output);
			Assert.Contains ("selected Files (item 0)", output);
			Assert.Contains ("Tab1Table table: Files/ Folders", output);
			// Each control is matched after two spaces, its indent in the window text.
			foreach (string control in new [] { "Tab1AddFiles", "Tab1AddFolder", "Tab1Remove button", "Tab1RemoveAll", "NextButton", "Help", "Buy", "Support", "About" })
				Assert.Contains ("  " + control, output);
			Assert.DoesNotContain ("BackButton", output);
			Assert.DoesNotContain ("StopButton", output);
		}

		[Fact]
		public void AddFilesKeepsOneRowPerPath ()
		{
			// a.pst is picked twice but must be listed once.
			string output = new App ().Run ("pick /data/a.pst /data/b.ost", "click Tab1AddFiles", "pick /data/a.pst", "click Tab1AddFiles", "show");
			Assert.Single (System.Text.RegularExpressions.Regex.Matches (output, "/data/a.pst"));
			Assert.Contains ("/data/b.ost", output);
		}

		[Fact]
		public void AddFolderShowsThePlainPath ()
		{
			string output = new App ().Run ("pick /data/mail", "click Tab1AddFolder", "show");
			Assert.Contains ("     /data/mail\n", output);
			// The folder row shows the path alone, with no _D marker.
			Assert.DoesNotContain ("_D", output);
		}

		[Fact]
		public void RemoveTakesTheSelectedRowOrWarns ()
		{
			var app = new App ();
			// The first Remove has no selected row and must alert; the second removes a.pst only.
			app.Run ("pick /data/a.pst /data/b.pst", "click Tab1AddFiles", "click Tab1Remove", "select Tab1Table /data/a.pst", "click Tab1Remove", "show");
			Assert.Contains ("ALERT You have not selected any files or folders.", app.Output);
			Assert.DoesNotContain ("/data/a.pst", app.Output.Substring (app.Output.LastIndexOf ("WINDOW")));
			Assert.Contains ("/data/b.pst", app.Output.Substring (app.Output.LastIndexOf ("WINDOW")));
		}

		[Fact]
		public void RemoveAllEmptiesTheTableAndNextWarns ()
		{
			var app = new App ();
			app.Run ("pick /data/a.pst /data/b.pst", "click Tab1AddFiles", "click Tab1RemoveAll", "click NextButton", "show");
			// No row remains, and Next with an empty table alerts and stays on Files.
			Assert.DoesNotContain ("/data/", app.Output);
			Assert.Contains ("ALERT You have not selected any files or folders.", app.Output);
			Assert.Contains ("selected Files (item 0)", app.Output);
		}

		[Fact]
		public void AboutShowsTheDemoNameAndOpensItsLinks ()
		{
			var app = new App ();
			app.Run ("click About", "show", "click Website", "click Support", "click Buy", "click OK", "show");
			Assert.Contains ("WINDOW About", app.Output);
			Assert.Contains ("Text1 field \"TalsaTix PST Converter v25.12.1 (Demo)\"", app.Output);
			Assert.Contains ("Text2 field \"Copyright 2025 TalsaTix\"", app.Output);
			// OK closes About, so the last window is the main one again.
			Assert.StartsWith ("WINDOW TalsaTix", app.Output.Substring (app.Output.LastIndexOf ("WINDOW")));
			// Pages are recorded in click order: Website, Support, Buy.
			Assert.Equal ("https://www.talsatix.example\nhttps://www.talsatix.example/support.html\nhttps://www.talsatix.example/pst/converter/\n", app.Opened);
		}

		[Fact]
		public void HelpBuySupportOpenTheirUrls ()
		{
			var app = new App ();
			app.Run ("click Help", "click Buy", "click Support");
			// Help and Buy open the same page, and Support opens another.
			Assert.Equal ("https://www.talsatix.example/pst/converter/\nhttps://www.talsatix.example/pst/converter/\nhttps://www.talsatix.example/support.html\n", app.Opened);
		}

		[Fact]
		public void ReportAndErrorLogAreWritten ()
		{
			var app = new App ();
			app.Run ();
			// HOME is pointed at this App's home before the Log calls, so their files are read
			// back from app.ReportFolder.
			System.Environment.SetEnvironmentVariable ("HOME", app.Home);
			Log.WriteLog ("report line");
			Log.WriteErrorLog (" error line");
			Assert.Contains ("report line", File.ReadAllText (Path.Combine (app.ReportFolder, "SavingLog.txt")));
			Assert.Contains ("error line", File.ReadAllText (Path.Combine (app.ReportFolder, "ErrorLog.txt")));
		}
	}
}
