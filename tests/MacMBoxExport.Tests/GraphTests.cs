using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Xunit;

namespace MacMBoxExport.Tests
{
	/// <summary>
	/// Uploads to Office 365 and Outlook.com through MSAL's interactive sign-in and Microsoft Graph,
	/// against the stand-in service that tests/servers/online.sh starts.
	/// </summary>
	public class GraphTests
	{
		/// <summary>
		/// One client serves every test, for both the control posts and the state reads.
		/// </summary>
		static readonly HttpClient service = new HttpClient ();

		/// <summary>
		/// Posts with no body and throws, through EnsureSuccessStatusCode, on any reply that is not
		/// a success.
		/// </summary>
		static void Service (string action) => service.PostAsync ("https://graph.microsoft.com/_stub/" + action, null).Result.EnsureSuccessStatusCode ();
		static JsonObject State () => (JsonObject)JsonNode.Parse (service.GetStringAsync ("https://graph.microsoft.com/_stub/state").Result);
		/// <summary>
		/// A kind missing from the state reads as an empty array, so its counts come out as zero.
		/// </summary>
		static IEnumerable<JsonNode> Items (JsonObject state, string kind) => state [kind]?.AsArray () ?? new JsonArray ();

		[Fact]
		public void Office365UploadMakesTheFoldersMessagesContactsAndEvents ()
		{
			Service ("reset");
			var app = new App ();
			// The pick line carries two paths: a container holding one contact file, and the OST
			// from the test data.
			app.Export ($"{MailboxTests.Container (app, new Dictionary<string, string> { ["Store/Contacts/1.vcf"] = MailboxTests.Bo })} {Path.Combine (App.TestData, "pstextractortest@outlook.com.ost")}", "Office 365", tab3: new [] { "type Tab3Box4EditEmail tester@outlook.com" });
			Assert.Contains ("login.microsoftonline.com/common/oauth2/v2.0/authorize", app.Opened);
			Assert.Contains ("| 0 | 1 | 0 | 0 | Complete", app.Output);
			// The container's row shows its one contact in the second count, and the OST's row
			// shows 34 in the third, matching the events counted below.
			Assert.Contains ("| 12 | 0 | 34 | 0 | Complete", app.Output);

			var state = State ();
			var folders = Items (state, "mailFolders").ToDictionary (f => (string)f ["id"]);
			// Follows parentFolderId upward while the parent is a known folder, so an Inbox whose
			// parent A has an unknown parent reads A/Inbox.
			string FolderPath (JsonNode f) => folders.TryGetValue ((string)f ["parentFolderId"], out var p) ? FolderPath (p) + "/" + (string)f ["displayName"] : (string)f ["displayName"];
			var inbox = folders.Values.Single (f => FolderPath (f).EndsWith ("/pstextractortest@outlook.com.ost/Inbox"));
			Assert.StartsWith ("TalsaTix_", FolderPath (inbox));
			Assert.Equal (10, Items (state, "messages").Count (m => (string)m ["parentFolderId"] == (string)inbox ["id"]));
			// An attachment may arrive inline on the message or as a separate record keyed by
			// messageId.
			Assert.Contains (Items (state, "messages"), m => m ["attachments"]?.AsArray ().Count > 0 || Items (state, "attachments").Any (a => (string)a ["messageId"] == (string)m ["id"]));

			var bo = Items (state, "contacts").Single ();
			Assert.Equal ("Bo Chen", (string)bo ["displayName"]);
			// The contact folder's display name carries its path inside the container.
			Assert.EndsWith ("/Store/Contacts", (string)Items (state, "contactFolders").Single (f => (string)f ["id"] == (string)bo ["parentFolderId"]) ["displayName"]);

			var holidays = Items (state, "calendars").Single (c => ((string)c ["name"]).EndsWith ("/Calendar/United States holidays"));
			// The trial: the first 25 of the holidays.
			Assert.Equal (25, Items (state, "events").Count (e => (string)e ["calendarId"] == (string)holidays ["id"]));
			Assert.Equal (34, Items (state, "events").Count ());
		}

		[Fact]
		public void OutlookComTakesTheSamePath ()
		{
			Service ("reset");
			var app = new App ();
			app.Export (Path.Combine (App.TestData, "enron.pst"), "Outlook.com", tab3: new [] { "type Tab3Box4EditEmail tester@outlook.com" });
			Assert.Contains ("| 49 | 0 | 0 | 0 | Complete", app.Output);
			Assert.Equal (49, Items (State (), "messages").Count ());
		}

		[Fact]
		public void RefusedSignInShowsTheAlertAndEnablesBack ()
		{
			Service ("reset");
			Service ("refuse");
			var app = new App ();
			app.Export (Path.Combine (App.TestData, "enron.pst"), "Office 365", tab3: new [] { "type Tab3Box4EditEmail tester@outlook.com" });
			// A refused sign-in leaves Filters selected, with Back's line ending right after its
			// label, and the service receives no messages.
			Assert.Contains ("ALERT Authentication failed | Please check your internet connection or Office 365 host address.", app.Output);
			Assert.Contains ("selected Filters (item 3)", app.Output);
			Assert.Contains ("BackButton button \"Back\"\n", app.Output);
			Assert.Empty (Items (State (), "messages"));
		}
	}
}
