/*
 * Signs in to the target mailbox through Microsoft Graph and finds or creates mail folders there,
 * sharing all state through Constants. Tab2EWS_LoginO creates the token provider and token,
 * CreateMSGraphObjTar wraps that token in Constants.graphClientTar, and the folder methods here
 * all send their calls through that client. When a folder call throws, the exception text is
 * matched against known timeout, transport and token messages; on a match RefreshOTar renews the
 * token and rebuilds the client, and the call is tried once more. CreateFolderOut walks a
 * slash-separated path, creating each level or falling back to FindFolderOut when it already
 * exists, and returns the deepest folder's ID. The folder calls block on their Graph tasks with
 * Result or GetResult.
 */
using System;
using System.Collections.Generic;
using AppKit;
using AuthenticationServices;
using Foundation;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Kiota.Abstractions.Authentication;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
        /// <summary>
        /// Signs in to the target mailbox through MSAL (GraphTokenProviderTar, kept in
        /// Constants.tokenProviderTar for the later refresh), leaving the token in
        /// Constants.resultTar. Returns 0 on success and 1 on failure; Constants.iAsyncThreadRet
        /// is set to 1 on every path.
        /// </summary>
        public async System.Threading.Tasks.Task<int> Tab2EWS_LoginO()
        {
            // Starts as failure so that an exception, or a sign-in that leaves no token, returns
            // 1.
            int iRet = 1;
            try
            {
                AccessParameters ap = new AccessParameters();
                ap.TenantId = Constants.DT;
                ap.ClientId = Constants.DC;
                ap.ClientSecret = Constants.TC;
                ap.UserId = "";

                // Kept in Constants rather than a local because RefreshGraphTarToken later calls
                // GetRefreshAccessToken on this same instance.
                Constants.tokenProviderTar = new GraphTokenProviderTar(ap);
                // GetAccessToken runs on a thread-pool thread and is awaited, so the caller's
                // thread is not held during sign-in; its outcome is read from Constants.resultTar,
                // not from a return value.
                await System.Threading.Tasks.Task.Run(() => Constants.tokenProviderTar.GetAccessToken());
                // Success needs both a result object and a non-null access token; a result without
                // a token still returns 1.
                if (Constants.resultTar != null && Constants.resultTar.AccessToken != null)
                    iRet = 0;
            }
            catch (Exception e)
            {
                Log.WriteErrorLog(" " + string.Format("{0} exception caught", new object[] { e }) + " in VC.T2EL.001");
            }
            // Reached after the catch as well, so code polling this flag is released even when
            // sign-in threw.
            Constants.iAsyncThreadRet = 1;
			return (iRet);
		}

		public void BringWindowFront()
		{
            // ActivateIgnoringOtherApps forces the app to appear as the currently active app,  bringing it's windows to the front,
            // regardless of which application is currently active.
            // Pass true to ignore all other apps and force it to the front.
            //   see https://developer.apple.com/documentation/appkit/nsapplication/1428468-activateignoringotherapps?language=objc

            NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
		}
		/// <summary>
		/// Replaces the shared Graph client with one built from the current access token;
		/// RefreshOTar calls this after each refresh so later folder calls send the renewed token.
		/// If Constants.resultTar is null the dereference throws, the error is logged and the
		/// previous client stays in place.
		/// </summary>
		public void CreateMSGraphObjTar()
		{
			try
			{
				Constants.graphClientTar = new GraphServiceClient(new CustomTokenCredential(Constants.resultTar.AccessToken));
			}
			catch (Exception e)
			{
				Log.WriteErrorLog(" " + string.Format("{0} exception caught", new object[] { e }) + " in VC.CMSGOT.001");
			}
		}
		/// <summary>
		/// Returns the ID of the first folder whose display name equals FolderName exactly,
		/// searching top-level folders when RootID is empty and the direct children of RootID
		/// otherwise. Results arrive 25 per page and further pages are fetched through
		/// OdataNextLink until a match or the last page. Returns an empty string when nothing
		/// matches or any call fails, including a null RootID, whose Length access throws into the
		/// catch.
		/// </summary>
		public string GetFolderID(string FolderName, string RootID)
		{
			try
			{
				if (RootID.Length <= 0)
				{
                    // Blocking with Result wraps a Graph failure in an AggregateException, which
                    // lands in the catch below.
                    var folders = Constants.graphClientTar.Me.MailFolders.GetAsync((config =>{config.QueryParameters.Top = 25;})).Result;
					while (folders.Value != null)
					{
						for (int i = 0; i < folders.Value.Count; i++)
						{
							MailFolder mf = folders.Value[i];
							if (mf.DisplayName == FolderName)
							{
								return mf.Id;
							}
						}
						// No next link means the last page has been searched; for example 30
						// folders arrive as a page of 25 and a page of 5, and only the first
						// carries a link.
						if (string.IsNullOrEmpty(folders.OdataNextLink))
						{
							break;
						}

						// The next link already carries the paging state, so the Top setting is
						// not passed again.
						folders = Constants.graphClientTar.Me.MailFolders.WithUrl(folders.OdataNextLink).GetAsync().Result;
					}
				}
				else
				{
                    // Same search as above but scoped to the direct children of RootID; deeper
                    // descendants are not visited.
                    var folders = Constants.graphClientTar.Me.MailFolders[RootID].ChildFolders.GetAsync((config =>{config.QueryParameters.Top = 25;})).Result;
					while (folders.Value != null)
					{
						for (int i = 0; i < folders.Value.Count; i++)
						{
							MailFolder mf = folders.Value[i];
							if (mf.DisplayName == FolderName)
							{
								return mf.Id;
							}
						}
						if (string.IsNullOrEmpty(folders.OdataNextLink))
						{
							break;
						}

                        folders = Constants.graphClientTar.Me.MailFolders[RootID].ChildFolders.WithUrl(folders.OdataNextLink).GetAsync().Result;
					}
				}
			}
			catch (Exception e)
			{
				Log.WriteErrorLog(" " + string.Format("{0} exception caught", new object[] { e }) + " in VC.GFID.001");
			}
			return (string.Empty);
		}
		/// <summary>
		/// Looks up a folder by exact display name among top-level folders when folderID is empty,
		/// or among the direct children of folderID, and returns it or null. A failed first request
		/// is retried once after RefreshOTar when its text matches one of the listed timeout,
		/// transport, parsing or token messages; a failed later page is retried once only for the
		/// token messages. Any other failure ends the search with null.
		/// </summary>
		public MailFolder FindFolderOut(string dir, string folderID)
		{
			if (folderID == "")
			{
				MailFolderCollectionResponse folders = null;
				try
				{
					folders = Constants.graphClientTar.Me.MailFolders.GetAsync((config =>{config.QueryParameters.Top = 25;})).Result;
				}
				catch (Exception e)
				{
					// Formatting the exception calls its ToString, which includes inner
					// exceptions, so the checks below can match a message raised at any layer.
					string emesg = string.Format("{0} exception caught", new object[] { e });
					Log.WriteErrorLog(" " + emesg + " in VC.CFO.00110");

					// Matching is by substring, so an error is retried only when one of these
					// exact phrases appears somewhere in the text.
					if (emesg.IndexOf("Connection timed out", 0) != -1
							||
						emesg.IndexOf("The OData request is not supported.", 0) != -1
							||
						emesg.IndexOf("HttpRequestException", 0) != -1
							||
						emesg.IndexOf("TaskCanceledException", 0) != -1
							||
						emesg.IndexOf("does not have a factory registered to be parsed", 0) != -1
							||
						emesg.IndexOf("InvalidAuthenticationToken", 0) != -1
							||
						emesg.IndexOf("IDX14100", 0) != -1
							||
						emesg.IndexOf("JWT is not well formed", 0) != -1
							||
						emesg.IndexOf("the token is expired", 0) != -1
					   )
					{
						// When the refresh yields no token the method gives up at once with null
						// instead of searching with the old client.
						if (!RefreshOTar())
						{
							Log.WriteErrorLog("Token Refresh failed 0011");
							return null;
						}
						else
						{
							// If this single retry throws too, folders stays null and the loop
							// below is skipped, so the method returns null.
							try
							{
								folders = Constants.graphClientTar.Me.MailFolders.GetAsync((config =>{config.QueryParameters.Top = 25;})).Result;
							}
							catch (Exception er)
							{
								emesg = string.Format("{0} exception caught", new object[] { er });
								Log.WriteErrorLog(" " + emesg + " in VC.CFO.00111");
							}
						}
					}
				}
				// The null-conditional covers both a request that never succeeded and a response
				// without a Value list.
				while (folders?.Value != null)
				{
					for (int i = 0; i < folders.Value.Count; i++)
					{
						foreach (MailFolder mf in folders.Value)
						{
							// Comparison is exact and case-sensitive; the first match on the
							// current page is returned.
							if (dir == mf.DisplayName)
							{
								return mf;
							}
						}
					}
					if (string.IsNullOrEmpty(folders.OdataNextLink))
					{
						break;
					}

					try
					{
						folders = Constants.graphClientTar.Me.MailFolders.WithUrl(folders.OdataNextLink).GetAsync().Result;
					}
					catch (Exception er)
					{
						// Only token errors are retried here; a timeout or any other failure on a
						// later page stops the search and the method returns null.
						string emesg = string.Format("{0} exception caught", new object[] { er });
						Log.WriteErrorLog(" " + emesg + " in VC.2.01010981");

						if (emesg.IndexOf("InvalidAuthenticationToken", 0) != -1
								||
							emesg.IndexOf("IDX14100", 0) != -1
								||
							emesg.IndexOf("the token is expired", 0) != -1
								||
							emesg.IndexOf("JWT is not well formed", 0) != -1
						   )
						{
							if (!RefreshOTar())
							{
								Log.WriteErrorLog("Token Refresh failed 0012");
								break;
							}
							else
							{
                                try {
                                        // The failed call did not replace folders, so its
                                        // OdataNextLink still points at the page that failed and
                                        // that same page is requested again.
                                        folders = Constants.graphClientTar.Me.MailFolders.WithUrl(folders.OdataNextLink).GetAsync().Result;
                                    }
                                catch(Exception es)
                                    {
										emesg = string.Format("{0} exception caught", new object[] { es });
                                        Log.WriteErrorLog(" " + emesg + " in VC.2.01010981");
										// A second failure for the same page ends the search.
										break;
                                    }
							}
						}
						else
						{
							break;
						}
					}
				}
				return null;
			}
            else
			{
				// Mirrors the top-level branch, except that an unmatched first error or a failed
				// retry returns null directly instead of leaving folders null.
				MailFolderCollectionResponse folders = null;
				try
				{
					folders = Constants.graphClientTar.Me.MailFolders[folderID].ChildFolders.GetAsync((config =>{config.QueryParameters.Top = 25;})).Result;
				}
				catch (Exception e)
				{
					string emesg = string.Format("{0} exception caught", new object[] { e });
					Log.WriteErrorLog(" " + emesg + " in VC.CFO.00110");

					if (emesg.IndexOf("Connection timed out", 0) != -1
							||
						emesg.IndexOf("The OData request is not supported.", 0) != -1
							||
						emesg.IndexOf("HttpRequestException", 0) != -1
							||
						emesg.IndexOf("TaskCanceledException", 0) != -1
							||
						emesg.IndexOf("does not have a factory registered to be parsed", 0) != -1
							||
						emesg.IndexOf("InvalidAuthenticationToken", 0) != -1
							||
						emesg.IndexOf("IDX14100", 0) != -1
							||
						emesg.IndexOf("JWT is not well formed", 0) != -1
							||
						emesg.IndexOf("the token is expired", 0) != -1
					   )
					{
						if (!RefreshOTar())
						{
							Log.WriteErrorLog("Token Refresh failed 0013");
							return null;
						}
						else
						{
							try
							{
								folders = Constants.graphClientTar.Me.MailFolders[folderID].ChildFolders.GetAsync((config =>{config.QueryParameters.Top = 25;})).Result;
							}
							catch (Exception er)
							{
								emesg = string.Format("{0} exception caught", new object[] { er });
								Log.WriteErrorLog(" " + emesg + " in VC.CFO.00111");
								return null;
							}
						}
					}
                    else
                    {
						return null;
                    }
				}
				// Reached only when folders was assigned, either by the first request or by the
				// retry after a refresh.
				while (folders.Value != null)
				{
					for (int i = 0; i < folders.Value.Count; i++)
					{
						foreach (MailFolder mf in folders.Value)
						{
							if (dir == mf.DisplayName)
							{
								return mf;
							}
						}
					}
					if (string.IsNullOrEmpty(folders.OdataNextLink))
					{
						break;
					}

					try
					{
						folders = Constants.graphClientTar.Me.MailFolders[folderID].ChildFolders.WithUrl(folders.OdataNextLink).GetAsync().Result;
					}
					catch (Exception er)
					{
						string emesg = string.Format("{0} exception caught", new object[] { er });
						Log.WriteErrorLog(" " + emesg + " in VC.2.01010981");

						if (emesg.IndexOf("InvalidAuthenticationToken", 0) != -1
								||
							emesg.IndexOf("IDX14100", 0) != -1
								||
							emesg.IndexOf("the token is expired", 0) != -1
								||
							emesg.IndexOf("JWT is not well formed", 0) != -1
						   )
						{
							if (!RefreshOTar())
							{
								Log.WriteErrorLog("Token Refresh failed 0014");
								break;
							}
							else
							{
                                try {
                                        folders = Constants.graphClientTar.Me.MailFolders[folderID].ChildFolders.WithUrl(folders.OdataNextLink).GetAsync().Result;
                                    }
                                catch(Exception es)
                                    {
										emesg = string.Format("{0} exception caught", new object[] { es });
                                        Log.WriteErrorLog(" " + emesg + " in VC.2.01010981");
										break;
                                    }
							}
						}
						else
						{
							break;
						}
					}
				}
				// Null here means every page was searched without a match or paging stopped on an
				// error.
				return null;
			}
		}

		/// <summary>
		/// Asks the provider created by Tab2EWS_LoginO for a refreshed token; RefreshOTar then
		/// reads Constants.resultTar to see whether a token is present. Any exception is logged
		/// here rather than passed to the caller.
		/// </summary>
		public void RefreshGraphTarToken(string strUserEmailAdd)
		{
			try
			{
				AccessParameters ap = new AccessParameters();
				ap.TenantId = Constants.DT;
				ap.ClientId = Constants.DC;
				ap.ClientSecret = Constants.TC;
				ap.UserId = "";

				Constants.tokenProviderTar.GetRefreshAccessToken();
			}
			catch (Exception e)
			{
				Log.WriteErrorLog(" " + string.Format("{0} exception caught", new object[] { e }) + " in VC.RGTT.001");
			}
			// Set after the catch as well, which is what ends the wait loop in RefreshOTar.
			Constants.iAsyncThreadRet = 1;
		}
		/// <summary>
		/// Renews the target token and rebuilds the Graph client, returning false when no access
		/// token is present afterwards and true once CreateMSGraphObjTar has run. Callers treat
		/// false as a reason to abandon the current operation.
		/// </summary>
		public bool RefreshOTar()
		{
			// Cleared first so the loop below waits until RefreshGraphTarToken sets it back to 1.
			Constants.iAsyncThreadRet = 0;
			try
			{
				RefreshGraphTarToken("");
			}
			catch
			{
			}

			// Polls every 100 ms until the flag is 1; RefreshGraphTarToken runs on this thread and
			// sets it before returning on every path.
			while (Constants.iAsyncThreadRet == 0)
			{
				System.Threading.Thread.Sleep(100);
			}

			// Success is judged only by a token being present in Constants.resultTar; a null
			// result or null token returns false without touching the Graph client.
			if (Constants.resultTar?.AccessToken == null)
			{
                return (false);
			}

			// The existing client was built from the previous token string, so it has to be
			// rebuilt to send the new one.
			CreateMSGraphObjTar();
			return (true);
		}
		/// <summary>
		/// Creates each level of a slash-separated path in the target mailbox and returns the ID of
		/// the last level, or an empty string on failure. The first segment becomes a top-level
		/// folder and each later one a child of the folder just created or found. For "A/B/C", A is
		/// made at the top, B under A and C under B, and C's ID is returned; a single name such as
		/// "A" creates or finds just that top-level folder.
		/// </summary>
		public string CreateFolderOut(string dir)
		{
			// Index of the next slash in curdir; -1 means curdir now holds only the last segment.
			int pos = 0;
			string curdir = dir;
			// Stays empty until the first segment is handled, which is how the loop tells the top
			// level from later levels.
			string parentfoldername = "";
			// Carries the ID of the deepest level resolved so far and becomes the return value.
			string parentfolderID = "";
			try
			{
				while (pos != -1)
				{
					pos = curdir.IndexOf("/");

					if (pos != -1)
					{
						// For curdir "A/B/C", pos is 1 and curpart is "A".
						string curpart = curdir.Substring(0, pos);

						// First segment of a multi-level path: created at the top of the mailbox
						// rather than as a child.
						if (parentfoldername.Length <= 0)
						{
							parentfoldername = curpart;
							MailFolder folder = new MailFolder{ DisplayName = parentfoldername, IsHidden = false};
							try
							{
                                MailFolder newfl = null;
                                try {
									// GetResult rethrows the original exception rather than an
									// AggregateException, and its text is matched below.
									newfl = Constants.graphClientTar.Me.MailFolders.PostAsync(folder).GetAwaiter().GetResult();
									}
								catch (Exception e)
									{
                                        string emesg = string.Format("{0} exception caught", new object[] { e });
                                        // An existing folder of the same name produces this
                                        // message; that folder is then looked up at the top level
                                        // and used as the parent.
                                        if (emesg.IndexOf("A folder with the specified name already exists") != -1)
                                        {
                                            MailFolder flfind = FindFolderOut(parentfoldername, "");
                                            if (flfind != null) newfl = flfind;
                                        }
                                        else if (emesg.IndexOf("Connection timed out", 0) != -1
                                                ||
                                            emesg.IndexOf("The OData request is not supported.", 0) != -1
                                                ||
                                            emesg.IndexOf("HttpRequestException", 0) != -1
                                                ||
                                            emesg.IndexOf("TaskCanceledException", 0) != -1
                                                ||
                                            emesg.IndexOf("does not have a factory registered to be parsed", 0) != -1
                                                ||
                                            emesg.IndexOf("InvalidAuthenticationToken", 0) != -1
                                                ||
                                            emesg.IndexOf("IDX14100", 0) != -1
                                                ||
                                            emesg.IndexOf("JWT is not well formed", 0) != -1
                                                ||
                                            emesg.IndexOf("the token is expired", 0) != -1
                                           )
                                        {
                                            // A failed refresh leaves this level unresolved, so
                                            // CreateFolderOut returns an empty string.
                                            if (!RefreshOTar())
                                            {
                                                Log.WriteErrorLog("Token Refresh failed 007");
                                                return (string.Empty);
                                            }
											else
											{
                                                try {
                                                        // A failed retry is only logged, leaving newfl null
                                                        // so the check below returns an empty string.
                                                        newfl = Constants.graphClientTar.Me.MailFolders.PostAsync(folder).GetAwaiter().GetResult();
                                                    }
                                                catch(Exception eq)
                                                    {
                                                        string emq = string.Format("{0} exception caught", new object[] { eq });
                                                        Log.WriteErrorLog(" " + emq + " in VC.CFO.00111");
                                                    }
											}
                                        }
									}
								// Without a folder at this level no child can be placed under it,
								// so the whole path fails.
								if (newfl != null)
								{
									parentfolderID = newfl.Id;
								}
								else
								{
									return (string.Empty);
								}
							}
							catch (Exception euy)
							{
								// Catches anything thrown by the handling above; only a
								// duplicate-name message leads to a lookup by name, otherwise
								// parentfolderID keeps its prior value. At the first level
								// parentfolderID is still empty, so GetFolderID searches the
								// top-level folders.
								if (string.Format("{0} exception caught", new object[] { euy }).Contains("A folder with the specified name already exists"))
								{
									try
									{
										parentfolderID = GetFolderID(parentfoldername, parentfolderID);
									}
									catch
									{
									}
								}
							}
							// Drops the segment and its slash, so "A/B/C" becomes "B/C", and
							// continue skips the child-creation code below for this first level.
							curdir = curdir.Remove(0, pos + 1);
							continue;
						}
						else
						{
							// A middle segment: it becomes the name of the next child to create
							// under parentfolderID.
							parentfoldername = curpart;
						}

						MailFolder fold = new MailFolder{ DisplayName = parentfoldername, IsHidden = false};
						try
						{
                            MailFolder newfl = null;
                            try {
                                    // Creates the child under the folder resolved on the previous
                                    // pass.
                                    newfl = Constants.graphClientTar.Me.MailFolders[parentfolderID].ChildFolders.PostAsync(fold).GetAwaiter().GetResult();
                                }
							catch(Exception e)
								{
                                    string emesg = string.Format("{0} exception caught", new object[] { e });
                                    if (emesg.IndexOf("A folder with the specified name already exists") != -1)
                                    {
                                        // A duplicate is looked up among the children of the
                                        // current parent, not at the top level.
                                        MailFolder flfind = FindFolderOut(parentfoldername, parentfolderID);
                                        if (flfind != null) newfl = flfind;
                                    }
                                    else if (emesg.IndexOf("Connection timed out", 0) != -1
                                            ||
                                        emesg.IndexOf("The OData request is not supported.", 0) != -1
                                            ||
                                        emesg.IndexOf("HttpRequestException", 0) != -1
                                            ||
                                        emesg.IndexOf("TaskCanceledException", 0) != -1
                                            ||
                                        emesg.IndexOf("does not have a factory registered to be parsed", 0) != -1
                                            ||
                                        emesg.IndexOf("InvalidAuthenticationToken", 0) != -1
                                            ||
                                        emesg.IndexOf("IDX14100", 0) != -1
                                            ||
                                        emesg.IndexOf("JWT is not well formed", 0) != -1
                                            ||
                                        emesg.IndexOf("the token is expired", 0) != -1
                                       )
                                    {
                                        if (!RefreshOTar())
                                        {
                                            Log.WriteErrorLog("Token Refresh failed 008");
                                            return (string.Empty);
                                        }
										else
										{
                                            try {
                                                    newfl = Constants.graphClientTar.Me.MailFolders[parentfolderID].ChildFolders.PostAsync(fold).GetAwaiter().GetResult();
                                                }
                                            catch(Exception e0)
                                                {
                                                    string emg = string.Format("{0} exception caught", new object[] { e0 });
                                                    Log.WriteErrorLog(" " + emg + " in VC.CFO.00111");
                                                }
										}
                                    }
								}
							if (newfl != null)
							{
								// The new or found folder becomes the parent for the next segment.
								parentfolderID = newfl.Id;
							}
							else
							{
								return (string.Empty);
							}
						}
						catch(Exception e)
						{
							if (string.Format("{0} exception caught", new object[] { e }).Contains("A folder with the specified name already exists"))
							{
								try
								{
									parentfolderID = GetFolderID(parentfoldername, parentfolderID);
								}
								catch
								{
								}
							}
						}
						// For example "B/C" becomes "C", so the next pass finds no slash and
						// handles the last segment.
						curdir = curdir.Remove(0, pos + 1);
					}
					else
					{
						// No slash left, so curdir is the final segment; an empty parentfoldername
						// here means the path had no slash at all and the single name is created
						// at the top level.
						if (parentfoldername.Length <= 0)
						{
							parentfoldername = curdir;
							MailFolder folder = new MailFolder{ DisplayName = parentfoldername, IsHidden = false};
							try
							{
                                MailFolder newfl = null;
                                try {
                                        newfl = Constants.graphClientTar.Me.MailFolders.PostAsync(folder).GetAwaiter().GetResult();
                                    }
								catch (Exception e)
									{
                                        string emesg = string.Format("{0} exception caught", new object[] { e });
                                        if (emesg.IndexOf("A folder with the specified name already exists") != -1)
                                        {
                                            // parentfolderID is still empty on this path, so
                                            // FindFolderOut searches the top-level folders.
                                            MailFolder flfind = FindFolderOut(parentfoldername, parentfolderID);
                                            if (flfind != null) newfl = flfind;
                                        }
                                        else if (emesg.IndexOf("Connection timed out", 0) != -1
                                                ||
                                            emesg.IndexOf("The OData request is not supported.", 0) != -1
                                                ||
                                            emesg.IndexOf("HttpRequestException", 0) != -1
                                                ||
                                            emesg.IndexOf("TaskCanceledException", 0) != -1
                                                ||
                                            emesg.IndexOf("does not have a factory registered to be parsed", 0) != -1
                                                ||
                                            emesg.IndexOf("InvalidAuthenticationToken", 0) != -1
                                                ||
                                            emesg.IndexOf("IDX14100", 0) != -1
                                                ||
                                            emesg.IndexOf("JWT is not well formed", 0) != -1
                                                ||
                                            emesg.IndexOf("the token is expired", 0) != -1
                                           )
                                        {
                                            if (!RefreshOTar())
                                            {
                                                Log.WriteErrorLog("Token Refresh failed 009");
                                                return (string.Empty);
                                            }
											else
											{
                                                try {
                                                        newfl = Constants.graphClientTar.Me.MailFolders.PostAsync(folder).GetAwaiter().GetResult();
                                                    }
                                                catch(Exception e1)
                                                    {
                                                        string em1 = string.Format("{0} exception caught", new object[] { e1 });
                                                        Log.WriteErrorLog(" " + em1 + " in VC.CFO.00111");
                                                    }
											}
                                        }
									}
								if (newfl != null)
								{
									parentfolderID = newfl.Id;
								}
								else
								{
									return (string.Empty);
								}
							}
							catch(Exception e)
							{
								if (string.Format("{0} exception caught", new object[] { e }).Contains("A folder with the specified name already exists"))
								{
									try
									{
										parentfolderID = GetFolderID(parentfoldername, parentfolderID);
									}
									catch
									{
									}
								}
							}
						}
						else
						{
							// Last segment of a multi-level path, created under the parent
							// resolved so far; its ID becomes the method's result.
							parentfoldername = curdir;
							MailFolder fold = new MailFolder{ DisplayName = parentfoldername, IsHidden = false};
							try
							{
                                MailFolder newfl = null;
                                try {
                                        newfl = Constants.graphClientTar.Me.MailFolders[parentfolderID].ChildFolders.PostAsync(fold).GetAwaiter().GetResult();
                                    }
								catch (Exception e)
									{
                                        string emesg = string.Format("{0} exception caught", new object[] { e });
                                        if (emesg.IndexOf("A folder with the specified name already exists") != -1)
                                        {
                                            MailFolder flfind = FindFolderOut(parentfoldername, parentfolderID);
                                            if (flfind != null) newfl = flfind;
                                        }
                                        else if (emesg.IndexOf("Connection timed out", 0) != -1
                                                ||
                                            emesg.IndexOf("The OData request is not supported.", 0) != -1
                                                ||
                                            emesg.IndexOf("HttpRequestException", 0) != -1
                                                ||
                                            emesg.IndexOf("TaskCanceledException", 0) != -1
                                                ||
                                            emesg.IndexOf("does not have a factory registered to be parsed", 0) != -1
                                                ||
                                            emesg.IndexOf("InvalidAuthenticationToken", 0) != -1
                                                ||
                                            emesg.IndexOf("IDX14100", 0) != -1
                                                ||
                                            emesg.IndexOf("JWT is not well formed", 0) != -1
                                                ||
                                            emesg.IndexOf("the token is expired", 0) != -1
                                           )
                                        {
                                            if (!RefreshOTar())
                                            {
                                                Log.WriteErrorLog("Token Refresh failed 0010");
                                                return (string.Empty);
                                            }
											else
											{
                                                try {
                                                        newfl = Constants.graphClientTar.Me.MailFolders[parentfolderID].ChildFolders.PostAsync(fold).GetAwaiter().GetResult();
                                                    }
                                                catch(Exception e2)
                                                    {
                                                        string em2 = string.Format("{0} exception caught", new object[] { e2 });
                                                        Log.WriteErrorLog(" " + em2 + " in VC.CFO.00111");
                                                    }
											}
                                        }
									}
								if (newfl != null)
								{
									parentfolderID = newfl.Id;
								}
								else
								{
									return (string.Empty);
								}
							}
							catch(Exception e)
							{
								if (string.Format("{0} exception caught", new object[] { e }).Contains("A folder with the specified name already exists"))
								{
									try
									{
										parentfolderID = GetFolderID(parentfoldername, parentfolderID);
									}
									catch
									{
									}
								}
							}
						}
						// The final segment has been handled, so the loop ends here without
						// re-reading pos.
						break;
					}
				}
			}
			catch (Exception e)
			{
				// A null dir throws on IndexOf and ends up here, as does any other failure not
				// caught inside the loop, giving an empty string.
				Log.WriteErrorLog(" " + string.Format("{0} exception caught", new object[] { e }) + " in VC.CFO.005");
				return (string.Empty);
			}
			// When every level was created or found, this is the ID of the path's last folder.
			return (parentfolderID);
		}
	}
}
