/*
 * Runs one whole export on a background worker. It logs a header and prepares one shared
 * destination: a single PST file, an IMAP, Gmail or Yahoo login, or a Thunderbird-style mbox tree.
 * It then walks inputOSTFilesList one source at a time, choosing a target folder on disk, inside a
 * PST or on the server, and opens each source with PersonalStorage.FromFile for
 * ReadFolderStructure to copy. Progress, status and count lists are fields shared with the UI
 * code, which is reached only through BeginInvokeOnMainThread. After the loop it closes writers
 * and clients, finishes the OLM package and clears temporary files.
 */
using System;
using System.IO;
using System.Linq;
using System.IO.Compression;
using AppKit;
using Foundation;
using ObjCRuntime;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Storage.Pst;
using MimeKit;
using Aspose.Email.Mime;
using Aspose.Email.Storage.Mbox;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// BackgroundWorker DoWork handler, so it runs off the main thread. Nothing in eArgs is
        /// read or set. Results reach the UI through fields such as ExportedStatusList and the
        /// Tot*CountList lists, and through OnExportComplete or OnExportCompleteInCaseOfError
        /// queued at the end. Each early failure queues an alert and then the same reset sequence
        /// (hide progress, show the X button, enable Back, click Back) before returning.
        /// </summary>
        void bkThreadTab4Next_DoWork(object sender, DoWorkEventArgs eArgs)
        {
            // The header lines have their own try, so a logging failure is only recorded as
            // VC.Thread01 and the export still starts.
            try
            {
                Log.WriteLog("\n\n");
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("Start Date & Time : "+DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
            }
            catch (Exception ex)
            {
                string exMsg = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exMsg + " in VC.Thread01");
            }
            // Two nested handlers catch everything below. A throw from GetExportTypeString or
            // ThreadInitializaion reaches the outermost catch, which hides the progress bar and
            // calls OnExportComplete. A throw from the export body itself reaches the inner catch,
            // which calls OnExportCompleteInCaseOfError instead.
            try
            {
                string strExportType = GetExportTypeString(iExportType);
                Log.WriteLog("Saving Type : " + strExportType);
                Log.WriteLog("\n");
                // Runs before any list, counter or progress field below is read.
                ThreadInitializaion();
                try
                {
                    // inputOSTFilesListCounter is this input's position in the lists built before
                    // this method: TotFolderCountList, inputListFinRoot and the numeric prefixes
                    // in inputListFin. The count lists are also inserted at this position.
                    // iFileCount is a field not reset here; it indexes ExportedStatusList and the
                    // log summary.
                    int inputOSTFilesListCounter = 0;
                    List<string> inputListFinTemp = new List<string>();
                    PersonalStorage personalStorage = null;
                    // Gives each input an integer share of 100. Three inputs give 33 each and
                    // seven give 14, while more than 100 inputs give 0. An empty inputOSTFilesList
                    // divides by zero here, and the inner catch at the end of the export body
                    // reports that through OnExportCompleteInCaseOfError.
                    ProgressValue = 100 / inputOSTFilesList.Count;
                    int inputOSTFilesListCount = inputOSTFilesList.Count;
                    FolderInfo folderInfo = null;
                    FolderInfo folderInfo1 = null;
                    iIMAPFolderCount = 1;
                    DateTime dtConv = DateTime.Now;
                    // GetDateTimeFormats returns the current time in every standard pattern of the
                    // current culture. Slashes become dashes so the strings can be used in file
                    // and folder names. Entries are picked by position: dt[15] is the stamp in
                    // PST, mbox and server folder names, and dt[36] is used only in the
                    // dot-delimiter IMAP case.
                    string[] dt = dtConv.GetDateTimeFormats().Select(f => f.Replace("/", "-")).ToArray();
                    // storageWriter and sourceStreamM are the run-wide mbox writer and its stream.
                    // They are opened only in MBOX mode, passed by ref to ReadFolderStructure for
                    // every input, and closed once after the loop.
                    MboxrdStorageWriter storageWriter = null;
                    FileStream sourceStreamM = null;
                    // With checkbox 1 off, PST mode writes every input into the one PST created
                    // here. With it on, a PST per input is created after the XX label instead.
                    // folderInfo1 keeps the root so each input can start again from it.
                    if (iExportType == Constants.PST && !bSelectedChcekBox1Val)
                    {
                        // If the name is taken, a counter is appended: "<stamp>_TalsaTix.pst", then
                        // "<stamp>_TalsaTix_1.pst", "<stamp>_TalsaTix_2.pst".
                        string strPSTFileName = dt[15];
                        string strFilePath = strDestFilePath + "/" + strPSTFileName + "_TalsaTix.pst";
                        int counter = 1;
                        while (File.Exists(strFilePath))
                        {
                            strFilePath = strDestFilePath + "/" + strPSTFileName + "_TalsaTix_" + counter.ToString() + ".pst";
                            counter++;
                        }
                        try
                        {
                            // The new PST uses the Unicode format, and its store display name is
                            // set to the same stamped base name without the ".pst" extension or
                            // any counter suffix.
                            personalStorage = PersonalStorage.Create(strFilePath, FileFormatVersion.Unicode);
                            folderInfo = personalStorage.RootFolder;
                            folderInfo1 = folderInfo;
                            personalStorage.Store.ChangeDisplayName(strPSTFileName + "_TalsaTix");
                        }
                        catch (Exception ex)
                        {
                            string exMsg = String.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exMsg + " in VC.Thread02");
                            // The return leaves the handler at once. None of the reset calls or
                            // OnExportComplete are queued on this path, and no input is processed.
                            NSAlert alert = new NSAlert();
                            alert.AlertStyle = NSAlertStyle.Warning;
                            alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                            alert.MessageText = "Error in creating pst file.";
                            alert.RunModal();
                            return;
                        }
                    }
                    // bImapFailed starts true and, despite its name, true means the Aspose
                    // ImapClient is still the chosen client. It turns false when that client
                    // cannot be built for a reason other than bad credentials, or when reading its
                    // connection throws. That switches the login to MailKit.
                    if (iExportType == Constants.IMAP)
                    {
                        try
                        {
                            bool bImapFailed = true;

                            if (inputOSTFilesList.Count > 0)
                            {
                                // The 993 default is replaced at once by the parsed IMAPPort. A
                                // non-numeric port throws here, skips both logins, and reaches the
                                // catch at the end of this block, which shows the generic IMAP
                                // alert unless the text matches a tested phrase.
                                int port1 = 993; // Set port number
                                port1 = int.Parse(IMAPPort);

                                try
                                {
                                    imapClient = new ImapClient(IMAPHost, port1, IMAPEmail, IMAPPass);
                                    imapClient.SecurityOptions = SecurityOptions.Auto;
                                }
                                catch (Exception ex)
                                {
                                    string exMsg = String.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exMsg + " in VC.Thread0201");
                                    // Credential errors are recognised by searching the full
                                    // exception text from ex.ToString() for "Invalid Credentials",
                                    // ignoring case. A match ends the run with the login alert.
                                    // Any other constructor failure falls through to the MailKit
                                    // attempt.
                                    if (exMsg.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                    {
                                        BeginInvokeOnMainThread(() => { IMAPLoginAlert(); });
                                        BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                                        BeginInvokeOnMainThread(() => { ShowXButton(); });
                                        BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                                        BeginInvokeOnMainThread(() => { BackButtonClick(null); });
                                        return;
                                    }
                                    else
                                    {
                                        bImapFailed = false;
                                    }
                                }
                                if (bImapFailed) //Login using Imap
                                {
                                    // Reading AccessToken is outside the inner try, so a throw
                                    // there goes to the block's outer catch and ends the run with
                                    // an alert. Reading CurrentConnection inside the try decides
                                    // between the two logins. Only when it does not throw is the
                                    // Aspose client kept and iIMAPLoginType set to IMAPLOGINTYPE.
                                    _ = imapClient.AccessToken;
                                    try
                                    {
                                        _ = imapClient.CurrentConnection;
                                        iIMAPLoginType = Constants.IMAPLOGINTYPE;
                                    }
                                    catch (Exception ex) //To Handle unexpected fail
                                    {
                                        string exMsg = String.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exMsg + " in VC.Thread0202001");
                                        bImapFailed = false;
                                    }
                                }
                                if (!bImapFailed) //Login using mailkit
                                {
                                    // A MailKitLogin result of 1 ends the run with the generic
                                    // IMAP alert. Any other value continues with imapClientMK, and
                                    // iIMAPLoginType tells every later step to use the MailKit
                                    // calls.
                                    int result = MailKitLogin();
                                    if (result == 1)
                                    {
                                        BeginInvokeOnMainThread(() => { IMAPAlert(); });
                                        BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                                        BeginInvokeOnMainThread(() => { ShowXButton(); });
                                        BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                                        BeginInvokeOnMainThread(() => { BackButtonClick(null); });

                                        return;
                                    }
                                    iIMAPLoginType = Constants.IMAPLOGINTYPEMK;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Alerts are chosen in a fixed order: "Invalid Credentials" first,
                            // then "TimeoutException", then the generic alert. Both phrases are
                            // matched case-insensitively in the full exception text. The common UI
                            // reset follows whichever alert was queued.
                            string exMsg = String.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exMsg + " in VC.Thread0204");

                            if (exMsg.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                BeginInvokeOnMainThread(() => { IMAPLoginAlert(); });
                            }
                            else if (exMsg.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                BeginInvokeOnMainThread(() => { IMAPTimeOutAlert(); });
                            }
                            else
                            {
                                BeginInvokeOnMainThread(() => { IMAPAlert(); });
                            }
                            BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                            BeginInvokeOnMainThread(() => { ShowXButton(); });
                            BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                            BeginInvokeOnMainThread(() => { BackButtonClick(null); });

                            return;
                        }
                    }
                    // Gmail login with a fixed host, port 993 and a timeout of 40000. A user name
                    // without "@" gets Constants.GMAIL_DOMAIN appended, and IMAPEmail keeps that
                    // value, so later destination log lines show the full address. Unlike the IMAP
                    // block there is no MailKit fallback: any failure here ends the run.
                    if (iExportType == Constants.GMAIL)
                    {
                        try
                        {
                            if (inputOSTFilesList.Count > 0)
                            {
                                int port1 = 993; // Set port number
                                try
                                {
                                    if (IMAPEmail.LastIndexOf("@") == -1)
                                    {
                                        IMAPEmail = IMAPEmail + Constants.GMAIL_DOMAIN;
                                    }
                                    imapClient = new ImapClient(Constants.GMAIL_HOST, port1, IMAPEmail, IMAPPass);
                                    imapClient.Timeout = 40000;
                                    imapClient.SecurityOptions = SecurityOptions.Auto;
                                }
                                catch (Exception ex)
                                {
                                    string exMsg = String.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exMsg + " in VC.Thread0201");
                                    if (exMsg.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                    {
                                        BeginInvokeOnMainThread(() => { IMAPLoginAlert(); });
                                    }
                                    else if (exMsg.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                                    {
                                        BeginInvokeOnMainThread(() => { IMAPTimeOutAlert(); });
                                    }
                                    else
                                    {
                                        BeginInvokeOnMainThread(() => { IMAPAlert(); });
                                    }

                                    BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                                    BeginInvokeOnMainThread(() => { ShowXButton(); });
                                    BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                                    BeginInvokeOnMainThread(() => { BackButtonClick(null); });
                                    return;
                                }
                                // Reading these two properties inside the try lets a failed
                                // connection surface here, so it gets the same alerts and reset as
                                // a failed constructor.
                                _ = imapClient.AccessToken;
                                _ = imapClient.CurrentConnection;

                                if (imapClient == null)
                                {
                                    Log.WriteErrorLog("imapclient is null in VC.Thread0203");
                                    BeginInvokeOnMainThread(() => { BackButtonClick(null); });
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            string exMsg = String.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exMsg + " in VC.Thread0204");
                            if (exMsg.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                BeginInvokeOnMainThread(() => { IMAPLoginAlert(); });
                            }
                            else if (exMsg.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                BeginInvokeOnMainThread(() => { IMAPTimeOutAlert(); });
                            }
                            else
                            {
                                BeginInvokeOnMainThread(() => { IMAPAlert(); });
                            }
                            BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                            BeginInvokeOnMainThread(() => { ShowXButton(); });
                            BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                            BeginInvokeOnMainThread(() => { BackButtonClick(null); });
                            return;
                        }
                    }
                    // Same steps as the Gmail block, using the Yahoo host and domain constants.
                    if (iExportType == Constants.YAHOO)
                    {
                        try
                        {
                            if (inputOSTFilesList.Count > 0)
                            {
                                int port1 = 993; // Set port number
                                try
                                {
                                    if (IMAPEmail.LastIndexOf("@") == -1)
                                    {
                                        IMAPEmail = IMAPEmail + Constants.YAHOO_DOMAIN;
                                    }
                                    imapClient = new ImapClient(Constants.YAHOO_HOST, port1, IMAPEmail, IMAPPass);
                                    imapClient.Timeout = 40000;
                                    imapClient.SecurityOptions = SecurityOptions.Auto;
                                }
                                catch (Exception ex)
                                {
                                    string exMsg = String.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exMsg + " in VC.Thread0201");
                                    if (exMsg.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                                    {
                                        BeginInvokeOnMainThread(() => { IMAPLoginAlert(); });
                                    }
                                    else if (exMsg.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                                    {
                                        BeginInvokeOnMainThread(() => { IMAPTimeOutAlert(); });
                                    }
                                    else
                                    {
                                        BeginInvokeOnMainThread(() => { IMAPAlert(); });
                                    }

                                    BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                                    BeginInvokeOnMainThread(() => { ShowXButton(); });
                                    BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                                    BeginInvokeOnMainThread(() => { BackButtonClick(null); });

                                    return;
                                }
                                _ = imapClient.AccessToken;
                                _ = imapClient.CurrentConnection;

                                if (imapClient == null)
                                {
                                    Log.WriteErrorLog("imapclient is null in VC.Thread0203");
                                    BeginInvokeOnMainThread(() => { BackButtonClick(null); });
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            string exMsg = String.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exMsg + " in VC.Thread0204");
                            if (exMsg.IndexOf("Invalid Credentials", StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                BeginInvokeOnMainThread(() => { IMAPLoginAlert(); });
                            }
                            else if (exMsg.IndexOf("TimeoutException", StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                BeginInvokeOnMainThread(() => { IMAPTimeOutAlert(); });
                            }
                            else
                            {
                                BeginInvokeOnMainThread(() => { IMAPAlert(); });
                            }
                            BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                            BeginInvokeOnMainThread(() => { ShowXButton(); });
                            BeginInvokeOnMainThread(() => { EnableTab4BackButton(); });
                            BeginInvokeOnMainThread(() => { BackButtonClick(null); });
                            return;
                        }
                    }

                    // MBOX output is laid out Thunderbird-style under the path FindThunderbirdPath
                    // returns. When that method returns the text "Not Found", the layout goes
                    // under strDestFilePath instead.
                    if (iExportType == Constants.MBOX)
                    {
                        string strMboxTBPath = FindThunderbirdPath();
                        if (strMboxTBPath == "Not Found")
                        {
                            strMboxTBPath = strDestFilePath;
                        }
                        try
                        {
                            // A non-empty base leads to the run directory, the root mbox file and
                            // storageWriter. An empty base only sets NoTBBaseFolderFlag, so no
                            // run-wide writer is opened.
                            if (strMboxTBPath.Length > 0)
                            {
                                TBProfilePath = strMboxTBPath;
                                if (TBProfilePath.Length <= 0)
                                {
                                    // NoTBBaseFolderFlag = 1 records that no base folder was available. The
                                    // per-file code then writes relative to strDestFilePath
                                    // instead of TBProfilePath.
                                    NoTBBaseFolderFlag = 1;
                                }
                                else
                                {
                                    string strMboxFileName = dt[15];
                                    string strDestFilePath1 = TBProfilePath;
                                    // Thunderbird keeps a folder's messages in a file named after
                                    // the folder and its subfolders in a "<name>.sbd" directory
                                    // beside it. So the run gets the directory
                                    // "<base>/TalsaTix_<stamp>.sbd" here and the mbox file
                                    // "<base>/TalsaTix_<stamp>" below. strDestFilePath is repointed
                                    // so every later output lands inside the .sbd.
                                    TBProfilePath = TBProfilePath + "/TalsaTix_" + strMboxFileName + ".sbd";
                                    // The UI displays the same .sbd directory that outputs are
                                    // written into.
                                    strDestFilePathForDisplay = TBProfilePath;
                                    strDestFilePath = TBProfilePath;
                                    try
                                    {
                                        // A failed creation is only logged. The Exists check below
                                        // decides whether the root mbox file is attempted.
                                        Directory.CreateDirectory(TBProfilePath);
                                    }
                                    catch (Exception ex)
                                    {
                                        string exMsg = String.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exMsg + " in VC.Thread0205");
                                    }
                                    if (Directory.Exists(TBProfilePath))
                                    {
                                        try
                                        {
                                            string sourcefilePath = strDestFilePath1 + "/TalsaTix_" + strMboxFileName;
                                            try
                                            {
                                                // FileMode.Create truncates any existing file of the
                                                // same name. If opening fails, MboxErrorAlert is
                                                // queued but the run goes on, and
                                                // ReadFolderStructure receives whatever
                                                // storageWriter then holds.
                                                sourceStreamM = new FileStream(sourcefilePath, FileMode.Create, FileAccess.Write);
                                                storageWriter = new MboxrdStorageWriter(sourceStreamM, false);
                                            }
                                            catch (Exception ex)
                                            {
                                                string exMsg = String.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + exMsg + " in VC.Thread0206");
                                                if (storageWriter != null)
                                                {
                                                    storageWriter.Dispose();
                                                }
                                                BeginInvokeOnMainThread(() => { MboxErrorAlert(); });
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            string exMsg = String.Format("{0} exception caught", ex);
                                            Log.WriteErrorLog(" " + exMsg + " in VC.Thread0207");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without a base folder, per-input MBOX paths are built under
                                // strDestFilePath.
                                NoTBBaseFolderFlag = 1;
                            }
                        }
                        catch (Exception ex)
                        {
                            string exMsg = String.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exMsg + " in VC.Thread0208");
                        }
                    }

                    // Records the destination as it stands after the MBOX block may have moved it
                    // into the run's .sbd directory. Each input restores strDestFilePath from this
                    // value before building its own paths.
                    string strDestFilePathDefault = strDestFilePath;
                    foreach (string inputOSTFile in inputOSTFilesList)
                    {
                        // In this method StopFlag is read only here and when the final status of
                        // an input is chosen. A stop request therefore does not interrupt an input
                        // that has already begun.
                        if (StopFlag)
                        {
                            break;
                        }
                        MboxrdStorageWriter storageWriter1 = null;
                        FileStream sourceStreamM1 = null;
                        // Each entry has a one-character flag before the path.
                        // "1/Users/me/Mail/a.pst" gives iOstFile 1 and strOsFile
                        // "/Users/me/Mail/a.pst". With flag 1, the file's path below
                        // inputListFinRoot[counter] is reproduced at the destination; other flags
                        // name the target after the file alone. A non-digit first character throws
                        // and ends the whole run.
                        int iOstFile = int.Parse(inputOSTFile.Substring(0, 1));
                        string strOsFile = inputOSTFile.Remove(0, 1);
                        strDestFilePath = strDestFilePathDefault;
                        // Each input restarts from the shared PST root, because the folder walk
                        // after XX leaves folderInfo on the previous input's deepest folder.
                        folderInfo = folderInfo1;
                        iFileCountForDispaly++;
                        inputListFinTemp.Clear();
                        // Insert, not assignment, creates a slot at iFileCount. Later code sets
                        // that slot by index to "Complete", "aborted" or "Failed".
                        ExportedStatusList.Insert(iFileCount, "in progress");
                        // With ProgressValue 33 and 10 folders, each folder is worth 3. An input
                        // with no folders gets 0, which also avoids dividing by zero.
                        if (TotFolderCountList[inputOSTFilesListCounter] == 0)
                        {
                            IntermediateProgressValue = 0;
                        }
                        else
                        {
                            IntermediateProgressValue = ProgressValue / TotFolderCountList[inputOSTFilesListCounter];
                        }
                        // Builds the "current/total" label, for example "2/5" for the second of
                        // five inputs.
                        Tab4FilesCountStatusUpdateStr = iFileCountForDispaly.ToString();
                        Tab4FilesCountStatusUpdateStr += "/";
                        Tab4FilesCountStatusUpdateStr += inputOSTFilesList.Count.ToString();
                        Tab4FileStatusUpdateStr = strOsFile;
                        BeginInvokeOnMainThread(() => { Tab4FileStatusUpdate(); });
                        // inputListFin holds "index:item" strings for all inputs. Entries whose
                        // index equals this input's position are copied without the prefix into
                        // inputListFinTemp, which ReadFolderStructure receives. For example
                        // "0:Inbox" goes to input 0 as "Inbox". The prefix is cut at the first
                        // colon; an entry without one parses "" and throws, ending the whole run.
                        foreach (string inputListStr in inputListFin)
                        {
                            int index = inputListStr.IndexOf(":", StringComparison.CurrentCultureIgnoreCase);
                            string strIndex = "";
                            if (index != -1)
                            {
                                strIndex = inputListStr.Substring(0, index);
                            }
                            if (int.Parse(strIndex) == inputOSTFilesListCounter)
                            {
                                inputListFinTemp.Add(inputListStr.Remove(0, index + 1));
                            }
                        }
                        // FileInfo is used only for the name and extension strings; the file is
                        // not read here.
                        FileInfo fileInfo = new FileInfo(strOsFile);
                        string fileInfoName = fileInfo.Name;
                        string fileInfoExtension = fileInfo.Extension;
                        // Drops the extension: "Archive.pst" becomes "Archive", and a name without
                        // a dot is kept whole.
                        string fileInfoNameWithoutExt = fileInfoName.Remove(fileInfoName.Length - fileInfoExtension.Length, fileInfoExtension.Length);
                        string strDay = dt[15];
                        string strSubFolderPath = "";
                        // The target path starts at the destination. Every branch below either
                        // replaces it or builds on it before conversion.
                        string strFolderPath1 = strDestFilePath;

                        if (iOstFile == 1)
                        {
                            if (iExportType == Constants.MBOX)
                            {
                                string sourcefilePath = "";
                                string destFilePath = "";
                                try
                                {
                                    // The base is strDestFilePath when no base folder was
                                    // available, otherwise the run's .sbd directory.
                                    if (NoTBBaseFolderFlag == 1)
                                    {
                                        sourcefilePath = strDestFilePath;
                                    }
                                    else
                                    {
                                        sourcefilePath = TBProfilePath;
                                    }
                                    // Computes the path relative to the selected root. Root "/r"
                                    // and file "/r/sub/a.mbox" give IndexOf 0, and removing the
                                    // root plus one separator leaves "sub/a.mbox". When the root
                                    // is not found, destFilePath stays the root path itself.
                                    destFilePath = inputListFinRoot[inputOSTFilesListCounter];
                                    int indexX = strOsFile.IndexOf(destFilePath, StringComparison.CurrentCultureIgnoreCase);
                                    if (indexX != -1)
                                    {
                                        destFilePath = strOsFile.Remove(indexX, destFilePath.Length + 1);
                                    }

                                    string sourceFolderPath = sourcefilePath;
                                    string sourceFolderPath1 = "";
                                    string destFolderPath = destFilePath;
                                    // Each part from getSubDirInfo becomes one Thunderbird level:
                                    // a "<part>.sbd" directory for the next level and a file
                                    // "<part>" beside it. For parts "sub" and "a.mbox" under base
                                    // B, this creates B/sub.sbd and an empty B/sub, then
                                    // B/sub.sbd/a.mbox.sbd and the mbox B/sub.sbd/a.mbox, opened
                                    // as storageWriter1. A null result leaves the base as the
                                    // target.
                                    string[] destFolderPathParts = getSubDirInfo(destFolderPath);
                                    if (destFolderPathParts != null)
                                    {
                                        for (int i = 0; i < destFolderPathParts.Length; i++)
                                        {
                                            string destFolderPathPart = destFolderPathParts[i];
                                            sourceFolderPath1 = sourceFolderPath;
                                            sourceFolderPath = sourceFolderPath + "/" + destFolderPathPart + ".sbd";
                                            if (!Directory.Exists(sourceFolderPath))
                                            {
                                                Directory.CreateDirectory(sourceFolderPath);
                                            }
                                            if (Directory.Exists(sourceFolderPath))
                                            {
                                                try
                                                {
                                                    string outputMboxFilePath1 = sourceFolderPath1 + "/" + destFolderPathPart;
                                                    // A level whose mbox file already exists is left
                                                    // untouched. For the last part that means no writer
                                                    // is opened and storageWriter1 stays null.
                                                    if (!File.Exists(outputMboxFilePath1))
                                                    {
                                                        if (i == (destFolderPathParts.Length - 1))
                                                        {
                                                            try
                                                            {
                                                                sourceStreamM1 = new FileStream(outputMboxFilePath1, FileMode.Create, FileAccess.Write);
                                                                storageWriter1 = new MboxrdStorageWriter(sourceStreamM1, false);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                string exMsg = String.Format("{0} exception caught", ex);
                                                                Log.WriteErrorLog(" " + exMsg + " in VC.Thread0209");
                                                                if (storageWriter1 != null)
                                                                {
                                                                    storageWriter1.Dispose();
                                                                }
                                                                BeginInvokeOnMainThread(() => { MboxErrorAlert(); });
                                                                // The catch below skips this input.
                                                                throw;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Intermediate levels get an empty mbox file so
                                                            // every .sbd directory has its matching file.
                                                            File.Create(outputMboxFilePath1).Close();
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    string exMsg = String.Format("{0} exception caught", ex);
                                                    Log.WriteErrorLog(" " + exMsg + " in VC.Thread0210");
                                                    // Rethrowing sends the error to the catch that marks
                                                    // this input "Failed" and moves to the next one.
                                                    throw;
                                                }
                                            }
                                        }
                                    }
                                    // The deepest .sbd directory becomes the target folder handed
                                    // to ReadFolderStructure.
                                    strFolderPath1 = sourceFolderPath;
                                    // The format branches are separate if statements, not one
                                    // chain, so goto XX is what skips the rest of them.
                                    goto XX;
                                }
                                catch (Exception ex)
                                {
                                    string exMsg = String.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exMsg + " in VC.Thread02011");
                                    // The input gets zero counts and "Failed", and the file and
                                    // input counters both move on (the display counter already
                                    // has). The continue skips its conversion and its log lines.
                                    TotEmailCountList.Insert(inputOSTFilesListCounter, 0);
                                    TotContactCountList.Insert(inputOSTFilesListCounter, 0);
                                    TotCalendarCountList.Insert(inputOSTFilesListCounter, 0);
                                    TotOtherCountList.Insert(inputOSTFilesListCounter, 0);
                                    ExportedStatusList[iFileCount] = "Failed";
                                    inputOSTFilesListCounter++;
                                    iFileCount++;
                                    continue;
                                }
                            }
                            // IMAP target for a file under a root uses the same relative path as
                            // the MBOX case, placed under the run folder on the server.
                            if (iExportType == Constants.IMAP)
                            {
                                string destFilePath = inputListFinRoot[inputOSTFilesListCounter];
                                int indexX = strOsFile.IndexOf(destFilePath, StringComparison.CurrentCultureIgnoreCase);
                                if (indexX != -1)
                                {
                                    destFilePath = strOsFile.Remove(indexX, destFilePath.Length + 1);
                                }
                                string strFolderPath = dt[15];
                                if (destFilePath.Length > 0)
                                {
                                    // The server folder mirrors the local layout under one run
                                    // folder, for example "TalsaTix_<stamp>/sub/a.mbox".
                                    strFolderPath1 = "TalsaTix_" + strFolderPath + Constants.SEPARATORFORWARDSLASH_STR + destFilePath;
                                }
                                else
                                {
                                    strFolderPath1 = "TalsaTix_" + strFolderPath;
                                }
                                try
                                {
                                    if (iIMAPLoginType == Constants.IMAPLOGINTYPE)
                                    {

                                        // strDelimeter is the server's hierarchy separator. It
                                        // comes from the Aspose client, or with MailKit from the
                                        // folder of the first personal namespace. An empty
                                        // namespace list makes that indexer throw, which is logged
                                        // and the input goes on to XX.
                                        strDelimeter = imapClient.Delimiter;
                                    }

                                    if (iIMAPLoginType == Constants.IMAPLOGINTYPEMK)
                                    {

                                        char strDelimiter = ((MailKit.MailStore)imapClientMK).GetFolder(((MailKit.MailStore)imapClientMK).PersonalNamespaces[0]).DirectorySeparator;
                                        strDelimeter = strDelimiter + "";

                                    }
                                    // On a "." server the relative path is dropped. The target
                                    // becomes "TalsaTix_" + dt[36], with SEPARATORSPACE_STR and
                                    // SEPARATORCOLUMN_STR turned into underscores, and that name
                                    // is also stored in strIMAPFolder and strIMAPFolderRoot.
                                    if (strDelimeter == ".")
                                    {
                                        strFolderPath1 = "TalsaTix_" + dt[36];
                                        strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORSPACE_STR, "_");
                                        strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORCOLUMN_STR, "_");
                                        strIMAPFolder = strFolderPath1;
                                        strIMAPFolderRoot = strFolderPath1;
                                    }

                                    if (iIMAPLoginType == Constants.IMAPLOGINTYPE)
                                    {
                                        // CreateIMAPFolder takes the path by ref and may change
                                        // it. A return of 1 triggers one more call with the same,
                                        // possibly updated, path.
                                        if (CreateIMAPFolder(ref strFolderPath1, imapClient) == 1)
                                        {
                                            CreateIMAPFolder(ref strFolderPath1, imapClient);
                                        }
                                    }
                                    if (iIMAPLoginType == Constants.IMAPLOGINTYPEMK)
                                    {
                                        // The MailKit path always restarts from the root name
                                        // "TalsaTix_<stamp>". Neither the relative path nor the
                                        // dot-delimiter name above is used. folderMK and
                                        // folderMKRoot are both pointed at the first personal
                                        // namespace before the folder is created.
                                        strFolderPath1 = "TalsaTix_" + strFolderPath;
                                        folderMK = ((MailKit.MailStore)imapClientMK).GetFolder(((MailKit.MailStore)imapClientMK).PersonalNamespaces[0]);
                                        folderMKRoot = folderMK;
                                        CreateMKIMAPFolder(ref strFolderPath1, imapClientMK);
                                    }
                                    // Success and failure both go to XX. A failure is only logged,
                                    // and the conversion runs with whatever strFolderPath1 holds
                                    // at that point.
                                    goto XX;
                                }
                                catch (Exception ex)
                                {
                                    string exMsg = String.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exMsg + " in VC.Thread020401");
                                    goto XX;
                                }
                            }
                            // With bDefaultFolder set, no server folder is created and
                            // strFolderPath1 is left empty for ReadFolderStructure.
                            if (iExportType == Constants.GMAIL)
                            {
                                if (!bDefaultFolder)
                                {
                                    string destFilePath = inputListFinRoot[inputOSTFilesListCounter];
                                    int indexX = strOsFile.IndexOf(destFilePath, StringComparison.CurrentCultureIgnoreCase);
                                    if (indexX != -1)
                                    {
                                        destFilePath = strOsFile.Remove(indexX, destFilePath.Length + 1);
                                    }
                                    string strFolderPath = dt[15];
                                    if (destFilePath.Length > 0)
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath + Constants.SEPARATORFORWARDSLASH_STR + destFilePath;
                                    }
                                    else
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath;
                                    }
                                    try
                                    {
                                        // On a server whose delimiter is SEPARATORDOT_STR, that
                                        // string inside the path, including any in the stamp or
                                        // file names, becomes ":" so it is not read as a hierarchy
                                        // break. If creation returns 1, one retry is made with
                                        // "INBOX." prefixed to the path.
                                        if (imapClient.Delimiter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORDOT_STR, ":");
                                        }
                                        if (CreateIMAPFolder(ref strFolderPath1, imapClient) == 1)
                                        {
                                            strFolderPath1 = "INBOX." + strFolderPath1;
                                            CreateIMAPFolder(ref strFolderPath1, imapClient);
                                        }
                                        goto XX;
                                    }
                                    catch (Exception ex)
                                    {
                                        string exMsg = String.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exMsg + " in VC.Thread020401");
                                        goto XX;
                                    }
                                }
                                strFolderPath1 = "";
                            }
                            else
                            {
                                // This else pairs with the Gmail check, so OFFICE365, YAHOO, AOL
                                // and the file formats all land here. The three mail services
                                // repeat the Gmail steps but have no bDefaultFolder check.
                                if (iExportType == Constants.OFFICE365)
                                {
                                    string destFilePath = inputListFinRoot[inputOSTFilesListCounter];
                                    int indexX = strOsFile.IndexOf(destFilePath, StringComparison.CurrentCultureIgnoreCase);
                                    if (indexX != -1)
                                    {
                                        destFilePath = strOsFile.Remove(indexX, destFilePath.Length + 1);
                                    }
                                    string strFolderPath = dt[15];
                                    if (destFilePath.Length > 0)
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath + Constants.SEPARATORFORWARDSLASH_STR + destFilePath;
                                    }
                                    else
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath;
                                    }
                                    try
                                    {
                                        if (imapClient.Delimiter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORDOT_STR, ":");
                                        }
                                        if (CreateIMAPFolder(ref strFolderPath1, imapClient) == 1)
                                        {
                                            strFolderPath1 = "INBOX." + strFolderPath1;
                                            CreateIMAPFolder(ref strFolderPath1, imapClient);
                                        }
                                        goto XX;
                                    }
                                    catch (Exception ex)
                                    {
                                        string exMsg = String.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exMsg + " in VC.Thread020401");
                                        goto XX;
                                    }
                                }
                                if (iExportType == Constants.YAHOO)
                                {
                                    string destFilePath = inputListFinRoot[inputOSTFilesListCounter];
                                    int indexX = strOsFile.IndexOf(destFilePath, StringComparison.CurrentCultureIgnoreCase);
                                    if (indexX != -1)
                                    {
                                        destFilePath = strOsFile.Remove(indexX, destFilePath.Length + 1);
                                    }
                                    string strFolderPath = dt[15];
                                    if (destFilePath.Length > 0)
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath + Constants.SEPARATORFORWARDSLASH_STR + destFilePath;
                                    }
                                    else
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath;
                                    }
                                    try
                                    {
                                        if (imapClient.Delimiter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORDOT_STR, ":");
                                        }
                                        if (CreateIMAPFolder(ref strFolderPath1, imapClient) == 1)
                                        {
                                            strFolderPath1 = "INBOX." + strFolderPath1;
                                            CreateIMAPFolder(ref strFolderPath1, imapClient);
                                        }
                                        goto XX;
                                    }
                                    catch (Exception ex)
                                    {
                                        string exMsg = String.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exMsg + " in VC.Thread020401");
                                        goto XX;
                                    }
                                }
                                if (iExportType == Constants.AOL)
                                {
                                    string destFilePath = inputListFinRoot[inputOSTFilesListCounter];
                                    int indexX = strOsFile.IndexOf(destFilePath, StringComparison.CurrentCultureIgnoreCase);
                                    if (indexX != -1)
                                    {
                                        destFilePath = strOsFile.Remove(indexX, destFilePath.Length + 1);
                                    }
                                    string strFolderPath = dt[15];
                                    if (destFilePath.Length > 0)
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath + Constants.SEPARATORFORWARDSLASH_STR + destFilePath;
                                    }
                                    else
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath;
                                    }
                                    try
                                    {
                                        if (imapClient.Delimiter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORDOT_STR, ":");
                                        }
                                        if (CreateIMAPFolder(ref strFolderPath1, imapClient) == 1)
                                        {
                                            strFolderPath1 = "INBOX." + strFolderPath1;
                                            CreateIMAPFolder(ref strFolderPath1, imapClient);
                                        }
                                        goto XX;
                                    }
                                    catch (Exception ex)
                                    {
                                        string exMsg = String.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exMsg + " in VC.Thread020401");
                                        goto XX;
                                    }
                                }
                                // For file formats, strSubFolderPath becomes the file's directory
                                // relative to the root. Root "/r" and file "/r/a/b/x.pst" give
                                // "a/b/x.pst", cut at the last "/" to "a/b". One-PST mode appends
                                // the name to get "a/b/x.pst" for the PST folder walk; other
                                // formats create "<dest>/a/b" on disk. A file directly in the root
                                // keeps "x.pst" and leaves strFolderPath1 at dest.
                                strSubFolderPath = inputListFinRoot[inputOSTFilesListCounter];
                                int rootIndex = strOsFile.IndexOf(strSubFolderPath, StringComparison.CurrentCulture);
                                if (rootIndex != -1)
                                {
                                    strSubFolderPath = strOsFile.Remove(0, strSubFolderPath.Length + 1);
                                    rootIndex = strSubFolderPath.LastIndexOf("/", StringComparison.CurrentCulture);
                                    if (rootIndex != -1)
                                    {
                                        strSubFolderPath = strSubFolderPath.Remove(rootIndex, strSubFolderPath.Length - rootIndex);
                                        if (iExportType == Constants.PST && !bSelectedChcekBox1Val)
                                        {
                                            strSubFolderPath = strSubFolderPath + "/" + fileInfoName;
                                        }
                                        else
                                        {
                                            strFolderPath1 = strFolderPath1 + "/" + strSubFolderPath;
                                            try
                                            {
                                                Directory.CreateDirectory(strFolderPath1);
                                            }
                                            catch (Exception ex)
                                            {
                                                string exMsg = String.Format("{0} exception caught", ex);
                                                Log.WriteErrorLog(" " + exMsg + " in VC.Thread02012");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (iExportType == Constants.MBOX)
                        {
                            string strFolderPath1temp = "";
                            string fileInfo1Name = fileInfo.Name;
                            if (NoTBBaseFolderFlag == 1)
                            {
                                strFolderPath1temp = strDestFilePath;
                            }
                            else
                            {
                                strFolderPath1temp = TBProfilePath;
                            }

                            string strFolderPath11 = strFolderPath1temp;
                            strFolderPath1temp = strFolderPath1temp + "/" + fileInfo1Name + ".sbd";
                            if (!Directory.Exists(strFolderPath1temp))
                            {
                                Directory.CreateDirectory(strFolderPath1temp);
                            }
                            if (Directory.Exists(strFolderPath1temp))
                            {
                                File.Create(strFolderPath11 + "/" + fileInfo1Name).Close();
                            }
                            strFolderPath1 = strFolderPath1temp;
                        }
                        else
                        {
                            // A standalone IMAP input goes to "TalsaTix_<stamp>" followed by
                            // SEPARATORFORWARDSLASH_STR and the file name, or to the run folder
                            // alone when the name is empty.
                            if (iExportType == Constants.IMAP)
                            {
                                strSubFolderPath = fileInfoName;
                                string strFolderPath = dt[15];
                                if (strSubFolderPath.Length > 0)
                                {
                                    strFolderPath1 = "TalsaTix_" + strFolderPath + Constants.SEPARATORFORWARDSLASH_STR + strSubFolderPath;
                                }
                                else
                                {
                                    strFolderPath1 = "TalsaTix_" + strFolderPath;
                                }
                                try
                                {
                                    if (iIMAPLoginType == Constants.IMAPLOGINTYPE)
                                    {
                                        strDelimeter = imapClient.Delimiter;
                                    }

                                    if (iIMAPLoginType == Constants.IMAPLOGINTYPEMK)
                                    {
                                        char strDelimiter = ((MailKit.MailStore)imapClientMK).GetFolder(((MailKit.MailStore)imapClientMK).PersonalNamespaces[0]).DirectorySeparator;
                                        strDelimeter = strDelimiter + "";
                                    }
                                    if (!bDefaultFolder)
                                    {
                                        int indexX1 = -1;
                                        indexX1 = strFolderPath1.IndexOf(Constants.SEPARATORDOUBLESPACE_STR);
                                        // Collapses runs of spaces step by step. Four spaces
                                        // become two after one pass and one after the next, and
                                        // the loop stops once no double space remains.
                                        while (indexX1 != -1)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORDOUBLESPACE_STR, Constants.SEPARATORSPACE_STR);
                                            indexX1 = strFolderPath1.IndexOf(Constants.SEPARATORDOUBLESPACE_STR);
                                        }

                                        // The order matters. Existing SEPARATORDOT_STR text
                                        // becomes SEPARATORDASH_STR first, then slashes become
                                        // SEPARATORDOT_STR, then "INBOX" plus that separator is
                                        // prefixed. Reversing the first two steps would turn the
                                        // new hierarchy separators into dashes.
                                        if (strDelimeter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORDOT_STR, Constants.SEPARATORDASH_STR);
                                        }

                                        if (strDelimeter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORFORWARDSLASH_STR, Constants.SEPARATORDOT_STR);
                                        }
                                        if (strDelimeter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = "INBOX" + Constants.SEPARATORDOT_STR + strFolderPath1;
                                        }
                                        // If creation returns 1 on a dot-delimited server, a fresh
                                        // top-level name is chosen. "MU" is tried first, then
                                        // "MU1", "MU2" and so on while the name exists. At
                                        // "MU1000" the counter reaches 1001 and the search stops,
                                        // so that name is used even if it already exists.
                                        if (iIMAPLoginType == Constants.IMAPLOGINTYPE && CreateIMAPFolder(ref strFolderPath1, imapClient) == 1 && imapClient.Delimiter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = "MU";
                                            int count = 1;
                                            while (imapClient.ExistFolder(strFolderPath1))
                                            {
                                                if (count > 1000)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    strFolderPath1 = "MU" + count.ToString();
                                                    count++;
                                                }
                                            }
                                            CreateIMAPFolder(ref strFolderPath1, imapClient);
                                        }
                                        // MailKit login gets the same MU fallback, with the folder
                                        // created through CreateMKIMAPFolder.
                                        if (iIMAPLoginType == Constants.IMAPLOGINTYPEMK && CreateMKIMAPFolder(ref strFolderPath1, imapClientMK) == 1 && imapClient.Delimiter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = "MU";
                                            int count = 1;
                                            while (imapClient.ExistFolder(strFolderPath1))
                                            {
                                                if (count > 1000)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    strFolderPath1 = "MU" + count.ToString();
                                                    count++;
                                                }
                                            }
                                            CreateMKIMAPFolder(ref strFolderPath1, imapClientMK);
                                        }
                                    }
                                    else
                                    {
                                        // bDefaultFolder leaves the target empty instead of
                                        // creating a server folder.
                                        strFolderPath1 = "";
                                    }
                                    goto XX;
                                }
                                catch (Exception ex)
                                {
                                    string exMsg = String.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exMsg + " in VC.Thread020401");
                                    goto XX;
                                }
                            }

                            if (iExportType == Constants.GMAIL)
                            {
                                if (!bDefaultFolder)
                                {
                                    strSubFolderPath = fileInfoName;
                                    string strFolderPath = dt[15];
                                    if (strSubFolderPath.Length > 0)
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath + Constants.SEPARATORFORWARDSLASH_STR + strSubFolderPath;
                                    }
                                    else
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath;
                                    }
                                    try
                                    {
                                        if (imapClient.Delimiter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORDOT_STR, ":");
                                        }
                                        int indexX = -1;
                                        indexX = strFolderPath1.IndexOf("  ");
                                        while (indexX != -1)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace("  ", " ");
                                            indexX = strFolderPath1.IndexOf("  ");
                                        }

                                        if (CreateIMAPFolder(ref strFolderPath1, imapClient) == 1)
                                        {
                                            strFolderPath1 = "INBOX." + strFolderPath1;
                                            CreateIMAPFolder(ref strFolderPath1, imapClient);
                                        }
                                        goto XX;
                                    }
                                    catch (Exception ex)
                                    {
                                        string exMsg = String.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exMsg + " in VC.Thread020401");
                                        goto XX;
                                    }
                                }
                                strFolderPath1 = "";
                            }
                            else if (iExportType == Constants.YAHOO)
                            {
                                if (!bDefaultFolder)
                                {
                                    strSubFolderPath = fileInfoName;
                                    string strFolderPath = dt[15];
                                    if (strSubFolderPath.Length > 0)
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath + Constants.SEPARATORFORWARDSLASH_STR + strSubFolderPath;
                                    }
                                    else
                                    {
                                        strFolderPath1 = "TalsaTix_" + strFolderPath;
                                    }
                                    try
                                    {
                                        if (imapClient.Delimiter == Constants.SEPARATORDOT_STR)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace(Constants.SEPARATORDOT_STR, ":");
                                        }
                                        int indexX = -1;
                                        indexX = strFolderPath1.IndexOf("  ");
                                        while (indexX != -1)
                                        {
                                            strFolderPath1 = strFolderPath1.Replace("  ", " ");
                                            indexX = strFolderPath1.IndexOf("  ");
                                        }
                                        if (CreateIMAPFolder(ref strFolderPath1, imapClient) == 1)
                                        {
                                            strFolderPath1 = "INBOX." + strFolderPath1;
                                            CreateIMAPFolder(ref strFolderPath1, imapClient);
                                        }
                                        goto XX;
                                    }
                                    catch (Exception ex)
                                    {
                                        string exMsg = String.Format("{0} exception caught", ex);
                                        Log.WriteErrorLog(" " + exMsg + " in VC.Thread020401");
                                        goto XX;
                                    }
                                }
                                strFolderPath1 = "";
                            }
                            else
                            {
                                // Other formats use the file name as the sub-path. In one-PST mode
                                // the walk after XX then makes a PST folder named, for example,
                                // "x.pst" under the root.
                                strSubFolderPath = fileInfoName;
                            }
                        }
                    XX:;
                        if (iExportType == Constants.PST)
                        {
                            try
                            {
                                if (bSelectedChcekBox1Val)
                                {
                                    // Creates one PST per input, named "<target>/Archive.pst",
                                    // then "Archive_1.pst", "Archive_2.pst" if those exist. Its
                                    // display name is the stamp plus "_Archive". personalStorage
                                    // is replaced on every input.
                                    string outputPstFileName = strFolderPath1 + Constants.SEPARATORFORWARDSLASH_STR + fileInfoNameWithoutExt + ".pst";
                                    int counter = 1;
                                    while (File.Exists(outputPstFileName))
                                    {
                                        outputPstFileName = strFolderPath1 + Constants.SEPARATORFORWARDSLASH_STR + fileInfoNameWithoutExt + "_" + counter.ToString() + ".pst";
                                        counter++;
                                    }
                                    personalStorage = PersonalStorage.Create(outputPstFileName, FileFormatVersion.Unicode);
                                    folderInfo = personalStorage.RootFolder;
                                    personalStorage.Store.ChangeDisplayName(strDay + "_" + fileInfoNameWithoutExt);
                                }
                                else
                                {
                                    // Walks or builds the PST folder chain. "a/b/x.pst" gets or
                                    // adds "a" under the current folder, then "b", then the last
                                    // segment "x.pst", and folderInfo ends on "x.pst". Existing
                                    // folders are reused, so inputs with the same relative
                                    // directory share them.
                                    string destFolderPath = strSubFolderPath;
                                    string destFolderPathPart = "";
                                    while (true)
                                    {
                                        int folderPathIndex = destFolderPath.IndexOf(Constants.SEPARATORFORWARDSLASH_STR);
                                        if (folderPathIndex != -1)
                                        {
                                            destFolderPathPart = destFolderPath.Substring(0, folderPathIndex);
                                            FolderInfo folderInfoTemp = folderInfo.GetSubFolder(destFolderPathPart);
                                            if (folderInfoTemp == null)
                                            {
                                                folderInfo = folderInfo.AddSubFolder(destFolderPathPart);
                                            }
                                            else
                                            {
                                                folderInfo = folderInfoTemp;
                                            }
                                            destFolderPath = destFolderPath.Remove(0, folderPathIndex + 1);
                                        }
                                        else
                                        {
                                            FolderInfo folderInfoTemp = folderInfo.GetSubFolder(destFolderPath);
                                            if (folderInfoTemp == null)
                                            {
                                                folderInfo = folderInfo.AddSubFolder(destFolderPath);
                                            }
                                            else
                                            {
                                                folderInfo = folderInfoTemp;
                                            }
                                            break;
                                        }

                                    }
                                }
                                // PST targets need no directory on disk, so goto XX1 skips the
                                // directory creation below.
                                goto XX1;
                            }
                            catch (Exception ex)
                            {
                                string exMsg = String.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exMsg + " in VC.Thread03");
                                // A failure to prepare the PST target skips this input's
                                // conversion together with its status, counter and log updates
                                // below.
                                continue;
                            }
                        }

                        if ((iExportType != Constants.IMAP) && (iExportType != Constants.GMAIL) && (iExportType != Constants.OFFICE365) && (iExportType != Constants.YAHOO) && (iExportType != Constants.AOL) && (iExportType != Constants.MBOX))
                        {
                            if (iExportType == Constants.OLM)
                            {
                                try
                                {
                                    string outputOlmFolderPath = "";
                                    // Drops the last four characters, so "Inbox.pst" becomes
                                    // "Inbox". A name shorter than four characters throws, and the
                                    // catch still jumps to XX1 with strFolderPath1 unchanged.
                                    string fileInfoNameWOExt = fileInfo.Name.Remove(fileInfo.Name.Length - 4);
                                    outputOlmFolderPath = strFolderPath1 + "/Local/com.microsoft.__Messages/" + fileInfoNameWOExt;
                                    int count = 1;
                                    string strFolderPath11 = outputOlmFolderPath;
                                    // Adds a counter while the directory exists: "Inbox", then
                                    // "Inbox_1", then "Inbox_2".
                                    while (Directory.Exists(outputOlmFolderPath))
                                    {
                                        outputOlmFolderPath = strFolderPath11 + "_" + count.ToString();
                                        count++;
                                    }
                                    Directory.CreateDirectory(outputOlmFolderPath);
                                    strFolderPath1 = outputOlmFolderPath;
                                    goto XX1;
                                }
                                catch (Exception ex)
                                {
                                    string exMsg = String.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + exMsg + " in VC.Thread04-0");
                                    goto XX1;
                                }
                            }

                            try
                            {
                                string strFolderPath = "";
                                strFolderPath = strFolderPath1 + "/" + fileInfo.Name;
                                int count = 1;
                                string strFolderPath11 = strFolderPath;
                                // Same suffix scheme for other formats: "a.pst" exists, so
                                // "a.pst_1" is tried, then "a.pst_2".
                                while (Directory.Exists(strFolderPath))
                                {
                                    strFolderPath = strFolderPath11 + "_" + count.ToString();
                                    count++;
                                }
                                Directory.CreateDirectory(strFolderPath);
                                strFolderPath1 = strFolderPath;
                            }
                            catch (Exception ex)
                            {
                                string exMsg = String.Format("{0} exception caught", ex);
                                // A creation failure is only logged. The conversion still runs
                                // with strFolderPath1 pointing at the parent.
                                Log.WriteErrorLog(" " + exMsg + " in VC.Thread04");
                            }
                        }
                        XX1:;
                        try
                        {
                            string filepath10 = strOsFile;
                            // The source is closed when this block ends.
                            using PersonalStorage personal1 = PersonalStorage.FromFile(filepath10, false);

                            FolderInfo files_folderInfo = personal1.RootFolder;
                            folderInfo_WriteBkp = folderInfo;
                            iTotMailConverted = 0;
                            iTotContactConverted = 0;
                            iTotCalendarConverted = 0;
                            // Zero count slots are inserted at this input's position before
                            // ReadFolderStructure runs. List.Insert shifts any entries already at
                            // or after that index up by one.
                            TotEmailCountList.Insert(inputOSTFilesListCounter, iTotMailConverted);
                            TotContactCountList.Insert(inputOSTFilesListCounter, iTotContactConverted);
                            TotCalendarCountList.Insert(inputOSTFilesListCounter, iTotCalendarConverted);
                            TotOtherCountList.Insert(inputOSTFilesListCounter, 0);
                            iCurFoldersCountInOST = 0;
                            iTotEmailInSourceFile = 0;
                            iTotContactInSourceFile = 0;
                            iTotCalendarInSourceFile = 0;
                            // ReadFolderStructure receives the source root, the target PST and
                            // folder (null PST outside PST mode), the target path, this input's
                            // selected items, the open source, its position and flag, and the
                            // run-wide mbox writer by ref.
                            ReadFolderStructure(iExportType, files_folderInfo, personalStorage, folderInfo, strFolderPath1, "", "", inputListFinTemp, personal1, inputOSTFilesListCounter, iOstFile, ref storageWriter);
                            try
                            {
                                // For ICS output, the file named by strPrevPath gets
                                // "END:VCALENDAR" appended once the input is done. Clearing it
                                // keeps the next input from appending to the same file again.
                                if (iExportType == Constants.ICS)
                                {
                                    if (strPrevPath.Length > 0 && File.Exists(strPrevPath))
                                    {
                                        File.AppendAllText(strPrevPath, "END:VCALENDAR");
                                    }
                                    strPrevPath = "";
                                }
                            }
                            catch (Exception ex)
                            {
                                string exMsg = String.Format("{0} exception caught", ex);
                                Log.WriteErrorLog(" " + exMsg + " in VC.Thread05");
                            }
                            // Overall progress after this input, for example 33 * 2 = 66 after the
                            // second of three inputs.
                            FileProgress = ProgressValue * iFileCountForDispaly;
                        }
                        catch (Exception ex)
                        {
                            string exMsg = String.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exMsg + " in VC.Thread05001");
                        }
                        // The counter advances even when the conversion threw, because the catch
                        // above only logs.
                        inputOSTFilesListCounter++;
                        if (StopFlag)
                        {
                            ExportedStatusList[iFileCount] = "aborted";
                        }
                        else
                        {
                            ExportedStatusList[iFileCount] = "Complete";
                        }
                        // When no count entry exists at iFileCount, zero placeholders are inserted
                        // and the input is marked "Failed". This lets the summary lines below
                        // index the lists. TotFilesCountList and TotExportedCountList are only
                        // filled here.
                        if (TotEmailCountList.Count < (iFileCount + 1))
                        {
                            TotFilesCountList.Insert(iFileCount, 0);
                            TotExportedCountList.Insert(iFileCount, 0);
                            TotEmailCountList.Insert(iFileCount, 0);
                            TotContactCountList.Insert(iFileCount, 0);
                            TotCalendarCountList.Insert(iFileCount, 0);
                            TotOtherCountList.Insert(iFileCount, 0);
                            ExportedStatusList[iFileCount] = "Failed";
                        }
                        BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                        BeginInvokeOnMainThread(() => { UpdateExportStatus(); });
                        BeginInvokeOnMainThread(() => { UpdateProgressBar(); });
                        // The converted counts come from the lists at iFileCount. The source
                        // totals come from fields reset before ReadFolderStructure.
                        Log.WriteLog("Total Folders Processed :" + iCurFoldersCountInOST.ToString() + "/" + TotFolderCountList[iFileCount].ToString());
                        Log.WriteLog("Total Messages Converted : " + TotEmailCountList[iFileCount].ToString() + "/" + iTotEmailInSourceFile.ToString());
                        Log.WriteLog("Total Contacts Converted : " + TotContactCountList[iFileCount].ToString() + "/" + iTotContactInSourceFile.ToString());
                        Log.WriteLog("Total Calendar entries Converted : " + TotCalendarCountList[iFileCount].ToString() + "/" + iTotCalendarInSourceFile.ToString());
                        Log.WriteLog("\n");
                        // Mail services log the account plus the server folder path; every other
                        // format logs the destination directory.
                        if (iExportType == Constants.GMAIL || iExportType == Constants.OFFICE365 || iExportType == Constants.YAHOO || iExportType == Constants.AOL || iExportType == Constants.IMAP)
                        {
                            Log.WriteLog("Destination Path :" + IMAPEmail + Constants.SEPARATORFORWARDSLASH_STR + strFolderPath1);
                        }
                        else
                        {
                            Log.WriteLog("Destination Path :" + strDestFilePath);
                        }
                        Log.WriteLog("\n");
                        iFileCount++;
                        // The separator line is written between inputs only, not after the last
                        // one.
                        if (iFileCount < inputOSTFilesListCount)
                        {
                            Log.WriteLog("----------------------------------------------");
                        }
                        try
                        {
                            // Releases the per-input mbox stream and writer. The run-wide
                            // storageWriter stays open for the remaining inputs.
                            if (sourceStreamM1 != null)
                            {
                                sourceStreamM1.Close();
                                sourceStreamM1 = null;
                            }
                            if (storageWriter1 != null)
                            {
                                storageWriter1.Dispose();
                                storageWriter1 = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            string exMsg = String.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exMsg + " in VC.Thread06");
                            if (storageWriter1 != null)
                            {
                                storageWriter1.Dispose();
                            }
                        }
                    }
                    // The emlFilePath temporary file is removed once, after all inputs.
                    if (File.Exists(emlFilePath))
                    {
                        File.Delete(emlFilePath);
                    }
                    // Disconnect(true) logs out of the MailKit session before the client is
                    // disposed. The field is then nulled.
                    if (imapClientMK != null)
                    {
                        try
                        {
                            imapClientMK.Disconnect(true);
                            imapClientMK.Dispose();
                            imapClientMK = null;
                        }
                        catch (Exception ex)
                        {
                            string exMsg = String.Format("{0} exception caught", ex);
                            Log.WriteErrorLog(" " + exMsg + " in VC.Thread0601");
                        }
                    }
                    // Finishes OLM output in three steps: ContactsNew.xml is moved over
                    // Contacts.xml, the tree is packed into a timestamped .olm, and the Local tree
                    // is deleted. Each step has its own empty catch, so a failure is silent and
                    // does not stop the next step.
                    if (iExportType == Constants.OLM)
                    {
                        try
                        {
                            string contactFilesPathSrc = strDestFilePath + "/Local/Address Book/ContactsNew.xml";
                            string contactFilesPathDes = strDestFilePath + "/Local/Address Book/Contacts.xml";
                            FMove(contactFilesPathSrc, contactFilesPathDes);
                        }
                        catch { };
                        try
                        {
                            // "hh" is the 12-hour clock, and the minutes complete the archive
                            // name's timestamp.
                            string lastDT = DateTime.Now.ToString("dd-MM-yyyy hh-mm");
                            string tempOLMName = "Outlook for Mac Archive_" + lastDT + ".olm";
                            string tempOLMPath = strDestFilePath + Constants.SEPARATORFORWARDSLASH_STR + tempOLMName;
                            // CreateOLMFile receives the destination directory as its source and
                            // an archive path inside that same directory.
                            CreateOLMFile(strDestFilePath, tempOLMPath);
                        }
                        catch { };

                        try
                        {
                            Directory.Delete(strDestFilePath + Constants.SEPARATORFORWARDSLASH_STR + "Local", true);
                        }
                        catch { };

                    }
                    // Releases the run-wide mbox stream and writer after every input has used
                    // them.
                    try
                    {
                        if (sourceStreamM != null)
                        {
                            sourceStreamM.Close();
                            sourceStreamM = null;
                        }
                        if (storageWriter != null)
                        {
                            storageWriter.Dispose();
                            storageWriter = null;
                        }


                    }
                    catch (Exception ex)
                    {
                        string exMsg = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + exMsg + " in VC.Thread07");
                        if (storageWriter != null)
                        {
                            storageWriter.Dispose();
                        }
                    }
                    // Disposes the Aspose client for every mail service export type.
                    if ((iExportType == Constants.IMAP) || (iExportType == Constants.GMAIL) || (iExportType == Constants.OFFICE365) || (iExportType == Constants.YAHOO) || (iExportType == Constants.AOL))
                    {
                        imapClient.Dispose();
                    }
                    // personalStorage holds the single run PST, or in per-input mode the last PST
                    // created.
                    if (personalStorage != null)
                    {
                        personalStorage.Dispose();
                    }
                    // Completion is queued before the final log lines, so the UI may update while
                    // they are still being written.
                    BeginInvokeOnMainThread(() => { OnExportComplete(); });
                    if (StopFlag)
                    {
                        Log.WriteLog("Conversion aborted.");
                    }
                    else
                    {
                        Log.WriteLog("Conversion completed successfully");
                    }
                    Log.WriteLog("----------------------------------------------");
                    string tempPath = Path.GetTempPath();
                    // Adds a trailing slash to the temp path when it lacks one, before
                    // "PDS_WizardTemp" is appended.
                    if (tempPath.Substring(tempPath.Length - 1, 1) != Constants.SEPARATORFORWARDSLASH_STR)
                    {
                        tempPath = tempPath + Constants.SEPARATORFORWARDSLASH_STR;
                    }
                    try
                    {
                        tempPath = tempPath + "PDS_WizardTemp";

                        if (Directory.Exists(tempPath))
                        {
                            // Deletes every file under PDS_WizardTemp, including those in
                            // subdirectories. The directories themselves are kept.
                            foreach (string file in Directory.EnumerateFiles(tempPath, "*.*", SearchOption.AllDirectories))
                            {
                                File.Delete(file);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string exMsg = String.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + exMsg + " in VC.Thread08");
                    }
                }
                catch (Exception ex)
                {
                    // A failure anywhere in the export body, after the header and initialisation,
                    // ends the run through OnExportCompleteInCaseOfError.
                    BeginInvokeOnMainThread(() => { OnExportCompleteInCaseOfError(); });
                    string exMsg = String.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + exMsg + " in VC.Thread09");
                }
            }
            catch (Exception ex)
            {
                // Covers failures in GetExportTypeString, ThreadInitializaion or logging outside
                // the export body.
                BeginInvokeOnMainThread(() => { HideFirstProgressBar(); });
                BeginInvokeOnMainThread(() => { OnExportComplete(); });
                string exMsg = String.Format("{0} exception caught", ex);
                Log.WriteErrorLog(" " + exMsg + " in VC.Thread10");
            }
        }
    }
}
