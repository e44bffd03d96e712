/*
 * Runs EML exports of enron.pst with the Tab31 filter lines passed as App.Export's last arguments,
 * then checks which files were written and what they hold. The later tests drive the stop, the
 * report and Back through the after lines. They read the log that App's xdg-open recorded and the
 * last window dump in the output.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace MacMBoxExport.Tests
{
	/// <summary>The Tab31 filters, the stop, the report and Back after an export.</summary>
	public class FilterTests
	{
		static readonly string Enron = Path.Combine (App.TestData, "enron.pst");

		/// <summary>
		/// Takes the first raw line of each file that starts with the header name and a colon, or
		/// an empty string when a file has no such line.
		/// </summary>
		static string [] Headers (string destination, string name) => App.Written (destination, ".eml")
			.Select (f => File.ReadLines (f).FirstOrDefault (l => l.StartsWith (name + ":")) ?? "").ToArray ();

		[Fact]
		public void FromAndSubjectFiltersMatchTextIgnoringCase ()
		{
			var app = new App ();
			// Tab31Check1 turns the filters on; because the lower-case query still matches
			// "Transwestern" in all five subjects, case is ignored.
			var subjects = Headers (app.Export (Enron, "EML", null, null, null, "click Tab31Check1", "click Tab31Check1SubCheck", "type Tab31Check1SubText transwestern"), "Subject");
			Assert.Equal (5, subjects.Length);
			Assert.All (subjects, s => Assert.Contains ("Transwestern", s));

			app = new App ();
			var senders = App.Written (app.Export (Enron, "EML", null, null, null, "click Tab31Check1", "click Tab31Check1FromCheck", "type Tab31Check1FromText LOKAY"), ".eml")
				.Select (f => MimeKit.MimeMessage.Load (f).From.ToString ()).ToList ();
			Assert.NotEmpty (senders);
			Assert.All (senders, s => Assert.Contains ("lokay", s.ToLowerInvariant ()));
			// A count below the unfiltered 49 shows that the From filter dropped messages.
			Assert.True (senders.Count < 49);
		}

		[Fact]
		public void DateRangeKeepsBothEndDays ()
		{
			var app = new App ();
			var names = App.Written (app.Export (Enron, "EML", null, null, null, "click Tab31Check1", "click Tab31Check1DateRangeCheck",
				"select SYear 2001", "select SMonth Oct", "select SDate 26", "select EYear 2001", "select EMonth Oct", "select EDate 29"), ".eml").Select (Path.GetFileName).ToList ();
			// The names carry the items' days: 4 messages of 26 Oct 2001, 3 of 29 Oct, none between.
			Assert.Equal (7, names.Count);
			// The default names end in the day as DD-MM-YYYY, so the regex checks that each kept
			// message falls on one of the two end days.
			Assert.All (names, n => Assert.Matches (@"_(26|29)-10-2001\.eml$", n));
		}

		[Fact]
		public void ExcludedFoldersAreLeftOut ()
		{
			var app = new App ();
			// The list has an empty entry between the commas; 49 less the 7 in Systems and the 2
			// in Sent Items leaves 40, so the empty entry excludes nothing.
			var files = App.Written (app.Export (Enron, "EML", null, null, null, "click Tab31Check1", "click Tab31Check1ExFolCheck", "type Tab31Check1ExFolText Systems, ,Sent Items"), ".eml");
			Assert.Equal (40, files.Count);
			Assert.DoesNotContain (files, f => f.Contains ("/Systems/") || f.Contains ("/Sent Items/"));
		}

		[Fact]
		public void AttachmentFiltersKeepOnlyOneKind ()
		{
			var app = new App ();
			var with = App.Written (app.Export (Enron, "EML", null, null, null, "click Tab31Check1", "click Tab31Check1InAttCheck"), ".eml");
			app = new App ();
			var without = App.Written (app.Export (Enron, "EML", null, null, null, "click Tab31Check1", "click Tab31Check1ExAttCheck"), ".eml");
			Assert.All (with, f => Assert.Contains ("Content-Disposition: attachment", File.ReadAllText (f)));
			Assert.All (without, f => Assert.DoesNotContain ("Content-Disposition: attachment", File.ReadAllText (f)));
			// Without these two checks, Assert.All would also pass on an empty list.
			Assert.NotEmpty (with);
			Assert.NotEmpty (without);
		}

		[Fact]
		public void TickedFilterWithoutTextStaysOnTab31 ()
		{
			var app = new App ();
			app.Export (Enron, "EML", null, null, null, "click Tab31Check1", "click Tab31Check1ToCheck");
			// The output still shows the Filters tab selected, and nothing reaches the
			// destination.
			Assert.Contains ("ALERT Details Missing | Please enter the To text.", app.Output);
			Assert.Contains ("selected Filters (item 3)", app.Output);
			Assert.Empty (App.Written (Path.Combine (app.Home, "out"), ".eml"));
		}

		[Fact]
		public void StopAbortsTheExport ()
		{
			var app = new App ();
			// The three-second pause lets the DOC export get going before StopButton is clicked.
			app.Export (Enron, "DOC", after: new [] { "#sleep 3000", "click StopButton", "wait" });
			Assert.Contains ("ALERT Conversion Aborted", app.Output);
			Assert.Contains ("| aborted", app.Output);
		}

		[Fact]
		public void ShowReportOpensTheRunsLogAndBackReturnsToTab31 ()
		{
			var app = new App ();
			// Once the export has ended, StopButton opens the report through xdg-open, which App
			// logs to opened.log.
			app.Export (Enron, "EML", after: new [] { "wait", "click StopButton" });
			string report = Path.Combine (app.ReportFolder, "SavingLog.txt");
			Assert.Contains (report, app.Opened);
			Assert.Contains ("Saving Type : EML", File.ReadAllText (report));
			// Folder lines in the log start at Personal folders, without the Root/enron.pst prefix
			// that the tree uses.
			Assert.Contains ("Folder: Personal folders/lokay-m/MLOKAY (Non-Privileged)/Systems", File.ReadAllText (report));

			app = new App ();
			app.Export (Enron, "EML", after: new [] { "wait", "click StopButton", "click BackButton" });
			// Only the last window dump, from the final show, reflects the state after Back.
			string last = app.Output.Substring (app.Output.LastIndexOf ("WINDOW"));
			Assert.Contains ("selected Filters (item 3)", last);
			// Back lands on Tab31, where NextButton carries the label Export.
			Assert.Contains ("NextButton button \"Export\"", last);
		}
	}
}
