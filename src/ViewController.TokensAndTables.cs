using AppKit;
using Foundation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Aspose.Email.Clients;
using Microsoft.Identity.Client;
using Azure.Core;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        // Delegate for refreshing node. 
        public delegate void RefreshNode();

        public delegate void UpdateTab4Status();

        // Foldwr to list out each folder.
        public delegate void getDir(string dir, ref long Pid, Node nn);
    }


    public class GraphTokenProviderTar : ITokenProvider, IDisposable
    {
        /// <summary>
        /// Delegated permissions requested at sign-in and silent refresh. Each must be granted to
        /// the app registration, or the service may reject the request with a scope error.
        /// </summary>
        public string[] scope1 = new string[]
{
    "user.readwrite",
    "mail.readwrite",
    "mailboxfolder.readwrite",
    "contacts.readwrite",
    "calendars.readwrite",
    "mailboxsettings.readwrite"

};

        private readonly IPublicClientApplication _app;
        private readonly string[] _scopes;
        private string _token;
        public GraphTokenProviderTar(AccessParameters accessParams)
        {
            // The redirect URI must match one registered for the client id. The "common" authority
            // accepts both work and personal accounts.
            _app = PublicClientApplicationBuilder.Create(accessParams.ClientId)
                .WithRedirectUri("http://localhost:64547")
                .WithAuthority(AzureCloudInstance.AzurePublic, "common", true)
                .Build();
            // Only the Graph ".default" scope is kept here; the interactive and silent calls use
            // scope1 instead.
            _scopes = new[] { accessParams.ApiUrl }; // must be one of scopes
        }
        /// <summary>
        /// Nothing to release; MSAL's token cache lives with _app.
        /// </summary>
        public void Dispose()
        {
        }
        public OAuthToken GetAccessToken()
        {
            return GetAccessToken(false);
        }
        public OAuthToken GetAccessToken(bool ignoreExistingToken)
        {
            // A cached token is reused without any expiry check; pass true to force a new sign-in
            // after the service rejects it.
            if (ignoreExistingToken == false && _token != null)
            {
                return new OAuthToken(_token);
            }
            else
            {
                // Blocks the calling thread on the async sign-in. Calling this from the UI thread
                // can deadlock if the awaited work needs to resume there. The result may be null,
                // in which case _token stays null and the next call signs in again.
                _token = GetAccessTokenAsync().GetAwaiter().GetResult();
                return new OAuthToken(_token);
            }
        }
        private async Task<string> GetAccessTokenAsync()
        {

            try
            {
                // Always signs in interactively with the fixed scope1 list, not the _scopes set in
                // the constructor. An AADSTS70011 service error (scope not accepted) is turned
                // into a null token rather than thrown; any other MSAL error still propagates to
                // the caller.
                Constants.resultTar = await _app.AcquireTokenInteractive(scope1)
                    .WithTenantId("common")
                                .ExecuteAsync();
            } catch(MsalServiceException e) when (e.Message.Contains("AADSTS70011"))
            {
                Constants.resultTar = null;
            }

            if (Constants.resultTar == null)
            {
                // iAsyncThreadRet is set to 1 on both the failure and the success path, so it
                // marks that the sign-in finished, not that it succeeded; callers must check the
                // returned token for null.
                Constants.iAsyncThreadRet = 1;
                return null;
            }
            _token = Constants.resultTar.AccessToken;
            Constants.iAsyncThreadRet = 1;
            return Constants.resultTar.AccessToken;
        }

        public string GetRefreshAccessToken()
        {
            try
            {
                // Requires an earlier successful interactive sign-in; if Constants.resultTar is
                // still null, this throws a NullReferenceException, which the AADSTS70011 filter
                // below does not catch.
                var account = Constants.resultTar.Account;

                // No needs to call the interactive overload if the specified scopes is the same as the returned access token.

                // GetAwaiter().GetResult() throws the service error itself, not wrapped in an
                // AggregateException, so the invalid-scope filter below can match it.
                Constants.resultTar = _app.AcquireTokenSilent(scope1, account)
                    .WithForceRefresh(true)
                                .ExecuteAsync().GetAwaiter().GetResult();
                Console.WriteLine("Token acquired");
            }
            catch (MsalServiceException e) when (e.Message.Contains("AADSTS70011"))
            {
                // Invalid Scope
                Console.WriteLine("Scope provided is not supported");
                Constants.resultTar = null;
            }

            if (Constants.resultTar == null)
            {
                Constants.iAsyncThreadRet = 1;
                return null;
            }
            _token = Constants.resultTar.AccessToken;
            Constants.iAsyncThreadRet = 1;
            return Constants.resultTar.AccessToken;
        }
    }


    public class AccessParameters
    {
        public string TenantId { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// Fixed to the multi-tenant endpoint; TenantId is not used here.
        /// </summary>
        public Uri Authority
        {
            get
            {
                return new Uri("https://login.microsoftonline.com/common/");
            }
        }
        public string ApiUrl
        {
            get { return "https://graph.microsoft.com/.default"; }
        }
    }


    public class CustomTokenCredential : TokenCredential
    {
        private AccessToken _token;
        /// <summary>
        /// DateTimeOffset.MinValue as the expiry means the token already reads as expired; this
        /// credential never renews it and hands back the same string on every request.
        /// </summary>
        public CustomTokenCredential(string token) : this(new AccessToken(token, DateTimeOffset.MinValue))
        { }
        public CustomTokenCredential(AccessToken accessToken)
        {
            _token = accessToken;
        }
        public override AccessToken GetToken(
                   TokenRequestContext requestContext,
             System.Threading.CancellationToken cancellationToken)
        {
            return _token;
        }
        public override ValueTask<AccessToken> GetTokenAsync(
            TokenRequestContext requestContext,
            System.Threading.CancellationToken cancellationToken)
        {
            return new ValueTask<AccessToken>(_token);
        }
    }

    public class Tab1Table
    {
        public string Title { set; get; } = "";
        public Tab1Table() { }
        public Tab1Table(string title)
        {
            Title = title;
        }
    }

    // Class to override TableView data sources
    public class Tab1TableDataSource : NSTableViewDataSource
    {
        // Location of the PST
        public List<Tab1Table> Tab1TableList = new List<Tab1Table>();

        // Constructors
        public Tab1TableDataSource() { }

        public override nint GetRowCount(NSTableView tableView)
        {
            return Tab1TableList.Count;
        }
    }

    public class Tab1TableDelegate : NSTableViewDelegate
    {
        private const string CellIdentifier = "ProdCell";

        private Tab1TableDataSource DataSource;

        //Constructors
        public Tab1TableDelegate() { }

        public Tab1TableDelegate(Tab1TableDataSource datasource)
        {
            DataSource = datasource;
        }
        public override bool ShouldSelectRow(NSTableView tableView, nint row)
        {
            return true;
        }

        /// <summary>
        /// Reuses a cell with the "ProdCell" identifier when one is free and builds a read-only,
        /// tail-truncated label otherwise. The tooltip shows the full path that truncation hides.
        /// </summary>
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            // This pattern allows you reuse existing views when they are no-longer in use.
            // If the returned view is null, you instance up a new view
            // If a non-null view is returned, you modify it enough to reflect the new data
            var view = (NSTextField)tableView.MakeView(CellIdentifier, this);
            if (view == null)
            {
                view = new NSTextField();
                view.Identifier = CellIdentifier;
                view.BackgroundColor = NSColor.Clear;
                view.Bordered = false;
                view.Selectable = false;
                view.Editable = false;
                view.Cell.LineBreakMode = NSLineBreakMode.TruncatingTail;
            }

            // The column is matched by its visible title, so renaming the header in the storyboard
            // leaves every cell blank.
            if (tableColumn.Title == "Files/ Folders")
            {
                // The row index comes from GetRowCount over the same list; changing the list
                // without reloading the table can put the index out of range.
                view.StringValue = DataSource.Tab1TableList[(int)row].Title;
                view.ToolTip = DataSource.Tab1TableList[(int)row].Title;
            }

            return view;
        }
    }


    /// <summary>
    /// One row of the Tab4 results table: an input file, its exported counts and its status
    /// ("in progress", "Complete", "aborted" or "Failed").
    /// </summary>
    public class Tab4Table
    {
        public string FileName { set; get; } = "";
        public string Emails { set; get; } = "";
        public string Contacts { set; get; } = "";
        public string Calendars { set; get; } = "";
        public string Others { set; get; } = "";
        public string Status { set; get; } = "";
        public Tab4Table(string fileName, string emails, string contacts, string calendars, string others, string status)
        {
            FileName = fileName;
            Emails = emails;
            Contacts = contacts;
            Calendars = calendars;
            Others = others;
            Status = status;
        }
    }

    public class Tab4TableDataSource : NSTableViewDataSource
    {
        public List<Tab4Table> Tab4TableList = new List<Tab4Table>();

        public Tab4TableDataSource() { }

        public override nint GetRowCount(NSTableView tableView)
        {
            return Tab4TableList.Count;
        }
    }

    public class Tab4TableDelegate : NSTableViewDelegate
    {
        private Tab4TableDataSource DataSource;

        public Tab4TableDelegate(Tab4TableDataSource datasource)
        {
            DataSource = datasource;
        }

        /// <summary>
        /// A read-only label per cell; the column is matched by its title, as in Tab1TableDelegate.
        /// </summary>
        public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            var view = new NSTextField();
            view.Bordered = false;
            view.Editable = false;
            Tab4Table item = DataSource.Tab4TableList[(int)row];
            switch (tableColumn.Title)
            {
                case "File": view.StringValue = item.FileName; break;
                case "Emails": view.StringValue = item.Emails; break;
                case "Contacts": view.StringValue = item.Contacts; break;
                case "Calendars": view.StringValue = item.Calendars; break;
                case "Others": view.StringValue = item.Others; break;
                case "Status": view.StringValue = item.Status; break;
            }
            return view;
        }
    }

    /// <summary>
    /// Class to Override DataSource for Tab2 OutlineView
    /// </summary>
    public class Tab2TableDataSource : NSOutlineViewDataSource
    {
        /// <summary>
        /// Stores Top Node
        /// </summary>
        protected Node tdsNode;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Tab2TableDataSource()
        {

        }

        /// <summary>
        /// Parameterized Constructor, To assigns top Node
        /// </summary>
        /// <param name="tmpNode"></param>
        public Tab2TableDataSource(Node tmpNode)
        {
            tdsNode = tmpNode;
        }



        /// <summary>
        /// Function to retrieve count of children OR Nodes Present under given parent Node
        /// </summary>
        /// <param name="outlineView"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
        {
            try
            {
                // A null item means the outline view is asking for the root level, which holds
                // only the single top node.
                if (item == null)           //if item arguments is null then we will return no of nodes equal to 1
                    return 1;

                //if item argument is is type of Node then we will return no of Nodes present under given Node
                if (item is Node)
                    return (item as Node).NodeList.Count;

                return 0;
            }
            catch (Exception e)
            {
                string tmpMsg = $"{e} exception caught";
                Log.WriteErrorLog(" " + tmpMsg + " in T2TDS.GetChildrenCount");
                return 0;
            }
        }



        /// <summary>
        /// Function to retrieve whether given node is empty or not
        /// </summary>
        /// <param name="outlineView"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            try
            {
                // For the root level, the answer depends on whether the top node has children,
                // even though GetChildrenCount always reports one row there.
                if (item == null)
                    return tdsNode.HasChildren;
                else
                {
                    if (item is Node)
                        return (item as Node).HasChildren;
                    else
                        return false;
                }
            }
            catch (Exception e)
            {
                string tmpMsg = $"{e} exception caught";
                Log.WriteErrorLog(" " + tmpMsg + " in T2TDS.ItemExpandable");
                return false;
            }
        }



        /// <summary>
        /// Function to retrieve Name of Nodes
        /// </summary>
        /// <param name="outlineView"></param>
        /// <param name="tableColumn"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public override NSObject GetObjectValue(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            NSObject nsObj;
            try
            {
                if (item == null)           //if item is null then we will return Top Node.
                    nsObj = (NSString)tdsNode.Name;
                else
                {                             //if item is not null and of type Node then returns unique Node key or node name.
                    if (item is Node)
                        nsObj = (NSString)(item as Node).Name;
                    else
                        nsObj = new NSString();
                }
            }
            catch (Exception e)
            {
                string tmpMsg = $"{e} exception caught";
                Log.WriteErrorLog(" " + tmpMsg + " in T2TDS.GetObjectValue");
                // Falls back to the top node's name; if tdsNode itself is null this throws again
                // from inside the catch.
                nsObj = (NSString)tdsNode.Name;
            }
            return nsObj;
        }



        /// <summary>
        /// Function to fetch unique key of child nodes
        /// </summary>
        /// <param name="outlineView"></param>
        /// <param name="childIndex"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
        {
            try
            {
                if (item == null)           //if item is null then we will return Top Node.
                    return tdsNode;
                else                          //if item is not null and of type Node then returns unique Node key or node name present on index of nodelist.
                    return (item as Node).NodeList[(int)childIndex];
            }
            catch (Exception e)
            {
                string tmpMsg = $"{e} exception caught";
                Log.WriteErrorLog(" " + tmpMsg + " in T2TDS.GetChild");
                return tdsNode;
            }
        }
    }
}
