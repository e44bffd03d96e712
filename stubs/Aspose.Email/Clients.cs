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
	public class ImapClient : IDisposable
	{
		public ImapClient (string host, int port, string user, string password) => throw new NotImplementedException ("comes with the IMAP upload");
		public SecurityOptions SecurityOptions { get; set; }
		public int Timeout { get; set; }
		public object AccessToken => throw new NotImplementedException ();
		public object CurrentConnection => throw new NotImplementedException ();
		public string Delimiter => throw new NotImplementedException ();
		public string CurrentFolder => throw new NotImplementedException ();
		public bool ExistFolder (string name) => throw new NotImplementedException ();
		public void CreateFolder (string name) => throw new NotImplementedException ();
		public void AppendMessages (string folder, MailMessage message) => throw new NotImplementedException ();
		public void Dispose () { }
	}
}
