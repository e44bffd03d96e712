/*
 * Empties the test accounts on the local IMAP server, then runs IMAP, Gmail or Yahoo exports of
 * enron.pst with account lines typed on Tab3. Afterwards it lists the server's folders and counts
 * their messages. Mailbox serves both to empty an account before a run and to read back the
 * result. Account builds the Tab3 lines that the exports use.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MailKit;
using MailKit.Net.Imap;
using Xunit;

namespace MacMBoxExport.Tests
{
	/// <summary>
	/// Uploads to the local IMAP server that tests/servers/imap.sh starts (dovecot on 127.0.0.1:993,
	/// imap.gmail.com and imap.mail.yahoo.com mapped to it).
	/// </summary>
	public class ImapTests
	{
		static readonly string Enron = Path.Combine (App.TestData, "enron.pst");
		/// <summary>
		/// Folder path below the file name, as it appears inside the uploaded folder names.
		/// </summary>
		const string Mlokay = "Personal folders/lokay-m/MLOKAY (Non-Privileged)";

		/// <summary>Logs in as the user, empties the mailbox first when asked, and gives each folder with its message count.</summary>
		static Dictionary<string, int> Mailbox (string user, bool empty = false)
		{
			using var client = new ImapClient ();
			client.Connect ("localhost", 993, MailKit.Security.SecureSocketOptions.SslOnConnect);
			client.Authenticate (user, "secret");
			// Takes every folder of the first personal namespace except INBOX, matched ignoring
			// case as IMAP requires.
			var all = client.GetFolders (client.PersonalNamespaces [0]).Where (f => !f.FullName.Equals ("INBOX", System.StringComparison.OrdinalIgnoreCase)).ToList ();
			if (empty) {
				// Deleting the longest names first removes children before their parents, for
				// example A/B/C before A/B before A.
				foreach (var folder in all.OrderByDescending (f => f.FullName.Length))
					folder.Delete ();
				return new Dictionary<string, int> ();
			}
			// Each folder is opened read-only only to read its message count, then closed before
			// the next one.
			return all.ToDictionary (f => f.FullName, f => { f.Open (FolderAccess.ReadOnly); int n = f.Count; f.Close (); return n; });
		}

		static string [] Account (string type, string email, string password, string host = null, string port = null)
		{
			var lines = new List<string> { $"type Tab3Box4EditEmail {email}", $"type Tab3Box4EditPassword {password}" };
			// Host and port are typed only when given; the Gmail and Yahoo runs leave them out.
			if (host != null)
				lines.AddRange (new [] { $"type Tab3Box4EditHost {host}", $"type Tab3Box4EditPort {port}" });
			return lines.ToArray ();
		}

		[Fact]
		public void ImapUploadMakesTheRunsFoldersWithTheMessages ()
		{
			// The server keeps mail between tests, so the account is emptied before each run.
			Mailbox ("tester@localhost", empty: true);
			var app = new App ();
			app.Export (Enron, "IMAP", tab3: Account ("IMAP", "tester@localhost", "secret", "localhost", "993"));
			Assert.Contains ("| 49 | 0 | 0 | 0 | Complete", app.Output);
			var box = Mailbox ("tester@localhost");
			// Exactly one top-level folder must exist, the run's own, and this check takes "/" as
			// the delimiter.
			string root = box.Keys.Single (k => !k.Contains ('/'));
			Assert.StartsWith ("TalsaTix_", root);
			// Personal holds 47 messages, of which the trial uploads 25; together with the 7 in
			// Systems, the folders still sum to 49.
			Assert.Equal (25, box [$"{root}/enron.pst/{Mlokay}/Personal"]);
			Assert.Equal (7, box [$"{root}/enron.pst/{Mlokay}/Systems"]);
			Assert.Equal (49, box.Values.Sum ());
		}

		[Fact]
		public void DefaultFoldersPutTheMessagesAtTheMailboxTop ()
		{
			Mailbox ("tester@localhost", empty: true);
			var app = new App ();
			// With Tab3DefaultFolder the run's top folder and the enron.pst level are absent, so
			// the store's folders sit at the mailbox top.
			app.Export (Enron, "IMAP", tab3: Account ("IMAP", "tester@localhost", "secret", "localhost", "993").Append ("click Tab3DefaultFolder").ToArray ());
			var box = Mailbox ("tester@localhost");
			Assert.Equal (25, box [Mlokay + "/Personal"]);
			Assert.Equal (14, box [Mlokay + "/TW-Commercial Group"]);
			Assert.DoesNotContain (box.Keys, k => k.StartsWith ("TalsaTix_"));
		}

		[Fact]
		public void WrongPasswordShowsAuthenticationFailedAndUploadsNothing ()
		{
			Mailbox ("tester@localhost", empty: true);
			var app = new App ();
			app.Export (Enron, "IMAP", tab3: Account ("IMAP", "tester@localhost", "wrong", "localhost", "993"));
			Assert.Contains ("ALERT Authentication failed | Email or password is wrong. Please enter valid IMAP Email Address or Password.", app.Output);
			Assert.Contains ("BackButton button \"Back\"\n", app.Output);
			// An empty dictionary means that no folder besides INBOX was created.
			Assert.Empty (Mailbox ("tester@localhost"));
		}

		[Fact]
		public void HostThatDoesNotAnswerShowsTheHostAlert ()
		{
			// Port 0 lets the system pick a free port; the listener never accepts or answers, so a
			// connection is queued but no IMAP greeting ever comes.
			var silent = new TcpListener (IPAddress.Loopback, 0);
			silent.Start ();
			int port = ((IPEndPoint)silent.LocalEndpoint).Port;
			var app = new App ();
			app.Export (Enron, "IMAP", tab3: Account ("IMAP", "tester@localhost", "secret", "localhost", port.ToString ()));
			// The listener is stopped only after the run, so the port stays open while the program
			// tries it.
			silent.Stop ();
			Assert.Contains ("ALERT Authentication failed | Please enter valid IMAP host address.", app.Output);
		}

		[Theory]
		[InlineData ("Gmail", "tester@gmail.com")]
		[InlineData ("Yahoo", "tester@yahoo.com")]
		public void GmailAndYahooCompleteABareUserName (string type, string user)
		{
			Mailbox (user, empty: true);
			var app = new App ();
			// Only the bare name is typed, with no host, while the mailbox checked uses the full
			// address.
			app.Export (Enron, type, tab3: Account (type, "tester", "secret"));
			Assert.Contains ("| 49 | 0 | 0 | 0 | Complete", app.Output);
			var box = Mailbox (user);
			Assert.Equal (49, box.Values.Sum ());
			Assert.Contains (box.Keys, k => k.StartsWith ("TalsaTix_") && k.EndsWith ("/Personal") && box [k] == 25);
		}
	}
}
