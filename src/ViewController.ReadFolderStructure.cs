/*
 * Exports one folder of a personal storage file, then recurses into its subfolders, writing each
 * selected folder's items in the form picked by iSavingType. The targets are a second PST, one
 * file per item (EML, EMLX, MSG, MHT, HTML, PDF, DOC, TXT, vCard), per-folder collections (mbox,
 * CSV, combined iCalendar, XML for Constants.OLM) or an IMAP server. Each call first prepares this
 * folder's destination and extends the paths it hands to its children. It then reads the items in
 * pages of 50, extracts and converts each one with Aspose.Email, applies the attachment and
 * message filters, and sends it through the branch for the chosen type. Counts, status strings,
 * the stop flag, the CSV writer and the combined calendar file name are controller fields shared
 * by all calls, and the views are refreshed through BeginInvokeOnMainThread. Nearly every step
 * catches and logs its own exception under a short tag, so a failure usually drops only one item
 * or one folder.
 */
using System;
using System.IO;
using Foundation;
using AppKit;

using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Mapi;
using Aspose.Email;

using System.Collections.Generic;
using System.Linq;

using Url = System.Uri;

using System.Text;

using NReco.Csv;
using NReco.PdfGenerator;

using iText.Html2pdf;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Xobject;
using iText.Kernel.Font;
using iText.IO.Font.Constants;
using iText.StyledXmlParser.Node;

using MailKit.Net.Imap;
using MailKit.Security;

using MimeKit.Utils;
using System.Globalization;
using HtmlAgilityPack;
using System.Net.Sockets;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{

        /// <summary>
        /// Exports one source folder and then calls itself for each subfolder. folderPath and
        /// strCurrentFolder arrive holding the parent's destination path and the slash-joined
        /// source names. This call extends both with its own folder and hands the result to every
        /// child. Strings are passed by value, so a change made here reaches only this folder's
        /// subtree. folderInfo_Write arrives as the parent's PST target and becomes this folder's
        /// target for the children. fileIndex selects the slot in the per-file count lists that the
        /// running totals are copied into.
        /// </summary>
        public void ReadFolderStructure(int iSavingType, FolderInfo folderInfo,  PersonalStorage pst1, FolderInfo folderInfo_Write, string folderPath, string strTreePath,string strCurrentFolder, List<String> ListSelectedPath,PersonalStorage pst,int fileIndex, int iFileFlag,ref MboxrdStorageWriter mboxrdStorageWriterTBFile)
        {
            // Anything the inner handlers don't catch lands in the final catch, which logs it
            // under RFS.081. The method then returns normally, so the parent's subfolder loop
            // simply moves on to the next sibling instead of the whole export stopping.
            try
            {
                // Contact folders go on only when iSavingType is 8, 7, Constants.PST or
                // Constants.OLM. Every other type returns here, before any destination is made.
                // Because the recursion comes at the very end, this folder's subfolders are
                // skipped too. For example, a contact folder reached during a Constants.ICS export
                // produces nothing, not even for the folders below it.
                if (folderInfo.ContainerClass == "IPF.Contact" && (iSavingType != 8 && iSavingType != 7 && iSavingType != Constants.PST && iSavingType != Constants.OLM))
                {
                    return;
                }
                // Appointment folders are filtered the same way, with Constants.ICS standing in
                // for 8. A calendar folder is therefore kept for the ICS, CSV (7), PST and OLM
                // outputs and dropped, together with its whole subtree, for every other type.
                if (folderInfo.ContainerClass == "IPF.Appointment" && (iSavingType != Constants.ICS &&  iSavingType != 7 && iSavingType != Constants.PST && iSavingType != Constants.OLM))
                {
                    return;
                }
           
                // index counts every item taken from this folder's pages, starting at 1, including
                // items later dropped by filters or failures. It is the suffix that makes file
                // names unique and the numerator of the per-folder progress text, so it only ever
                // grows within one call.
                int index = 0;
                // These per-folder counters count only items actually written. They drive the
                // 25-item limit used when strProductType is "1" and feed the summary log lines.
                // They are kept apart from the iTot* fields, which accumulate across all folders
                // and source files.
                int numMailConverted = 0;
                int numContactConverted = 0;
                int numCalendarConverted = 0;

                // isICS and CalendarFilePath are set only for an appointment folder in a
                // Constants.OLM export. isICS then routes each item of that folder into the
                // combined calendar file instead of the XML writers.
                bool isICS = false;
                string CalendarFilePath = string.Empty;
                // Two mbox writers exist because two outputs use them. mboxrdStorageWriterMbox
                // serves iSavingType 4 and writes a .mbox file inside the folder's own directory.
                // mboxrdStorageWriter, together with the FileStream in stream, serves
                // Constants.MBOX and writes a file named after the folder, beside its .sbd
                // directory.
                MboxrdStorageWriter mboxrdStorageWriterMbox = null;
                MboxrdStorageWriter mboxrdStorageWriter = null;

                // stream belongs to this call alone. It is closed at the end, after all subfolders
                // have been handled, or straight away when StopFlag ends the folder early.
                FileStream stream = null;
                string FolderName = "";

              

                try
                {
                    // A null DisplayName makes the Length test throw. The handler below then ends
                    // the call before any output is made or any subfolder is visited.
                    FolderName = folderInfo.DisplayName;
                    // An empty display name is replaced by "Root", so the segment this folder adds
                    // to strCurrentFolder, strTreePath and folderPath is never empty.
                    if (FolderName.Length == 0)
                    {
                        FolderName = "Root";
                    }
                }
                catch (Exception ex)
                {
                    string strEx = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strEx + " RFS.001");
                    // Returning here skips this folder's items and all of its subfolders; the
                    // parent carries on with its next child.
                    return;
                }

                try
                {

                    // BeginInvokeOnMainThread queues the UI work on the main thread and returns at
                    // once, so the export goes on without waiting for the views to refresh.
                    BeginInvokeOnMainThread(delegate
                    {
                        HideFirstProgressBar();
                    });

                    // UpdateExportStatus is queued as well; it runs later on the main thread and
                    // reads whatever the shared status fields hold at that moment.
                    BeginInvokeOnMainThread(delegate
                    {
                        UpdateExportStatus();
                    });
                }
                catch (Exception e)
                {
                    string strEx = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + strEx + " RFS.002");
                }

                try
                {
                    // strCurrentFolder becomes the slash-joined chain of names from the top call
                    // down to this folder. A top folder with an empty name gives "Root", and its
                    // child Inbox then gives "Root/Inbox". The PST rebuild below walks exactly
                    // this chain.
                    if (strCurrentFolder.Length> 0)
                        strCurrentFolder += '/';
                    strCurrentFolder += FolderName;
                    string temp = "" + FolderName;
                    // strTreePath is only seeded here, at the top call where it arrives empty.
                    // Below that level the parent has already appended the child's display name
                    // before recursing. This value is the key matched against ListSelectedPath.
                    if (strTreePath.Length <= 0)
                        strTreePath = temp;
                    // The status strings are fields that the queued Tab4FolderStatusUpdate reads
                    // later, so they have to be set before that call is queued.
                    Tab4FolderStatusUpdateStr = strTreePath;

                    // iCurFoldersCountInOST is shared by every call and only increases, so the
                    // text reads like "3/12" for the third folder to reach this point out of
                    // TotFolderCountList[fileIndex]. A bad fileIndex throws into the RFS.003
                    // handler, and the text keeps its previous value while the counter has still
                    // moved.
                    iCurFoldersCountInOST++;
                    Tab4FolderCountStatusUpdateStr = iCurFoldersCountInOST.ToString() + "/" + TotFolderCountList[fileIndex].ToString();

                }
                catch (Exception ex)
                {
                    string strEx = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strEx + " RFS.003");
                }
               
                index = 0;
                numMailConverted = 0;
                numCalendarConverted = 0;
                numContactConverted = 0;


                try
                {
                    // The folder status is refreshed through the main thread once the strings
                    // above are in place.
                    BeginInvokeOnMainThread(delegate
                    {
                        Tab4FolderStatusUpdate();
                    });

                    // Folder names containing "sync issues" in any letter case are left out of the
                    // log here and out of the summary at the end. They are also never treated as
                    // exactly selected below.
                    if (!folderInfo.DisplayName.ToLower().Contains("sync issues"))
                        Log.WriteLog("Folder: " + strTreePath);

                    BeginInvokeOnMainThread(delegate
                    {
                        HideFirstProgressBar();
                    });
                }
                catch (Exception ex)
                {
                    string strEx = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strEx + " RFS.004");
                }

                // isShown decides only whether the destination container for this folder is
                // created. Whether its items are exported is decided separately by bChkFlag
                // further down.
                bool isShown = false;
                try
                {
                    // A folder counts as shown when any selected path contains its tree path,
                    // ignoring case. Ancestors of a selected folder are therefore shown too. With
                    // "Root/Inbox/Work" selected, "Root" and "Root/Inbox" are shown, and their PST
                    // or directory levels get created. The test is a plain substring match, not
                    // anchored at slashes.
                    for (int k = 0; k < ListSelectedPath.Count; k++)
                    {
                        isShown = ListSelectedPath[k].ToLower().Contains(strTreePath.ToLower());
                        // The first match is enough, so the scan stops there.
                        if (isShown is true)
                            break;
                    }
                }
                catch (Exception ex)
                {
                    string strEx = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strEx + " RFS.005");
                    // If the list can't be read, the folder is treated as shown, so its
                    // destination still exists for any subfolders that need it.
                    isShown = true;
                }

                // For Constants.PST the destination is a folder inside the output store.
                // folderInfo_Write is moved to that folder so that both this folder's messages and
                // the recursive calls use it.
                if (iSavingType == Constants.PST) // Outlook
                {
                   
                    // When the folder isn't shown, folderInfo_Write stays the parent's. No
                    // messages can land there by accident, because bChkFlag needs an exact match.
                    // An exact match always implies the substring match that isShown uses.
                    if (isShown is true)
                        {
                        // With bSelectedChcekBox1Val set, the full source chain in
                        // strCurrentFolder is rebuilt under folderInfo_WriteBkp, reusing any level
                        // that already exists. The output then mirrors the whole source hierarchy,
                        // even for folders whose parents were not shown.
                        if (bSelectedChcekBox1Val)
                        {
                            try
                            {
                                // Each call starts again from folderInfo_WriteBkp, so on this path
                                // the folderInfo_Write passed in by the parent plays no part.
                                folderInfo_Write = folderInfo_WriteBkp;


                                string path = strCurrentFolder;
                                // p is seeded with 1 only so the loop body runs at least once;
                                // each pass peels the first segment off path.
                                int p = 1;
                                // For "Root/Inbox/Work", the first pass finds or adds "Root" and
                                // leaves "Inbox/Work". The second pass does the same for "Inbox"
                                // and leaves "Work". No slash is left after that, so "Work" is
                                // handled by the else branch, which ends the loop.
                                while (p != -1)
                                {
                                    p = path.IndexOf('/');
                                    if (p != -1)
                                    {
                                        string partialPath = path.Substring(0, p);
                                        // GetSubFolder is tried first, so sibling folders and
                                        // later calls share the same intermediate levels;
                                        // AddSubFolder runs only when the lookup returns null.
                                        FolderInfo temp_folderInfo_Write = folderInfo_Write.GetSubFolder(partialPath);
                                        if (temp_folderInfo_Write == null)
                                            folderInfo_Write = folderInfo_Write.AddSubFolder(partialPath);
                                        else
                                            folderInfo_Write = temp_folderInfo_Write;
                                        // Removing p+1 characters drops the segment together with
                                        // its slash.
                                        path = path.Remove(0,p+1);
                                    }
                                    else
                                    {
                                        // Only the last segment, which is this folder, gets a
                                        // container class copied from the source; intermediate
                                        // levels are added as plain folders.
                                        FolderInfo temp_folderInfo_Write = folderInfo_Write.GetSubFolder(path);
                                        if (temp_folderInfo_Write == null)
                                        {
                                            // IndexOf(...) == 0 is a prefix test, so any class
                                            // starting with "IPF.Contact" makes a contact folder.
                                            // Appointments need the exact string
                                            // "IPF.Appointment". Anything else gets the default
                                            // folder type.
                                            if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0, StringComparison.CurrentCulture) == 0)
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(path, "IPF.Contact");
                                            else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(path, "IPF.Appointment");
                                            else
                                                folderInfo_Write = folderInfo_Write.AddSubFolder(path);
                                        }
                                        else
                                            folderInfo_Write = temp_folderInfo_Write;
                                        // The last segment has been placed, so the walk ends with
                                        // folderInfo_Write pointing at this folder's target.
                                        break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                string strEx = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + strEx + " RFS.006");
                                // If the target chain can't be built, the whole folder is skipped,
                                // including its items and subfolders.
                                return;
                            }                        
                        }
                        else
                        {
                            try
                            {
                                // Without the checkbox, the new folder is added directly under the
                                // parent's target, with the same container-class choice as above.
                                // The parent's folderInfo_Write is itself the result of this step
                                // one level up, so the nesting follows the recursion.
                                if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0, StringComparison.CurrentCulture) == 0)
                                    folderInfo_Write = folderInfo_Write.AddSubFolder(FolderName, "IPF.Contact");
                                else if (folderInfo.ContainerClass == "IPF.Appointment")
                                    folderInfo_Write = folderInfo_Write.AddSubFolder(FolderName, "IPF.Appointment");
                                else
                                    folderInfo_Write = folderInfo_Write.AddSubFolder(FolderName);
                            }
                            catch (Exception ex)
                            {
                                string strEx = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + strEx + " RFS.007");
                                // A failed add skips the folder and its subtree, as in the rebuild
                                // path.
                                return;
                            }
                        }
                    }  
                }
                else
                {
                    // For every other output, folderPath is extended with this folder's name, and
                    // the destination is created when the folder is shown. The extended folderPath
                    // is what the subfolders receive as their parent path.
                    try
                    {
                        string filename = FolderName;
                        if (iSavingType == Constants.OLM)
                        {
                            int ind1 = -1, ind2 = -1;
                            // For Constants.OLM, a folder whose name contains one of these three
                            // top-of-store names adds no path level. Its children then sit
                            // directly under the incoming folderPath.
                            int index1 = filename.IndexOf("Início de Pastas Particulares", StringComparison.CurrentCulture);
                            ind1 = filename.IndexOf("Top of Personal Folders", StringComparison.CurrentCulture);
                            ind2 = filename.IndexOf("Home of Personal Folders", StringComparison.CurrentCulture);
                            if (index1 == -1 && ind1 == -1 && ind2 == -1)
                                folderPath += '/' + filename;
                        }
                        else
                        {
                            // With "." as the IMAP delimiter, dots in the name become "-" before
                            // the path is joined. Slashes are turned into dots later, so a dot
                            // kept here would split one name into two levels. For example, "v1.2"
                            // becomes "v1-2".
                            if (strDelimeter == "." && iSavingType == Constants.IMAP)
                                filename = filename.Replace(".", "-");
                            // For example, folderPath "/out/Root" and the name "Inbox" give
                            // "/out/Root/Inbox".
                            folderPath += '/' + filename;

                            // With bDefaultFolder set, a path that starts with a slash loses it:
                            // an empty incoming folderPath plus "Inbox" gives "/Inbox", which
                            // becomes "Inbox". This leaves a name a server can take as a top-level
                            // folder.
                            if (bDefaultFolder is true && folderPath.Substring(0, 1) == "/")
                                folderPath = folderPath.Remove(0, 1);
                        }
                       

                        // Destinations are only created for shown folders. A folder that isn't
                        // shown still passes its extended folderPath on to its children.
                        if (isShown is true)
                        {
                            // For Constants.IMAP the folder is created on the server through
                            // whichever client the login type selected.
                            if (iSavingType == Constants.IMAP)
                            {
                                // IMAPLOGINTYPE folders are made through imapClient; both
                                // bDefaultFolder branches below run the same steps.
                                if (iIMAPLoginType == Constants.IMAPLOGINTYPE)
                                {
                                    if (bDefaultFolder is false)
                                    {
                                        int intm = -1;
                                        // The loop collapses runs of spaces. Replace works on
                                        // non-overlapping pairs, so three spaces become two on the
                                        // first pass and one on the next. The loop stops once no
                                        // double space is left.
                                        intm = folderPath.IndexOf("  ");
                                        while (intm != -1)
                                        {
                                            folderPath = folderPath.Replace("  ", " ");
                                            intm = folderPath.IndexOf("  ");
                                        }
                                        // With "." as the delimiter, the path levels are rejoined
                                        // with dots and, if needed, placed under INBOX. "Root/My
                                        // Mail" becomes "Root.My Mail" and then "INBOX.Root.My
                                        // Mail". A path that already starts with "INBOX." is left
                                        // as it is.
                                        if (strDelimeter == ".")
                                            folderPath = folderPath.Replace("/", ".");
                                        if (strDelimeter == "." && !folderPath.StartsWith("INBOX."))
                                            folderPath = "INBOX." + folderPath;
                                        // folderPath is passed by ref, so whatever name
                                        // CreateIMAPFolder settles on is the one used for the
                                        // appends below and handed to the subfolders.
                                        CreateIMAPFolder(ref folderPath, imapClient);
                                    }
                                    else
                                    {
                                        // Same clean-up as the branch above; bDefaultFolder makes
                                        // no difference for this login type.
                                        int intm = -1;
                                        intm = folderPath.IndexOf("  ");
                                        while (intm != -1)
                                        {
                                            folderPath = folderPath.Replace("  ", " ");
                                            intm = folderPath.IndexOf("  ");
                                        }
                                        if (strDelimeter == ".")
                                            folderPath = folderPath.Replace("/", ".");
                                        if (strDelimeter == "." && !folderPath.StartsWith("INBOX."))
                                            folderPath = "INBOX." + folderPath;
                                        CreateIMAPFolder(ref folderPath, imapClient);
                                    }
                                }
                                // IMAPLOGINTYPEMK folders go through imapClientMK and
                                // CreateMKIMAPFolder, with the same space and delimiter handling.
                                if (iIMAPLoginType == Constants.IMAPLOGINTYPEMK)
                                {
                                    if (bDefaultFolder is false)
                                    {
                                        int intm = -1;
                                        intm = folderPath.IndexOf("  ");
                                        while (intm != -1)
                                        {
                                            folderPath = folderPath.Replace("  ", " ");
                                            intm = folderPath.IndexOf("  ");
                                        }
                                        if (strDelimeter == ".")
                                            folderPath = folderPath.Replace("/", ".");
                                        if (strDelimeter == "." && !folderPath.StartsWith("INBOX."))
                                            folderPath = "INBOX." + folderPath;
                                        // As with the other client, the ref argument lets
                                        // CreateMKIMAPFolder change folderPath for the rest of
                                        // this folder and its children.
                                        CreateMKIMAPFolder(ref folderPath, imapClientMK);
                                    }
                                    else
                                    {
                                        // With bDefaultFolder set, the MailKit path keeps only
                                        // this folder's own name and drops the parent levels
                                        // before the same clean-up. A folder "Work" under "Root"
                                        // is created as "Work", or as "INBOX.Work" with a "."
                                        // delimiter.
                                        folderPath = filename;
                                        int intm = -1;
                                        intm = folderPath.IndexOf("  ");
                                        while (intm != -1)
                                        {
                                            folderPath = folderPath.Replace("  ", " ");
                                            intm = folderPath.IndexOf("  ");
                                        }
                                        if (strDelimeter == ".")
                                            folderPath = folderPath.Replace("/", ".");
                                        if (strDelimeter == "." && !folderPath.StartsWith("INBOX."))
                                            folderPath = "INBOX." + folderPath;
                                        CreateMKIMAPFolder(ref folderPath, imapClientMK);
                                    }
                                }
                            }
                            else if (iSavingType == Constants.GMAIL)
                            {
                                // For Constants.GMAIL the path is only cleaned of double spaces.
                                // Slashes stay as they are, no INBOX prefix is added, and the
                                // folder is created only if ExistFolder reports it missing.
                                int intm = -1;
                                if (bDefaultFolder is false)
                                {
                                    intm = folderPath.IndexOf("  ");
                                    while (intm != -1)
                                    {
                                        folderPath = folderPath.Replace("  ", " ");
                                        intm = folderPath.IndexOf("  ");
                                    }
                                    if (!imapClient.ExistFolder(folderPath))
                                        imapClient.CreateFolder(folderPath);
                                }
                                else
                                {
                                    // As in the MailKit branch, bDefaultFolder reduces the path to
                                    // this folder's own name before the clean-up.
                                    folderPath = filename;
                                    intm = folderPath.IndexOf("  ");
                                    while (intm != -1)
                                    {
                                        folderPath = folderPath.Replace("  ", " ");
                                        intm = folderPath.IndexOf("  ");
                                    }
                                    if (!imapClient.ExistFolder(folderPath))
                                        imapClient.CreateFolder(folderPath);
                                }
                            }
                            else if (iSavingType == Constants.YAHOO)
                            {
                                // Constants.YAHOO follows the same steps as Constants.GMAIL,
                                // through the same imapClient.
                                int intm = -1;
                                if (bDefaultFolder is false)
                                {
                                    intm = folderPath.IndexOf("  ");
                                    while (intm != -1)
                                    {
                                        folderPath = folderPath.Replace("  ", " ");
                                        intm = folderPath.IndexOf("  ");
                                    }
                                    if (!imapClient.ExistFolder(folderPath))
                                    {
                                        imapClient.CreateFolder(folderPath);
                                    }
                                }
                                else
                                {
                                    // With bDefaultFolder set, only this folder's own name is used
                                    // as the server folder name.
                                    folderPath = filename;
                                    intm = folderPath.IndexOf("  ");
                                    while (intm != -1)
                                    {
                                        folderPath = folderPath.Replace("  ", " ");
                                        intm = folderPath.IndexOf("  ");
                                    }
                                    if (!imapClient.ExistFolder(folderPath))
                                    {
                                        imapClient.CreateFolder(folderPath);
                                    }
                                }
                            }
                            else if (iSavingType == Constants.MBOX)
                            {
                                try
                                {
                                    // The mbox layout keeps a folder's messages in a file named
                                    // after the folder, and its subfolders in a sibling directory
                                    // with ".sbd" appended. For "/out/Inbox" these are the file
                                    // "/out/Inbox" and the directory "/out/Inbox.sbd".
                                    string tempFolderStr = folderPath + ".sbd";
                                    if (!Directory.Exists(tempFolderStr))
                                        Directory.CreateDirectory(tempFolderStr);

                                    // The file is only opened once the .sbd directory is known to
                                    // exist.
                                    if (Directory.Exists(tempFolderStr))
                                    {
                                        // If the mbox file already exists, no new stream or writer
                                        // is opened, and mboxrdStorageWriter stays null for this
                                        // folder.
                                        if (!File.Exists(folderPath))
                                        {
                                            try
                                            {                                    
                                                // FileMode.Create makes the file, or empties an
                                                // existing one. The stream stays open across the
                                                // message loop and the subfolders and is closed at
                                                // the end of this call.
                                                stream = new FileStream(folderPath, FileMode.Create, FileAccess.Write);                                            
                                                mboxrdStorageWriter = new MboxrdStorageWriter(stream, false);
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " in RFS.00701");
                                                // A writer that was built before the failure is
                                                // disposed, and the user is alerted on the main
                                                // thread; the folder's setup then goes on.
                                                if (mboxrdStorageWriter is object)
                                                    mboxrdStorageWriter.Dispose();
                                                BeginInvokeOnMainThread(delegate
                                                {
                                                    MboxErrorAlert();
                                                });                                            
                                            }
                                        }
                                      
                                        // folderPath now names the .sbd directory, so subfolders
                                        // place their own mbox files and .sbd directories inside
                                        // it. This folder's messages are still written through
                                        // mboxrdStorageWriter.
                                        folderPath = tempFolderStr;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string strEx = string.Format("{0} exception caught", ex);
                                    // A failure here is logged without returning, so the folder's
                                    // items and subfolders are still processed.
                                    Log.WriteErrorLog(" " + strEx + " in RFS.00702");
                                }
                             
                            }
                            else if (iSavingType == Constants.OLM)
                            {
                                 // For Constants.OLM, appointment folders share one calendar
                                 // directory beside strDestFilePath, named with "_Calendar"
                                 // appended. Contact folders need no directory here, because their
                                 // items go to a fixed address-book file. Every other folder gets
                                 // its own directory.
                                 if (folderInfo.ContainerClass == "IPF.Appointment")
                                {
                                    isICS = true;
                                    CalendarFilePath = strDestFilePath + "_Calendar";
                                    if (!Directory.Exists(CalendarFilePath))
                                        Directory.CreateDirectory(CalendarFilePath);
                                }
                                else if (folderInfo.ContainerClass == "IPF.Contact")
                                    ;
                                else
                                    Directory.CreateDirectory(folderPath);
                            }
                            else
                            {
                                // All file-based outputs get one directory per folder.
                                // Directory.CreateDirectory also creates missing parents and does
                                // nothing when the directory already exists.
                                Directory.CreateDirectory(folderPath);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string strEx = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strEx + " RFS.008");
                        // Failing to prepare the destination skips this folder's items and all of
                        // its subfolders.
                        return;
                    }
                }

               
                // bChkFlag decides whether this folder's items are exported: its tree path must
                // equal one of the selected paths, ignoring case. Ancestors that were only shown
                // get containers but no items.
                bool bChkFlag = false;
                try
                {
                    for (int k = 0; k < ListSelectedPath.Count; k++)
                    {
                        if (ListSelectedPath[k].ToLower() == strTreePath.ToLower())
                        {
                            // A match on a folder whose name contains "sync issues" ends the scan
                            // with the flag still false, so such folders are never exported.
                            if (folderInfo.DisplayName.ToLower().Contains("sync issues"))
                                break;

                            bChkFlag = true;
                            break;
                        } 
                    }
                }
                catch (Exception ex)
                {
                    string strEx = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strEx + " RFS.009");
                    // On error no items are exported, which is the opposite default from isShown.
                    bChkFlag = false;
                }

                // Items are read only for non-empty, exactly selected folders. In every case the
                // summary log and the recursion into subfolders below still run.
                if (folderInfo.ContentCount > 0 & bChkFlag)
                {
                    try
                    {
                        // For iSavingType 4 the .mbox file lives inside the folder's directory and
                        // takes the directory's last name: folderPath "/out/Root/Inbox" gives
                        // "/out/Root/Inbox/Inbox.mbox". With no slash in folderPath the name part
                        // is empty, and the file is folderPath plus "/.mbox".
                        if (iSavingType == 4 && folderInfo.ContentCount>0)
                        {
                            string folder = string.Empty;
                            int foldeIndex = folderPath.LastIndexOf('/');
                            if (foldeIndex != -1)
                                folder = folderPath.Substring(foldeIndex +1);

                            mboxrdStorageWriterMbox = new MboxrdStorageWriter( folderPath  + '/' + folder + ".mbox",false);
                        }

                    }
                    catch (Exception ex)
                    {
                        string strEx = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strEx + " RFS.010");
                        // If the writer can't be made, the folder's items and its subfolders are
                        // skipped.
                        return;
                    }

                    // ContentCount is read once; the paging below stops when processedCount
                    // reaches it.
                    int numberOfMessages = folderInfo.ContentCount;
                    
                    // The source totals add the whole ContentCount, not the exported count. They
                    // therefore count items before any filter, limit or failure, and split them by
                    // the folder's class.
                    if (folderInfo.ContainerClass == "IPF.Contact")
                        iTotContactInSourceFile += numberOfMessages;
                    else if (folderInfo.ContainerClass == "IPF.Appointment")
                        iTotCalendarInSourceFile += numberOfMessages;
                    else
                        iTotEmailInSourceFile += numberOfMessages;

                    // processedCount is the start position of the next page request.
                    int processedCount = 0;

                    int currCount = 0;
                    // Each folder with items gets the next numbered name in a shared field: a root
                    // "X" with iIMAPFolderCount 3 gives "X_3" and leaves the counter at 4.
                    strIMAPFolder = strIMAPFolderRoot + "_" + iIMAPFolderCount.ToString();
                    iIMAPFolderCount++;


                    // isFolderMKExist and folderMKLocal let the MailKit path with a "." delimiter
                    // create the server folder once, on the first message of this folder, and
                    // append the rest to it.
                    bool isFolderMKExist = false;
                    MailKit.IMailFolder folderMKLocal = null;

                    // Items are fetched in pages of 50 until every item has been requested, the
                    // user stops, or a 25-item limit is hit. For a ContentCount of 120, pages
                    // start at 0, 50 and 100. After the third, processedCount is 150 and the loop
                    // ends.
                    while (true)
                    {
                        // StopFlag is shared with the UI; it is checked before each page and again
                        // before each item.
                        if (StopFlag == true || processedCount >= numberOfMessages)
                            break;

                        // When strProductType is "1", reaching 25 in any of the three per-folder
                        // counters ends the folder. Only written items count, so dropped items
                        // don't use up the limit.
                        if ((strProductType == "1") && (numMailConverted >= 25))
                        {                           
                            break;
                        }

                        if ((strProductType == "1") && (numContactConverted >= 25))
                        {                            
                            break;
                        }

                        if ((strProductType == "1") && (numCalendarConverted >= 25))
                        {                            
                            break;
                        }

                        MessageInfoCollection infos = null;
                        try
                        {
                            try
                            {
                                // GetContents takes a start position and a count; the last page
                                // may hold fewer than 50 items.
                                infos = folderInfo.GetContents(processedCount, 50);
                                                  
                            }
                            catch (Exception ex)
                            {
                                string strEx = string.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + strEx + " RFS.011");
                            
                                // infos is still null after a failed read, so the loop ends, the
                                // rest of the folder stays unread, and the code after the loop
                                // runs as usual.
                                if (infos == null)
                                    break;
                            }
                 
                            // SkipFile is a shared flag. It is cleared before each page and, once
                            // it becomes true, ends the current page; the paging goes on with the
                            // next page.
                            SkipFile = false;
                         

                            // Each item runs through extraction, optional unwrapping of an
                            // attached email, the filters, and then exactly one branch for
                            // iSavingType. An exception that isn't handled inside goes to RFS.077,
                            // after which the progress text is still updated.
                            foreach (MessageInfo messageInfo in infos)
                            {
                                try
                                {
                                    // The same stop and limit checks run per item, so a stop or a
                                    // reached limit takes effect in the middle of a page.
                                    if (StopFlag)
                                        break;
                                   
                                    if(SkipFile is true)
                                      break;
                                    
                                    if ((strProductType == "1") && (numMailConverted >= 25))
                                    {                              
                                        break;
                                    }

                                    if ((strProductType == "1") && (numContactConverted >= 25))
                                    {                                 
                                        break;
                                    }

                                    if ((strProductType == "1") && (numCalendarConverted >= 25))
                                    {                             
                                        break;
                                    }

                                    // index grows before extraction, so a failed item still uses
                                    // up its number and later file names stay distinct.
                                    index++;

                                    MapiMessage message = null;
                                    MailMessage msg = null;
                                    
                                    try
                                    {
                                        // The MAPI item read from the store is converted to a
                                        // MailMessage, with embedded messages kept in their own
                                        // format. Later branches use message for MAPI-specific
                                        // data and msg for saving and headers.
                                        message = pst.ExtractMessage(messageInfo);                                    
                                        MailConversionOptions options = new MailConversionOptions();
                                        options.PreserveEmbeddedMessageFormat = true;
                                        msg = message.ToMailMessage(options);
                                      
                                        // Attachment filters: bExAttFilter drops items that have
                                        // attachments, and bInAttFilter drops items that have
                                        // none. A dropped item is not counted and doesn't update
                                        // the progress text, because continue skips the rest of
                                        // the loop body.
                                        if(bExAttFilter && message.Attachments.Count>0)
                                        {
                                            continue;
                                        }
                                        else if (bInAttFilter && message.Attachments.Count <= 0)
                                        {
                                            continue;
                                        }

                                        // retVal becomes 1 when any attachment carries the
                                        // message/rfc822 MIME tag, that is, an attached email. A
                                        // failure reading one attachment's tag is logged and the
                                        // scan moves on.
                                        int retVal = 0;
                                        foreach (MapiAttachment ma in message.Attachments)
                                        {
                                            try
                                            {
                                                if ((ma.MimeTag != null) && (ma.MimeTag.ToLower() == "message/rfc822"))
                                                {
                                                    retVal = 1;
                                                    break;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.011-0112");
                                            }
                                        }

                                        if (retVal == 1)
                                        {
                                            // Attached emails are unpacked through a scratch
                                            // directory under the system temp path. Its top-level
                                            // files are removed first, so a leftover file with the
                                            // same name can't be loaded in place of the real
                                            // attachment.
                                            string mimeTempDirPath = System.IO.Path.GetTempPath();

                                            try
                                            {
                                                // The trailing slash is added only when it's
                                                // missing, so the scratch path never gets a doubled
                                                // slash.
                                                if (mimeTempDirPath.Substring((mimeTempDirPath.Length - 1), 1) != "/")
                                                    mimeTempDirPath += "/";

                                                mimeTempDirPath += "TalsaTix/eml";
                                                if (!Directory.Exists(mimeTempDirPath))
                                                {
                                                    // The scratch directory is created on first use;
                                                    // later items find it and only empty it.
                                                    Directory.CreateDirectory(mimeTempDirPath);
                                                }
                                                else
                                                {
                                                    IEnumerable<string> Open_Files = Directory.EnumerateFiles(mimeTempDirPath, "*.*", SearchOption.TopDirectoryOnly);
                                                    foreach (string file in Open_Files)
                                                        File.Delete(file);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.011-01");
                                            }

                                            try
                                            {
                                                // The item is replaced by the attached email whose
                                                // name is the outer subject plus ".eml", so the
                                                // exported item is the attached message itself. For
                                                // example, the subject "Fwd: Plan" matches the
                                                // attachment "Fwd: Plan.eml".
                                                foreach (Aspose.Email.Attachment ma in msg.Attachments)
                                                {
                                                    string destpath = string.Empty;
                                                    if (ma.Name == (msg.Subject + ".eml"))
                                                    {
                                                        // The attachment is saved, reloaded as msg and
                                                        // converted back into a Unicode MAPI message, so
                                                        // both forms now describe the attached email. The
                                                        // scratch copy is then deleted and the search ends.
                                                        destpath = mimeTempDirPath + '/' + System.IO.Path.GetFileName(ma.Name);
                                                        ma.Save(destpath);
                                                        // If saving produced no file, the search ends and
                                                        // the outer message is exported as it is.
                                                        if (File.Exists(destpath) is false)
                                                            break;
                                                        msg = MailMessage.Load(destpath);
                                                        message = MapiMessage.FromMailMessage(msg, MapiConversionOptions.UnicodeFormat);
                                                        File.Delete(destpath);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        // A subject with slashes is matched with them
                                                        // replaced by "_", as they appear in the attachment
                                                        // name: the subject "A/B" matches "A_B.eml".
                                                        string temp = msg.Subject.Replace("/", "_");
                                                        if (ma.Name == (temp + ".eml"))
                                                        {
                                                            destpath = mimeTempDirPath + '/' + ma.Name;                                                
                                                            ma.Save(destpath);
                                                            if (File.Exists(destpath) is false)
                                                                break;
                                                            msg = MailMessage.Load(destpath);
                                                            message = MapiMessage.FromMailMessage(msg, MapiConversionOptions.UnicodeFormat);
                                                            File.Delete(destpath);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                // A failure while unpacking is only logged; the item
                                                // goes on with whichever message the last completed
                                                // step left in msg and message.
                                                Log.WriteErrorLog(" " + strEx + " RFS.011-02");
                                            }                                    
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        string strEx = string.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + strEx + " RFS.012");
                                        // A failed extraction or conversion drops just this item;
                                        // no counter or progress text changes for it.
                                        continue;
                                    }

                                    // With bMessageFilter on, CheckMessageSave decides from
                                    // sender, recipients, subject and date whether the item is
                                    // written. A false result skips every save branch, though the
                                    // progress text is still updated.
                                    bool flag = true;
                                    if(bMessageFilter)
                                        flag = CheckMessageSave(msg.From.ToString(), msg.To.ToString(), msg.Subject.ToString(), msg.Date);

                                    if (flag)
                                    {
                                        // Exactly one branch below runs for the chosen
                                        // iSavingType. Each successful save bumps the per-folder
                                        // counter for the folder's class and the matching global
                                        // total. It then copies that total into the per-file list
                                        // at fileIndex and sets the status text to the class label
                                        // plus the subject.
                                        if (iSavingType == Constants.PST) // Outlook
                                        {
                                            try
                                            {
                                                // The MAPI item is added unchanged to the target
                                                // folder chosen during setup, which is this folder's
                                                // mirror in the output store.
                                                folderInfo_Write.AddMessage(message);                            
                                                if (folderInfo.ContainerClass == "IPF.Contact")
                                                {
                                                    numContactConverted++;
                                                    iTotContactConverted++;
                                                    // The list slot receives the running total, not a
                                                    // per-file increase: the whole iTotContactConverted
                                                    // is written into slot fileIndex.
                                                    TotContactCountList[fileIndex] = iTotContactConverted;                                             
                                                    Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                }
                                                else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                {
                                                    numCalendarConverted++;
                                                    iTotCalendarConverted++;
                                                    TotCalendarCountList[fileIndex]= iTotCalendarConverted;
                                                    Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                }
                                                else
                                                {
                                                    numMailConverted++;
                                                    iTotMailConverted++;
                                                    TotEmailCountList[fileIndex]= iTotMailConverted;
                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                }                                        
                                                currCount++;                                                                                                                         
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.013");
                                                // Failing to add the item skips it, and no counter
                                                // moves.
                                                continue;
                                            }
                                        }
                                        else if (iSavingType == 3) // Save As MSG
                                        {                                   
                                        
                                            // For iSavingType 3 the item becomes a .msg file named
                                            // by GetSavingName. The path passes a collision check,
                                            // a length cap and a writability probe before the real
                                            // save.
                                            string fileName = string.Empty;
                                            string filePath = string.Empty;
                                            try
                                            {
                                                // GetSavingName receives both forms of the item and
                                                // its index; if it throws, the item is dropped.
                                                fileName = GetSavingName(message, msg, index);                                       
                                                filePath = folderPath + '/' + fileName + ".msg";

                                                // If the name is taken, the item's index is added:
                                                // with "Report.msg" existing, item 7 becomes
                                                // "Report_7.msg". Only this one alternative is tried
                                                // at this point.
                                                if (File.Exists(filePath))
                                                {
                                                    filePath = string.Empty;
                                                    filePath = folderPath + '/' + fileName + '_' + index.ToString() + ".msg";
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.014");
                                                continue;
                                            }

                                            try
                                            {
                                                // Create new file if filename length exceeds 250 character                                      
                                                int i = 0;
                                                // Full paths longer than 250 characters are cut to
                                                // their first 250 characters, and ".msg" is added
                                                // again for a 254-character result. If that path is
                                                // taken, "_0", "_1" and so on are tried. A
                                                // 300-character path thus loses its last 50
                                                // characters, including any "_index" suffix added
                                                // above.
                                                if (filePath.Length > 250)
                                                {
                                                    string temp = "";
                                                    temp = filePath.Remove(250, filePath.Length - 250);
                                                    filePath = temp;
                                                    filePath += ".msg";
                                                    i = 0;
                                                    while (File.Exists(filePath))
                                                    {
                                                        filePath = temp + '_' + i.ToString() + ".msg";
                                                        i++;
                                                    }
                                                }
                                                // Creating and closing an empty file tests whether
                                                // the path can be written at all. If it can, the
                                                // empty file is removed before the real save. If
                                                // creation failed, the item falls back to its bare
                                                // index, for example "/out/Inbox/7.msg".
                                                File.Create(filePath).Close();
                                                                                       
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.015");
                                            }

                                            if (File.Exists(filePath))
                                                File.Delete(filePath);
                                            else
                                            {
                                                filePath = folderPath + '/' + index.ToString() + ".msg";
                                            }
                                            try
                                            {
                                                // The Unicode MSG format is used, and
                                                // PreserveOriginalDates keeps the item's own dates
                                                // in the saved file.
                                                MsgSaveOptions options = new MsgSaveOptions(MailMessageSaveType.OutlookMessageFormatUnicode);
                                                options.PreserveOriginalDates = true;
                                                msg.Save(filePath, options);
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.016");
                                                // A failed save skips the counting below for this
                                                // item.
                                                continue;
                                            }

                                            try
                                            {
                                                // Counting happens only after a successful save, so
                                                // a file that failed to write is never counted.
                                                if (folderInfo.ContainerClass == "IPF.Contact")
                                                {
                                                    numContactConverted++;
                                                    iTotContactConverted++;
                                                    TotContactCountList[fileIndex] = iTotContactConverted;
                                                    Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                }
                                                else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                {
                                                    numCalendarConverted++;
                                                    iTotCalendarConverted++;
                                                    TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                    Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                }
                                                else
                                                {
                                                    numMailConverted++;
                                                    iTotMailConverted++;
                                                    TotEmailCountList[fileIndex] = iTotMailConverted;
                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.017");
                                                continue;
                                            }         
                                            currCount++;
                                        }

                                        else if (iSavingType == 5 || iSavingType == 6) // Save As HTML5 & MHT
                                        {
                                            // For iSavingType 6 the item is saved as MHTML with
                                            // the same naming steps as the MSG branch, using
                                            // ".mht".
                                            if (iSavingType == 6) // Save as MHT
                                            {
                                                string fileName = string.Empty;                                        
                                                string filePath = string.Empty;

                                                try
                                                {
                                                    // A failure building the name drops the item before
                                                    // any file is touched.
                                                    fileName = GetSavingName(message, msg, index);                                                                                           
                                                    filePath = folderPath + '/' + fileName + ".mht";
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.018");
                                                    continue;
                                                }

                                                // A taken name gets "_" plus the item's index, as in
                                                // the MSG branch.
                                                if (File.Exists(filePath))
                                                {
                                                    filePath = string.Empty;
                                                    filePath = folderPath + '/' + fileName + '_' + index.ToString() + ".mht";
                                                }

                                                try
                                                {
                                                    // Create new file if filename length exceeds 250 character  
                                                    int i = 0;
                                                    // The same 250-character cap applies, restoring
                                                    // ".mht" and trying "_0", "_1" and so on if the cut
                                                    // name is taken.
                                                    if (filePath.Length > 250)
                                                    {
                                                        string temp = "";
                                                        temp = filePath.Remove(250, filePath.Length - 250);
                                                        filePath = temp;
                                                        filePath += ".mht";
                                                        i = 0;
                                                        while (File.Exists(filePath))
                                                        {
                                                            filePath = temp + '_' + i.ToString() + ".mht";
                                                            i++;
                                                        }
                                                    }
                                                    // The empty probe file checks that the final path
                                                    // can be created.
                                                    File.Create(filePath).Close();                                          
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.019");
                                                }

                                                // The probe file is removed before the real save, or
                                                // the name falls back to the item's index with
                                                // ".mht".
                                                if (File.Exists(filePath))
                                                    File.Delete(filePath);
                                                else
                                                {
                                                    filePath = folderPath + '/' + index.ToString() + ".mht";
                                                }

                                                try
                                                {
                                                    // The body encoding is set to UTF-8 before saving,
                                                    // so the MHTML text uses one known character set.
                                                    msg.BodyEncoding = System.Text.Encoding.UTF8;
                                                    msg.Save(filePath, SaveOptions.DefaultMhtml);
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.020");
                                                    // A failed save skips counting for this item.
                                                    continue;
                                                }

                                                try
                                                {
                                                    // Unlike the MSG branch, a failure while counting
                                                    // doesn't skip the item's increment of currCount.
                                                    if (folderInfo.ContainerClass == "IPF.Contact")
                                                    {
                                                        numContactConverted++;
                                                        iTotContactConverted++;
                                                        TotContactCountList[fileIndex] = iTotContactConverted;
                                                        Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                    }
                                                    else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                    {
                                                        numCalendarConverted++;
                                                        iTotCalendarConverted++;
                                                        TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                        Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                    }
                                                    else
                                                    {
                                                        numMailConverted++;
                                                        iTotMailConverted++;
                                                        TotEmailCountList[fileIndex] = iTotMailConverted;
                                                        Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.021");
                                                }            

                                                currCount++;
                                            }
                                            else // Save as HTML5               
                                            {
                                                // For iSavingType 5 the item is saved as HTML and
                                                // its attachments are written to a shared
                                                // Attachments folder. A header block with date,
                                                // addresses, subject and attachment names is then
                                                // put in front of the saved page.
                                                try
                                                {                     
                                                    string fileName = string.Empty;
                                                    string filePath = string.Empty;
                                                    // Attachments default to the folder's directory.
                                                    // They move to its Attachments subfolder when that
                                                    // directory exists and the subfolder can be made; if
                                                    // the check itself fails, they go to
                                                    // strDestFilePath. All items of a folder share this
                                                    // subfolder.
                                                    string attachmentsPath = folderPath;
                                                    
                                                    try
                                                    {
                                                        // If the name can't be built, the item is dropped
                                                        // before any file is written.
                                                        fileName = GetSavingName(message, msg, index);                                                   
                                                        filePath = folderPath + '/' + fileName + ".html";
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.022");
                                                        continue;
                                                    }

                                                    try
                                                    {
                                                        // Checking The Directory Creation.
                                                        if (Directory.Exists(attachmentsPath))
                                                        {
                                                            // If So, create the Attachments folder if it is not created previously.
                                                            attachmentsPath += "/Attachments";
                                                            try
                                                            {
                                                                // CreateDirectory is harmless when the subfolder
                                                                // already exists from an earlier item.
                                                                Directory.CreateDirectory(attachmentsPath);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                string strEx = string.Format("{0} exception caught", ex);
                                                                Log.WriteErrorLog(" " + strEx + " RFS.023");
                                                                // If the subfolder can't be made, attachments fall
                                                                // back to the folder's own directory.
                                                                attachmentsPath = folderPath;
                                                            }
                                                        }
                                                        else
                                                        {
                                                         
                                                            attachmentsPath = folderPath;
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.024");
                                                        attachmentsPath = strDestFilePath;
                                                    }

                                                    try
                                                    {
                                                        // A taken .html name gets "_" plus the item's index,
                                                        // as in the other file branches.
                                                        if (File.Exists(filePath))
                                                        {
                                                            filePath = string.Empty;
                                                            filePath = folderPath + '/' + fileName + '_' + index.ToString() + ".html";
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.025");
                                                    }

                                                    try
                                                    {
                                                        // Create new file if filename length exceeds 250 character                                            
                                                        int i = 0;
                                                        // The same 250-character cap applies, restoring
                                                        // ".html" and trying numbered names if the cut name
                                                        // is taken.
                                                        if (filePath.Length > 250)
                                                        {
                                                            string temp = "";
                                                            temp = filePath.Remove(250, filePath.Length - 250);
                                                            filePath = temp;
                                                            filePath += ".html";
                                                            i = 0;
                                                            while (File.Exists(filePath))
                                                            {
                                                                filePath = temp + '_' + i.ToString() + ".html";
                                                                i++;
                                                            }
                                                        }
                                                        // The empty probe file checks that the final path
                                                        // can be created.
                                                        File.Create(filePath).Close();

                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.026");
                                                    }

                                                    try
                                                    {
                                                        // The probe file is removed before the real save; if
                                                        // it couldn't be made, the item is saved as its
                                                        // index plus ".html".
                                                        if (File.Exists(filePath))
                                                            File.Delete(filePath);
                                                        else
                                                        {
                                                            filePath = folderPath + '/' + index.ToString() + ".html";
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.027");
                                                    }

                                                    // pathOfCapturedFile is where the library writes the
                                                    // plain HTML. The file is read back later and
                                                    // overwritten with the header-wrapped page under the
                                                    // same name.
                                                    string pathOfCapturedFile = filePath;
                                                    try
                                                    {
                                                        msg.BodyEncoding = System.Text.Encoding.UTF8;
                                                        // The body encoding is set to UTF-8 so the saved
                                                        // page can be decoded as UTF-8 when it is wrapped
                                                        // below.
                                                        msg.Save(pathOfCapturedFile, SaveOptions.DefaultHtml);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.028");
                                                        // If its failed to save HTML, continue with next message
                                                        continue;
                                                    }

                                                    string fileContent = System.IO.File.ReadAllText(pathOfCapturedFile);
                                                    string time = string.Empty;
                                                    try
                                                    {
                                                        // The MAPI delivery time is preferred for the Date
                                                        // line. If reading it throws, time stays empty and
                                                        // the header falls back to msg.Date.
                                                        time = message.DeliveryTime.ToString();
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        string temp = msg.Date.ToString();
                                                        Log.WriteErrorLog(" " + strEx + " RFS.029");                                                
                                                    }

                                                    string cc = string.Empty;
                                                    try
                                                    {
                                                        if (msg.CC.Count > 0)
                                                            cc = msg.CC.ToString();
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.030");
                                                    }
                                                    // attachment collects the attachment names as a
                                                    // ";"-terminated list, such as "a.pdf;b.png;", which
                                                    // is shown in the header.
                                                    string attachment = string.Empty;
                                                    try
                                                    {
                                                        // Attachments are read from a fresh Unicode MAPI
                                                        // conversion of msg, so an unwrapped attached email
                                                        // contributes its own attachments.
                                                        foreach (MapiAttachment att in MapiMessage.FromMailMessage(msg, MapiConversionOptions.UnicodeFormat).Attachments)
                                                        {
                                                            try
                                                            {
                                                                string t = string.Empty;

                                                                // The name is the first non-null of LongFileName,
                                                                // DisplayName and FileName. An attachment with none
                                                                // of them keeps an empty name and is left out of the
                                                                // list.
                                                                if (att.LongFileName != null)
                                                                    t = att.LongFileName;
                                                                else if (att.DisplayName != null)
                                                                    t = att.DisplayName;
                                                                else if (att.FileName != null)
                                                                    t = att.FileName;

                                                                if (t.Length > 0)
                                                                {
                                                                    attachment += t;
                                                                    attachment += ";";
                                                                }

                                                                t.Trim();
                                                                // Characters that are awkward in file names are
                                                                // replaced by "_" before saving: "Q1: plan?.xlsx"
                                                                // becomes "Q1_ plan_.xlsx". The list above keeps the
                                                                // original name.
                                                                t = t.Replace(':', '_');
                                                                t = t.Replace('*', '_');
                                                                t = t.Replace('?', '_');
                                                                t = t.Replace('>', '_');
                                                                t = t.Replace('<', '_');
                                                                t = t.Replace('|', '_');
                                                                t = t.Replace('\"', '_');
                                                                t = t.Replace('\\', '_');
                                                                t = t.Replace('/', '_');
                                                                t = t.Replace('\t', '_');
                                                                t = t.Replace('\n', '_');

                                                                string attachPath = attachmentsPath + '/' + t;
                                                                // Attachments of different items share one
                                                                // directory, so two attachments with the same
                                                                // cleaned name end up at the same path. A failure
                                                                // saving one attachment is logged and the next one
                                                                // is tried.
                                                                att.Save(attachPath);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                string strEx = string.Format("{0} exception caught", ex);
                                                                Log.WriteErrorLog(" " + strEx + " RFS.031");                                                           
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.032");
                                                    }

                                                    // MessageTagImage is built as a complete HTML
                                                    // document: a UTF-8 meta tag, bold header lines, and
                                                    // then the saved page.
                                                    string MessageTagImage = string.Empty;
                                                    string charEncoding = string.Empty;


                                                    try
                                                    {
                                                        charEncoding = "utf-8";
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.033");
                                                    }

                                                    // The meta tag declares UTF-8, matching the encoding
                                                    // used when the combined page is written back.
                                                    MessageTagImage += "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + charEncoding + "\"></head><body>";
                                                
                                                    try
                                                    {
                                                        // time was filled from DeliveryTime; when it is
                                                        // empty, the message's Date is used instead.
                                                        if (time.ToString().Length > 0)
                                                        {
                                                            MessageTagImage += "<b>Date : " + time.ToString() + "</b><br />";
                                                        }
                                                        else if (msg.Date.ToString().Length > 0)
                                                        {
                                                            MessageTagImage += "<b>Date : " + msg.Date.ToString() + "</b><br />";
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.034");
                                                    }

                                                    try
                                                    {
                                                        if (msg.From.ToString().Length > 0)
                                                        {
                                                            string from = msg.From.ToString();
                                                            // Angle brackets around addresses are removed
                                                            // because the text goes into the HTML unescaped,
                                                            // where "<...>" would be read as a tag and hidden. A
                                                            // display name followed by a bracketed address keeps
                                                            // both parts without the brackets.
                                                            from = from.Replace("<", "");
                                                            from = from.Replace(">", "");
                                                            MessageTagImage += "<b>From : " + from + "</b><br />";
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.035");
                                                    }

                                                    try
                                                    {
                                                        // Recipients get the same bracket removal.
                                                        if (msg.To.ToString().Length > 0)
                                                        {
                                                            string to = msg.To.ToString();
                                                            to = to.Replace("<", "");
                                                            to = to.Replace(">", "");
                                                            MessageTagImage += "<b>To : " + to + "</b><br />";
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.036");
                                                    }


                                                    try
                                                    {
                                                        // The Cc line appears only when the list is
                                                        // non-empty, with the same bracket removal.
                                                        if (msg.CC.Count > 0)
                                                        {
                                                            string cCc = msg.CC.ToString();
                                                            cCc = cCc.Replace("<", "");
                                                            cCc = cCc.Replace(">", "");
                                                            MessageTagImage += "<b>Cc : " + cCc + "</b><br />";
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.037");
                                                    }

                                                    try
                                                    {
                                                        // The Bcc line follows the same rule as Cc.
                                                        if (msg.Bcc.Count > 0)
                                                        {
                                                            string bCc = msg.Bcc.ToString();
                                                            bCc = bCc.Replace("<", "");
                                                            bCc = bCc.Replace(">", "");

                                                            MessageTagImage += "<b>BCc : " + bCc + "</b><br />";
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.038");
                                                    }

                                                    try
                                                    {

                                                        if (msg.Subject.ToString().Length > 0)
                                                        {
                                                            // The subject is escaped with "&" first, so the "&"
                                                            // in the "&lt;" and "&gt;" added next isn't escaped
                                                            // again: "A<B & C" becomes "A&lt;B &amp; C".
                                                            MessageTagImage += "<b>Subject : " + msg.Subject.ToString().Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</b><br />";

                                                            string str6 = msg.Subject.ToString();
                                                            str6.Trim();
                                                            str6.Replace(':', '_').Replace('*', '_').Replace('?', '_')
                                                                .Replace('>', '_').Replace('<', '_').Replace('|', '_')
                                                                .Replace('\"', '_').Replace('\\', '_').Replace('/', '_')
                                                                .Replace('\t', '_').Replace('\n', '_');                                               
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.039");
                                                    }

                                                    // The Attachment line appears only when at least one
                                                    // attachment had a usable name.
                                                    if (attachment.Length > 0)
                                                    {
                                                        MessageTagImage += "<b>Attachment : " + attachment.ToString() + "</b><br />";
                                                    }

                                                    // The saved HTML is read back as UTF-8, matching the
                                                    // encoding set before saving, and placed after the
                                                    // header inside the new body.
                                                    MessageTagImage += "\r\n";
                                                    MessageTagImage += System.Text.Encoding.UTF8.GetString(System.IO.File.ReadAllBytes(pathOfCapturedFile));
                                                    MessageTagImage += "</body></html>";
                                                
                                                    try
                                                    {
                                                        // The same file is overwritten with the combined
                                                        // page. If this write fails, the plain HTML from the
                                                        // library stays and the item is still counted.
                                                        System.IO.File.WriteAllBytes(pathOfCapturedFile, System.Text.Encoding.UTF8.GetBytes(MessageTagImage));
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.040");
                                                    }
                                                    try
                                                    {
                                                        // The item counts once the header write has been
                                                        // attempted, whatever its result.
                                                        if (folderInfo.ContainerClass == "IPF.Contact")
                                                        {
                                                            numContactConverted++;
                                                            iTotContactConverted++;
                                                            TotContactCountList[fileIndex] = iTotContactConverted;
                                                            Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                        }
                                                        else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                        {
                                                            numCalendarConverted++;
                                                            iTotCalendarConverted++;
                                                            TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                            Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                        }
                                                        else
                                                        {
                                                            numMailConverted++;
                                                            iTotMailConverted++;
                                                            TotEmailCountList[fileIndex] = iTotMailConverted;
                                                            Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.041");
                                                    }
                                                    currCount++;
                                                  
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.042");
                                                }
                                            }
                                        }

                                        else if (iSavingType == 1) // Save As EML
                                        {
                                            // For iSavingType 1 the MailMessage is written as .eml
                                            // with the same naming steps as the other file
                                            // outputs.
                                            string fileName = string.Empty;
                                            string filePath = string.Empty;
                                            try
                                            {
                                                // If the name can't be built, the item is dropped.
                                                fileName = GetSavingName(message, msg, index);                                        
                                                filePath = folderPath + '/' + fileName + ".eml";
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.043");
                                                continue;
                                            }
                                            // A taken name gets "_" plus the item's index.
                                            if (File.Exists(filePath))
                                            {
                                                filePath = string.Empty;
                                                filePath = folderPath + '/' + fileName + '_' + index.ToString() + ".eml";
                                            }

                                            try
                                            {
                                                // Create new file if filename length exceeds 250 character    
                                                int i = 0;
                                                // The same 250-character cap applies, restoring
                                                // ".eml" and trying "_0", "_1" and so on if needed.
                                                if (filePath.Length > 250)
                                                {
                                                    string temp = "";
                                                    temp = filePath.Remove(250, filePath.Length - 250);
                                                    filePath = temp;
                                                    filePath += ".eml";
                                                    i = 0;
                                                    while (File.Exists(filePath))
                                                    {
                                                        filePath = temp + '_' + i.ToString() + ".eml";
                                                        i++;
                                                    }
                                                }
                                                File.Create(filePath).Close();
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.044");
                                            }

                                            // The probe file is removed before the save, or the
                                            // name falls back to the index, as in "12.eml".
                                            if (File.Exists(filePath))
                                                File.Delete(filePath);
                                            else
                                            {
                                                filePath = folderPath + '/' + index.ToString() + ".eml";
                                            }

                                            try
                                            {
                                                // DefaultEml writes the MIME form of msg; a failure
                                                // skips the counting below.
                                                msg.Save(filePath, SaveOptions.DefaultEml);
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.045");
                                                continue;
                                            }
                                            try
                                            {
                                                if (folderInfo.ContainerClass == "IPF.Contact")
                                                {
                                                    numContactConverted++;
                                                    iTotContactConverted++;
                                                    TotContactCountList[fileIndex] = iTotContactConverted;
                                                    Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                }
                                                else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                {
                                                    numCalendarConverted++;
                                                    iTotCalendarConverted++;
                                                    TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                    Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                }
                                                else
                                                {
                                                    numMailConverted++;
                                                    iTotMailConverted++;
                                                    TotEmailCountList[fileIndex] = iTotMailConverted;
                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.046");
                                            }
                                            currCount++;

                                        }

                                        else if (iSavingType == 2) // Save As EMLX
                                        {
                                            // For iSavingType 2 the target is .emlx, reached
                                            // through a temporary MSG copy that is saved, reloaded
                                            // and then written in EMLX format.
                                            string fileName = string.Empty;
                                            string filePath = string.Empty;
                                            try
                                            {
                                                // If the name can't be built, the item is dropped.
                                                fileName = GetSavingName(message, msg, index);                                           
                                                filePath = folderPath + '/' + fileName + ".emlx";
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.043");
                                                continue;
                                            }
                                            // A taken .emlx name gets "_" plus the item's index.
                                            if (File.Exists(filePath))
                                            {
                                                filePath = string.Empty;
                                                filePath = folderPath + '/' + fileName + '_' + index.ToString() + ".emlx";
                                            }

                                            try
                                            {
                                                // Create new file if filename length exceeds 250 character    
                                                int i = 0;
                                                // The same 250-character cap applies, restoring
                                                // ".emlx".
                                                if (filePath.Length > 250)
                                                {
                                                    string temp = "";
                                                    temp = filePath.Remove(250, filePath.Length - 250);
                                                    filePath = temp;
                                                    filePath += ".emlx";
                                                    i = 0;
                                                    while (File.Exists(filePath))
                                                    {
                                                        filePath = temp + '_' + i.ToString() + ".emlx";
                                                        i++;
                                                    }
                                                }
                                                File.Create(filePath).Close();
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.044");
                                            }

                                            // The probe file is removed, or the item falls back to
                                            // its index plus ".emlx".
                                            if (File.Exists(filePath))
                                                File.Delete(filePath);
                                            else
                                            {
                                                filePath = folderPath + '/' + index.ToString() + ".emlx";
                                            }

                                            string tempFileToSave = "";
                                            try
                                            {
                                                // The temporary copy sits in the destination folder
                                                // under the plain GetSavingName name with ".msg". It
                                                // doesn't get the collision suffix or length cap
                                                // used for the .emlx path, and it is deleted once
                                                // the EMLX file is written.
                                                tempFileToSave = folderPath + '/' + fileName + ".msg";
                                                msg.Save(tempFileToSave, SaveOptions.DefaultMsg);
                                                MailMessage tempMsg = MailMessage.Load(tempFileToSave);
                                                // The reloaded message, not msg itself, is what gets
                                                // written as EMLX.
                                                tempMsg.Save(filePath, SaveOptions.CreateSaveOptions(MailMessageSaveType.EmlxFormat));
                                                if (File.Exists(tempFileToSave))
                                                    File.Delete(tempFileToSave);
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.045");
                                                // Any failure in the MSG round trip drops the item;
                                                // counting runs only after the EMLX file has been
                                                // written.
                                                continue;
                                            }
                                            try
                                            {
                                                if (folderInfo.ContainerClass == "IPF.Contact")
                                                {
                                                    numContactConverted++;
                                                    iTotContactConverted++;
                                                    TotContactCountList[fileIndex] = iTotContactConverted;
                                                    Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                }
                                                else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                {
                                                    numCalendarConverted++;
                                                    iTotCalendarConverted++;
                                                    TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                    Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                }
                                                else
                                                {
                                                    numMailConverted++;
                                                    iTotMailConverted++;
                                                    TotEmailCountList[fileIndex] = iTotMailConverted;
                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.046");
                                            }                                  
                                            currCount++;                                   
                                        }


                                        else if (iSavingType == 4) // Save As MBOX
                                        {
                                            // For iSavingType 4 every item of the folder is
                                            // appended to the one .mbox file opened before the
                                            // loop. A failed write skips counting for that item
                                            // and leaves the writer open for the rest.
                                            try
                                            {
                                                mboxrdStorageWriterMbox.WriteMessage(msg);                                     
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.047");
                                                continue;
                                            }    
                                            try
                                            {
                                                // Counting follows the write, so only appended items
                                                // count.
                                                if (folderInfo.ContainerClass == "IPF.Contact")
                                                {
                                                    numContactConverted++;
                                                    iTotContactConverted++;
                                                    TotContactCountList[fileIndex] = iTotContactConverted;
                                                    Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                }
                                                else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                {
                                                    numCalendarConverted++;
                                                    iTotCalendarConverted++;
                                                    TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                    Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                }
                                                else
                                                {
                                                    numMailConverted++;
                                                    iTotMailConverted++;
                                                    TotEmailCountList[fileIndex] = iTotMailConverted;
                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.048");
                                            }
                                       
                                            currCount++;
                                        }
                                        else if (iSavingType == 13) // Save As PDF
                                        {                                  
                                            // For iSavingType 13 the item goes through HTML first.
                                            // The header-wrapped page is written beside the
                                            // destination and converted to PDF by the first of
                                            // three converters that succeeds. Its attachments are
                                            // then embedded, and the HTML and attachment copies
                                            // are deleted.
                                            string fileName = string.Empty;
                                            string filePath = string.Empty;
                                            // Attachments go to a scratch directory under the
                                            // system temp path instead of the output folder,
                                            // because they are only needed to embed them in the
                                            // PDF.
                                            string attachmentsPath =System.IO.Path.GetTempPath();

                                            try
                                            {
                                                // The trailing slash is added only when it's
                                                // missing.
                                                if (attachmentsPath.Substring((attachmentsPath.Length - 1),1) != "/")
                                                    attachmentsPath += "/";

                                                attachmentsPath += "TalsaTix/Pdf";
                                                if (!Directory.Exists(attachmentsPath))
                                                {
                                                    Directory.CreateDirectory(attachmentsPath);
                                                }
                                                else
                                                {                                                
                                                    // The scratch directory is emptied at the start of
                                                    // each item, so only this item's attachments are
                                                    // embedded.
                                                    IEnumerable<string> Open_Files = Directory.EnumerateFiles(attachmentsPath, "*.*", SearchOption.TopDirectoryOnly);
                                                    foreach (string file in Open_Files)
                                                        File.Delete(file);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.048-1");
                                            }

                                            try
                                            {
                                                // The intermediate page uses the PDF's base name
                                                // with ".html", and goes through the usual
                                                // collision, length and probe steps.
                                                fileName = GetSavingName(message, msg, index);                                           
                                                filePath = folderPath + '/' + fileName + ".html";                                      
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.049");                                        
                                                continue;
                                            }

                                            // A taken .html name gets "_" plus the item's index.
                                            if (File.Exists(filePath))
                                            {
                                                filePath = string.Empty;
                                                filePath = folderPath + '/' + fileName + '_' + index.ToString() + ".html";
                                            }

                                            try
                                            {
                                                // Create new file if filename length exceeds 250 character    
                                                int i = 0;
                                                // The same 250-character cap applies to the
                                                // intermediate page.
                                                if (filePath.Length > 250)
                                                {
                                                    string temp = "";
                                                    temp = filePath.Remove(250, filePath.Length - 250);
                                                    filePath = temp;
                                                    filePath += ".html";
                                                    i = 0;
                                                    while (File.Exists(filePath))
                                                    {
                                                        filePath = temp + '_' + i.ToString() + ".html";
                                                        i++;
                                                    }
                                                }
                                                File.Create(filePath).Close();
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.051");
                                            }

                                            // The probe file is removed, or the page falls back to
                                            // the item's index plus ".html".
                                            if (File.Exists(filePath))
                                                File.Delete(filePath);
                                            else
                                            {
                                                filePath = folderPath + '/' + index.ToString() + ".html";
                                            }

                                            {
                                                String fpath = filePath;
                                              
                                                try
                                                {                                            
                                                    // The library's HTML rendering is saved first; if
                                                    // that fails, the item is dropped.
                                                    msg.Save(fpath, SaveOptions.DefaultHtml);
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.052");                                           
                                                    continue;
                                                }
                                                // Buffer holds the library's page, which is placed
                                                // after the header in the combined document.
                                                byte[] Buffer = System.IO.File.ReadAllBytes(fpath);
                                                string time = string.Empty;
                                                try
                                                {
                                                    // The delivery time is preferred for the Date line,
                                                    // with msg.Date as the fallback when time stays
                                                    // empty.
                                                    time = message.DeliveryTime.ToString();
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    string temp = msg.Date.ToString();
                                                    Log.WriteErrorLog(" " + strEx + " RFS.053");                                            
                                                }

                                                string cc = string.Empty;
                                                try
                                                {
                                                    if (msg.CC.Count > 0)
                                                        cc = msg.CC.ToString();
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.054");
                                                }

                                                string attachment = string.Empty;

                                                try
                                                {
                                                    // Attachment names and clean-up follow the HTML
                                                    // branch, but the files land in the scratch
                                                    // directory for embedding.
                                                    foreach (MapiAttachment att in MapiMessage.FromMailMessage(msg, MapiConversionOptions.UnicodeFormat).Attachments)
                                                    {
                                                        try
                                                        {
                                                            string t = string.Empty;

                                                            // The name is again the first non-null of
                                                            // LongFileName, DisplayName and FileName.
                                                            if (att.LongFileName != null)
                                                                t = att.LongFileName;
                                                            else if (att.DisplayName != null)
                                                                t = att.DisplayName;
                                                            else if (att.FileName != null)
                                                                t = att.FileName;

                                                            if (t.Length > 0)
                                                            {
                                                                attachment += t;
                                                                attachment += ";";
                                                            }

                                                            t.Trim();
                                                            // The same characters are replaced by "_" before the
                                                            // scratch copy is written.
                                                            t = t.Replace(':', '_');
                                                            t = t.Replace('*', '_');
                                                            t = t.Replace('?', '_');
                                                            t = t.Replace('>', '_');
                                                            t = t.Replace('<', '_');
                                                            t = t.Replace('|', '_');
                                                            t = t.Replace('\"', '_');
                                                            t = t.Replace('\\', '_');
                                                            t = t.Replace('/', '_');
                                                            t = t.Replace('\t', '_');
                                                            t = t.Replace('\n', '_');

                                                            // A failure saving one attachment is logged, and
                                                            // that file is then simply missing from the embedded
                                                            // set.
                                                            string attachPath = attachmentsPath + '/' + t;
                                                            att.Save(attachPath);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            string strEx = string.Format("{0} exception caught", ex);
                                                            Log.WriteErrorLog(" " + strEx + " RFS.055");
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.056");
                                                }

                                                // The header block is built as in the HTML branch.
                                                string MessageTagImage = string.Empty;
                                                string charEncoding = string.Empty;

                                                try
                                                {
                                                    charEncoding = "utf-8";
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.057");
                                                }

                                                // The meta tag declares UTF-8 for the converters
                                                // that read the page.
                                                MessageTagImage += "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + charEncoding + "\"></head><body>";
                                             
                                                try
                                                {
                                                    // The delivery time comes first, then msg.Date.
                                                    if (time.ToString().Length > 0)
                                                    {
                                                        MessageTagImage += "<b>Date : " + time.ToString() + "</b><br />";
                                                    }
                                                    else if (msg.Date.ToString().Length > 0)
                                                    {
                                                        MessageTagImage += "<b>Date : " + msg.Date.ToString() + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.058");
                                                }

                                                try
                                                {
                                                    // Brackets are removed from sender and recipients so
                                                    // they aren't read as tags.
                                                    if (msg.From.ToString().Length > 0)
                                                    {
                                                        string from = msg.From.ToString();
                                                        from = from.Replace("<", "");
                                                        from = from.Replace(">", "");
                                                        MessageTagImage += "<b>From : " + from + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.059");
                                                }

                                                try
                                                {
                                                    if (msg.To.ToString().Length > 0)
                                                    {
                                                        string to = msg.To.ToString();
                                                        to = to.Replace("<", "");
                                                        to = to.Replace(">", "");
                                                        MessageTagImage += "<b>To : " + to + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.060");
                                                }

                                                try
                                                {
                                                    // Cc and Bcc lines appear only for non-empty lists.
                                                    if (msg.CC.Count > 0)
                                                    {
                                                        string cCc = msg.CC.ToString();
                                                        cCc = cCc.Replace("<", "");
                                                        cCc = cCc.Replace(">", "");
                                                        MessageTagImage += "<b>Cc : " + cCc + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.061");
                                                }

                                                try
                                                {
                                                    if (msg.Bcc.Count > 0)
                                                    {
                                                        string bCc = msg.Bcc.ToString();
                                                        bCc = bCc.Replace("<", "");
                                                        bCc = bCc.Replace(">", "");

                                                        MessageTagImage +=  "<b>BCc : " + bCc + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.062");
                                                }

                                                try
                                                {

                                                    if (msg.Subject.ToString().Length > 0)
                                                    {
                                                        // "&" is escaped first so the entities added next
                                                        // stay intact.
                                                        MessageTagImage += "<b>Subject : " + msg.Subject.ToString().Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</b><br />";

                                                        string str6 = msg.Subject.ToString();
                                                        str6.Trim();
                                                        str6.Replace(':', '_').Replace('*', '_').Replace('?', '_')
                                                            .Replace('>', '_').Replace('<', '_').Replace('|', '_')
                                                            .Replace('\"', '_').Replace('\\', '_').Replace('/', '_')
                                                            .Replace('\t', '_').Replace('\n', '_');
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.063");
                                                }

                                                // The list of names shows which files the PDF will
                                                // carry.
                                                if (attachment.Length > 0)
                                                {
                                                    MessageTagImage += "<b>Attachment : " + attachment.ToString() + "</b><br />";
                                                }

                                                MessageTagImage += "\r\n";
                                                // The saved page is decoded as UTF-8 and put after
                                                // the header.
                                                MessageTagImage += System.Text.Encoding.UTF8.GetString(Buffer);
                                                MessageTagImage += "</body></html>";
                                                // The combined page overwrites the intermediate HTML
                                                // file, which is the input for the first converter;
                                                // the file is deleted at the end of the item.
                                                System.IO.File.WriteAllBytes(fpath, System.Text.Encoding.UTF8.GetBytes(MessageTagImage));

                                                {
                                                    
                                                    // The PDF path gets the same collision,
                                                    // 250-character and probe steps as the other
                                                    // outputs, with ".pdf".
                                                    String tempFilePath = "";
                                                    tempFilePath = folderPath + '/' + fileName + ".pdf";
                                                    // A taken .pdf name gets "_" plus the item's index.
                                                    if (File.Exists(tempFilePath))
                                                    {
                                                        tempFilePath = string.Empty;
                                                        tempFilePath = folderPath + '/' + fileName + '_' + index.ToString() + ".pdf";
                                                    }

                                                    try
                                                    {
                                                        // Create new file if filename length exceeds 250 character    
                                                        int i = 0;
                                                        // Over 250 characters, the path is cut and ".pdf"
                                                        // restored, with numbered names tried if taken.
                                                        if (tempFilePath.Length > 250)
                                                        {
                                                            string temp = "";
                                                            temp = tempFilePath.Remove(250, tempFilePath.Length - 250);
                                                            tempFilePath = temp;
                                                            tempFilePath += ".pdf";
                                                            i = 0;
                                                            while (File.Exists(tempFilePath))
                                                            {
                                                                tempFilePath = temp + '_' + i.ToString() + ".pdf";
                                                                i++;
                                                            }
                                                        }
                                                        File.Create(tempFilePath).Close();
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.064");
                                                    }

                                                    // The probe file is removed so the converter starts
                                                    // from a missing file, or the PDF falls back to the
                                                    // item's index.
                                                    if (File.Exists(tempFilePath))
                                                        File.Delete(tempFilePath);
                                                    else
                                                    {
                                                        tempFilePath = folderPath + '/' + index.ToString() + ".pdf";
                                                    }


                                                    // baos holds the combined page in memory as the
                                                    // input for the last fallback converter.
                                                    MemoryStream baos = new MemoryStream(Encoding.UTF8.GetBytes(MessageTagImage));
                                                    try
                                                    {

                                                        // The first converter is NReco, which runs the
                                                        // wkhtmltopdf program from /usr/local/bin on the
                                                        // HTML file. If the tool is missing or fails, the
                                                        // exception moves the item on to the next converter.
                                                        var htmlToPdfConverter = new NReco.PdfGenerator.HtmlToPdfConverter();
                                                        htmlToPdfConverter.License.SetLicenseKey("YOUR_LICENSE_OWNER", "YOUR_LICENSE_KEY");
                                                        htmlToPdfConverter.WkHtmlToPdfExeName = "wkhtmltopdf";

                                                        htmlToPdfConverter.PdfToolPath = "/usr/local/bin";
                                                        htmlToPdfConverter.GeneratePdfFromFile(fpath, null, tempFilePath);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " in VC.Thread104");
                                                    
                                                        try
                                                        { 
                                                   
                                                            // Any partial output of the failed converter is
                                                            // removed, so the next one starts from a missing
                                                            // file; the FileMode.CreateNew below would otherwise
                                                            // fail.
                                                            if (File.Exists(tempFilePath))
                                                                File.Delete(tempFilePath);

                                                            StreamWriter  writer = new StreamWriter(baos);
                                                            writer.Write(MessageTagImage);
                                                            writer.Flush();

                                                            // The second converter is iText, which renders the
                                                            // HTML string into outputFileStream. The using
                                                            // declarations dispose both streams when the try
                                                            // block is left, normally or by an exception. The
                                                            // PDF is therefore complete on success, and the file
                                                            // is released before the next fallback deletes it.
                                                            ConverterProperties properties = new ConverterProperties();
                                                            using FileStream inputFileStream = new FileStream(fpath, FileMode.Open, FileAccess.Read);
                                                            using FileStream outputFileStream = new FileStream(tempFilePath, FileMode.CreateNew, FileAccess.Write);

                                                            // Call conversion method from HtmlConverter class
                                                            HtmlConverter.ConvertToPdf(MessageTagImage, outputFileStream, properties);                                                    
                                                        }
                                                        
                                                        catch (Exception ex1)
                                                        {
                                                            string strEx1 = string.Format("{0} exception caught", ex1);
                                                            Log.WriteErrorLog(" " + strEx1 + " in VC.Thread10404");

                                                            try
                                                            {
                                                                // The third converter is Aspose.Words, which loads
                                                                // the HTML from baos as UTF-8 and saves it as PDF. A
                                                                // failure here is only logged, and the steps below
                                                                // still run.
                                                                if (File.Exists(tempFilePath))
                                                                    File.Delete(tempFilePath);

                                                                Aspose.Words.Loading.LoadOptions loadOptions = new Aspose.Words.Loading.LoadOptions();
                                                                loadOptions.Encoding = System.Text.Encoding.UTF8;
                                                                Aspose.Words.Document document = new Aspose.Words.Document(baos, loadOptions);
                                                                document.Save(tempFilePath, Aspose.Words.SaveFormat.Pdf);
                                                                
                                                            }
                                                            catch(Exception ex2)
                                                            {
                                                                string strEx2 = string.Format("{0} exception caught", ex2);
                                                                Log.WriteErrorLog(" " + strEx2 + " in VC.Thread104104");
                                                            }                                           
                                                        }
                                                    }

                                                   
                                                    {
                                                        // embed attachment files in PDF
                                                        string destpdf = tempFilePath.Remove(tempFilePath.Length - 4);
                                                        // The version with embedded files is written to a
                                                        // second file with "1" before ".pdf":
                                                        // "/out/Plan.pdf" gives "/out/Plan1.pdf". That file
                                                        // then replaces the original.
                                                        destpdf += "1.pdf";

                                                        try
                                                        {
                                                            // Embedding runs only if the item had named
                                                            // attachments; the directory listing, not the name
                                                            // list, decides which files are added.
                                                            if (attachment.Length > 0)
                                                            {

                                                                iText.Kernel.Pdf.PdfReader reader = new iText.Kernel.Pdf.PdfReader(tempFilePath);
                                                                // The output is written as PDF 2.0. Reader and
                                                                // writer both feed one PdfDocument, which carries
                                                                // the pages over and adds the files.
                                                                iText.Kernel.Pdf.PdfWriter writerDest = new iText.Kernel.Pdf.PdfWriter(destpdf, new iText.Kernel.Pdf.WriterProperties().SetPdfVersion(iText.Kernel.Pdf.PdfVersion.PDF_2_0));
                                                                iText.Kernel.Pdf.PdfDocument pdfDoc = new iText.Kernel.Pdf.PdfDocument(reader, writerDest);
                                                                iText.Layout.Document document2 = new iText.Layout.Document(pdfDoc);

                                                                IEnumerable<string> files = Directory.EnumerateFiles(attachmentsPath, "*.*", SearchOption.TopDirectoryOnly);
                                                                foreach (string file in files)
                                                                {
                                                                    FileInfo fileToAdd = new FileInfo(file);
                                                                    byte[] content = System.IO.File.ReadAllBytes(file);

                                                                    // Each file is embedded under its own name, with no
                                                                    // description or MIME type.
                                                                    iText.Kernel.Pdf.Filespec.PdfFileSpec attachmentSpec = iText.Kernel.Pdf.Filespec.PdfFileSpec.CreateEmbeddedFileSpec(pdfDoc, content, null, fileToAdd.Name, null, null, null);
                                                                    pdfDoc.AddFileAttachment(fileToAdd.Name, attachmentSpec);
                                                                }

                                                                // Closing the PdfDocument finishes destpdf and
                                                                // releases the source. The original can then be
                                                                // deleted and the new file moved onto its name. The
                                                                // final Delete finds nothing because the file has
                                                                // been moved, and File.Delete accepts a missing
                                                                // file.
                                                                pdfDoc.Close();
                                                                File.Delete(tempFilePath);
                                                                File.Move(destpdf, tempFilePath);
                                                                File.Delete(destpdf);
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            string strEx = string.Format("{0} exception caught", ex);
                                                            Log.WriteErrorLog(" " + strEx + " in VC.TPR79");
                                                        }

                                                        // When strProductType is "1", WaterMarkPdf is
                                                        // applied to the finished PDF after embedding.
                                                        if (strProductType == "1")
                                                        {
                                                            try
                                                            {
                                                                WaterMarkPdf(tempFilePath);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                string strEx = string.Format("{0} exception caught", ex);
                                                                Log.WriteErrorLog(" " + strEx + " in VC.TPR7901");
                                                            }
                                                        }
                                                    }

                                                    try
                                                    {
                                                        // The item counts whichever converter produced the
                                                        // PDF.
                                                        if (folderInfo.ContainerClass == "IPF.Contact")
                                                        {
                                                            numContactConverted++;
                                                            iTotContactConverted++;
                                                            TotContactCountList[fileIndex] = iTotContactConverted;
                                                            Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                        }
                                                        else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                        {
                                                            numCalendarConverted++;
                                                            iTotCalendarConverted++;
                                                            TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                            Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                        }
                                                        else
                                                        {
                                                            numMailConverted++;
                                                            iTotMailConverted++;
                                                            TotEmailCountList[fileIndex] = iTotMailConverted;
                                                            Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.068");
                                                    }
                                                    currCount++;

                                                    // Clean-up removes the intermediate HTML and the
                                                    // scratch attachments, so they never reach the
                                                    // output folder.
                                                    try
                                                    {

                                                        if (File.Exists(fpath))
                                                            File.Delete(fpath);

                                                        //Delete attachment files
                                                        IEnumerable<string> Open_Files = Directory.EnumerateFiles(attachmentsPath, "*.*", SearchOption.TopDirectoryOnly);
                                                        foreach (string file in Open_Files)
                                                            File.Delete(file);

                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.069");
                                                    }
                                                }
                                            }
                                        }

                                        else if (iSavingType == Constants.ICS) // Save As ICS
                                        {
                                            // For Constants.ICS only appointment folders produce
                                            // output. Each item is saved to its own
                                            // Calendar_<index>.ics, merged into the shared
                                            // calendar file named in strICSFileName, and then
                                            // deleted. Items in other folders only update the
                                            // status text.
                                            string addr = string.Empty;

                                            if (folderInfo.ContainerClass == "IPF.Appointment")
                                            {
                                                try
                                                {
                                                    // The per-item file is scratch space in this
                                                    // folder's directory.
                                                    addr = folderPath + "/" + "Calendar_" + index.ToString() + ".ics";

                                                    // strICSFileName persists across folders; when empty
                                                    // it starts as AllCalendars.ics in this folder's
                                                    // directory.
                                                    if (string.IsNullOrEmpty(strICSFileName))
                                                        strICSFileName = folderPath + "/" + "AllCalendars" + ".ics";

                                                    // A file is closed with END:VCALENDAR when writing
                                                    // moves to a different file than the last one
                                                    // written, recorded in strPrevPath. The very first
                                                    // item has no previous file, so nothing is closed.
                                                    if ((strICSFileName != strPrevPath) && (strPrevPath.Length > 0))
                                                        File.AppendAllText(strPrevPath,  "END:VCALENDAR");

                                                    // The cast throws for an item that isn't a calendar;
                                                    // RFS.071 catches it and the item is dropped.
                                                    MapiCalendar mQ = (MapiCalendar)message.ToMapiMessageItem();

                                                    if (mQ is not null)
                                                    {
                                                        mQ.Save(addr, Aspose.Email.Calendar.AppointmentSaveFormat.Ics);                                                   

                                                        try
                                                        {
                                                            byte[] Buffer = System.IO.File.ReadAllBytes(addr);
                                                            string fileContent = System.Text.Encoding.UTF8.GetString(Buffer);
                                                            // A calendar file holds one VCALENDAR wrapper. A new
                                                            // file takes the first item's header, with
                                                            // METHOD:REQUEST turned into METHOD:PUBLISH and its
                                                            // END line removed. Later items are appended with
                                                            // BEGIN, VERSION, METHOD, the fixed PRODID line and
                                                            // END stripped, leaving only their inner components.
                                                            if(File.Exists(strICSFileName))
                                                            {
                                                                // A CRLF separates each appended item from the
                                                                // content before it.
                                                                File.AppendAllText(strICSFileName, "\r\n");
                                                                fileContent = fileContent.Replace("BEGIN:VCALENDAR", "");
                                                                fileContent = fileContent.Replace("VERSION:2.0", "");
                                                                fileContent = fileContent.Replace("METHOD:REQUEST", "");
                                                                fileContent = fileContent.Replace("PRODID:-//Aspose Ltd//iCalendar Builder (v3.0)//EN", "");
                                                                fileContent = fileContent.Replace("END:VCALENDAR", "");
                                                               
                                                            }
                                                            else
                                                            {
                                                                fileContent = fileContent.Replace("END:VCALENDAR", "");
                                                                fileContent = fileContent.Replace("METHOD:REQUEST", "METHOD:PUBLISH");
                                                            }
                                                            File.AppendAllText(strICSFileName, fileContent);
                                                            // The per-item file is only scratch and is deleted
                                                            // after merging.
                                                            File.Delete(addr);

                                                            // Split
                                                            if(bSplitICSFlag && File.Exists(strICSFileName))
                                                            {
                                                                // With bSplitICSFlag set, a file that has grown past
                                                                // the limit is closed and a new name is chosen; the
                                                                // current item stays in the old file.
                                                                var fi = new FileInfo(strICSFileName);

                                                                // splitIcsValue 0 means 524288 bytes (512 × 1024)
                                                                // and 1 means 1048576 bytes (1024 × 1024). Any other
                                                                // value leaves the limit at 0, so every non-empty
                                                                // file counts as full.
                                                                long maxSize = 0;
                                                                if(splitIcsValue==0)
                                                                    maxSize = 524288;
                                                                if(splitIcsValue ==1)
                                                                    maxSize = 1048576;

                                                                if (fi.Length > maxSize)
                                                                {
                                                                    File.AppendAllText(strICSFileName, "END:VCALENDAR");
                                                                    int ki = 1;
                                                                    // Numbered names start at _1 and skip existing
                                                                    // files: if AllCalendars_1.ics exists, the next is
                                                                    // AllCalendars_2.ics. The new file doesn't exist
                                                                    // yet, so the next item writes it with a full
                                                                    // header.
                                                                    strICSFileName = folderPath + "/" + "AllCalendars"+ "_"+ki.ToString() + ".ics";
                                                                    while (File.Exists(strICSFileName))
                                                                    {
                                                                       
                                                                        ki++;
                                                                        strICSFileName = folderPath + "/" + "AllCalendars" + "_" + ki.ToString() + ".ics";
                                                                    }
                                                                }
                                                            }


                                                            // The item counts once it has been merged into the
                                                            // calendar file.
                                                            numCalendarConverted++;
                                                            iTotCalendarConverted++;
                                                            TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                           
                                                            currCount++;

                                                            Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;

                                                            // Recording the file just written lets the next item
                                                            // tell whether it is changing files. After a split
                                                            // this already holds the new name, so no second END
                                                            // is written.
                                                            strPrevPath = strICSFileName;
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            string strEx = string.Format("{0} exception caught", ex);
                                                            Log.WriteErrorLog(" " + strEx + " RFS.070");
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.071");
                                                }
                                            }
                                            else
                                            {
                                                // Non-appointment items are not exported in ICS
                                                // mode; only the status label changes, and no
                                                // counter moves.
                                                if (folderInfo.ContainerClass == "IPF.Contact")
                                                { 
                                                    Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                }
                                                else
                                                {                                                
                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                }
                                            }
                                        }
                                        else if (iSavingType == 8) // Save As VCF
                                        {
                                            // For iSavingType 8 only contact folders produce
                                            // output. Each contact becomes its own vCard, which is
                                            // merged into AllContacts.vcf when singleVCFFlag is
                                            // set.
                                            string addr = string.Empty;

                                            if (folderInfo.ContainerClass == "IPF.Contact")
                                            {
                                                try
                                                {                                             
                                                    string contactbook = string.Empty;
                                                    // The combined book sits in this folder's directory,
                                                    // so each contact folder gets its own
                                                    // AllContacts.vcf.
                                                    contactbook = folderPath + "/" + "AllContacts" + ".vcf";

                                                    // The cast throws for a non-contact item, which is
                                                    // dropped through RFS.073.
                                                    MapiContact con = (MapiContact)message.ToMapiMessageItem();
                                                    try
                                                    {
                                                        // A contact with an RTF body gets its body replaced
                                                        // by its HTML form. If that fails, or BodyRtf is
                                                        // null and the length test throws, the body is
                                                        // cleared to empty plain text before saving.
                                                        if (con.BodyRtf.Length > 0)
                                                        {
                                                            try
                                                            {
                                                                con.SetBodyContent(con.BodyHtml, Aspose.Email.Mapi.BodyContentType.Html);

                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                string strEx = string.Format("{0} exception caught", ex);
                                                                Log.WriteErrorLog(" " + strEx + " RFS.071071071");
                                                                con.SetBodyContent("", Aspose.Email.Mapi.BodyContentType.PlainText);
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.071071");
                                                        con.SetBodyContent("", Aspose.Email.Mapi.BodyContentType.PlainText);
                                                    }

                                                   
                                                    string conName = "";
                                                    if (con is not null)
                                                    {
                                                        // A slash in the name would make a folder level, so it becomes "_".
                                                        conName = con.NameInfo.DisplayName.Replace("/", "_");
                                                        // A contact without a display name is saved as
                                                        // "Contact".
                                                        if (conName.Length <= 0)
                                                            conName = "Contact";

                                                        addr = folderPath + "/" + conName + ".vcf";                                                    

                                                        // Duplicate names get _1, _2 and so on: two contacts
                                                        // named "Ann" give "Ann.vcf" and "Ann_1.vcf".
                                                        int tempCount = 1;
                                                        while (File.Exists(addr))
                                                        {
                                                            addr = folderPath + "/" + conName + "_" + tempCount.ToString() + ".vcf";
                                                            tempCount++;
                                                        }

                                                        // The vCard is always written as a single file
                                                        // first, even when it is merged afterwards.
                                                        con.Save(addr, Aspose.Email.Mapi.ContactSaveFormat.VCard);

                                                        try
                                                        {
                                                            // With singleVCFFlag set, the card is appended to
                                                            // AllContacts.vcf, separated from earlier cards by a
                                                            // CRLF, and the single file is deleted. The unique
                                                            // name still matters because the single file exists
                                                            // briefly.
                                                            if (singleVCFFlag)
                                                            {
                                                                byte[] Buffer = System.IO.File.ReadAllBytes(addr);
                                                                string fileContent = System.Text.Encoding.UTF8.GetString(Buffer);                                                           
                                                                if (File.Exists(contactbook))
                                                                    File.AppendAllText(contactbook, "\r\n");
                                                                File.AppendAllText(contactbook, fileContent);
                                                                File.Delete(addr);
                                                            }

                                                            // Counting follows the optional merge. A failure in
                                                            // the merge leaves the item uncounted, though its
                                                            // single vCard may already exist.
                                                            numContactConverted++;
                                                            iTotContactConverted++;
                                                            TotContactCountList[fileIndex] = iTotContactConverted;
                                                            currCount++;
                                                            Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            string strEx = string.Format("{0} exception caught", ex);
                                                            Log.WriteErrorLog(" " + strEx + " RFS.072");
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.073");
                                                }
                                            }
                                            else
                                            {
                                                // Non-contact folders produce nothing in VCF mode;
                                                // only the status label is updated.
                                                if (folderInfo.ContainerClass == "IPF.Appointment")
                                                {                                               
                                                    Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                }
                                                else
                                                {                                                
                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                }
                                            }
                                        }

                                        else if (iSavingType == 7) // Save as CSV
                                        {
                                            // For iSavingType 7 every item of a folder goes into
                                            // one CSV per folder, chosen by container class. The
                                            // attachments subfolder is made for every item, but
                                            // only the mail writer receives its path.
                                            string attachmentsPath = string.Empty;
                                            
                                            attachmentsPath = folderPath + "/" + "Attachments";
                                            Directory.CreateDirectory(attachmentsPath);

                                            if (folderInfo.ContainerClass == "IPF.Contact")
                                            {
                                                try
                                                {
															
													string filePath = string.Empty;                                        
													filePath = folderPath + "/" + "AllContacts" + ".csv";                                    
													// The shared writers are opened only when the CSV
													// file doesn't exist yet. StreamWriter in append
													// mode creates the file, so later items of the
													// folder find it and reuse the open streamWr and
													// csvWriter. The header is therefore written once
													// per file.
													if (!File.Exists(filePath))
													{
                                                        // The writer appends in UTF-8 with a 32500-byte
                                                        // buffer; it is closed after the folder's paging
                                                        // loop.
                                                        streamWr = new StreamWriter(filePath, true, Encoding.UTF8, 32500);
														csvWriter = new CsvWriter(streamWr, ",");
														// The header goes in right after the writers are
														// set, before the first row.
														WriteCSVHeaderCon();
													}
                                                        
													// The cast throws for a non-contact item, which is
													// dropped through RFS.074.
													MapiContact con = (MapiContact)message.ToMapiMessageItem();
                                                    if (con is object)
                                                    {
														// GetCSVString adds the contact's row; the counters
														// move only after it returns.
														GetCSVString(con, filePath);												
                                                        numContactConverted++;
                                                        iTotContactConverted++;
                                                        TotContactCountList[fileIndex] = iTotContactConverted;
                                                        currCount++;
                                                        Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.074");
                                                }
                                            }
                                            else if (folderInfo.ContainerClass == "IPF.Appointment")
                                            {
                                                try
                                                {
													
													string filePath = string.Empty;                                   
													// Calendar items use AllCalendars.csv with their own
													// header and row writer.
													filePath = folderPath + "/" + "AllCalendars" + ".csv";                                  
													if (!File.Exists(filePath))
													{
                                                        streamWr = new StreamWriter(filePath, true, Encoding.UTF8, 32500);
														csvWriter = new CsvWriter(streamWr, ",");
														WriteCSVHeaderCal();
													}

													// A non-calendar item makes the cast throw and is
													// dropped through RFS.075.
													MapiCalendar cal = (MapiCalendar)message.ToMapiMessageItem();
                                                    if (cal is object)
                                                    {
														GetCalendarCSVString(cal);
                                                        numCalendarConverted++;
                                                        iTotCalendarConverted++;
                                                        TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                        currCount++;
                                                        Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.075");
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
													
													string filePath = string.Empty;
													// Everything else is treated as mail and goes to
													// AllItems.csv. GetCSVStringFromEmail receives both
													// forms of the item and the attachments path.
													filePath = folderPath + "/" + "AllItems" + ".csv";
													if (!File.Exists(filePath))
													{
                                                        streamWr = new StreamWriter(filePath, true, Encoding.UTF8, 32500);

														csvWriter = new CsvWriter(streamWr,  ",");
														WriteCSVHeaderEmail();
													}

													GetCSVStringFromEmail(message, msg, attachmentsPath);
                                                    numMailConverted++;
                                                    iTotMailConverted++;
                                                    TotEmailCountList[fileIndex] = iTotMailConverted;
													Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                    currCount++;
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.076");
                                                }

                                            }
                                        }

                                        else if (iSavingType == Constants.IMAP)
                                        {
                                            // For Constants.IMAP the item is uploaded to the
                                            // server folder prepared during setup. Items whose EML
                                            // form is 26214400 bytes (25 × 1024 × 1024) or more
                                            // are neither uploaded nor counted. A failed upload is
                                            // retried once without attachments, after a full EML
                                            // copy has been saved locally.
                                            try
                                            {
                                                System.IO.MemoryStream mimeData = null;
                                                bool b = false;
                                                try
                                                {
                                                    mimeData = new System.IO.MemoryStream();
                                                    // Saving to memory only serves the size test. If it
                                                    // throws, b stays false and the item is skipped like
                                                    // an oversized one.
                                                    msg.Save(mimeData, SaveOptions.DefaultEml);

                                                    if (mimeData.Length < 26214400)
                                                    {
                                                        b = true;
                                                    }

                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " in RFS.07601I");
                                                }

                                                int q = 0, k = 0;
                                                // k counts passes. Pass 1 tries the upload; if it
                                                // throws, a local copy is saved, the attachments are
                                                // removed and pass 2 tries again. A second failure
                                                // ends the loop. Success, or an item over the size
                                                // limit, ends it at once.
                                                while (true)
                                                {
                                                    k++;
                                                    try
                                                    {
                                                        if (b == true)
                                                        {
                                                            // Contact and calendar items are not uploaded.
                                                            if (folderInfo.ContainerClass == "IPF.Contact" || folderInfo.ContainerClass == "IPF.Appointment") 
                                                            { 
                                                                continue;
                                                            }
                                                            else 
                                                            {
                                                                // With "." as the delimiter, the folder path already
                                                                // holds dotted names under INBOX.
                                                                if (strDelimeter == ".")
                                                                {
                                                                    if (iIMAPLoginType == Constants.IMAPLOGINTYPEMK)
                                                                    {
                                                                        // MailKit appends need a folder object. The first
                                                                        // item creates it under the first personal namespace
                                                                        // and stores it in the shared folderMK, and later
                                                                        // items of this folder reuse it.
                                                                        if (isFolderMKExist)
                                                                        {
                                                                            MimeKit.MimeMessage mm = new MimeKit.MimeMessage();
                                                                            // The message is written to the shared emlFilePath
                                                                            // and loaded with MimeKit, because MailKit appends a
                                                                            // MimeMessage; each item overwrites that file.
                                                                            msg.Save(emlFilePath, SaveOptions.DefaultEml);                                                                
                                                                            mm = MimeKit.MimeMessage.Load(emlFilePath);
                                                                            MailKit.MessageFlags mf = new MailKit.MessageFlags();
                                                                            mf = MailKit.MessageFlags.UserDefined;
                                                                            DateTimeOffset dto = mm.Date;                                                                
                                                                            // The message's own Date is passed as the append
                                                                            // date, so the server keeps the original date
                                                                            // instead of the upload time; the flags are set to
                                                                            // UserDefined.
                                                                            MailKit.IMailFolderExtensions.Append(folderMK, mm, mf, dto);
                                                                        }
                                                                        else
                                                                        {
                                                                            // Create's second argument asks for a folder that
                                                                            // can hold messages; the created folder also becomes
                                                                            // the shared folderMK.
                                                                            folderMKLocal = imapClientMK.GetFolder(imapClientMK.PersonalNamespaces[0]).Create(folderPath, true);
                                                                            folderMK = folderMKLocal;
                                                                            isFolderMKExist = true;

                                                                            MimeKit.MimeMessage mm = new MimeKit.MimeMessage();
                                                                            msg.Save(emlFilePath, SaveOptions.DefaultEml);                                                                 
                                                                            mm = MimeKit.MimeMessage.Load(emlFilePath);
                                                                            MailKit.MessageFlags mf2 = new MailKit.MessageFlags();
                                                                            mf2 = MailKit.MessageFlags.UserDefined;
                                                                            DateTimeOffset dto = mm.Date;
                                                                            MailKit.IMailFolderExtensions.Append(folderMK, mm, mf2, dto);
                                                                        }
                                                                    }

                                                                    // imapClient logins create the folder if the server
                                                                    // lacks it, then append msg directly.
                                                                    if (iIMAPLoginType == Constants.IMAPLOGINTYPE)
                                                                    {
                                                                        if (!imapClient.ExistFolder(folderPath))
                                                                            imapClient.CreateFolder(folderPath);
                                                                        imapClient.AppendMessages(folderPath, msg);
                                                                    }                                                            
                                                                }
                                                                else 
                                                                {
                                                                    // Other delimiters append to the existing folderMK
                                                                    // or, for imapClient, straight to folderPath; no
                                                                    // folder is created here.
                                                                    if (iIMAPLoginType == Constants.IMAPLOGINTYPEMK)
                                                                    {
                                                                        MimeKit.MimeMessage mm = new MimeKit.MimeMessage();
                                                                        msg.Save(emlFilePath, SaveOptions.DefaultEml);
                                                           
                                                                        mm = MimeKit.MimeMessage.Load(emlFilePath);
                                                                        MailKit.MessageFlags mf = new MailKit.MessageFlags();
                                                                        mf = MailKit.MessageFlags.UserDefined;
                                                                        DateTimeOffset dto = mm.Date;
                                                                        MailKit.IMailFolderExtensions.Append(folderMK, mm, mf, dto);
                                                                    }                                                           
                                                                    if (iIMAPLoginType == Constants.IMAPLOGINTYPE)
                                                                        imapClient.AppendMessages(folderPath, msg);
                                                                }

                                                                try
                                                                {
                                                                    // Only an upload that returned normally is counted.
                                                                    numMailConverted++;
                                                                    iTotMailConverted++;
                                                                    TotEmailCountList[fileIndex] = iTotMailConverted;
                                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                                    currCount++;
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    string strEx = string.Format("{0} exception caught", ex);
                                                                    Log.WriteErrorLog(" " + strEx + " RFS.07602I");
                                                                    continue;
                                                                }
                                                            }

                                                            currCount++;
                                                        }
                                                        // Any pass that gets here without an exception ends
                                                        // the retry loop, whether the item was uploaded or
                                                        // skipped for size.
                                                        break;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " in RFS.07603I");

                                                        // On the first failure, a full EML copy is kept
                                                        // under the desktop folder named by the product
                                                        // constants plus folderPath, or under Log.Folder
                                                        // when that path exceeds 225 characters. If saving
                                                        // the copy itself throws, the item is abandoned
                                                        // through RFS.07604I.
                                                        if (k == 1)
                                                        {
                                                            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                                                            desktopPath += "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/" + folderPath;
                                                            if(desktopPath.Length>225)
                                                                desktopPath = Log.Folder;

                                                            if (!Directory.Exists(desktopPath))
                                                                Directory.CreateDirectory(desktopPath);

                                                            var from = msg.From.ToString().Replace("/", "_");

                                                            string strSub = msg.Subject;
                                                            strSub = strSub.Replace("/", "_");
                                                            strSub = strSub.Replace(":", " ");
                                                            // The copy is named sender_subject.eml, with slashes
                                                            // made "_" and colons made spaces. If the whole path
                                                            // exceeds 225 characters, only the subject is used,
                                                            // under Log.Folder. Existing names get _1, _2 and so
                                                            // on.
                                                            string tmpPath = desktopPath + "/" + from + "_" + strSub + ".eml";
                                                            int tempCount = 1;

                                                            if(tmpPath.Length>225)                                                
                                                            {
                                                                desktopPath = Log.Folder;
                                                                tmpPath = desktopPath + "/" + strSub + ".eml";
                                                                while (File.Exists(tmpPath))
                                                                {
                                                                    tmpPath = desktopPath + "/" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                    tempCount++;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                while (File.Exists(tmpPath))
                                                                {
                                                                    tmpPath = desktopPath + "/" + from + "_" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                    tempCount++;
                                                                }
                                                            }

                                                            msg.Save(tmpPath, SaveOptions.DefaultEml);

                                                            // Attachments are first copied to a list and then
                                                            // removed, so the attachment collection isn't
                                                            // changed while it is being enumerated. The retry
                                                            // then uploads the message without them.
                                                            List<Attachment> listT = new List<Attachment>();
                                                            foreach (Attachment t in msg.Attachments)
                                                            {
                                                                listT.Add(t);
                                                            }
                                                            foreach (Attachment t in listT)
                                                            {
                                                                msg.Attachments.Remove(t);
                                                            }
                                                            listT.Clear();
                                                        }
                                                        else
                                                        {
                                                            q++;
                                                        }

                                                        // After the second failure k is 2 and the loop ends
                                                        // with the item uncounted. After the first, continue
                                                        // starts the retry pass.
                                                        if (k > 1)
                                                            break;

                                                        continue;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.07604I");
                                                continue;
                                            }
                                           
                                        }

                                        else if (iSavingType == Constants.GMAIL)
                                        {
                                            // For Constants.GMAIL the item is appended through
                                            // imapClient to folderPath, with the same size limit
                                            // and single retry without attachments as the IMAP
                                            // branch. Here the pass counter is raised at the top
                                            // of each pass.
                                            try
                                            {

                                                System.IO.MemoryStream mimeData = null;
                                                bool b = false;
                                                try
                                                {
                                                    mimeData = new System.IO.MemoryStream();
                                                    msg.Save(mimeData, SaveOptions.DefaultEml);

                                                    if (mimeData.Length < 26214400)
                                                    {
                                                        b = true;
                                                    }
                                                    // The memory copy was only needed for the size test
                                                    // and is released here.
                                                    mimeData.Dispose();
                                                    mimeData.Close();
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " in RFS.07601G");
                                                }

                                                int q = 0, k = 0;
                                                while (true)
                                                {
                                                    try
                                                    {
                                                        // k reaches 3 only after three passes without a
                                                        // break. The item is then saved as EML under the
                                                        // desktop folder, and the loop ends without an
                                                        // upload.
                                                        if (k >= 3)
                                                        {
                                                            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                                                            desktopPath += "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/" + folderPath;
                                                            if (desktopPath.Length > 225)
                                                                desktopPath = Log.Folder;

                                                            if (!Directory.Exists(desktopPath))
                                                                Directory.CreateDirectory(desktopPath);

                                                            var from = msg.From.ToString().Replace("/", "_");

                                                            string strSub = msg.Subject;
                                                            strSub = strSub.Replace("/", "_");
                                                            strSub = strSub.Replace(":", " ");

                                                            string tmpPath = desktopPath + "/" + from + "_" + strSub + ".eml";
                                                            int tempCount = 1;

                                                            while (File.Exists(tmpPath))
                                                            {
                                                                tmpPath = desktopPath + "/" + from + "_" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                tempCount++;
                                                            }

                                                            msg.Save(tmpPath, SaveOptions.DefaultEml);
                                                            break;
                                                        }
                                                        // k is raised before the upload, so the first
                                                        // failure sees k == 1 and the second sees k == 2.
                                                        // Pass 1 fails, a copy is saved and the attachments
                                                        // are removed; pass 2 fails and the loop ends.
                                                        k++;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " in VC.TP90-02G");
                                                    }

                                                    try
                                                    {
                                                        if (b == true)
                                                        {
                                                            if (folderInfo.ContainerClass == "IPF.Contact" || folderInfo.ContainerClass == "IPF.Appointment")
                                                            { 
                                                                continue;
                                                            }
                                                            else
                                                            {
                                                                // The append takes the folder by name; there is no
                                                                // MailKit path here.
                                                                imapClient.AppendMessages(folderPath, msg);
                                                                try
                                                                {
                                                                    numMailConverted++;
                                                                    iTotMailConverted++;
                                                                    TotEmailCountList[fileIndex] = iTotMailConverted;
                                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                                    currCount++;
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    string strEx = string.Format("{0} exception caught", ex);
                                                                    Log.WriteErrorLog(" " + strEx + " RFS.07602G");
                                                                }
                                                            }

                                                            currCount++;
                                                        }
                                                        // A pass that returns without an exception ends the
                                                        // loop, whether the item was uploaded or skipped for
                                                        // size.
                                                        break;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " in RFS.07603G");

                                                        // First-failure handling matches the IMAP branch: a
                                                        // local EML copy is saved, then the attachments are
                                                        // stripped for the retry.
                                                        if (k == 1)
                                                        {
                                                            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                                                            desktopPath += "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/" + folderPath;
                                                            if (desktopPath.Length > 225)
                                                                desktopPath = Log.Folder;

                                                            if (!Directory.Exists(desktopPath))
                                                                Directory.CreateDirectory(desktopPath);

                                                            var from = msg.From.ToString().Replace("/", "_");

                                                            string strSub = msg.Subject;
                                                            strSub = strSub.Replace("/", "_");
                                                            strSub = strSub.Replace(":", " ");
                                                            string tmpPath = desktopPath + "/" + from + "_" + strSub + ".eml";
                                                            int tempCount = 1;

                                                            if (tmpPath.Length > 225)
                                                            {
                                                                desktopPath = Log.Folder;
                                                                tmpPath = desktopPath + "/" + strSub + ".eml";
                                                                while (File.Exists(tmpPath))
                                                                {
                                                                    tmpPath = desktopPath + "/" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                    tempCount++;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                while (File.Exists(tmpPath))
                                                                {
                                                                    tmpPath = desktopPath + "/" + from + "_" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                    tempCount++;
                                                                }
                                                            }

                                                            msg.Save(tmpPath, SaveOptions.DefaultEml);
                                                            List<Attachment> listT = new List<Attachment>();
                                                            foreach (Attachment t in msg.Attachments)
                                                            {
                                                                listT.Add(t);
                                                            }
                                                            foreach (Attachment t in listT)
                                                            {
                                                                msg.Attachments.Remove(t);
                                                            }
                                                            listT.Clear();
                                                        }
                                                        else
                                                        {
                                                            q++;
                                                        }

                                                        // The second failure ends the loop with the item
                                                        // uncounted.
                                                        if (k > 1)
                                                            break;

                                                        continue;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.07604G");
                                                continue;
                                            }
                                        }

                                        else if (iSavingType == 11)
                                        {
                                            // For iSavingType 11 the steps match the
                                            // Constants.GMAIL branch, appending through imapClient
                                            // to folderPath; its log tags end in "O".
                                            try
                                            {
                                                System.IO.MemoryStream mimeData = null;
                                                bool b = false;
                                                try
                                                {
                                                    mimeData = new System.IO.MemoryStream();
                                                    msg.Save(mimeData, SaveOptions.DefaultEml);

                                                    // The same 26214400-byte limit decides whether the
                                                    // item is uploaded at all.
                                                    if (mimeData.Length < 26214400)
                                                    {
                                                        b = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " in RFS.07601O");                                                
                                                }

                                                int q = 0, k = 0;
                                                while (true)
                                                {
                                                    try
                                                    {
                                                        // This three-pass fallback saves under a name built
                                                        // from the subject alone and, unlike the
                                                        // first-failure copy, doesn't switch to Log.Folder
                                                        // for long paths.
                                                        if (k >= 3)
                                                        {
                                                            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                                                            desktopPath += "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/" + folderPath;
                                                            if (!Directory.Exists(desktopPath))
                                                                Directory.CreateDirectory(desktopPath);                                                   

                                                            string strSub = msg.Subject;
                                                            strSub = strSub.Replace("/", "_");
                                                            strSub = strSub.Replace(":", " ");

                                                            string tmpPath = desktopPath + "/" + strSub + ".eml";
                                                            int tempCount = 1;

                                                            while (File.Exists(tmpPath))
                                                            {
                                                                tmpPath = desktopPath + "/" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                tempCount++;
                                                            }

                                                            msg.Save(tmpPath, SaveOptions.DefaultEml);
                                                            break;
                                                        }
                                                        k++;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " in VC.TP90-02O");
                                                    }

                                                    try
                                                    {
                                                        if (b == true)
                                                        {
                                                            if (folderInfo.ContainerClass == "IPF.Contact" || folderInfo.ContainerClass == "IPF.Appointment")
                                                            { 
                                                                continue;
                                                            }
                                                            else
                                                            {
                                                                // Upload and counting follow the GMAIL branch.
                                                                imapClient.AppendMessages(folderPath, msg);
                                                                try
                                                                {
                                                                    numMailConverted++;
                                                                    iTotMailConverted++;
                                                                    TotEmailCountList[fileIndex] = iTotMailConverted;
                                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                                    currCount++;
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    string strEx = string.Format("{0} exception caught", ex);
                                                                    Log.WriteErrorLog(" " + strEx + " RFS.07602O");
                                                                }
                                                            }
                                                            currCount++;
                                                        }
                                                        break;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " in RFS.07603O");

                                                        // The first failure keeps a local EML copy and
                                                        // strips attachments before the retry.
                                                        if (k == 1)
                                                        {
                                                            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                                                            desktopPath += "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/" + folderPath;
                                                            if (desktopPath.Length > 225)
                                                                desktopPath = Log.Folder;

                                                            if (!Directory.Exists(desktopPath))
                                                                Directory.CreateDirectory(desktopPath);

                                                            var from = msg.From.ToString().Replace("/", "_");

                                                            string strSub = msg.Subject;
                                                            strSub = strSub.Replace("/", "_");
                                                            strSub = strSub.Replace(":", " ");
                                                            string tmpPath = desktopPath + "/" + from + "_" + strSub + ".eml";
                                                            int tempCount = 1;

                                                            if (tmpPath.Length > 225)
                                                            {
                                                                desktopPath = Log.Folder;
                                                                tmpPath = desktopPath + "/" + strSub + ".eml";
                                                                while (File.Exists(tmpPath))
                                                                {
                                                                    tmpPath = desktopPath + "/" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                    tempCount++;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                while (File.Exists(tmpPath))
                                                                {
                                                                    tmpPath = desktopPath + "/" + from + "_" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                    tempCount++;
                                                                }
                                                            }

                                                            msg.Save(tmpPath, SaveOptions.DefaultEml);
                                                            List<Attachment> listT = new List<Attachment>();
                                                            foreach (Attachment t in msg.Attachments)
                                                            {
                                                                listT.Add(t);
                                                            }
                                                            foreach (Attachment t in listT)
                                                            {
                                                                msg.Attachments.Remove(t);
                                                            }
                                                            listT.Clear();
                                                        }
                                                        else
                                                        {
                                                            q++;
                                                        }

                                                        // The second failure ends the loop with the item
                                                        // uncounted.
                                                        if (k > 1)
                                                            break;

                                                        continue;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.07604O");
                                                continue;
                                            }
                                        }

                                        else if (iSavingType == Constants.YAHOO)
                                        {
                                            // Constants.YAHOO uses the same size test, pass
                                            // counting and fallback copies as the Constants.GMAIL
                                            // branch, appending through imapClient.
                                            try
                                            {
                                                System.IO.MemoryStream mimeData = null;
                                                bool b = false;
                                                try
                                                {
                                                    mimeData = new System.IO.MemoryStream();
                                                    msg.Save(mimeData, SaveOptions.DefaultEml);

                                                    if (mimeData.Length < 26214400)
                                                    {
                                                        b = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " in RFS.07601Y");                                                
                                                }

                                                int q = 0, k = 0;
                                                while (true)
                                                {
                                                    try
                                                    {
                                                        // After three passes without a break, the item is
                                                        // kept as a subject-named EML on the desktop instead
                                                        // of being uploaded.
                                                        if (k >= 3)
                                                        {
                                                            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                                                            desktopPath += "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/" + folderPath;
                                                            if (!Directory.Exists(desktopPath))
                                                                Directory.CreateDirectory(desktopPath);

                                                           
                                                            string strSub = msg.Subject;
                                                            strSub = strSub.Replace("/", "_");
                                                            strSub = strSub.Replace(":", " ");

                                                            string tmpPath = desktopPath + "/" + strSub + ".eml";
                                                            int tempCount = 1;

                                                            while (File.Exists(tmpPath))
                                                            {
                                                                tmpPath = desktopPath + "/" + strSub  + '_' + tempCount.ToString() + ".eml";
                                                                tempCount++;
                                                            }

                                                            msg.Save(tmpPath, SaveOptions.DefaultEml);
                                                            break;
                                                        }
                                                        k++;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " in VC.TP90-02Y");
                                                    }

                                                    try
                                                    {
                                                        // Only items under the size limit reach the append;
                                                        // contact and calendar items are not uploaded.
                                                        if (b == true)
                                                        {
                                                            if (folderInfo.ContainerClass == "IPF.Contact" || folderInfo.ContainerClass == "IPF.Appointment")
                                                            { 
                                                                continue;
                                                            }
                                                            else
                                                            {
                                                                imapClient.AppendMessages(folderPath, msg);
                                                                try
                                                                {
                                                                    numMailConverted++;
                                                                    iTotMailConverted++;
                                                                    TotEmailCountList[fileIndex] = iTotMailConverted;
                                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                                    currCount++;
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    string strEx = string.Format("{0} exception caught", ex);
                                                                    Log.WriteErrorLog(" " + strEx + " RFS.07602Y");
                                                                }
                                                            }
                                                            currCount++;
                                                        }
                                                        break;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " in RFS.07603Y");

                                                        // The first failure keeps a local copy and strips
                                                        // attachments for the retry; the second ends the
                                                        // loop.
                                                        if (k == 1)
                                                        {
                                                            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                                                            desktopPath += "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/" + folderPath;
                                                            if (desktopPath.Length > 225)
                                                                desktopPath = Log.Folder;

                                                            if (!Directory.Exists(desktopPath))
                                                                Directory.CreateDirectory(desktopPath);

                                                            var from = msg.From.ToString().Replace("/", "_");

                                                            string strSub = msg.Subject;
                                                            strSub = strSub.Replace("/", "_");
                                                            strSub = strSub.Replace(":", " ");
                                                            string tmpPath = desktopPath + "/" + from + "_" + strSub + ".eml";
                                                            int tempCount = 1;

                                                            if (tmpPath.Length > 225)
                                                            {
                                                                desktopPath = Log.Folder;
                                                                tmpPath = desktopPath + "/" + strSub + ".eml";
                                                                while (File.Exists(tmpPath))
                                                                {
                                                                    tmpPath = desktopPath + "/" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                    tempCount++;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                while (File.Exists(tmpPath))
                                                                {
                                                                    tmpPath = desktopPath + "/" + from + "_" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                    tempCount++;
                                                                }
                                                            }

                                                            msg.Save(tmpPath, SaveOptions.DefaultEml);
                                                            List<Attachment> listT = new List<Attachment>();
                                                            foreach (Attachment t in msg.Attachments)
                                                            {
                                                                listT.Add(t);
                                                            }
                                                            foreach (Attachment t in listT)
                                                            {
                                                                msg.Attachments.Remove(t);
                                                            }
                                                            listT.Clear();
                                                        }
                                                        else
                                                        {
                                                            q++;
                                                        }

                                                        if (k > 1)
                                                            break;

                                                        continue;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.07604");
                                                continue;
                                            }
                                        }

                                        else if (iSavingType == Constants.OFFICE365)
                                        {
                                            // Constants.OFFICE365 follows the same steps, also
                                            // through imapClient; its log tags end in "OF".
                                            try
                                            {
                                                System.IO.MemoryStream mimeData = null;
                                                bool b = false;
                                                try
                                                {
                                                    mimeData = new System.IO.MemoryStream();
                                                    msg.Save(mimeData, SaveOptions.DefaultEml);

                                                    if (mimeData.Length < 26214400)
                                                    {
                                                        b = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " in RFS.07601OF");
                                                }

                                                int q = 0, k = 0;
                                                while (true)
                                                {
                                                    try
                                                    {
                                                        // After three passes without a break, a
                                                        // subject-named EML copy replaces the upload.
                                                        if (k >= 3)
                                                        {
                                                            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                                                            desktopPath += "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/" + folderPath;
                                                            if (!Directory.Exists(desktopPath))
                                                                Directory.CreateDirectory(desktopPath);

                                                            string strSub = msg.Subject;
                                                            strSub = strSub.Replace("/", "_");
                                                            strSub = strSub.Replace(":", " ");

                                                            string tmpPath = desktopPath + "/" + strSub + ".eml";
                                                            int tempCount = 1;

                                                            while (File.Exists(tmpPath))
                                                            {
                                                                tmpPath = desktopPath + "/" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                tempCount++;
                                                            }

                                                            msg.Save(tmpPath, SaveOptions.DefaultEml);
                                                            break;
                                                        }
                                                        k++;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " in VC.TP90-02OF");
                                                    }

                                                    try
                                                    {
                                                        // Items under the size limit are appended to
                                                        // folderPath and counted.
                                                        if (b == true)
                                                        {
                                                            if (folderInfo.ContainerClass == "IPF.Contact" || folderInfo.ContainerClass == "IPF.Appointment")
                                                            { 
                                                                continue;
                                                            }
                                                            else
                                                            {
                                                                imapClient.AppendMessages(folderPath, msg);
                                                                try
                                                                {
                                                                    numMailConverted++;
                                                                    iTotMailConverted++;
                                                                    TotEmailCountList[fileIndex] = iTotMailConverted;
                                                                    Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                                    currCount++;
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    string strEx = string.Format("{0} exception caught", ex);
                                                                    Log.WriteErrorLog(" " + strEx + " RFS.07602OF");
                                                                }
                                                            }
                                                            currCount++;
                                                        }
                                                        break;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " in RFS.07603OF");

                                                        // The first failure keeps a local copy and strips
                                                        // attachments; a second failure ends the loop
                                                        // uncounted.
                                                        if (k == 1)
                                                        {
                                                            string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                                                            desktopPath += "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR + "/" + folderPath;
                                                            if (desktopPath.Length > 225)
                                                                desktopPath = Log.Folder;

                                                            if (!Directory.Exists(desktopPath))
                                                                Directory.CreateDirectory(desktopPath);

                                                            var from = msg.From.ToString().Replace("/", "_");

                                                            string strSub = msg.Subject;
                                                            strSub = strSub.Replace("/", "_");
                                                            strSub = strSub.Replace(":", " ");
                                                            string tmpPath = desktopPath + "/" + from + "_" + strSub + ".eml";
                                                            int tempCount = 1;

                                                            if (tmpPath.Length > 225)
                                                            {
                                                                desktopPath = Log.Folder;
                                                                tmpPath = desktopPath + "/" + strSub + ".eml";
                                                                while (File.Exists(tmpPath))
                                                                {
                                                                    tmpPath = desktopPath + "/" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                    tempCount++;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                while (File.Exists(tmpPath))
                                                                {
                                                                    tmpPath = desktopPath + "/" + from + "_" + strSub + '_' + tempCount.ToString() + ".eml";
                                                                    tempCount++;
                                                                }
                                                            }

                                                            msg.Save(tmpPath, SaveOptions.DefaultEml);
                                                            List<Attachment> listT = new List<Attachment>();
                                                            foreach (Attachment t in msg.Attachments)
                                                            {
                                                                listT.Add(t);
                                                            }
                                                            foreach (Attachment t in listT)
                                                            {
                                                                msg.Attachments.Remove(t);
                                                            }
                                                            listT.Clear();
                                                        }
                                                        else
                                                        {
                                                            q++;
                                                        }

                                                        if (k > 1)
                                                            break;

                                                        continue;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.07604");
                                                continue;
                                            }
                                        }

                                        else if (iSavingType == Constants.MBOX)
                                        {
                                          
                                            // For Constants.MBOX, mail items are appended to the
                                            // folder's mbox file opened during setup; contact and
                                            // calendar items are skipped.
                                            try
                                            {
                                                if (folderInfo.ContainerClass != "IPF.Contact" && folderInfo.ContainerClass != "IPF.Appointment")
                                                {
                                                    try
                                                    {                                              
                                                        // Counting follows the write, so only written items
                                                        // count.
                                                        mboxrdStorageWriter.WriteMessage(msg);

                                                        numMailConverted++;
                                                        iTotMailConverted++;
                                                        TotEmailCountList[fileIndex] = iTotMailConverted;
                                                        Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                        currCount++;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        // The writer is shared by the folder's
                                                        // other messages, so it stays open.
                                                        Log.WriteErrorLog(" " + strEx + " in RFS.07605");
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " in RFS.07607");
                                            }
                                        }

                                   
                                        else if (iSavingType == Constants.OLM)
                                        {
                                            // For Constants.OLM the folder's class picks the
                                            // writer. Calendar items are merged into
                                            // AllCalendars.ics in the shared calendar directory,
                                            // and contacts go into one address-book XML file.
                                            // Everything else becomes one XML file per item in the
                                            // folder's directory.
                                            if(isICS)
                                            {
                                                 string addr = string.Empty;
                                                try
                                                {
                                                    // Each calendar item is saved as
                                                    // Calendar_<index>.ics, appended whole to
                                                    // AllCalendars.ics after a CRLF separator, and then
                                                    // deleted. Unlike the ICS branch, its VCALENDAR
                                                    // wrapper is kept, so the combined file holds one
                                                    // wrapper per item.
                                                    addr = CalendarFilePath + "/" + "Calendar_" + index.ToString() + ".ics";
                                                    string tempPath = string.Empty;
                                                    tempPath = CalendarFilePath + "/" + "AllCalendars" + ".ics";
                                                    // The cast throws for a non-calendar item, which is
                                                    // dropped through RFS.07609.
                                                    MapiCalendar mQ = (MapiCalendar)message.ToMapiMessageItem();
                                                    if (mQ is not null)
                                                    {
                                                        mQ.Save(addr, Aspose.Email.Calendar.AppointmentSaveFormat.Ics);
                                                        try
                                                        {
                                                            byte[] Buffer = System.IO.File.ReadAllBytes(addr);
                                                            string fileContent = System.Text.Encoding.UTF8.GetString(Buffer);
                                                            if (File.Exists(tempPath))
                                                                 File.AppendAllText(tempPath, "\r\n");
                                                            File.AppendAllText(tempPath, fileContent);
                                                            File.Delete(addr);
                                                            numCalendarConverted++;
                                                            iTotCalendarConverted++;
                                                            TotCalendarCountList[fileIndex] = iTotCalendarConverted;                                                    
                                                            Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            Log.WriteErrorLog(" " + string.Format("{0} exception caught", ex) + " in RFS.07608");
                                                        }                                                
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    Log.WriteErrorLog(" " + string.Format("{0} exception caught", ex) + " in RFS.07609");
                                                }
                                               
                                            }
                                            else if (folderInfo.ContainerClass == "IPF.Contact")
                                            {
                                             
                                                // Contacts from every contact folder go to the same
                                                // ContactsNew.xml under
                                                // strDestFilePath/Local/Address Book;
                                                // CreateContactsXMLFile receives that file name for
                                                // each contact.
                                                string conPath = strDestFilePath + "/Local/Address Book";
                                                if (!Directory.Exists(conPath))
                                                    Directory.CreateDirectory(conPath);
                                              
                                                // This branch has no handler of its own; a failed
                                                // cast or write goes to RFS.077 and the item isn't
                                                // counted.
                                                MapiContact mQ = (MapiContact)message.ToMapiMessageItem();
                                                string fileName = conPath + "/" + "ContactsNew.xml";
                                                CreateContactsXMLFile(mQ, fileName);
                                                numContactConverted++;
                                                iTotContactConverted++;
                                                TotContactCountList[fileIndex] = iTotContactConverted;
                                                Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                            }
                                            else
                                            {
                                                // Message files are named "message_0000" followed by
                                                // the index with no padding: index 7 gives
                                                // message_00007.xml, and index 12 gives
                                                // message_000012.xml.
                                                string file = folderPath + "/" + "message_0000" + index +  ".xml";
                                                // CreateXMLFile receives both forms of the item, the
                                                // folder path and the index; a failure goes to
                                                // RFS.077 uncounted.
                                                CreateXMLFile(msg, message, file, folderPath, index);
                                                numMailConverted++;
                                                iTotMailConverted++;
                                                TotEmailCountList[fileIndex] = iTotMailConverted;
                                                Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                            }


                                        }
                                        else if (iSavingType == 17) // Save As DOC
                                        {
                                            // For iSavingType 17 the item becomes a .doc file. The
                                            // HTML form with its header is built as in the HTML
                                            // branch and converted by Aspose.Words. The
                                            // intermediate HTML is removed, while the attachments
                                            // stay in the folder's Attachments subfolder.
                                            try
                                            {
                                                string fileName = string.Empty;
                                                string filePath = string.Empty;
                                                // Attachments default to the folder's directory and
                                                // move to its Attachments subfolder when possible,
                                                // as in the HTML branch.
                                                string attachmentsPath = folderPath;

                                                try
                                                {
                                                    // If the name can't be built, the item is dropped.
                                                    fileName = GetSavingName(message, msg, index);
                                                    filePath = folderPath + '/' + fileName + ".html";
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.022-0D");
                                                    continue;
                                                }

                                                try
                                                {
                                                    // Checking The Directory Creation.
                                                    if (Directory.Exists(attachmentsPath))
                                                    {
                                                        // If So, create the Attachments folder if it is not created previously.
                                                        attachmentsPath += "/Attachments";
                                                        try
                                                        {
                                                            Directory.CreateDirectory(attachmentsPath);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            string strEx = string.Format("{0} exception caught", ex);
                                                            Log.WriteErrorLog(" " + strEx + " RFS.023-0D");
                                                            attachmentsPath = folderPath;
                                                        }
                                                    }
                                                    else
                                                    {

                                                        attachmentsPath = folderPath;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.024-0D");
                                                    // If even the directory check fails, attachments go
                                                    // to strDestFilePath.
                                                    attachmentsPath = strDestFilePath;
                                                }

                                                try
                                                {
                                                    // A taken .html name gets "_" plus the item's index.
                                                    if (File.Exists(filePath))
                                                    {
                                                        filePath = string.Empty;
                                                        filePath = folderPath + '/' + fileName + '_' + index.ToString() + ".html";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.025-0D");
                                                }

                                                try
                                                {
                                                    // Create new file if filename length exceeds 250 character                                            
                                                    int i = 0;
                                                    // The intermediate page gets the same 250-character
                                                    // cap as other outputs.
                                                    if (filePath.Length > 250)
                                                    {
                                                        string temp = "";
                                                        temp = filePath.Remove(250, filePath.Length - 250);
                                                        filePath = temp;
                                                        filePath += ".html";
                                                        i = 0;
                                                        while (File.Exists(filePath))
                                                        {
                                                            filePath = temp + '_' + i.ToString() + ".html";
                                                            i++;
                                                        }
                                                    }
                                                    File.Create(filePath).Close();

                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.026-0D");
                                                }

                                                try
                                                {
                                                    // The probe file is removed, or the page falls back
                                                    // to the item's index plus ".html".
                                                    if (File.Exists(filePath))
                                                        File.Delete(filePath);
                                                    else
                                                    {
                                                        filePath = folderPath + '/' + index.ToString() + ".html";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.027-0D");
                                                }

                                                string pathOfCapturedFile = filePath;
                                                try
                                                {
                                                    msg.BodyEncoding = System.Text.Encoding.UTF8;
                                                    // The page is saved in UTF-8; a failure drops the
                                                    // item before any .doc name is chosen.
                                                    msg.Save(pathOfCapturedFile, SaveOptions.DefaultHtml);
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.028-0D");
                                                    // If its failed to save HTML, continue with next message
                                                    continue;
                                                }

                                                // The .doc path is the HTML path with its last four
                                                // characters, "html", replaced by "doc":
                                                // "/out/Plan.html" becomes "/out/Plan.doc".
                                                int t1 = filePath.Length;
                                                string filePath1 = "";
                                                try
                                                {
                                                    filePath1 = filePath.Substring(0, t1-4);
                                                    filePath1 += "doc";
                                                    // Over 250 characters, the .doc name is cut from the
                                                    // HTML path to 250 characters and given ".doc",
                                                    // trying _0, _1 and so on if taken.
                                                    if (filePath1.Length > 250)
                                                    {
                                                        string temp = "";
                                                        temp = filePath.Remove(250, filePath.Length - 250);
                                                        filePath1 = temp;
                                                        filePath1 += ".doc";
                                                        int i = 0;
                                                        while (File.Exists(filePath1))
                                                        {
                                                            filePath1 = temp + '_' + i.ToString() + ".doc";
                                                            i++;
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " in VC.Thread130-0D");
                                                }

                                                // Buffer holds the library's page, read from the
                                                // HTML path.
                                                byte[] Buffer = System.IO.File.ReadAllBytes(filePath);

                                                string time = string.Empty;
                                                try
                                                {
                                                    // The delivery time is preferred for the Date line,
                                                    // with msg.Date as the fallback.
                                                    time = message.DeliveryTime.ToString();
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    string temp = msg.Date.ToString();
                                                    Log.WriteErrorLog(" " + strEx + " RFS.029-0D");
                                                }

                                                string cc = string.Empty;
                                                try
                                                {
                                                    if (msg.CC.Count > 0)
                                                        cc = msg.CC.ToString();
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.030-0D");
                                                }

                                                string attachment = string.Empty;

                                                try
                                                {
                                                    // Attachments are saved with cleaned names, and
                                                    // their original names are collected for the header.
                                                    foreach (MapiAttachment att in MapiMessage.FromMailMessage(msg, MapiConversionOptions.UnicodeFormat).Attachments)
                                                    {
                                                        try
                                                        {
                                                            string t = string.Empty;

                                                            if (att.LongFileName != null)
                                                                t = att.LongFileName;
                                                            else if (att.DisplayName != null)
                                                                t = att.DisplayName;
                                                            else if (att.FileName != null)
                                                                t = att.FileName;

                                                            if (t.Length > 0)
                                                            {
                                                                attachment += t;
                                                                attachment += ";";
                                                            }

                                                            t.Trim();
                                                            t = t.Replace(':', '_');
                                                            t = t.Replace('*', '_');
                                                            t = t.Replace('?', '_');
                                                            t = t.Replace('>', '_');
                                                            t = t.Replace('<', '_');
                                                            t = t.Replace('|', '_');
                                                            t = t.Replace('\"', '_');
                                                            t = t.Replace('\\', '_');
                                                            t = t.Replace('/', '_');
                                                            t = t.Replace('\t', '_');
                                                            t = t.Replace('\n', '_');

                                                            string attachPath = attachmentsPath + '/' + t;
                                                            att.Save(attachPath);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            string strEx = string.Format("{0} exception caught", ex);
                                                            Log.WriteErrorLog(" " + strEx + " RFS.031-0D");
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.032-0D");
                                                }

                                                string MessageTagImage = string.Empty;
                                                string charEncoding = string.Empty;


                                                try
                                                {
                                                    charEncoding = "utf-8";
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.033-0D");
                                                }

                                                // The header block is the same as in the HTML
                                                // branch.
                                                MessageTagImage += "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + charEncoding + "\"></head><body>";

                                                try
                                                {
                                                    if (time.ToString().Length > 0)
                                                    {
                                                        MessageTagImage += "<b>Date : " + time.ToString() + "</b><br />";
                                                    }
                                                    else if (msg.Date.ToString().Length > 0)
                                                    {
                                                        MessageTagImage += "<b>Date : " + msg.Date.ToString() + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.034-0D");
                                                }

                                                try
                                                {
                                                    if (msg.From.ToString().Length > 0)
                                                    {
                                                        string from = msg.From.ToString();
                                                        from = from.Replace("<", "");
                                                        from = from.Replace(">", "");
                                                        MessageTagImage += "<b>From : " + from + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.035-0D");
                                                }

                                                try
                                                {
                                                    if (msg.To.ToString().Length > 0)
                                                    {
                                                        string to = msg.To.ToString();
                                                        to = to.Replace("<", "");
                                                        to = to.Replace(">", "");
                                                        MessageTagImage += "<b>To : " + to + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.036-0D");
                                                }


                                                try
                                                {
                                                    if (msg.CC.Count > 0)
                                                    {
                                                        string cCc = msg.CC.ToString();
                                                        cCc = cCc.Replace("<", "");
                                                        cCc = cCc.Replace(">", "");
                                                        MessageTagImage += "<b>Cc : " + cCc + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.037-0D");
                                                }

                                                try
                                                {
                                                    if (msg.Bcc.Count > 0)
                                                    {
                                                        string bCc = msg.Bcc.ToString();
                                                        bCc = bCc.Replace("<", "");
                                                        bCc = bCc.Replace(">", "");

                                                        MessageTagImage += "<b>BCc : " + bCc + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.038-0D");
                                                }

                                                try
                                                {

                                                    if (msg.Subject.ToString().Length > 0)
                                                    {
                                                        // "&" is escaped first so the entities added next
                                                        // stay intact.
                                                        MessageTagImage += "<b>Subject : " + msg.Subject.ToString().Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</b><br />";

                                                        string str6 = msg.Subject.ToString();
                                                        str6.Trim();
                                                        str6.Replace(':', '_').Replace('*', '_').Replace('?', '_')
                                                            .Replace('>', '_').Replace('<', '_').Replace('|', '_')
                                                            .Replace('\"', '_').Replace('\\', '_').Replace('/', '_')
                                                            .Replace('\t', '_').Replace('\n', '_');
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.039-0D");
                                                }

                                                if (attachment.Length > 0)
                                                {
                                                    MessageTagImage += "<b>Attachment : " + attachment.ToString() + "</b><br />";
                                                }

                                                // The saved page follows the header inside the new
                                                // body.
                                                MessageTagImage += "\r\n";
                                                MessageTagImage += System.Text.Encoding.UTF8.GetString(Buffer);
                                                MessageTagImage += "</body></html>";

                                                try
                                                {
                                                    // A taken .doc name gets _1, _2 and so on before
                                                    // saving: if "Plan.doc" exists, "Plan_1.doc" is
                                                    // used.
                                                    string savepath = "";
                                                    savepath = filePath1.Substring(0, (filePath1.Length - 4));
                                                    int i = 1;
                                                    while (File.Exists(filePath1))
                                                    {
                                                        filePath1 =  savepath + '_' + i.ToString() + ".doc";
                                                        i++;
                                                    }
                                                    // Aspose.Words loads the combined page from memory
                                                    // as UTF-8 and saves it in DOC format; counting
                                                    // happens only if that save returns.
                                                    MemoryStream baos = new MemoryStream(Encoding.UTF8.GetBytes(MessageTagImage));
                                                    StreamWriter writer = new StreamWriter(baos);
                                                    writer.Write(MessageTagImage);
                                                    writer.Flush();

                                                    Aspose.Words.Loading.LoadOptions loadOptions = new Aspose.Words.Loading.LoadOptions();
                                                    loadOptions.Encoding = System.Text.Encoding.UTF8;
                                                    Aspose.Words.Document document = new Aspose.Words.Document(baos, loadOptions);
                                                    document.Save(filePath1, Aspose.Words.SaveFormat.Doc);

                                                    try
                                                    {
                                                        if (folderInfo.ContainerClass == "IPF.Contact")
                                                        {
                                                            numContactConverted++;
                                                            iTotContactConverted++;
                                                            TotContactCountList[fileIndex] = iTotContactConverted;
                                                            Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                        }
                                                        else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                        {
                                                            numCalendarConverted++;
                                                            iTotCalendarConverted++;
                                                            TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                            Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                        }
                                                        else
                                                        {
                                                            numMailConverted++;
                                                            iTotMailConverted++;
                                                            TotEmailCountList[fileIndex] = iTotMailConverted;
                                                            Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.041-0D");
                                                    }
                                                    currCount++;

                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " in VC.Thread1441-0D");
                                                }

                                                // The intermediate HTML is deleted whether or not
                                                // the conversion worked.
                                                if (File.Exists(pathOfCapturedFile))
                                                    File.Delete(pathOfCapturedFile);
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.042-0D");
                                            }

                                        }
                                        else if (iSavingType == 18) // Save As TXT
                                        {
                                            // For iSavingType 18 the steps match the DOC branch,
                                            // with "txt" in place of "doc" and Aspose.Words
                                            // writing plain text.
                                            try
                                            {
                                                string fileName = string.Empty;
                                                string filePath = string.Empty;
                                                // Attachments go to the folder's Attachments
                                                // subfolder, as in the DOC branch.
                                                string attachmentsPath = folderPath;

                                                try
                                                {
                                                    // If the name can't be built, the item is dropped.
                                                    fileName = GetSavingName(message, msg, index);
                                                    filePath = folderPath + '/' + fileName + ".html";
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.022-0T");
                                                    continue;
                                                }

                                                try
                                                {
                                                    // Checking The Directory Creation.
                                                    if (Directory.Exists(attachmentsPath))
                                                    {
                                                        // If So, create the Attachments folder if it is not created previously.
                                                        attachmentsPath += "/Attachments";
                                                        try
                                                        {
                                                            Directory.CreateDirectory(attachmentsPath);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            string strEx = string.Format("{0} exception caught", ex);
                                                            Log.WriteErrorLog(" " + strEx + " RFS.023-0T");
                                                            attachmentsPath = folderPath;
                                                        }
                                                    }
                                                    else
                                                    {

                                                        attachmentsPath = folderPath;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.024-0T");
                                                    attachmentsPath = strDestFilePath;
                                                }

                                                try
                                                {
                                                    if (File.Exists(filePath))
                                                    {
                                                        filePath = string.Empty;
                                                        filePath = folderPath + '/' + fileName + '_' + index.ToString() + ".html";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.025-0T");
                                                }

                                                try
                                                {
                                                    // Create new file if filename length exceeds 250 character                                            
                                                    int i = 0;
                                                    // The intermediate page gets the usual 250-character
                                                    // cap.
                                                    if (filePath.Length > 250)
                                                    {
                                                        string temp = "";
                                                        temp = filePath.Remove(250, filePath.Length - 250);
                                                        filePath = temp;
                                                        filePath += ".html";
                                                        i = 0;
                                                        while (File.Exists(filePath))
                                                        {
                                                            filePath = temp + '_' + i.ToString() + ".html";
                                                            i++;
                                                        }
                                                    }
                                                    File.Create(filePath).Close();

                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.026-0T");
                                                }

                                                try
                                                {
                                                    if (File.Exists(filePath))
                                                        File.Delete(filePath);
                                                    else
                                                    {
                                                        filePath = folderPath + '/' + index.ToString() + ".html";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.027-0T");
                                                }

                                                // The page is saved in UTF-8; a failure drops the
                                                // item.
                                                string pathOfCapturedFile = filePath;
                                                try
                                                {
                                                    msg.BodyEncoding = System.Text.Encoding.UTF8;
                                                    msg.Save(pathOfCapturedFile, SaveOptions.DefaultHtml);
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.028-0T");
                                                    // If its failed to save HTML, continue with next message
                                                    continue;
                                                }

                                                int t1 = filePath.Length;
                                                string filePath1 = "";
                                                try
                                                {
                                                    // The text path swaps the extension:
                                                    // "/out/Plan.html" becomes "/out/Plan.txt".
                                                    filePath1 = filePath.Substring(0, t1 - 4);
                                                    filePath1 += "txt";
                                                    // Over 250 characters, the name is cut from the HTML
                                                    // path and given ".txt", trying numbered names if
                                                    // taken.
                                                    if (filePath1.Length > 250)
                                                    {
                                                        string temp = "";
                                                        temp = filePath.Remove(250, filePath.Length - 250);
                                                        filePath1 = temp;
                                                        filePath1 += ".txt";
                                                        int i = 0;
                                                        while (File.Exists(filePath1))
                                                        {
                                                            filePath1 = temp + '_' + i.ToString() + ".txt";
                                                            i++;
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " in VC.Thread130-0T");
                                                }

                                                // Buffer holds the library's page, which is placed
                                                // after the header.
                                                byte[] Buffer = System.IO.File.ReadAllBytes(pathOfCapturedFile);

                                                string time = string.Empty;
                                                try
                                                {
                                                    time = message.DeliveryTime.ToString();
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    string temp = msg.Date.ToString();
                                                    Log.WriteErrorLog(" " + strEx + " RFS.029-0T");
                                                }

                                                string cc = string.Empty;
                                                try
                                                {
                                                    if (msg.CC.Count > 0)
                                                        cc = msg.CC.ToString();
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.030-0T");
                                                }

                                                string attachment = string.Empty;

                                                try
                                                {
                                                    // Attachments are saved and their names collected as
                                                    // in the other HTML-based branches.
                                                    foreach (MapiAttachment att in MapiMessage.FromMailMessage(msg, MapiConversionOptions.UnicodeFormat).Attachments)
                                                    {
                                                        try
                                                        {
                                                            string t = string.Empty;

                                                            if (att.LongFileName != null)
                                                                t = att.LongFileName;
                                                            else if (att.DisplayName != null)
                                                                t = att.DisplayName;
                                                            else if (att.FileName != null)
                                                                t = att.FileName;

                                                            if (t.Length > 0)
                                                            {
                                                                attachment += t;
                                                                attachment += ";";
                                                            }

                                                            t.Trim();
                                                            t = t.Replace(':', '_');
                                                            t = t.Replace('*', '_');
                                                            t = t.Replace('?', '_');
                                                            t = t.Replace('>', '_');
                                                            t = t.Replace('<', '_');
                                                            t = t.Replace('|', '_');
                                                            t = t.Replace('\"', '_');
                                                            t = t.Replace('\\', '_');
                                                            t = t.Replace('/', '_');
                                                            t = t.Replace('\t', '_');
                                                            t = t.Replace('\n', '_');

                                                            string attachPath = attachmentsPath + '/' + t;
                                                            att.Save(attachPath);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            string strEx = string.Format("{0} exception caught", ex);
                                                            Log.WriteErrorLog(" " + strEx + " RFS.031-0T");
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.032-0T");
                                                }

                                                string MessageTagImage = string.Empty;
                                                string charEncoding = string.Empty;

                                                try
                                                {
                                                    charEncoding = "utf-8";
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.033-0T");
                                                }

                                                // The header block is the same as in the HTML
                                                // branch.
                                                MessageTagImage += "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + charEncoding + "\"></head><body>";

                                                try
                                                {
                                                    if (time.ToString().Length > 0)
                                                    {
                                                        MessageTagImage += "<b>Date : " + time.ToString() + "</b><br />";
                                                    }
                                                    else if (msg.Date.ToString().Length > 0)
                                                    {
                                                        MessageTagImage += "<b>Date : " + msg.Date.ToString() + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.034-0T");
                                                }

                                                try
                                                {
                                                    if (msg.From.ToString().Length > 0)
                                                    {
                                                        string from = msg.From.ToString();
                                                        from = from.Replace("<", "");
                                                        from = from.Replace(">", "");
                                                        MessageTagImage += "<b>From : " + from + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.035-0T");
                                                }

                                                try
                                                {
                                                    if (msg.To.ToString().Length > 0)
                                                    {
                                                        string to = msg.To.ToString();
                                                        to = to.Replace("<", "");
                                                        to = to.Replace(">", "");
                                                        MessageTagImage += "<b>To : " + to + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.036-0T");
                                                }

                                                try
                                                {
                                                    if (msg.CC.Count > 0)
                                                    {
                                                        string cCc = msg.CC.ToString();
                                                        cCc = cCc.Replace("<", "");
                                                        cCc = cCc.Replace(">", "");
                                                        MessageTagImage += "<b>Cc : " + cCc + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.037-0T");
                                                }

                                                try
                                                {
                                                    if (msg.Bcc.Count > 0)
                                                    {
                                                        string bCc = msg.Bcc.ToString();
                                                        bCc = bCc.Replace("<", "");
                                                        bCc = bCc.Replace(">", "");

                                                        MessageTagImage += "<b>BCc : " + bCc + "</b><br />";
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.038-0T");
                                                }

                                                try
                                                {

                                                    if (msg.Subject.ToString().Length > 0)
                                                    {
                                                        MessageTagImage += "<b>Subject : " + msg.Subject.ToString().Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</b><br />";

                                                        string str6 = msg.Subject.ToString();
                                                        str6.Trim();
                                                        str6.Replace(':', '_').Replace('*', '_').Replace('?', '_')
                                                            .Replace('>', '_').Replace('<', '_').Replace('|', '_')
                                                            .Replace('\"', '_').Replace('\\', '_').Replace('/', '_')
                                                            .Replace('\t', '_').Replace('\n', '_');
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " RFS.039-0T");
                                                }

                                                if (attachment.Length > 0)
                                                {
                                                    MessageTagImage += "<b>Attachment : " + attachment.ToString() + "</b><br />";
                                                }

                                                MessageTagImage += "\r\n";
                                                MessageTagImage += System.Text.Encoding.UTF8.GetString(Buffer);
                                                MessageTagImage += "</body></html>";

                                                try
                                                {
                                                    string savepath = "";
                                                    savepath = filePath1.Substring(0, (filePath1.Length - 4));
                                                    int i = 1;
                                                    // A taken .txt name gets _1, _2 and so on.
                                                    while (File.Exists(filePath1))
                                                    {
                                                        filePath1 = savepath + '_' + i.ToString() + ".txt";
                                                        i++;
                                                    }
                                                    MemoryStream baos = new MemoryStream(Encoding.UTF8.GetBytes(MessageTagImage));
                                                    StreamWriter writer = new StreamWriter(baos);
                                                    writer.Write(MessageTagImage);
                                                    writer.Flush();

                                                    Aspose.Words.Loading.LoadOptions loadOptions = new Aspose.Words.Loading.LoadOptions();
                                                    loadOptions.Encoding = System.Text.Encoding.UTF8;
                                                    Aspose.Words.Document document = new Aspose.Words.Document(baos, loadOptions);
                                                    // SaveFormat.Text writes the document as plain text;
                                                    // the item counts only if this returns.
                                                    document.Save(filePath1, Aspose.Words.SaveFormat.Text);

                                                    try
                                                    {
                                                        if (folderInfo.ContainerClass == "IPF.Contact")
                                                        {
                                                            numContactConverted++;
                                                            iTotContactConverted++;
                                                            TotContactCountList[fileIndex] = iTotContactConverted;
                                                            Tab4ItemStatusUpdateStr = "Contacts-" + msg.Subject;
                                                        }
                                                        else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                        {
                                                            numCalendarConverted++;
                                                            iTotCalendarConverted++;
                                                            TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                            Tab4ItemStatusUpdateStr = "Calendar-" + msg.Subject;
                                                        }
                                                        else
                                                        {
                                                            numMailConverted++;
                                                            iTotMailConverted++;
                                                            TotEmailCountList[fileIndex] = iTotMailConverted;
                                                            Tab4ItemStatusUpdateStr = "Email-" + msg.Subject;
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        string strEx = string.Format("{0} exception caught", ex);
                                                        Log.WriteErrorLog(" " + strEx + " RFS.041-0T");
                                                    }
                                                    currCount++;

                                                }
                                                catch (Exception ex)
                                                {
                                                    string strEx = string.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + strEx + " in VC.Thread1441-0T");
                                                }

                                                // The intermediate HTML file is removed after
                                                // conversion.
                                                if (File.Exists(pathOfCapturedFile))
                                                    File.Delete(pathOfCapturedFile);
                                            }
                                            catch (Exception ex)
                                            {
                                                string strEx = string.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + strEx + " RFS.042-0T");
                                            }

                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any exception not handled inside the branches ends up here;
                                    // the item is dropped and the progress text below is still
                                    // refreshed.
                                    string strEx = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + strEx + " RFS.077");
                                }

                                try
                                {
                                    // The item text reads like "57/120": index against the
                                    // folder's ContentCount.
                                    Tab4ItemCountStatusUpdateStr = index.ToString() + "/" + numberOfMessages.ToString();

                                    BeginInvokeOnMainThread(delegate
                                    {
                                        UpdateExportStatus();
                                    });

                                    BeginInvokeOnMainThread(delegate
                                    {
                                        Tab4ItemStatusUpdate();
                                    });
                                }
                                catch (Exception ex)
                                {
                                    string strEx = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + strEx + " RFS.078");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            string strEx = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + strEx + " RFS.079");
                            // A failure outside the per-item handlers ends the folder's paging
                            // loop; the code after the loop still runs.
                            break;
                        }

                        // processedCount moves by the page size, not by the items read, so a short
                        // last page still ends the loop.
                        processedCount += 50;

                        BeginInvokeOnMainThread(delegate
                        {
                            UpdateExportStatus();
                        });
                   
                    }
                    // The type 4 .mbox writer is disposed as soon as the folder's items are done,
                    // since its file belongs to this folder alone.
                    if (iSavingType == 4 && mboxrdStorageWriterMbox is not null)
                    {
                        mboxrdStorageWriterMbox.Dispose();
                    }

                    // For CSV, the shared stream writer is closed after each folder's items, which
                    // flushes that folder's rows; any error while closing is ignored.
                    if (iSavingType == 7)
                    {
                        try
                        {
                            if(streamWr is not null)
								streamWr.Close();
                        }
                        catch
                        {
                        }
                    }

                    // When the user stops, the folder's own mbox stream and writer are closed and
                    // the call returns without the summary log or subfolders. Each parent up the
                    // chain then sees StopFlag in its subfolder loop and stops too.
                    if (StopFlag == true)
                    {
                        // The folder's own mbox file is closed before leaving.
                        stream?.Close();
                        mboxrdStorageWriter?.Dispose();
                        return;
                    }

                }
               
                // The summary runs for every folder that reaches this point, selected or not,
                // except names containing "sync issues". It logs ContentCount next to the items
                // written for the folder's class.
                if (!folderInfo.DisplayName.ToLower().Contains("sync issues"))
                {
                    if (folderInfo.ContainerClass == "IPF.Contact")
                    {
                        Log.WriteLog("Total Contacts Count: " + folderInfo.ContentCount.ToString());
                        Log.WriteLog("Converted Contacts Count: " + numContactConverted.ToString());
                    }
                    else if (folderInfo.ContainerClass == "IPF.Appointment")
                    {
                        Log.WriteLog("Total Calendar Count: " + folderInfo.ContentCount.ToString());
                        Log.WriteLog("Converted Calendar Count: " + numCalendarConverted.ToString());
                    }
                    else
                    {
                        Log.WriteLog("Total Messages Count: " + folderInfo.ContentCount.ToString());
                        Log.WriteLog("Converted Messages Count: " + numMailConverted.ToString());
                    }
                    
                    Log.WriteLog("\n");

                    // IntermediateProgress grows by a fixed step per logged folder, and the bar is
                    // refreshed on the main thread.
                    IntermediateProgress = IntermediateProgress + IntermediateProgressValue;
                    BeginInvokeOnMainThread(delegate
                    {
                        UpdateIntermediateProgressBar();
                    });
                }

                // Continue Read subfolders
                if (folderInfo.HasSubFolders)
                {
                    // Subfolders are handled after all of this folder's items, in the order
                    // GetSubFolders returns them. Each gets this folder's extended paths and PST
                    // target.
                    foreach (FolderInfo subInfo in folderInfo.GetSubFolders())
                    {
                        try
                        {
                            // StopFlag ends the loop over the remaining siblings.
                            if (StopFlag == true)
                                break;

                            // The child is fetched again by display name from this folder. Its
                            // tree path is the parent's path plus "/" and the child's display
                            // name.
                            FolderInfo subInfo1 = folderInfo.GetSubFolder(subInfo.DisplayName);
                            string strTreePathTemp = strTreePath + "/" + subInfo1.DisplayName;

                            // With bExFolFilter set, a child whose tree path contains any
                            // ExcludeFolderList entry as a case-sensitive substring is skipped
                            // with its whole subtree. An entry "Archive" also excludes
                            // "Root/Archive Old/Jan".
                            if (bExFolFilter)
                            {
                                bool left = false;
                                foreach (string t1 in ExcludeFolderList)
                                {
                                    if (strTreePathTemp.IndexOf(t1) != -1)
                                    {
                                        left = true;
                                        break;
                                    }
                                }
                                if (left is true)
                                    continue;
                            }
                            // pst is passed in both store positions of the child call.
                            ReadFolderStructure(iSavingType, subInfo1, pst, folderInfo_Write, folderPath, strTreePathTemp, strCurrentFolder, ListSelectedPath, pst, fileIndex,  iFileFlag,ref mboxrdStorageWriterTBFile);

                        }
                        catch(Exception ex)
                        {
                            string strEx = string.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + strEx + " RFS.080");
                            // If fetching or filtering the child throws, for example when
                            // GetSubFolder returns null for the name and its DisplayName is read,
                            // the child is visited with the enumerated subInfo instead. It keeps
                            // the parent's strTreePath, so its tree path lacks its own name.
                            ReadFolderStructure(iSavingType, subInfo, pst, folderInfo_Write, folderPath, strTreePath, strCurrentFolder, ListSelectedPath, pst, fileIndex,  iFileFlag,ref mboxrdStorageWriterTBFile);
                        }
                    }
                }

                // The Constants.MBOX stream and writer are closed only after the subfolders, so
                // the folder's mbox file stays open while its children are written into its .sbd
                // directory.
                try
                {
                    // Closing and clearing stream ends this call's hold on the mbox file.
                    if (stream is not null)
                    {
                        stream.Close();
                        stream = null;
                    }

                    // Disposing the writer after the stream finishes this folder's mbox output.
                    if (mboxrdStorageWriter is not null)
                    {
                        mboxrdStorageWriter.Dispose();
                        mboxrdStorageWriter = null;
                    }           
                }
                catch (Exception ex)
                {
                    string strEx = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strEx + " in VC.Thread168");
                    if (mboxrdStorageWriterMbox is object)
                        mboxrdStorageWriterMbox.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The last-resort handler logs under RFS.081 and returns, so the parent continues
                // with its next subfolder.
                string strEx = string.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + strEx + " RFS.081");
            }
        }        
	}
}
