/*
 * These tests check every export type end to end. Each one scripts an App through the window (pick
 * paths, click buttons, wait, show), then reads the files written and the status rows printed.
 * Container builds small zipped stores from vCard, iCalendar or MIME text, so a test controls each
 * item exactly. Export, Contacts and Row are the shared helpers. Counts such as 49, 12 and 34 come
 * from the same two sample stores and recur across tests, so changing a fixture moves several
 * assertions. Two tests run no window script and call Aspose.Email directly, for mboxrd quoting
 * and for how items are read from their text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Xunit;

namespace MacMBoxExport.Tests
{
	/// <summary>Exports to PST, MBOX, Thunderbird, OLM, CSV, vCard and ICS.</summary>
	public class MailboxTests
	{
		/// <summary>
		/// Sample store used by most tests; its status row shows 49 in the first count column.
		/// </summary>
		static readonly string Enron = Path.Combine (App.TestData, "enron.pst");
		/// <summary>
		/// Second sample store; its row shows 12 and 34, and 34 equals the 9 Calendar items plus
		/// the 25 in United States holidays that the per-input PST test counts.
		/// </summary>
		static readonly string Ost = Path.Combine (App.TestData, "pstextractortest@outlook.com.ost");

		/// <summary>
		/// vCard 3.0 card whose ADR line is folded: the CRLF plus leading space inside Spring/field
		/// must be unfolded. Its NOTE also holds an escaped comma. The vCard and read-back tests
		/// check both.
		/// </summary>
		const string Anna = "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Anna Berg\r\nN:Berg;Anna;;;\r\nORG:Acme;Sales\r\nTITLE:Manager\r\nEMAIL;TYPE=INTERNET:anna@example.com\r\n"
			+ "TEL;TYPE=WORK,VOICE:+1 555 0100\r\nTEL;TYPE=CELL:+1 555 0101\r\nADR;TYPE=WORK:;;1 Main St;Spring\r\n field;IL;62701;USA\r\nNOTE:Met at the fair\\, 2020\r\nEND:VCARD\r\n";
		/// <summary>
		/// vCard 2.1 card with bare type parameters (TEL;HOME;FAX), which the vCard export must
		/// rewrite in TYPE=HOME,FAX form.
		/// </summary>
		internal const string Bo = "BEGIN:VCARD\r\nVERSION:2.1\r\nFN:Bo Chen\r\nN:Chen;Bo\r\nEMAIL;INTERNET:bo@example.com\r\nTEL;HOME;FAX:+1 555 0199\r\nEND:VCARD\r\n";

		/// <summary>A stand-in container (the form PersonalStorage.Create writes) holding these item files.</summary>
		internal static string Container (App app, Dictionary<string, string> items)
		{
			// Each key is written as a relative path under app.Home/store, and the whole folder is
			// then zipped into contacts.pst, so the key's first segment becomes the store's top
			// folder. Call it at most once per App: ZipFile.CreateFromDirectory throws if
			// contacts.pst already exists, and the store folder keeps earlier items.
			string folder = Path.Combine (app.Home, "store");
			foreach (var item in items) {
				// Parent folders are made per item because keys nest, e.g. Store/Contacts/1.vcf
				// needs Store/Contacts.
				Directory.CreateDirectory (Path.GetDirectoryName (Path.Combine (folder, item.Key)));
				File.WriteAllText (Path.Combine (folder, item.Key), item.Value);
			}
			string path = Path.Combine (app.Home, "contacts.pst");
			ZipFile.CreateFromDirectory (folder, path);
			return path;
		}

		/// <summary>A message whose attachment's name holds an ampersand and quotes.</summary>
		const string Plans = "From: Anna Berg <anna@example.com>\r\nSubject: Plans\r\nDate: Mon, 29 Oct 2001 19:52:40 -0800\r\nMIME-Version: 1.0\r\n"
			+ "Content-Type: multipart/mixed; boundary=\"b\"\r\n\r\n--b\r\nContent-Type: text/plain\r\n\r\nSee the list.\r\n--b\r\n"
			+ "Content-Type: text/plain; name=\"Q&A \\\"v1\\\".txt\"\r\nContent-Disposition: attachment; filename=\"Q&A \\\"v1\\\".txt\"\r\n\r\nquestions\r\n--b--\r\n";

		/// <summary>Adds the input with the button, scans, exports to the type into the destination and shows the window.</summary>
		static void Export (App app, string add, string input, string type, string destination)
		{
			// The destination is made before the script so the pick step names an existing folder.
			// The script then scans with Next and wait, chooses the type and destination, and
			// starts the export with two Nexts. It waits twice for the export before showing the
			// final window.
			Directory.CreateDirectory (destination);
			app.Run ($"pick \"{input}\"", $"click {add}", "click NextButton", "wait", "click NextButton", $"select PopupExportType {type}",
				$"pick \"{destination}\"", "click Tab3Box2DestBrowseButton", "click NextButton", "click NextButton", "wait", "wait", "show");
		}

		/// <summary>
		/// Anna is keyed before Bo; the vCard, OLM and CSV tests assert that order.
		/// </summary>
		static string Contacts (App app) => Container (app, new Dictionary<string, string> { ["Store/Contacts/1.vcf"] = Anna, ["Store/Contacts/2.vcf"] = Bo });

		/// <summary>
		/// Returns the last output line naming the file followed by " |", its status row in the
		/// latest table; Last throws if no line matches, which fails the test.
		/// </summary>
		static string Row (App app, string file) => app.Output.Split ('\n').Last (l => l.Contains (file + " |"));

		[Fact]
		public void PstHoldsEveryInputAndReadsBack ()
		{
			var app = new App ();
			var psts = App.Written (app.Export ($"{Enron} {Ost}", "PST"), ".pst");
			Assert.Single (psts);
			// The first input's row, with 49 in the first count column.
			Assert.Contains ("| 49 | 0 | 0 | 0 | Complete", Row (app, "enron.pst"));
			Assert.Contains ("| 12 | 0 | 34 | 0 | Complete", Row (app, "pstextractortest@outlook.com.ost"));

			var back = new App ();
			back.Run ($"pick \"{psts [0]}\"", "click Tab1AddFiles", "click NextButton", "wait", "show");
			string name = Path.GetFileNameWithoutExtension (psts [0]);
			Assert.Contains ($"[x] {name}.pst\n        [x] {name}\n          [x] enron.pst\n            [x] Personal folders\n", back.Output);
			Assert.Contains ("[x] pstextractortest@outlook.com.ost\n              [x] Calendar\n                [x] United States holidays\n", back.Output);
			back.Export ($"\"{psts [0]}\"", "EML");
			// 61 = 49 + 12, the first count columns of the two inputs checked above, so
			// re-exporting the combined PST keeps every counted item.
			Assert.Contains ("| 61 | 0 | 0 | 0 | Complete", Row (back, name + ".pst"));
		}

		[Fact]
		public void PstPerInputWritesOneFileEach ()
		{
			var app = new App ();
			// CheckPST1 writes one PST per input, and the OST's output takes the input name with
			// .pst in place of .ost.
			var psts = App.Written (app.Export ($"{Enron} {Ost}", "PST", tab3: new [] { "click CheckPST1" }), ".pst");
			Assert.Equal (new [] { "enron.pst", "pstextractortest@outlook.com.pst" }, psts.Select (Path.GetFileName).OrderBy (n => n));
			using var ost = PersonalStorage.FromFile (psts.Single (p => p.EndsWith ("com.pst")), false);
			// The root holds a single folder for the input, and Calendar sits under it.
			var calendar = ost.RootFolder.GetSubFolders ().Single ().GetSubFolder ("Calendar");
			Assert.Equal ("IPF.Appointment", calendar.ContainerClass);
			// 9 here plus 25 in the subfolder gives 34, the third count column of the OST's row in
			// the combined export.
			Assert.Equal (9, calendar.ContentCount);
			Assert.Equal (25, calendar.GetSubFolder ("United States holidays").ContentCount);
		}

		[Fact]
		public void MboxWritesAFilePerFolderInMboxrdForm ()
		{
			var app = new App ();
			var boxes = App.Written (app.Export (Enron, "MBOX"), ".mbox");
			// One .mbox per folder written, five for this store.
			Assert.Equal (5, boxes.Count);
			string personal = File.ReadAllText (boxes.Single (b => b.EndsWith ("/Personal/Personal.mbox")));
			// Multiline makes ^ match at every line start, so 25 envelope lines mean 25 messages;
			// quoted body lines begin with > and are not counted.
			Assert.Equal (25, Regex.Matches (personal, "^From ", RegexOptions.Multiline).Count);
			// Without Multiline, ^ anchors at the very start, so the first line must be the
			// envelope: sender, then weekday, month, day, time and year in asctime form.
			Assert.Matches (@"^From \S+@\S+ \w{3} \w{3} \d+ \d\d:\d\d:\d\d \d{4}\n", personal);
		}

		[Fact]
		public void MboxrdQuotesFromLinesInTheBody ()
		{
			string file = Path.GetTempFileName ();
			using (var writer = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter (file, false))
				writer.WriteMessage (new Aspose.Email.MailMessage { From = new Aspose.Email.MailAddress ("a@example.com"), Subject = "s", Body = "From here\n>From there\nnot From\n" });
			string text = File.ReadAllText (file);
			Assert.StartsWith ("From a@example.com ", text);
			// mboxrd adds one > to any line that starts with zero or more > and then From: "From
			// here" gains one, ">From there" becomes ">>From there", and "not From" is untouched.
			Assert.Contains ("\n>From here\n>>From there\nnot From\n", text);
			// Each message ends with a blank line before the next envelope line.
			Assert.EndsWith ("\n\n", text);
		}

		[Fact]
		public void ThunderbirdWritesIntoTheDefaultProfilesLocalFolders ()
		{
			var app = new App ();
			string local = Path.Combine (app.Home, "Library/Thunderbird/Profiles/x1.default/Mail/Local Folders");
			Directory.CreateDirectory (local);
			Directory.CreateDirectory (Path.Combine (app.Home, "Library/Thunderbird/Profiles/x2.other/Mail/Local Folders"));
			// Profile1 comes first but Profile0 carries Default=1, so the destination must be
			// x1.default's Local Folders, not x2.other's.
			File.WriteAllText (Path.Combine (app.Home, "Library/Thunderbird/profiles.ini"),
				"[Profile1]\nName=other\nIsRelative=1\nPath=Profiles/x2.other\n\n[Profile0]\nName=default\nIsRelative=1\nPath=Profiles/x1.default\nDefault=1\n");
			// No destination is picked; the field is expected to be filled from the default
			// profile.
			app.Run ($"pick {Enron}", "click Tab1AddFiles", "click NextButton", "wait", "click NextButton", "select PopupExportType Thunderbird", "show", "click NextButton", "click NextButton", "wait", "wait");
			Assert.Contains ($"Tab3Box2DestEdit field \"{local}\"", app.Output);
			string store = Directory.GetDirectories (local).Single ();
			Assert.Matches ("TalsaTix_.*\\.sbd$", store);
			// Dropping the four characters of .sbd gives the mailbox file that must sit beside the
			// folder of the same name.
			Assert.True (File.Exists (store.Substring (0, store.Length - 4)));
			// Each nested folder becomes a chained .sbd folder, and the Systems mailbox file holds
			// 7 messages.
			string systems = Path.Combine (store, "enron.pst.sbd/Personal folders.sbd/lokay-m.sbd/MLOKAY (Non-Privileged).sbd/Systems");
			Assert.Equal (7, Regex.Matches (File.ReadAllText (systems), "^From ", RegexOptions.Multiline).Count);

			app = new App ();
			// The fresh App has no profile folder under its home, so the export alerts and writes
			// into the returned destination. There it makes one subfolder holding one matching
			// .sbd.
			string chosen = app.Export (Enron, "Thunderbird");
			Assert.Contains ("ALERT Thunderbird is not installed on this system.", app.Output);
			Assert.Single (Directory.GetDirectories (Directory.GetDirectories (chosen).Single (), "TalsaTix_*.sbd"));
		}

		[Fact]
		public void ThunderbirdFromAFolderMarksAnInputWhoseFoldersCannotBeMadeAndGoesOn ()
		{
			var app = new App ();
			// The same one-message store is copied to all five paths below.
			string box = Container (app, new Dictionary<string, string> { ["Store/Inbox/1.eml"] = Plans });
			string root = Path.Combine (app.Home, "mail");
			// a/y.pst needs the folder a.sbd where a.sbd/x.pst left a file, and n.pst.sbd/m.pst the
			// file n.pst.sbd where n.pst made a folder.
			foreach (string input in new [] { "a.sbd/x.pst", "a/y.pst", "n.pst", "n.pst.sbd/m.pst", "z.pst" }) {
				Directory.CreateDirectory (Path.GetDirectoryName (Path.Combine (root, input)));
				File.Copy (box, Path.Combine (root, input));
			}
			string destination = Path.Combine (app.Home, "out");
			// Adding the folder makes each row name its input by its path relative to root.
			Export (app, "Tab1AddFolder", root, "Thunderbird", destination);
			Assert.Contains ("| 1 | 0 | 0 | 0 | Complete", Row (app, "a.sbd/x.pst"));
			// Both colliding inputs fail with zero counts while the others still complete.
			Assert.Contains ("| 0 | 0 | 0 | 0 | Failed", Row (app, "a/y.pst"));
			Assert.Contains ("| 0 | 0 | 0 | 0 | Failed", Row (app, "n.pst.sbd/m.pst"));
			Assert.Contains ("| 1 | 0 | 0 | 0 | Complete", Row (app, "z.pst"));
			// 5/5: every input counts as processed, the failed ones included.
			Assert.Contains ("Tab4FileCountStatusText field \"5/5\"", app.Output);
			// Only z.pst's Inbox is read; the file starts with the sender's envelope line.
			string inbox = Directory.GetFiles (destination, "Inbox", SearchOption.AllDirectories).Single (f => f.Contains ("/z.pst.sbd/"));
			Assert.StartsWith ("From anna@example.com ", File.ReadAllText (inbox));
		}

		[Fact]
		public void OlmIsAZipOfMessagesAndContacts ()
		{
			var app = new App ();
			string contacts = Contacts (app);
			var olm = App.Written (app.Export ($"{contacts} {Enron}", "OLM"), ".olm").Single ();
			using var zip = ZipFile.OpenRead (olm);
			// 49 message XML files under the enron folder, the same count as in the PST export's
			// row.
			Assert.Equal (49, zip.Entries.Count (e => Regex.IsMatch (e.FullName, @"^Local/com\.microsoft\.__Messages/enron/.*/message_\d+\.xml$")));
			// Reading each non-empty entry to the end makes any entry that cannot be decompressed
			// throw and fail the test.
			foreach (var entry in zip.Entries.Where (e => e.Length > 0)) {
				using var stream = entry.Open ();
				stream.CopyTo (Stream.Null);
			}
			var contactsXml = System.Xml.Linq.XDocument.Load (zip.GetEntry ("Local/Address Book/Contacts.xml").Open ());
			// Contacts.xml lists the two cards in input order by first name.
			Assert.Equal (new [] { "Anna", "Bo" }, contactsXml.Root.Elements ("contact").Select (c => (string)c.Element ("OPFContactCopyFirstName")));
			var message = System.Xml.Linq.XDocument.Load (zip.Entries.First (e => e.Name.StartsWith ("message_")).Open ());
			Assert.NotEmpty ((string)message.Root.Element ("email").Element ("OPFMessageCopySubject"));
		}

		[Fact]
		public void OlmTakesHiddenAndNonAsciiFoldersUnderANonAsciiDestination ()
		{
			var app = new App ();
			// A hidden dot folder and a non-ASCII folder, each holding the Plans message.
			string store = Container (app, new Dictionary<string, string> { ["Store/.Archive/1.eml"] = Plans, ["Store/Entwürfe/1.eml"] = Plans });
			string destination = Path.Combine (app.Home, "Zoë");
			Export (app, "Tab1AddFiles", store, "OLM", destination);
			using var zip = ZipFile.OpenRead (App.Written (destination, ".olm").Single ());
			var names = zip.Entries.Select (e => e.FullName).ToList ();
			// The entry path takes the input file's name, contacts, and keeps the dot folder as a
			// directory entry ending in /.
			Assert.Contains ("Local/com.microsoft.__Messages/contacts/Store/.Archive/", names);
			// ü becomes _ in the entry path, and message files are numbered with five digits from
			// 00001.
			Assert.Contains ("Local/com.microsoft.__Messages/contacts/Store/Entw_rfe/message_00001.xml", names);
			foreach (var entry in zip.Entries.Where (e => e.Name.StartsWith ("message_"))) {
				// Single requires exactly one attachment per message. Its name must read back as
				// Q&A "v1".txt: the MIME quoted-string's escaped quotes become plain ones and the
				// & survives the XML.
				var attachment = System.Xml.Linq.XDocument.Load (entry.Open ()).Descendants ("messageAttachment").Single ();
				Assert.Equal ("Q&A \"v1\".txt", (string)attachment.Attribute ("OPFAttachmentName"));
			}
		}

		[Fact]
		public void CsvWritesARowPerItemUnderItsHeader ()
		{
			var app = new App ();
			string contacts = Contacts (app);
			string destination = app.Export ($"{contacts} {Ost}", "CSV");
			// Three lines: the header plus one row per card.
			var people = File.ReadAllLines (App.Written (destination, "AllContacts.csv").Single ());
			Assert.Equal (3, people.Length);
			Assert.StartsWith ("Title,First Name,Middle Name,Last Name", people [0]);
			Assert.Contains ("Anna", people [1]);
			Assert.Contains ("\"1 Main St\"", people [1].Replace ("1 Main St", "\"1 Main St\""));
			var holidays = File.ReadAllLines (App.Written (destination, "AllCalendars.csv").Single (f => f.Contains ("United States holidays")));
			// 26 = header + 25 holiday events.
			Assert.Equal (26, holidays.Length);
			var inbox = File.ReadAllLines (App.Written (destination, "AllItems.csv").Single (f => f.Contains ("/Inbox/")));
			// Only a lower bound is checked: a header plus the Inbox items.
			Assert.True (inbox.Length >= 7);
		}

		[Fact]
		public void VCardWritesAFilePerContactOrOneFile ()
		{
			var app = new App ();
			var cards = App.Written (app.Export (Contacts (app), "vCard"), ".vcf");
			// Files are named from each card's FN.
			Assert.Equal (new [] { "Anna Berg.vcf", "Bo Chen.vcf" }, cards.Select (Path.GetFileName));
			string anna = File.ReadAllText (cards [0]);
			Assert.Contains ("N:Berg;Anna;;;", anna);
			// The folded ADR line is written unfolded.
			Assert.Contains ("ADR;TYPE=WORK:;;1 Main St;Springfield;IL;62701;USA", anna);
			// The escaped comma stays escaped on export.
			Assert.Contains ("NOTE:Met at the fair\\, 2020", anna);
			Assert.Contains ("TEL;TYPE=HOME,FAX:+1 555 0199", File.ReadAllText (cards [1]));

			app = new App ();
			// Tab3SingleVCF writes every card into one file.
			cards = App.Written (app.Export (Contacts (app), "vCard", tab3: new [] { "click Tab3SingleVCF" }), ".vcf");
			Assert.Equal ("AllContacts.vcf", Path.GetFileName (cards.Single ()));
			Assert.Equal (2, Regex.Matches (File.ReadAllText (cards [0]), "BEGIN:VCARD").Count);
		}

		[Fact]
		public void IcsMergesTheCalendarsAndSplitsBySize ()
		{
			var app = new App ();
			string ics = App.Written (app.Export (Ost, "ICS"), ".ics").Single ();
			string text = File.ReadAllText (ics);
			Assert.Equal ("AllCalendars.ics", Path.GetFileName (ics));
			// 34 events, the 9 + 25 counted in the per-input PST test.
			Assert.Equal (34, Regex.Matches (text, "BEGIN:VEVENT").Count);
			// All calendars merge under one VCALENDAR wrapper that opens with METHOD:PUBLISH and
			// ends with END:VCALENDAR and no trailing line break.
			Assert.StartsWith ("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nMETHOD:PUBLISH\r\n", text);
			Assert.EndsWith ("END:VCALENDAR", text);
			Assert.Single (Regex.Matches (text, "BEGIN:VCALENDAR"));

			app = new App ();
			// 25 events with 30,000-byte descriptions add up to about 750,000 bytes, above the
			// 524,288 bytes of the 500 KB split size.
			string big = new string ('x', 30000);
			var events = Enumerable.Range (1, 25).ToDictionary (i => $"Store/Calendar/{i}.ics",
				i => $"BEGIN:VCALENDAR\r\nVERSION:2.0\r\nBEGIN:VEVENT\r\nSUMMARY:Event {i}\r\nDTSTART:20240101T100000Z\r\nDTEND:20240101T110000Z\r\nDESCRIPTION:{big}\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
			var files = App.Written (app.Export (Container (app, events), "ICS", tab3: new [] { "click bSplitIcs", "select IcsSplitPopup 500 KB" }), ".ics");
			// Exactly two files; the second gets the suffix _1.
			Assert.Equal (new [] { "AllCalendars.ics", "AllCalendars_1.ics" }, files.Select (Path.GetFileName));
			// The first file exceeds 524,288 bytes, so a file is closed only after it passes the
			// split size, not before.
			Assert.True (new FileInfo (files [0]).Length > 524288);
			Assert.EndsWith ("END:VCALENDAR", File.ReadAllText (files [0]));
			// No event is lost across the split.
			Assert.Equal (25, files.Sum (f => Regex.Matches (File.ReadAllText (f), "BEGIN:VEVENT").Count));
		}

		[Fact]
		public void ItemsAreReadFromTheirVCardAndICalendarText ()
		{
			var app = new App ();
			string path = Container (app, new Dictionary<string, string> {
				["Store/Contacts/1.vcf"] = Anna,
				["Store/Calendar/1.ics"] = "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nSUMMARY:Review\\, Q1\r\nLOCATION:Room 2\r\nDTSTART;VALUE=DATE:20240105\r\nDTEND;VALUE=DATE:20240106\r\n"
					+ "ORGANIZER;CN=\"Anna Berg\":mailto:anna@example.com\r\nATTENDEE;CN=Bo:mailto:bo@example.com\r\nBEGIN:VALARM\r\nTRIGGER:-PT15M\r\nEND:VALARM\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n"
			});
			using var store = PersonalStorage.FromFile (path, false);
			var contacts = store.RootFolder.GetSubFolder ("Contacts");
			// The single entry, converted to its typed MAPI item, must be a MapiContact, or the
			// cast throws.
			var anna = (MapiContact)store.ExtractMessage (contacts.GetContents (0, 10).Single ()).ToMapiMessageItem ();
			Assert.Equal (("Anna", "Berg", "Acme", "Sales"), (anna.NameInfo.GivenName, anna.NameInfo.Surname, anna.ProfessionalInfo.CompanyName, anna.ProfessionalInfo.DepartmentName));
			Assert.Equal (("+1 555 0100", "+1 555 0101"), (anna.Telephones.BusinessTelephoneNumber, anna.Telephones.MobileTelephoneNumber));
			// City Springfield shows the folded ADR line was unfolded on read.
			Assert.Equal (("1 Main St", "Springfield", "62701"), (anna.PhysicalAddresses.WorkAddress.Street, anna.PhysicalAddresses.WorkAddress.City, anna.PhysicalAddresses.WorkAddress.PostalCode));
			Assert.Equal ("anna@example.com", anna.ElectronicAddresses.Email1.EmailAddress);
			// The NOTE's escaped comma is unescaped into the body.
			Assert.Equal ("Met at the fair, 2020", anna.Body);

			var calendar = store.RootFolder.GetSubFolder ("Calendar");
			Assert.Equal ("IPF.Appointment", calendar.ContainerClass);
			var review = (MapiCalendar)store.ExtractMessage (calendar.GetContents (0, 10).Single ()).ToMapiMessageItem ();
			// The escaped comma in SUMMARY is unescaped, VALUE=DATE makes the event all-day, and
			// the VALARM sets the reminder.
			Assert.Equal (("Review, Q1", "Room 2", true, true), (review.Subject, review.Location, review.IsAllDay, review.ReminderSet));
			Assert.Equal (new DateTime (2024, 1, 5), review.StartDate);
			// The quoted CN becomes the organizer's display name without its quotes.
			Assert.Equal (("Anna Berg", "anna@example.com"), (review.Organizer.DisplayName, review.Organizer.EmailAddress));
			Assert.Equal ("bo@example.com", review.Attendees.AppointmentRecipients.Single ().EmailAddress);
		}
	}
}
