/*
 * Walks one folder of a PST store and all of its subfolders recursively, and copies the chosen
 * folders' contacts, calendar items and mail to a target through the Find/Create folder calls and
 * the CreateSingleContact, CreateEventInTarget and CreateMessageMSGraph calls. Each call of
 * ReadFolderStructureEWS builds its target path, resolves a target folder string (parentFol), then
 * pages through the folder's items 50 at a time. Each item is converted from MapiMessage to
 * MailMessage, filtered, and uploaded. The method then recurses into the subfolders, passing the
 * path and parentFol down. Progress is shared through class fields such as the Tab4…Str strings
 * and the iTot… counters, which main-thread UI refreshes queued with BeginInvokeOnMainThread read
 * later. Small helpers clean file names, keep output paths inside a base folder, and turn an
 * HtmlAgilityPack node tree into plain text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using AppKit;
using Foundation;

using System.IO;


using OutlookConverter;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;

using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Mbox;



using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Models.Security;

using Microsoft.Kiota.Abstractions;           //GRAPH
using Microsoft.Kiota.Abstractions.Authentication;  //GRAPH

using System.Net.Http;
using Microsoft.Kiota;

using NReco.PdfGenerator;


using System.Threading;


using Microsoft.Identity.Client;


using MimeKit;

using System.Runtime.InteropServices;

using ThreadState = System.Threading.ThreadState;

using CoreText;
using CoreFoundation;
using CoreImage;
using CoreAnimation;
using CoreGraphics;

using Aspose.Words;
using HtmlAgilityPack;

using MimeMessage = Aspose.Email.MailMessage;




using iText.Html2pdf;
using iText.Kernel.Pdf;
using iText.Html2pdf.Resolver.Font;
using NReco.Csv;



namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// iSavingType picks the upload branch, and only msggraphcreated and imapcreated write
        /// anything here. folderInfo is the source folder, and pst is the store its items are
        /// extracted from. folderPath and strCurrentFolder accumulate slash-joined paths.
        /// strTreePath is matched against ListSelectedPath. fileIndex indexes the per-file count
        /// lists. parentFol carries the target folder string from the parent call into this one.
        /// </summary>
        public void ReadFolderStructureEWS(int iSavingType, FolderInfo folderInfo, PersonalStorage pst1, FolderInfo folderInfo_Write,
            string folderPath, string strTreePath, string strCurrentFolder, List<string> ListSelectedPath,
            PersonalStorage pst, int fileIndex, int iFileFlag, string parentFol)
        {
            // Anything not caught by an inner block is logged as RFS.081 and ends this folder's
            // walk, including its subfolders.
            try
            {
                // These are locals, so they restart at zero for every folder. This makes the
                // 25-item cap and the "Converted … Count" log lines per folder, unlike the
                // class-wide iTot…Converted fields.
                int iTotItemConvertedInContacts = 0;
                int iTotItemConvertedInCalendars = 0;
                int iTotItemConvertedInEmails = 0;

                string strFolderNameOrigin = string.Empty;

                Aspose.Email.Storage.Mbox.MboxrdStorageWriter writer = null;
                Aspose.Email.Storage.Mbox.MboxrdStorageWriter stOut = null;
                System.IO.FileStream fileMBox = null;

                string folderName = "";

                // Set later when the target folder name ends in "draft" or "drafts". Mail in such
                // a folder is sent through CreateMessageMSGraphInDraft instead of
                // CreateMessageMSGraphInDraft's sibling CreateMessageMSGraph.
                Boolean bMSGraphFolderIsEmailDraft = false;



                try
                {
                    // The store root has an empty display name, so it becomes "Root". That makes
                    // "Root" the first segment of every tree path. If the name cannot be read, the
                    // error is logged as RFS.001 and the folder is abandoned.
                    folderName = folderInfo.DisplayName;

                    if (folderName.Length == 0)
                    {
                        folderName = "Root";
                    }
                }
                catch(Exception e)

                {
                    string asMessage = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.001"));
                    return;
                }



                try
                {
                    // The UI calls are queued to the main thread because AppKit views must be
                    // touched there. They return at once and run later in queue order, so they
                    // show whatever the shared fields hold at that moment.
                    BeginInvokeOnMainThread(delegate
                    {
                        HideFirstProgressBar();
                    });

                    BeginInvokeOnMainThread(delegate
                    {
                        UpdateExportStatus();
                    });

                }
                catch (Exception e)
                {
                    string asMessage = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.002"));
                }



                try
                {
                    // This builds a slash path one level per call. For example, "" becomes "Root",
                    // and "Root" becomes "Root/Inbox" in the child call.
                    if (strCurrentFolder.Length > 0)
                    {
                        strCurrentFolder += '/';
                    }

                    strCurrentFolder += folderName;


                    string strGFolderName = string.Concat(folderName);

                    // strTreePath is only derived from the name in the top-level call. Recursive
                    // calls receive the full child path already built when the subfolder is
                    // visited.
                    if (strTreePath.Length <= 0) { strTreePath = strGFolderName; }

                    // This is shared state that Tab4FolderStatusUpdate reads on the main thread.
                    Tab4FolderStatusUpdateStr = strTreePath;





                    // The visited-folder count spans the whole recursion and is shown against
                    // TotFolderCountList[fileIndex], for example "3/12". An out-of-range fileIndex
                    // is logged as RFS.003, and the walk goes on.
                    iCurFoldersCountInOST += 1;
                    Tab4FolderCountStatusUpdateStr = string.Concat(iCurFoldersCountInOST.ToString(), "/",
                                TotFolderCountList[fileIndex].ToString());
                }
                catch (Exception e)

                {
                    string asMessage = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.003"));
                }





                iTotItemConvertedInEmails = 0;
                iTotItemConvertedInContacts = 0;
                iTotItemConvertedInCalendars = 0;

                try
                {


                    BeginInvokeOnMainThread(delegate
                    {
                        Tab4FolderStatusUpdate();
                    });

                    // Folders whose name contains "sync issues" are still walked, but they are not
                    // logged here. They never pass the write check further down.
                    if (folderInfo.DisplayName.ToLower().Contains("sync issues") == false)
                    {
                        Log.WriteLog(string.Concat("Folder: ", strTreePath));
                    }

                    BeginInvokeOnMainThread(delegate
                    {
                        HideFirstProgressBar();
                    });

                }
                catch (Exception e)
                {
                    string asMessage = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.004"));
                }

                bMSGraphFolderIsEmailDraft = false;

                Boolean bIsFolderInList = false;


                try
                {
                    // This is a case-insensitive substring test, so ancestors of a selected folder
                    // also match. With "Root/Inbox/Work" selected, "Root/Inbox" matches and gets a
                    // target folder so the child can nest under it. If the scan fails, the flag
                    // defaults to true so folder creation is still tried.
                    for (int i = 0; i < ListSelectedPath.Count; i++)
                    {
                        bIsFolderInList = ListSelectedPath[i].ToLower().Contains(strTreePath.ToLower());
                        if (bIsFolderInList == true)
                        { break; }
                    }
                }
                catch (Exception e)
                {
                    string asMessage = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.005"));

                    bIsFolderInList = true;
                }

                // strFolderNameOrigin starts as the parent's path. It is later set to the name
                // used for the target folder, and it drives both the draft check and the local
                // fallback directory.
                strFolderNameOrigin = folderPath;

                try
                {
                    string newFolderPath = folderName;

                    // The folder name is appended with '/', so a folderPath of "X" and a folder
                    // named "Inbox" give "X/Inbox". This value is passed to the subfolders, and
                    // the parent's value is not.
                    folderPath = folderPath + '/' + newFolderPath;
                    strFolderNameOrigin = folderPath;



                    if (bIsFolderInList == true)
                    {
              

                        // Target folders are only resolved for these two saving types. For any
                        // other type, parentFol stays as inherited and no items are uploaded
                        // below.
                        if (iSavingType == (int)OEDispatchState.msggraphcreated ||
                            iSavingType == (int)OEDispatchState.imapcreated)
                        {

                            // Runs of spaces are squeezed until no double space is left. Because
                            // Replace works on non-overlapping pairs, "a   b" (three spaces)
                            // becomes "a  b" on the first pass and "a b" on the second.
                            int tempInt = -1;
                            tempInt = folderPath.IndexOf("  ");
                            while (tempInt != -1)
                            {
                                folderPath = folderPath.Replace("  ", " ");
                                tempInt = folderPath.IndexOf("  ");
                            }

                            // bDefaultFolder is a class-wide switch. When it is false, the whole
                            // accumulated path names the target folder. When it is true, only this
                            // folder's own name is used.
                            if (bDefaultFolder == false)
                            {
                                strFolderNameOrigin = folderPath;

                                // IndexOf(...) == 0 means the class starts with "IPF.Contact", so
                                // derived classes also take the contact-folder route here. Item
                                // upload further down compares the class for equality. A null
                                // ContainerClass throws, which leads to RFS.008 and a return.
                                if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0, StringComparison.CurrentCulture) == 0)
                                {
                                    // Task.Run followed by GetAwaiter().GetResult() blocks this
                                    // thread until the async call ends, and the async work runs on
                                    // the thread pool. An empty string from Find means no folder
                                    // was found, so the matching Create call is made next.
                                    parentFol = Task.Run(() =>FindContactFolder(folderPath)).GetAwaiter().GetResult();
                                    if (parentFol.Length <= 0)
                                    { parentFol = Task.Run(() => CreateContactFolder(folderPath)).GetAwaiter().GetResult(); }
                                }
                                else if (folderInfo.ContainerClass == "IPF.Appointment")
                                {
                                    parentFol = Task.Run(() => FindCalendarFolder(folderPath)).GetAwaiter().GetResult();
                                    if (parentFol.Length <= 0)
                                    { parentFol = Task.Run(() => CreateCandendarFolder(folderPath)).GetAwaiter().GetResult(); }
                                }
                                else
                                {
                                    // Mail and every other class go through CreateFolderOut, which
                                    // is called directly rather than through Task.Run.
                                    parentFol = CreateFolderOut(folderPath);

                                }
                            }
                            else
                            {
                                strFolderNameOrigin = newFolderPath;

                                if (folderInfo.ContainerClass.IndexOf("IPF.Contact", 0, StringComparison.CurrentCulture) == 0)
                                {
                                    parentFol = Task.Run(() => FindContactFolder(newFolderPath)).GetAwaiter().GetResult();
                                    if (parentFol.Length <= 0)
                                    { parentFol = Task.Run(() => CreateContactFolder(newFolderPath)).GetAwaiter().GetResult(); }
                                }
                                else if (folderInfo.ContainerClass == "IPF.Appointment")
                                {
                                    parentFol = Task.Run(() => FindCalendarFolder(newFolderPath)).GetAwaiter().GetResult();
                                    if (parentFol.Length <= 0)
                                    { parentFol = Task.Run(() => CreateCandendarFolder(newFolderPath)).GetAwaiter().GetResult(); }
                                }
                                else
                                {
                                    parentFol = CreateFolderOut(newFolderPath);

                                }
                            }

                            //'if folder name is draft/Drafts
                            if (strFolderNameOrigin.Length >= 5)
                            {
                                // The name's tail decides draft handling, case-insensitively.
                                // "Root/Drafts" ends in "rafts", which fails the 5-letter test,
                                // but the 6-letter test finds "drafts". "MyDraft" passes the
                                // 5-letter test at once.
                                if (strFolderNameOrigin.Substring(strFolderNameOrigin.Length - 5)
                                                                        .ToLower() == "draft")
                                {
                                    bMSGraphFolderIsEmailDraft = true;
                                }
                                else if (strFolderNameOrigin.Length >= 6)
                                {
                                    if (strFolderNameOrigin.Substring(strFolderNameOrigin.Length - 6)
                                                                            .ToLower() == "drafts")
                                    {
                                        bMSGraphFolderIsEmailDraft = true;
                                    }
                                }
                            }

                        }
                    }

                }
                catch (Exception e)
                {
                    // A failure while resolving the target folder returns before any item or
                    // subfolder of this folder is processed.
                    string asMessage = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.008"));
                   return;
                }



                Boolean bAllowToWrite = false;


                try
                {
                    // Items are written only on an exact, case-insensitive path match, not the
                    // substring match used for folder creation. So in the example above,
                    // "Root/Inbox" gets a folder but none of its own items are written.
                    for (int i = 0; i < ListSelectedPath.Count; i++)
                    {
                        if (ListSelectedPath[i].ToLower() == strTreePath.ToLower())
                        {
                            if (folderInfo.DisplayName.ToLower().Contains("sync issues") == false)
                            {
                                bAllowToWrite = true;
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    string asMessage = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.009"));
                    bAllowToWrite = false;
                 }





                // A non-short-circuit & is used, and both operands are plain bools. Empty folders
                // and unselected folders skip straight to the summary and the subfolders.
                if ((folderInfo.ContentCount > 0) & (bAllowToWrite == true))
                {
                    int iTotItemsInFolder = folderInfo.ContentCount;

                    // The source totals use equality on the class. Any class other than exactly
                    // "IPF.Contact" or "IPF.Appointment" is counted as email.
                    if (folderInfo.ContainerClass == "IPF.Contact")
                    {
                        iTotContactInSourceFile += iTotItemsInFolder;
                    }
                    else if (folderInfo.ContainerClass == "IPF.Appointment")
                    { iTotCalendarInSourceFile += iTotItemsInFolder; }
                    else
                    { iTotEmailInSourceFile += iTotItemsInFolder; }


                    int i = 0;

                    int iItemsParsed = 0;

                    // Each written folder gets the next numbered name: "<root>_0", then
                    // "<root>_1", and so on. The counter is class-wide, so numbering continues
                    // across the whole recursion.
                    strIMAPFolder = string.Concat(strIMAPFolderRoot, "_", iIMAPFolderCount.ToString());
                    iIMAPFolderCount += 1;


                    // Items are read in pages of 50, with i as the page offset. With 120 items,
                    // pages start at 0, 50 and 100, and the loop stops when i reaches 150.
                    // StopFlag is checked before each page.
                    while (true)
                    {

                        Boolean bMailRead = true;

                        if ((StopFlag == true) || (i >= iTotItemsInFolder))
                        { break; }



                        // When strProductType is "1", the folder stops as soon as any one category
                        // reaches 25 converted items. The same three checks are repeated per item
                        // so a page stops mid-way.
                        if ((strProductType == "1") && (iTotItemConvertedInEmails >= 25))
                        { break; }

                        if ((strProductType == "1") && (iTotItemConvertedInContacts >= 25))
                        { break; }

                        if ((strProductType == "1") && (iTotItemConvertedInCalendars >= 25))
                        { break; }

                        MessageInfoCollection eis = null;

                        try
                        {
                            // If GetContents throws, eis is still null, so the page loop ends and
                            // the remaining items of this folder are not read.
                            try { eis = folderInfo.GetContents(i, 50); }
                            catch (Exception e)
                            { 
                                string asMessage = string.Format("{0} exception caught", e);
                                Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.011"));
                                if (eis == null) { break; }
                            }

                            // SkipFile is a shared flag that is cleared per page. If it is set
                            // elsewhere while the page runs, the rest of the page is abandoned,
                            // but the next page is still read.
                            SkipFile = false;

                            foreach (MessageInfo emailInfo in eis)
                            {
                                try
                                {
                                    if (StopFlag == true)
                                    { break; }
                                    if (SkipFile == true)
                                    { break; }

                                    if ((strProductType == "1") && (iTotItemConvertedInEmails >= 25)) { break; }

                                    if ((strProductType == "1") && (iTotItemConvertedInContacts >= 25)) { break; }

                                    if ((strProductType == "1") && (iTotItemConvertedInCalendars >= 25)) { break; }




                                    // The parsed count rises for every item reached, including
                                    // ones that are filtered out or fail. It is the numerator of
                                    // the "n/total" item display.
                                    iItemsParsed++;

                                    Aspose.Email.Mapi.MapiMessage msgPST = null;
                                    MailMessage msgImap = null;

                                    try
                                    {
                                        // Two copies of the item are kept. The MapiMessage
                                        // provides attachment MIME tags and the contact or
                                        // calendar conversion. The MailMessage, made by saving the
                                        // MAPI form to a stream and loading it back, is what gets
                                        // filtered and uploaded.
                                        msgPST = pst.ExtractMessage(emailInfo);


                                        System.IO.MemoryStream msgTempBytes = new System.IO.MemoryStream();
                                        msgPST.Save(msgTempBytes);
                                        msgTempBytes.Position = 0;
                                        msgImap = MailMessage.Load(msgTempBytes);

                                        // Attachment filters: bExAttFilter skips items that have
                                        // attachments, and bInAttFilter skips items that have none.
                                        // Setting both skips everything.
                                        if ((bExAttFilter == true) && (msgPST.Attachments.Count > 0))
                                        {
                                            // continue jumps to the next item and also skips the
                                            // progress refresh at the end of this iteration. The
                                            // same holds for the filter below and for extraction
                                            // failures.
                                            continue;
                                        }

                                        if ((bInAttFilter == true) && (msgPST.Attachments.Count <= 0))
                                        {
                                            continue;
                                        }


                                        int iEmlOrTnefFound = 0;

                                        // The search stops at the first attachment whose MIME tag
                                        // is message/rfc822. A null tag would throw, and the item
                                        // would then be skipped through RFS.012.
                                        foreach (Aspose.Email.Mapi.MapiAttachment att in msgPST.Attachments)
                                        {
                                            if (att.MimeTag.ToLower() == "message/rfc822")
                                            {
                                                iEmlOrTnefFound = 1;
                                                break;
                                            }
                                        }

                                        if (iEmlOrTnefFound == 1)
                                        {
                                            // Each time a wrapped message is found, the scratch
                                            // folder is created if it is missing, or its top-level
                                            // files are deleted. This keeps leftovers from an
                                            // earlier item out of the way.
                                            string path = System.IO.Path.GetTempPath();

                                            try
                                            {
                                                // A trailing slash is added only when it is missing,
                                                // so the scratch folder always ends up at
                                                // "<temp>/TalsaTix/eml".
                                                if (path.Substring(path.Length - 1, 1) != "/")
                                                { path += "/"; }

                                                path += "TalsaTix/eml";

                                                if (!System.IO.Directory.Exists(path))
                                                {
                                                    System.IO.Directory.CreateDirectory(path);
                                                }
                                                else
                                                {
                                                    string[] files = System.IO.Directory.EnumerateFiles(path, "*.*",
                                                                        System.IO.SearchOption.TopDirectoryOnly).ToArray();
                                                    foreach (string file in files)
                                                    {
                                                        System.IO.File.Delete(file);
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                string asMessage = string.Format("{0} exception caught", e);
                                                Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.011-01"));
                                            }


                                            try
                                            {


                                                // The embedded message is found by name: the
                                                // attachment must be named exactly subject + ".eml",
                                                // or the same with '/' in the subject replaced by
                                                // '_'. For the subject "Q1/Q2", an attachment named
                                                // "Q1_Q2.eml" matches the second test.
                                                foreach (Aspose.Email.Attachment att in msgImap.Attachments)
                                                {
                                                    if (att.Name == string.Concat(msgImap.Subject, ".eml"))
                                                    {
                                                        string fullPath = string.Concat(path, "/", ToFileNamePart(att.Name));
                                                        att.Save(fullPath);
                                                        // If saving produced no file, the search stops and
                                                        // the outer wrapper message is uploaded unchanged.
                                                        if (!System.IO.File.Exists(fullPath))
                                                        { break; }

                                                        msgImap = MailMessage.Load(fullPath);
                                                        // Both copies are replaced with the embedded
                                                        // message, so the later contact or calendar
                                                        // conversion and the upload see the inner message
                                                        // instead of the wrapper. The scratch file is then
                                                        // removed.
                                                        msgPST = Aspose.Email.Mapi.MapiMessage.FromMailMessage(msgImap, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                        System.IO.File.Delete(fullPath);

                                                        break;
                                                    }
                                                    else
                                                    {
                                                        string strSubject = msgImap.Subject.Replace("/", "_");
                                                        if (att.Name == string.Concat(strSubject, ".eml"))
                                                        {
                                                            string fullPath = string.Concat(path, "/", ToFileNamePart(att.Name));
                                                            att.Save(fullPath);
                                                            if (!System.IO.File.Exists(fullPath))
                                                            { break; }

                                                            msgImap = MailMessage.Load(fullPath);
                                                            msgPST = Aspose.Email.Mapi.MapiMessage.FromMailMessage(msgImap, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                                                            System.IO.File.Delete(fullPath);

                                                            break;
                                                        }
                                                    }
                                                }


                                            }
                                            catch (Exception e)
                                            {
                                                string asMessage = string.Format("{0} exception caught", e);
                                                Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.011-02"));
                                            }


                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        string asMessage = string.Format("{0} exception caught", e);
                                        Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.012"));
                                        // If extraction or conversion fails, the error is logged
                                        // and the item is skipped without counting as converted.
                                        continue;
                                    }

                                    Boolean blCheckMessage = true;

                                    // When bMessageFilter is on, the item's sender, recipients,
                                    // subject and date are checked, and only matching items are
                                    // uploaded.
                                    if (bMessageFilter == true)
                                    {
                                        // Only items that CheckMessageSave accepts for sender,
                                        // recipients, subject and date go on to upload. An
                                        // exception here, for example from a missing field, is
                                        // logged as RFS.077 and skips the item.
                                        blCheckMessage = CheckMessageSave(msgImap.From.ToString(), msgImap.To.ToString(),
                                            msgImap.Subject.ToString(), msgImap.Date);
                                    }

                                    if (blCheckMessage == true)
                                    {
                                        if (iSavingType == (int)OEDispatchState.msggraphcreated ||
                                            iSavingType == (int)OEDispatchState.imapcreated)
                                        {
                                            Boolean bCanSave = false;


                                            try
                                            {
                                                // Size is measured by serialising the mail as EML in
                                                // memory. The limit is 25 * 1024 * 1024 = 26,214,400
                                                // bytes. If serialisation fails, bCanSave stays
                                                // false, and the item takes the attachment-stripping
                                                // route below.
                                                System.IO.MemoryStream mstrToGraphBytes = new System.IO.MemoryStream();
                                                msgImap.Save(mstrToGraphBytes, Aspose.Email.SaveOptions.DefaultEml);
                                                if (mstrToGraphBytes.Length < (25 * 1024 * 1024))
                                                {
                                                    bCanSave = true;
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                string asMessage = string.Format("{0} exception caught", e);
                                                Log.WriteErrorLog(string.Concat(" ", asMessage, " in RFS.07601"));
                                            }


                                            try
                                            {

                                                if (bCanSave == true)
                                                {
                                                    if (folderInfo.ContainerClass == "IPF.Contact")
                                                    {
                                                        // The cast assumes ToMapiMessageItem yields a
                                                        // MapiContact for contact folders. Any other item
                                                        // type throws and is logged as RFS.07603. On success
                                                        // three counters move: the per-folder one, the
                                                        // class-wide one, and its copy in
                                                        // TotContactCountList[fileIndex].
                                                        Aspose.Email.Mapi.MapiContact eCon = (Aspose.Email.Mapi.MapiContact)msgPST.ToMapiMessageItem();
                                                        if (eCon != null)
                                                        {
                                                            if (CreateSingleContact(eCon, parentFol, false) != null)
                                                            {
                                                                iTotItemConvertedInContacts++;
                                                                iTotContactConverted++;
                                                                TotContactCountList[fileIndex] = iTotContactConverted;
                                                                Tab4ItemStatusUpdateStr = string.Concat("Contacts-", msgImap.Subject);
                                                            }
                                                        }
                                                    }
                                                    else if (folderInfo.ContainerClass == "IPF.Appointment")
                                                    {
                                                        Aspose.Email.Mapi.MapiCalendar eCna = (Aspose.Email.Mapi.MapiCalendar)msgPST.ToMapiMessageItem();
                                                        if (eCna != null)
                                                        {

                                                            // A calendar item takes two steps:
                                                            // CreateSingleCalendar builds a Graph Event, and
                                                            // CreateEventInTarget posts it to parentFol. Only a
                                                            // non-null result from the second step counts as
                                                            // converted.
                                                            Microsoft.Graph.Models.Event event_ = CreateSingleCalendar(eCna);
                                                            if (event_ != null)
                                                            {
                                                                var awaiter = Task.Run(() => CreateEventInTarget(event_, parentFol)).GetAwaiter();
                                                                if (awaiter.GetResult() != null)
                                                                {
                                                                    iTotItemConvertedInCalendars++;
                                                                    iTotCalendarConverted++;
                                                                    TotCalendarCountList[fileIndex] = iTotCalendarConverted;
                                                                    Tab4ItemStatusUpdateStr = string.Concat("Calendar-", msgImap.Subject);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Microsoft.Graph.Models.Message msg_cls = null;

                                                        // The draft flag decided at folder setup picks which
                                                        // Graph creation call is used. bMailRead is always
                                                        // true at this point.
                                                        if (bMSGraphFolderIsEmailDraft == true)
                                                        {
                                                            var awaiterMail = Task.Run(() => CreateMessageMSGraphInDraft(msgImap, bMailRead, parentFol)).GetAwaiter();
                                                            msg_cls = awaiterMail.GetResult();
                                                        }
                                                        else
                                                        {
                                                            var awaiterMail = Task.Run(() => CreateMessageMSGraph(msgImap, bMailRead, parentFol)).GetAwaiter();
                                                            msg_cls = awaiterMail.GetResult();
                                                        }

                                                        // A non-null Graph message counts as success. A null
                                                        // result leads to saving the mail locally as an .eml
                                                        // file instead.
                                                        if (msg_cls != null)
                                                        {
                                                            iTotItemConvertedInEmails++;
                                                            iTotMailConverted++;
                                                            TotEmailCountList[fileIndex] = iTotMailConverted;
                                                            Tab4ItemStatusUpdateStr = string.Concat("Email-", msgImap.Subject);
                                                        }
                                                        else
                                                        {
                                                            try
                                                            {
                                                                // The fallback directory is
                                                                // Desktop/PRODUCTROOTDIR/PRODUCTNAMEDIR/strFolderNameOrigin.
                                                                // If the folder name resolves outside that root, for
                                                                // example through "..", IsPathWithinFolder fails and
                                                                // the root itself is used.
                                                                string downloadsPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                                                                string outputRoot = string.Concat(downloadsPath, "/", Constants.PRODUCTROOTDIR, "/",
                                                                                                                  Constants.PRODUCTNAMEDIR);
                                                                downloadsPath = string.Concat(outputRoot, "/", strFolderNameOrigin);
                                                                if (!IsPathWithinFolder(outputRoot, downloadsPath))
                                                                {
                                                                    downloadsPath = outputRoot;
                                                                }
                                                                if (!System.IO.Directory.Exists(downloadsPath))
                                                                {
                                                                    System.IO.Directory.CreateDirectory(downloadsPath);
                                                                }

                                                                // Existing files are never overwritten. If
                                                                // "Hello.eml" exists, the mail goes to
                                                                // "Hello_1.eml", then "Hello_2.eml". A null or empty
                                                                // subject gives ".eml", because string.Concat treats
                                                                // null as empty.
                                                                string strFileSubject = ToFileNamePart(msgImap.Subject);
                                                                string targetFol1 = string.Concat(downloadsPath, "/", strFileSubject, ".eml");
                                                                int iy = 1;
                                                                while (System.IO.File.Exists(targetFol1))
                                                                {
                                                                    targetFol1 = string.Concat(downloadsPath, "/", strFileSubject, "_", iy.ToString(), ".eml");
                                                                    iy += 1;
                                                                }
                                                                msgImap.Save(targetFol1, Aspose.Email.SaveOptions.DefaultEml);
                                                            }
                                                            catch (Exception e)
                                                            {
                                                                string asMessage = string.Format("{0} exception caught", e);
                                                                Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.0760201"));
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The count is captured once, and the first
                                                    // attachment is removed that many times. This
                                                    // empties the list even though it shrinks while the
                                                    // loop runs. Individual removal errors are ignored.
                                                    for (int jj = msgImap.Attachments.Count, kk = 0; kk < jj; kk++)
                                                    {
                                                        try
                                                        {
                                                            msgImap.Attachments.RemoveAt(0);
                                                        }
                                                        catch
                                                        { }
                                                    }

                                                    try
                                                    {
                                                        // After stripping, only mail folders are retried.
                                                        // Oversized contacts and calendar items are dropped
                                                        // without being counted. Failures on this route are
                                                        // swallowed, and no local .eml file is written.
                                                        if ((folderInfo.ContainerClass != "IPF.Contact") && (folderInfo.ContainerClass != "IPF.Appointment"))
                                                        {
                                                            Microsoft.Graph.Models.Message msg_cls = null;

                                                            if (bMSGraphFolderIsEmailDraft == true)
                                                            {
                                                                var awaiterMail = Task.Run(() => CreateMessageMSGraphInDraft(msgImap, bMailRead, parentFol)).GetAwaiter();
                                                                msg_cls = awaiterMail.GetResult();
                                                            }
                                                            else
                                                            {
                                                                var awaiterMail = Task.Run(() => CreateMessageMSGraph(msgImap, bMailRead, parentFol)).GetAwaiter();
                                                                msg_cls = awaiterMail.GetResult();
                                                            }

                                                            if (msg_cls != null)
                                                            {
                                                                iTotItemConvertedInEmails++;
                                                                iTotMailConverted++;
                                                                TotEmailCountList[fileIndex] = iTotMailConverted;
                                                                Tab4ItemStatusUpdateStr = string.Concat("Email-", msgImap.Subject);
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    { }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                string asMessage = string.Format("{0} exception caught", e);
                                                Log.WriteErrorLog(string.Concat(" ", asMessage, " in RFS.07603"));
                                            }

                                        }
                                    }
                                }
                                catch (Exception e)

                                {
                                    string asMessage = string.Format("{0} exception caught", e);
                                    Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.077"));
                                }

                                try
                                {
                                    // The item display shows parsed items against the folder
                                    // total, for example "37/120". It is refreshed after every
                                    // item that was not skipped by continue.
                                    Tab4ItemCountStatusUpdateStr = string.Concat(iItemsParsed.ToString(), "/", iTotItemsInFolder.ToString());

                                    BeginInvokeOnMainThread(delegate
                                    {
                                        UpdateExportStatus();
                                    });

                                    BeginInvokeOnMainThread(delegate
                                    {
                                        Tab4ItemStatusUpdate();
                                    });

                                }
                                catch (Exception e)

                                {
                                    string asMessage = string.Format("{0} exception caught", e);
                                    Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.078"));
                                }
                            }
                        }
                        catch (Exception e)

                        {
                            string asMessage = string.Format("{0} exception caught", e);
                            Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.079"));
                            break;
                        }

                        // The offset moves to the next page of 50. UpdateExportStatus is queued
                        // once per page as well as once per item.
                        i += 50;

                        BeginInvokeOnMainThread(delegate
                        {
                            UpdateExportStatus();
                        });

                    }   //Read contents

                    if ((iSavingType == (int)OEDispatchState.mboxcreated) && (writer != null))
                    { writer.Dispose(); }

                    // On stop, the method returns before the summary and the subfolders, so the
                    // stop also unwinds every level of the recursion.
                    if (StopFlag == true) { return; }
                }


                 
                // The summary runs for every non-"sync issues" folder, even ones that were not
                // written, which log a converted count of 0. The total shown is the folder's
                // ContentCount, not the items actually parsed.
                if (folderInfo.DisplayName.ToLower().Contains("sync issues") == false)
                {
                    if (folderInfo.ContainerClass == "IPF.Contact")
                    {
                        Log.WriteLog(string.Concat("Total Contacts Count: ", folderInfo.ContentCount.ToString()));
                        Log.WriteLog(string.Concat("Converted Contacts Count: ", iTotItemConvertedInContacts.ToString()));
                    }
                    else if (folderInfo.ContainerClass == "IPF.Appointment")
                    {
                        Log.WriteLog(string.Concat("Total Calendar Count: ", folderInfo.ContentCount.ToString()));
                        Log.WriteLog(string.Concat("Converted Calendar Count: ", iTotItemConvertedInCalendars.ToString()));
                    }
                    else
                    {
                        Log.WriteLog(string.Concat("Total Messages Count: ", folderInfo.ContentCount.ToString()));
                        Log.WriteLog(string.Concat("Converted Messages Count: ", iTotItemConvertedInEmails.ToString()));
                    }

                    Log.WriteLog("\n");

                    // IntermediateProgress is a shared accumulator that grows by one fixed step
                    // per summarised folder. The bar is redrawn from it on the main thread.
                    IntermediateProgress += IntermediateProgressValue;
                    BeginInvokeOnMainThread(delegate
                    {
                        UpdateIntermediateProgressBar();
                    });
                }

                //Read each sub-folder recursively
                if (folderInfo.HasSubFolders == true)
                {
                    foreach (FolderInfo subFolder in folderInfo.GetSubFolders())
                    {
                        try
                        {

                            if (StopFlag == true) { break; }

                           

                            // The subfolder is fetched again by display name from the parent. The
                            // child tree path is the parent's path plus "/" and that name.
                            FolderInfo subFoldernew = folderInfo.GetSubFolder(subFolder.DisplayName);

                            string strTreePathNew = string.Concat(strTreePath, "/", subFoldernew.DisplayName);

                            if (bExFolFilter == true)
                            {
                                Boolean bFound = false;

                                foreach(var item in ExcludeFolderList)
                                {
                                    // Exclusion is a case-sensitive substring test on the child
                                    // tree path. An entry "Junk" excludes "Root/Junk Email" and
                                    // every folder below it, because a skipped folder's children
                                    // are never visited.
                                    if(strTreePathNew.IndexOf(item) != (-1))
                                    { bFound = true; break; }
                                }

                                if (bFound == true) { continue; }
                            }




                            // This call's folderPath and parentFol are handed down, so children
                            // are built under this folder's target path. The recursion is as deep
                            // as the folder tree.
                            ReadFolderStructureEWS(iSavingType, subFoldernew, pst, folderInfo_Write,
                                                folderPath, strTreePathNew,
                                                strCurrentFolder, ListSelectedPath, pst, fileIndex, iFileFlag, parentFol);

                        }
                        catch (Exception e)

                        {
                            string asMessage = string.Format("{0} exception caught", e);
                            Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.080"));
                            // If preparing the subfolder fails, the enumerated entry is walked
                            // instead, with this folder's own tree path. Because that path differs
                            // from the child's real path, the exact-match write check treats it as
                            // a different folder.
                            ReadFolderStructureEWS(iSavingType, subFolder, pst, folderInfo_Write,
                                                folderPath, strTreePath,
                                                strCurrentFolder, ListSelectedPath, pst, fileIndex, iFileFlag, parentFol);
                        }
                    }
                }


                try
                {

                    if (fileMBox != null)
                    {
                        fileMBox.Close();
                        fileMBox = null;
                    }

                    if (stOut != null)
                    {
                        stOut.Dispose();
                        stOut = null;
                    }

                }

                catch (Exception e)

                {
                    string asMessage = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(string.Concat(" ", asMessage, " in VC.Thread168"));
                    if (writer != null)
                    { writer.Dispose(); }
                }
            }
            catch (Exception e)

            {
                string asMessage = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(string.Concat(" ", asMessage, " RFS.081"));
            }
        }//end of function

        /// <summary>
        /// Every character that is invalid in a file name, plus '/' and '\\', becomes '_'. "Re:
        /// a/b\\c" becomes "Re: a_b_c". Null or empty input is returned as it is. On Unix, the
        /// invalid set reported by .NET is '\0' and '/'.
        /// </summary>
        private static string ToFileNamePart(string name)
        {
            if (string.IsNullOrEmpty(name)) { return name; }
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            var sb = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                sb.Append((Array.IndexOf(invalid, c) >= 0 || c == '/' || c == '\\') ? '_' : c);
            }
            return sb.ToString();
        }

        private static bool IsPathWithinFolder(string baseFolder, string path)
        {
            // Both paths are made absolute, which resolves ".." segments, and end with exactly one
            // separator. This stops a false prefix match: "/out/x/" starts with "/out/", but
            // "/outside/" does not. "/out/../etc" resolves to "/etc/" and fails.
            string fullBase = System.IO.Path.GetFullPath(baseFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(path).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // The comparison is ordinal, so the test is case-sensitive even on a file system that
            // ignores case.
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }
    
        /// <summary>
        /// This appends a plain-text form of node and its subtree to sb. listDepth is the number of
        /// enclosing ul/ol elements and sets the bullet indent. inPre keeps whitespace inside pre.
        /// The document node shares the element branch, with its "#document" name matching no tag
        /// rule.
        /// </summary>
        static void WalkNode(HtmlNode node, StringBuilder sb, int listDepth, bool inPre)
        {
            if (node == null) { return; }

            switch (node.NodeType)
            {
                case HtmlNodeType.Document:
                case HtmlNodeType.Element:
                    {
                        string name = node.Name.ToLowerInvariant();
                        // Block tags get a trailing line break after their children, unless a
                        // branch below returns early. Tags that are not listed, such as span or b,
                        // flow inline.
                        bool isBlock =
                            name == "p" || name == "div" || name == "section" || name == "article" ||
                            name == "header" || name == "footer" || name == "aside" ||
                            name == "h1" || name == "h2" || name == "h3" || name == "h4" || name == "h5" || name == "h6" ||
                            name == "tr" || name == "table" || name == "ul" || name == "ol" || name == "li" ||
                            name == "pre" || name == "blockquote" || name == "hr";

                        // Handle some specific tags
                        if (name == "br")
                        {
                            sb.AppendLine();
                        }
                        else if (name == "hr")
                        {
                            sb.AppendLine();
                            // A horizontal rule becomes a line of 40 dashes, with blank lines
                            // around it.
                            sb.AppendLine(new string('-', 40));
                            sb.AppendLine();
                        }
                        else if (name == "li")
                        {
                            // bullet and indentation
                            sb.Append(new string(' ', Math.Max(0, listDepth * 2)));
                            // An li at depth 1 (inside one ul) is written as "  - text", and at
                            // depth 2 as "    - text". An li outside any list gets no indent.
                            sb.Append("- ");
                        }
                        else if (name == "pre")
                        {
                            bool oldPre = inPre;
                            inPre = true;
                            foreach (var child in node.ChildNodes)
                                WalkNode(child, sb, listDepth, inPre);
                            // The restore only affects this local copy. Children were already
                            // walked with inPre true, and the pre's line break is written before
                            // returning.
                            inPre = oldPre;
                            sb.AppendLine();
                            return;
                        }
                        else if (name == "table")
                        {
                            // Render table rows with tabs between cells
                            // Rows inside thead, tbody and tfoot count as the table's own rows.
                            foreach (var row in node.ChildNodes.SelectMany(n => n.Name.ToLowerInvariant() is "thead" or "tbody" or "tfoot" ? n.ChildNodes : (IEnumerable<HtmlNode>)new[] { n }).Where(n => n.Name.ToLowerInvariant() == "tr"))
                            {
                                // Only tr elements directly under the table or under one level of
                                // thead, tbody or tfoot are rendered. Any other child, such as
                                // caption, is dropped.
                                WalkNode(row, sb, listDepth, inPre);
                            }
                            sb.AppendLine();
                            return;
                        }
                        else if (name == "tr")
                        {
                            // iterate tds
                            bool first = true;
                            // Only td and th children become cells, joined by tabs, so
                            // "<tr><td>a</td><td>b</td></tr>" gives "a\tb" and a newline.
                            foreach (var cell in node.ChildNodes.Where(n => n.Name.ToLowerInvariant() == "td" || n.Name.ToLowerInvariant() == "th"))
                            {
                                if (!first) sb.Append("\t");
                                WalkNode(cell, sb, listDepth, inPre);
                                first = false;
                            }
                            sb.AppendLine();
                            return;
                        }
                        else if (name == "p" || name.StartsWith("h"))
                        {
                            // Paragraphs and headings start on a new line
                            sb.AppendLine();
                        }
                        else if (name == "ul" || name == "ol")
                        {
                            // increase depth for child li items
                            foreach (var child in node.ChildNodes)
                            {
                                // Children of a list are walked one level deeper. The list ends
                                // with a single line break and skips the generic block handling
                                // below.
                                WalkNode(child, sb, listDepth + 1, inPre);
                            }
                            sb.AppendLine();
                            return;
                        }

                        // Walk children
                        foreach (var child in node.ChildNodes)
                        {
                            WalkNode(child, sb, listDepth, inPre);
                        }

                        // li is excluded here, so a list item ends only where its own content or a
                        // following item produces a line break.
                        if (isBlock && name != "li")
                        {
                            // line break after block elements for separation
                            sb.AppendLine();
                        }

                        break;
                    }

                case HtmlNodeType.Text:
                    {
                        // Entities are decoded first and then whitespace runs collapse. Text that
                        // is only whitespace is dropped, even inside pre, so "<b>x</b> <i>y</i>"
                        // yields "xy".
                        string txt = node.InnerText;
                        // Decode HTML entities
                        txt = HtmlEntity.DeEntitize(txt);

                        // Collapse whitespace unless in <pre>
                        if (!inPre)
                        {
                            txt = CollapseWhitespace(txt);
                        }

                        if (!string.IsNullOrWhiteSpace(txt))
                            sb.Append(txt);

                        break;
                    }

                // Comment nodes and any other node types add nothing.
                default:
                    {
                        // For comments or others, skip
                        break;
                    }
            }
        }

        // Collapse each run of whitespace (including newlines) into a single space
        static string CollapseWhitespace(string s)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(s)) return s;
            var sb = new StringBuilder(s.Length);
            bool lastWasSpace = false;
            // Leading and trailing whitespace is kept as one space, not trimmed. "a \n\t b "
            // becomes "a b ".
            foreach (char c in s)
            {
                if (char.IsWhiteSpace(c))
                {
                    if (!lastWasSpace)
                    {
                        sb.Append(' ');
                        lastWasSpace = true;
                    }
                }
                else
                {
                    sb.Append(c);
                    lastWasSpace = false;
                }
            }
            return sb.ToString();
        }

        // Final cleanup: collapse repeated newlines/spaces
        static string CollapseRepeatedLines(string s)
        {
            // Replace Windows newlines with \n for consistent counting
            s = s.Replace("\r\n", "\n").Replace("\r", "\n");

            // Keep at most one empty line in a row
            var lines = s.Split('\n');
            // Each run of blank lines shrinks to one. "a\n\n\n\nb" gives "a", one empty line, then
            // "b".
            var sb = new StringBuilder();
            int emptyCount = 0;
            foreach (var line in lines)
            {
                // Trailing spaces are trimmed before the blank test. The later TrimStart also
                // removes leading indentation, such as the list indent that WalkNode writes.
                var cleaned = line.TrimEnd();
                if (string.IsNullOrWhiteSpace(cleaned))
                {
                    emptyCount++;
                    // Only the first blank line of a run is kept. A leading run of blank lines
                    // therefore still leaves one empty line at the start.
                    if (emptyCount <= 1) sb.AppendLine();
                }
                else
                {
                    emptyCount = 0;
                    sb.AppendLine(cleaned.TrimStart());
                }
            }
            // AppendLine uses Environment.NewLine, so the result always ends with a line break.
            return sb.ToString();
        }
    }
}
