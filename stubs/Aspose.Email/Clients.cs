// Replacement of Aspose.Email (clients): the members the program calls.
using System;

namespace Aspose.Email.Clients
{
	[Flags]
	public enum SecurityOptions { None = 0, SSLExplicit = 1, SSLImplicit = 2, Auto = 4 }

	public class OAuthToken
	{
		public OAuthToken (string token) { Token = token; }
		public string Token { get; }
	}

	/// <summary>Gives the access token a client signs in with.</summary>
	public interface ITokenProvider : IDisposable
	{
		OAuthToken GetAccessToken ();
		OAuthToken GetAccessToken (bool ignoreExistingToken);
	}
}

namespace Aspose.Email.Clients.Graph
{
	/// <summary>A Graph client; the program only declares a field of this type.</summary>
	public interface IGraphClient { }
}

namespace Aspose.Email.Clients.Exchange
{
	public class ExchangeFolderInfo { }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
	/// <summary>Imported by the program; nothing in this namespace is called.</summary>
	public static class WebServiceNamespace { }
}

namespace Aspose.Email.Clients.Pop3
{
	/// <summary>Imported by the program; nothing in this namespace is called.</summary>
	public static class Pop3Namespace { }
}

namespace Aspose.Email.Clients.Smtp
{
	/// <summary>Imported by the program; nothing in this namespace is called.</summary>
	public static class SmtpNamespace { }
}

namespace Aspose.Email.Clients.Imap
{
	/// <summary>
	/// An IMAP client that hands on to MailKit. The constructor only keeps the account; the first
	/// read of AccessToken or CurrentConnection connects and logs in.
	/// </summary>
	public class ImapClient : IDisposable
	{
		readonly string host, user, password;
		readonly int port;
		MailKit.Net.Imap.ImapClient client;

		public ImapClient (string host, int port, string user, string password)
		{
			this.host = host;
			this.port = port;
			this.user = user;
			this.password = password;
		}

		public SecurityOptions SecurityOptions { get; set; } = SecurityOptions.Auto;
		/// <summary>The time each operation may take, in milliseconds.</summary>
		public int Timeout { get; set; } = 100000;

		/// <summary>This client logs in with a password, so it has no token; the read connects and logs in.</summary>
		public object AccessToken {
			get {
				Connected ();
				return null;
			}
		}

		public object CurrentConnection => Connected ();

		/// <summary>
		/// Connects and logs in once. A refused login throws an exception that says "Invalid
		/// Credentials"; a server that does not answer in time, a TimeoutException.
		/// </summary>
		MailKit.Net.Imap.ImapClient Connected ()
		{
			if (client != null && client.IsAuthenticated)
				return client;
			client?.Dispose ();
			client = new MailKit.Net.Imap.ImapClient { Timeout = Timeout };
			var options = SecurityOptions.HasFlag (SecurityOptions.SSLImplicit) ? MailKit.Security.SecureSocketOptions.SslOnConnect
				: SecurityOptions.HasFlag (SecurityOptions.SSLExplicit) ? MailKit.Security.SecureSocketOptions.StartTls
				: MailKit.Security.SecureSocketOptions.Auto;
			var started = DateTime.UtcNow;
			try {
				client.Connect (host, port, options);
			} catch (Exception e) when (!(e is TimeoutException) && (DateTime.UtcNow - started).TotalMilliseconds >= Timeout) {
				throw new TimeoutException (host + " did not answer within " + Timeout + " ms", e);
			}
			try {
				client.Authenticate (user, password);
			} catch (MailKit.Security.AuthenticationException e) {
				throw new InvalidOperationException ("Invalid Credentials: " + e.Message, e);
			}
			return client;
		}

		MailKit.IMailFolder Root => Connected ().GetFolder (client.PersonalNamespaces [0]);

		public string Delimiter => Root.DirectorySeparator.ToString ();

		public string CurrentFolder => client?.Inbox?.IsOpen == true ? client.Inbox.FullName : "";

		public bool ExistFolder (string name)
		{
			try {
				Connected ().GetFolder (name);
				return true;
			} catch (MailKit.FolderNotFoundException) {
				return false;
			}
		}

		/// <summary>Creates the folder, with each missing folder on its path.</summary>
		public void CreateFolder (string name)
		{
			var folder = Root;
			foreach (string part in name.Split (folder.DirectorySeparator, StringSplitOptions.RemoveEmptyEntries)) {
				try {
					folder = folder.GetSubfolder (part);
				} catch (MailKit.FolderNotFoundException) {
					folder = folder.Create (part, true);
				}
			}
		}

		public void AppendMessages (string folder, MailMessage message)
		{
			var target = Connected ().GetFolder (folder);
			var mime = message.ToMime ();
			target.Append (new MailKit.AppendRequest (mime, MailKit.MessageFlags.None, mime.Date));
		}

		public void Dispose ()
		{
			if (client == null)
				return;
			try {
				if (client.IsConnected)
					client.Disconnect (true);
			} catch (Exception) {
			}
			client.Dispose ();
		}
	}
}
