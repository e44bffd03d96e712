/*
 * Drives full exports of enron.pst through App.Export, with a fresh App for each case, and checks
 * the files written below the destination with App.Written. Each App starts with an empty home,
 * and the expected counts follow from the folders left ticked. The format checks read the files
 * back as plain text, through MimeKit or Aspose.Email, or through pdftotext. They then compare
 * what they find with the status row and the alerts in the captured output.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace MacMBoxExport.Tests
{
	/// <summary>Exports of messages to files, with the naming, filter and trial rules.</summary>
	public class ExportTests
	{
		/// <summary>
		/// Reading App.TestData here means the first use of this class fetches the package if
		/// tests/.data does not hold it yet.
		/// </summary>
		static readonly string Enron = Path.Combine (App.TestData, "enron.pst");
		/// <summary>
		/// Tree path as the toggle lines name it, with the Root/ prefix; ImapTests uses only the
		/// part below enron.pst.
		/// </summary>
		const string Mlokay = "Root/enron.pst/Personal folders/lokay-m/MLOKAY (Non-Privileged)";
		/// <summary>Unticks all but TW-Commercial Group (14 messages, some with attachments).</summary>
		static readonly string [] OnlyTwGroup = { Mlokay, Mlokay + "/Personal", Mlokay + "/Sent Items", Mlokay + "/Systems" };
		/// <summary>
		/// The apostrophe in this subject is why the MHT row expects &amp;#39; and stops its match
		/// there.
		/// </summary>
		const string PowerMart = "Power Mart '01 - Register online for your FREE exhibition pass!";

		static string Text (string file) => File.ReadAllText (file, Encoding.UTF8);
		/// <summary>
		/// Name of the folder that holds a file, so the DOC test can drop whatever lands in folders
		/// named Attachments.
		/// </summary>
		static string Subfolder (string file) => Path.GetFileName (Path.GetDirectoryName (file));

		/// <summary>
		/// The header form differs by type: EML and EMLX keep the raw "Subject:" header, HTML and
		/// TXT write "Subject :" with a space, and MHT bolds the label and escapes the apostrophe.
		/// </summary>
		[Theory]
		[InlineData ("EML", ".eml", "Subject: " + PowerMart)]
		[InlineData ("EMLX", ".emlx", "Subject: " + PowerMart)]
		[InlineData ("MHT", ".mht", "<b>Subject:</b> Power Mart &#39;01")]
		[InlineData ("HTML", ".html", "<b>Subject : " + PowerMart)]
		[InlineData ("TXT", ".txt", "Subject : " + PowerMart)]
		public void ExportWritesAFilePerMessageWithItsHeadersAndBody (string type, string extension, string header)
		{
			var app = new App ();
			var files = App.Written (app.Export (Enron, type), extension);
			// 49 = the first 25 of Personal's 47 plus the 24 in the other folders: the trial limit.
			Assert.Equal (49, files.Count);
			Assert.Contains ("| 49 | 0 | 0 | 0 | Complete", app.Output);
			Assert.Contains ("ALERT Conversion Complete", app.Output);
			Assert.Contains ("ALERT Trial version", app.Output);
			// Single also fails when no file, or more than one file, starts with the subject.
			string powerMart = files.Single (f => Path.GetFileName (f).StartsWith ("Power Mart"));
			Assert.Contains ("/out/", powerMart);
			// With the default naming, the file name is the subject, an underscore and the day as
			// DD-MM-YYYY, inside the same folder chain the message had in the store.
			Assert.EndsWith ("/enron.pst/Personal folders/lokay-m/MLOKAY (Non-Privileged)/Power Mart '01 - Register online for your FREE exhibition pass!_23-08-2001" + extension, powerMart);
			Assert.Contains (header, Text (powerMart));
			Assert.Contains ("POWER MART", Text (powerMart));
			if (type == "EMLX")
				Assert.Equal (Text (powerMart).IndexOf ("<?xml") - Text (powerMart).IndexOf ('\n') - 1, int.Parse (File.ReadLines (powerMart).First ()));
			if (type == "EML") {
				// The item is dated Mon, 29 Oct 2001 19:52:40 -0800 and keeps its own Message-Id.
				var cirque = MimeKit.MimeMessage.Load (files.Single (f => Path.GetFileName (f).StartsWith ("Cirque du Soleil")));
				// DateTimeOffset equality compares the instant, so this pins 03:52:40 UTC on 30
				// Oct 2001, whatever offset the file keeps.
				Assert.Equal (new System.DateTimeOffset (2001, 10, 29, 19, 52, 40, System.TimeSpan.FromHours (-8)), cirque.Date);
				// MimeKit gives the id without its angle brackets.
				Assert.Equal ("CTBITLRPOWHBS4AJABL1YK4IP2J3324IA@zlsvr22", cirque.MessageId);
			}
		}

		[Fact]
		public void MsgExportWritesOutlookMessages ()
		{
			var app = new App ();
			// Unticking OnlyTwGroup leaves 14 messages, under the trial's 25 per folder, so all of
			// them are written.
			var files = App.Written (app.Export (Enron, "MSG", OnlyTwGroup), ".msg");
			Assert.Equal (14, files.Count);
			// Every file must open with the same four fixed bytes; the DOC test checks the same
			// header.
			Assert.All (files, f => Assert.Equal (new byte [] { 0xD0, 0xCF, 0x11, 0xE0 }, File.ReadAllBytes (f).Take (4)));
			var oba = Aspose.Email.MailMessage.Load (files.Single (f => Path.GetFileName (f).StartsWith ("New OBA")));
			Assert.Equal ("New OBA's", oba.Subject);
			// Loading the file back shows that the subject's apostrophe and all 11 attachments
			// survived.
			Assert.Equal (11, oba.Attachments.Count);
		}

		[Fact]
		public void PdfExportEmbedsAttachmentsAndWatermarksTheTrial ()
		{
			var app = new App ();
			var files = App.Written (app.Export (Enron, "PDF", OnlyTwGroup), ".pdf");
			Assert.Equal (14, files.Count);
			string obaFile = files.Single (f => Path.GetFileName (f).StartsWith ("New OBA"));
			// Latin1 maps each byte to one character, so the binary PDF can be searched as text.
			string oba = File.ReadAllText (obaFile, Encoding.Latin1);
			Assert.StartsWith ("%PDF", oba);
			Assert.Contains ("/EmbeddedFiles", oba);
			// /ca sets a fill opacity in the PDF graphics state; 0.49 is the value this test ties
			// to the trial watermark.
			Assert.Contains ("/ca 0.49", oba);
			// The body's 321-character attribution line wraps onto the page, to its last words.
			var pdftotext = Process.Start (new ProcessStartInfo ("pdftotext") { ArgumentList = { obaFile, "-" }, RedirectStandardOutput = true });
			Assert.Contains ("(http://www.zlti.com).", pdftotext.StandardOutput.ReadToEnd ());
		}

		[Fact]
		public void DocExportWritesWordDocuments ()
		{
			var app = new App ();
			// Only Sent Items stays ticked, and files under an Attachments folder are left out, so
			// only the messages are counted.
			var files = App.Written (app.Export (Enron, "DOC", new [] { Mlokay, Mlokay + "/Personal", Mlokay + "/Systems", Mlokay + "/TW-Commercial Group" }), ".doc")
				.Where (f => Subfolder (f) != "Attachments").ToList ();
			Assert.Equal (2, files.Count);
			Assert.All (files, f => Assert.Equal (new byte [] { 0xD0, 0xCF, 0x11, 0xE0 }, File.ReadAllBytes (f).Take (4)));
			Assert.Contains ("| 2 | 0 | 0 | 0 | Complete", app.Output);
		}

		[Theory]
		[InlineData (0, "Cirque du Soleil - Dralion_30-10-2001.eml")]
		[InlineData (1, "Lokay_Cirque du Soleil - Dralion_2001-10-30.eml")]
		[InlineData (2, "Lokay_Cirque du Soleil - Dralion_30-10-2001.eml")]
		[InlineData (3, "30-10-2001_Lokay_Cirque du Soleil - Dralion.eml")]
		[InlineData (5, "2001-10-30-0352.eml")]
		[InlineData (7, "10-30-2001_Cirque du Soleil - Dralion_Lokay.eml")]
		[InlineData (9, "2.eml")]
		public void NamingConventionNamesTheFiles (int convention, string name)
		{
			var app = new App ();
			// The index picks the title to select; the empty slots are conventions this theory
			// does not cover.
			string title = new [] { "Subject_DD-MM-YYYY", "From_Subject_YYYY-MM-DD", "From_Subject_DD-MM-YYYY", "DD-MM-YYYY_From_Subject", "", "YYYY-MM-DD-HHMM", "", "MM-DD-YYYY_Subject_From", "", "Auto-number" } [convention];
			string destination = app.Export (Enron, "EML", new [] { Mlokay, Mlokay + "/Personal", Mlokay + "/Systems", Mlokay + "/TW-Commercial Group" }, tab3: new [] { "select PopupNameCon " + title });
			var names = App.Written (destination, ".eml").Select (Path.GetFileName).ToList ();
			Assert.Equal (2, names.Count);
			// The Cirque item, dated 29 Oct 2001 19:52:40 -0800, is 30 Oct 03:52 in UTC, and that
			// is the day and time the names carry, as in 2001-10-30-0352; Auto-number gives one of
			// the two files the name 2.eml.
			Assert.Contains (name, names);
		}
	}
}
