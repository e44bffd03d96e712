// Stand-in for the Microsoft sign-in service (login.microsoftonline.com) and Microsoft Graph
// (graph.microsoft.com), which can't be reached here: one small HTTPS service on 127.0.0.1:443,
// with both names mapped to 127.0.0.1. It answers the endpoints MSAL calls for an interactive
// sign-in of a public client and the Graph operations the program calls, keeping what it is sent
// and answering from it. GET /_stub/state lists what it holds; POST /_stub/refuse makes the next
// sign-in fail; POST /_stub/reset empties it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder (args);
builder.Logging.ClearProviders ();
string certificate = args.Length > 0 ? args [0] : "/var/tmp/mmx-servers/ca/online";
builder.WebHost.ConfigureKestrel (k => k.Listen (IPAddress.Loopback, 443, l => l.UseHttps (X509Certificate2.CreateFromPemFile (certificate + ".crt", certificate + ".key"))));
var app = builder.Build ();
var store = new Store ();

// --- Sign-in (login.microsoftonline.com) ---
app.MapGet ("/{tenant}/discovery/instance", (string tenant) => Results.Json (new Dictionary<string, object> {
	["tenant_discovery_endpoint"] = $"https://login.microsoftonline.com/{tenant}/v2.0/.well-known/openid-configuration",
	["api-version"] = "1.1",
	["metadata"] = new [] { new { preferred_network = "login.microsoftonline.com", preferred_cache = "login.windows.net", aliases = new [] { "login.microsoftonline.com", "login.windows.net", "login.microsoft.com", "sts.windows.net" } } }
}));

// Only three fields are served, and the issuer keeps the literal {tenantid} whatever the path's
// tenant; the real document lists more, such as jwks_uri.
app.MapGet ("/{tenant}/v2.0/.well-known/openid-configuration", (string tenant) => Results.Json (new {
	authorization_endpoint = $"https://login.microsoftonline.com/{tenant}/oauth2/v2.0/authorize",
	token_endpoint = $"https://login.microsoftonline.com/{tenant}/oauth2/v2.0/token",
	issuer = "https://login.microsoftonline.com/{tenantid}/v2.0"
}));

// The sign-in page: it signs the test user in at once and hands the browser a form that posts the
// answer to the redirect URI (response_mode=form_post), or the refusal when one is set.
app.MapGet ("/{tenant}/oauth2/v2.0/authorize", (HttpRequest request) => {
	var answer = new Dictionary<string, string> { ["state"] = request.Query ["state"] };
	if (store.TakeRefusal ()) {
		answer ["error"] = "access_denied";
		answer ["error_description"] = "AADSTS50126: The sign-in was refused.";
	} else
		answer ["code"] = store.NewCode (request.Query ["client_id"], request.Query ["scope"]);
	string fields = string.Concat (answer.Select (a => $"<input type=\"hidden\" name=\"{a.Key}\" value=\"{WebUtility.HtmlEncode (a.Value)}\"/>\n"));
	return Results.Content ($"<html><body onload=\"document.forms[0].submit()\">\n<form method=\"post\" action=\"{WebUtility.HtmlEncode (request.Query ["redirect_uri"])}\">\n{fields}</form></body></html>\n", "text/html");
});

app.MapPost ("/{tenant}/oauth2/v2.0/token", async (HttpRequest request) => {
	var form = await request.ReadFormAsync ();
	string grant = form ["grant_type"];
	// Only an authorization_code grant is checked; any other grant, a refresh included, gets fresh
	// tokens without its token being looked at, while the real service validates it.
	if (grant == "authorization_code" && !store.TakeCode (form ["code"]))
		return Results.Json (new { error = "invalid_grant", error_description = "AADSTS70000: The code is not valid.", error_codes = new [] { 70000 } }, statusCode: 400);
	string client = form ["client_id"];
	string Part (object o) => Convert.ToBase64String (JsonSerializer.SerializeToUtf8Bytes (o)).TrimEnd ('=').Replace ('+', '-').Replace ('/', '_');
	long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds ();
	// The ID token is unsigned (alg none, empty signature part), whereas the real service signs
	// its tokens.
	string idToken = Part (new { alg = "none", typ = "JWT" }) + "." + Part (new {
		aud = client, iss = $"https://login.microsoftonline.com/{Store.TenantId}/v2.0", iat = now, nbf = now, exp = now + 3600,
		name = "Test User", oid = Store.UserId, preferred_username = Store.UserName, sub = Store.UserId, tid = Store.TenantId, ver = "2.0"
	}) + ".";
	return Results.Json (new Dictionary<string, object> {
		["token_type"] = "Bearer", ["scope"] = (string)form ["scope"], ["expires_in"] = 3600, ["ext_expires_in"] = 3600,
		["access_token"] = store.NewToken (), ["refresh_token"] = Guid.NewGuid ().ToString ("N"), ["id_token"] = idToken,
		["client_info"] = Part (new { uid = Store.UserId, utid = Store.TenantId })
	});
});

// --- Microsoft Graph (graph.microsoft.com/v1.0) ---
var graph = app.MapGroup ("/v1.0/me").AddEndpointFilter (async (context, next) =>
	store.Authorized (context.HttpContext.Request.Headers.Authorization) ? await next (context)
		: Results.Json (new { error = new { code = "InvalidAuthenticationToken", message = "Access token is empty or not valid." } }, statusCode: 401));

graph.MapGet ("/mailFolders", (HttpRequest r) => store.Page ("mailFolders", f => (string)f ["parentFolderId"] == Store.RootFolder, r));
graph.MapGet ("/mailFolders/{id}/childFolders", (string id, HttpRequest r) => store.Page ("mailFolders", f => (string)f ["parentFolderId"] == id, r));
graph.MapPost ("/mailFolders", async (HttpRequest r) => store.AddFolder (await Body (r), Store.RootFolder));
graph.MapPost ("/mailFolders/{id}/childFolders", async (string id, HttpRequest r) => store.Has ("mailFolders", id) ? store.AddFolder (await Body (r), id) : NotFound ());
graph.MapPost ("/mailFolders/{id}/messages", async (string id, HttpRequest r) => store.Has ("mailFolders", id) ? store.Add ("messages", await Body (r), "parentFolderId", id) : NotFound ());
graph.MapPost ("/mailFolders/{id}/messages/{message}/attachments", async (string id, string message, HttpRequest r) => store.Has ("messages", message) ? store.Add ("attachments", await Body (r), "messageId", message) : NotFound ());
graph.MapGet ("/contactFolders", (HttpRequest r) => store.Page ("contactFolders", f => true, r));
graph.MapPost ("/contactFolders", async (HttpRequest r) => store.Add ("contactFolders", await Body (r), "parentFolderId", Store.ContactsRoot));
graph.MapPost ("/contactFolders/{id}/contacts", async (string id, HttpRequest r) => store.Has ("contactFolders", id) ? store.Add ("contacts", await Body (r), "parentFolderId", id) : NotFound ());
graph.MapPost ("/contacts", async (HttpRequest r) => store.Add ("contacts", await Body (r), "parentFolderId", Store.ContactsRoot));
graph.MapGet ("/calendars", (HttpRequest r) => store.Page ("calendars", f => true, r));
graph.MapPost ("/calendars", async (HttpRequest r) => store.Add ("calendars", await Body (r), "owner", Store.UserName));
graph.MapPost ("/calendars/{id}/events", async (string id, HttpRequest r) => store.Has ("calendars", id) ? store.Add ("events", await Body (r), "calendarId", id) : NotFound ());
graph.MapMethods ("/calendars/{id}/events/{eventId}", new [] { "PATCH" }, async (string id, string eventId, HttpRequest r) => store.Has ("events", eventId) ? store.Update ("events", eventId, await Body (r)) : NotFound ());

// --- Checks ---
app.MapGet ("/_stub/state", () => Results.Text (store.Json (), "application/json"));
app.MapPost ("/_stub/refuse", () => { store.RefuseNext (); return Results.Ok (); });
app.MapPost ("/_stub/reset", () => { store.Reset (); return Results.Ok (); });

app.Run ();

static async System.Threading.Tasks.Task<JsonObject> Body (HttpRequest request) => (JsonObject)await JsonNode.ParseAsync (request.Body) ?? new JsonObject ();
static IResult NotFound () => Results.Json (new { error = new { code = "ErrorItemNotFound", message = "The specified object was not found in the store." } }, statusCode: 404);

/// <summary>What the service has been sent: the sign-in codes and tokens it issued, and the mailbox's items by kind.</summary>
class Store
{
	public const string RootFolder = "msgfolderroot", ContactsRoot = "contactsroot";
	public const string TenantId = "9188040d-6c67-4c5b-b112-36a304b66dad", UserId = "00000000-0000-0000-66f3-3332eca7ea81", UserName = "tester@outlook.com";
	readonly object sync = new object ();
	readonly Dictionary<string, List<JsonObject>> items = new Dictionary<string, List<JsonObject>> ();
	readonly HashSet<string> codes = new HashSet<string> (), tokens = new HashSet<string> ();
	bool refuse;
	int next;

	public string NewCode (string client, string scope) { lock (sync) { string c = "code-" + Guid.NewGuid ().ToString ("N"); codes.Add (c); return c; } }
	public bool TakeCode (string code) { lock (sync) return code != null && codes.Remove (code); }
	public string NewToken () { lock (sync) { string t = "token-" + Guid.NewGuid ().ToString ("N"); tokens.Add (t); return t; } }
	/// <summary>
	/// A token stays valid until the process ends, though the answer says expires_in 3600; real
	/// Graph refuses an expired token.
	/// </summary>
	public bool Authorized (string header) { lock (sync) return header != null && header.StartsWith ("Bearer ") && tokens.Contains (header.Substring (7)); }
	public void RefuseNext () { lock (sync) refuse = true; }
	public bool TakeRefusal () { lock (sync) { bool r = refuse; refuse = false; return r; } }
	public void Reset () { lock (sync) items.Clear (); }

	List<JsonObject> Kind (string kind) => items.TryGetValue (kind, out var list) ? list : items [kind] = new List<JsonObject> ();
	public bool Has (string kind, string id) { lock (sync) return Kind (kind).Any (i => (string)i ["id"] == id); }

	/// <summary>Keeps the item with a new id and the link to its parent, and answers it back.</summary>
	public IResult Add (string kind, JsonObject item, string link, string parent)
	{
		lock (sync) {
			// Ids are the kind plus a running number, such as messages-4, not Graph's long opaque
			// ids.
			item ["id"] = kind + "-" + (++next);
			item [link] = parent;
			Kind (kind).Add (item);
			return Results.Json (item, statusCode: 201);
		}
	}

	/// <summary>A folder whose name its parent already has is refused with Graph's error.</summary>
	public IResult AddFolder (JsonObject folder, string parent)
	{
		lock (sync) {
			string name = (string)folder ["displayName"];
			if (Kind ("mailFolders").Any (f => (string)f ["parentFolderId"] == parent && string.Equals ((string)f ["displayName"], name, StringComparison.OrdinalIgnoreCase)))
				return Results.Json (new { error = new { code = "ErrorFolderExists", message = "A folder with the specified name already exists., " + name } }, statusCode: 409);
			// The count stays 0 when child folders are added later, unlike Graph, which reports
			// the real number.
			folder ["childFolderCount"] = 0;
			return Add ("mailFolders", folder, "parentFolderId", parent);
		}
	}

	public IResult Update (string kind, string id, JsonObject changes)
	{
		lock (sync) {
			var item = Kind (kind).Single (i => (string)i ["id"] == id);
			foreach (var change in changes.ToList ()) {
				changes.Remove (change.Key);
				item [change.Key] = change.Value;
			}
			return Results.Json (item);
		}
	}

	/// <summary>One page ($top, default 10, from $skip) with an absolute @odata.nextLink to the next.</summary>
	public IResult Page (string kind, Func<JsonObject, bool> which, HttpRequest request)
	{
		lock (sync) {
			// Only $top and $skip are read; other query options such as $filter or $select are
			// ignored, though Graph would apply them.
			int top = int.TryParse (request.Query ["$top"], out int t) ? t : 10, skip = int.TryParse (request.Query ["$skip"], out int s) ? s : 0;
			var all = Kind (kind).Where (which).ToList ();
			var page = new JsonObject { ["value"] = new JsonArray (all.Skip (skip).Take (top).Select (i => (JsonNode)i.DeepClone ()).ToArray ()) };
			if (skip + top < all.Count)
				page ["@odata.nextLink"] = $"https://graph.microsoft.com{request.Path}?$top={top}&$skip={skip + top}";
			return Results.Json (page);
		}
	}

	public string Json () { lock (sync) return JsonSerializer.Serialize (items); }
}
