/*
 * Runs a background export that signs in once, then opens each selected source storage file with
 * PersonalStorage and passes its folder tree to ReadFolderStructureEWS, while keeping a status and
 * converted counts per file in shared lists and queuing UI updates onto the main thread. The
 * worker takes its settings from fields such as iExportType, inputOSTFilesList, inputListFin,
 * bDefaultFolder and StopFlag, and carries on only for the OFFICE365 type or type 11.
 * GetCSVStringFromEmail and GetSavingName turn one message into a CSV row or a file name. A config
 * file of separately encrypted lines holds the product type, which sets the title, the ActLic
 * button and the export choices.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using System.IO;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Storage.Mbox;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Microsoft.Graph;
using Aspose.Email.Clients;
using NReco.PdfGenerator;
using NReco.Csv;

using MailKit.Net.Imap;
using MailKit.Security;
using MailKit.Search;
using MailKit;
using MimeKit;
using MimeKit.Utils;

using Microsoft.Graph.Models;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Worker body for a BackgroundWorker, so it runs off the main thread and sends every
        /// AppKit call through BeginInvokeOnMainThread. It logs a start banner, logs in once for
        /// the whole run, then exports the files of inputOSTFilesList in order and checks StopFlag
        /// between them. An exception inside one file's export is logged and the loop moves on to
        /// the next file. An exception outside the loop ends the run through
        /// OnExportCompleteInCaseOfError or OnExportComplete. Each error is logged with its own
        /// VC.Thread tag.
        /// </summary>
        private void bkThreadTab4Next_DoWorkEWS(object sender, DoWorkEventArgs eArgs)
        {
            // The banner has its own try, so a logging failure is recorded and the export still
            // goes ahead.
            try
            {
                Log.WriteLog("\n\n");
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("Start Date & Time : " + DateTime.Now.ToString());
                Log.WriteLog("----------------------------------------------");
                Log.WriteLog("\n");
            }
            catch (Exception ex)
            {
                string strHresult = string.Format("{0} exception caught", ex);

                Log.WriteErrorLog(" " + strHresult + " in VC.Thread01");
            }
            try
            {
                string sFilterType = GetExportTypeString(iExportType);
                Log.WriteLog("Saving Type : " + sFilterType);
                Log.WriteLog("\n");
                ThreadInitializaion();

                try
                {
                    int iFileIndex = 0;
                    PersonalStorage pst = null;
                    // Gives each file an equal share of 100 by integer division: 4 files give 25
                    // each, and 3 files give 33, so the shares add up to 99. An empty list makes
                    // this division throw, and the catch near the end then calls
                    // OnExportCompleteInCaseOfError.
                    ProgressValue = 100 / inputOSTFilesList.Count;
                    // Total1 is used only to decide whether a separator line follows a file's log
                    // block.
                    int Total1 = inputOSTFilesList.Count;
                    FolderInfo parentFolder = null;
                    FolderInfo folderInfo_WriteBkp = null;
                    iIMAPFolderCount = 1;
                    DateTime dateTime = DateTime.Now;
                    // Every format the current date and time can produce, with "/" replaced by "-"
                    // so that the string can form part of a folder name, where "/" would start a
                    // new path level.
                    string[] strDateFormat = dateTime.GetDateTimeFormats().Select(f => f.Replace("/", "-")).ToArray();

                    // Only these two export types reach the login and the file loop. Any other
                    // type takes the else branch, which restores the buttons and returns without
                    // exporting.
                    if ((iExportType == Constants.OFFICE365) || (iExportType == 11))
                    {
                        if (inputOSTFilesList.Count > 0)
                        {
                            Task<int> TaskResult = null;

                            try
                            {
                                // The flag is cleared before the login starts, so the wait loop
                                // below waits for this run's login and not for a value left over
                                // from an earlier run.
                                Constants.iAsyncThreadRet = 0;
                                TaskResult = Task.Run(() => Tab2EWS_LoginO());
                                // Polls in 100 ms steps until Constants.iAsyncThreadRet is no
                                // longer 0. This thread stays blocked for as long as the flag
                                // stays 0.
                                while (Constants.iAsyncThreadRet == 0)
                                {
                                    System.Threading.Thread.Sleep(100);
                                }
                                // Brings the window to the front again once the login has reported
                                // back, whether it succeeded or not.
                                BeginInvokeOnMainThread(() =>
                                {
                                    BringWindowFront();
                                });
                                // Result blocks until the task has finished. A return value of 1
                                // goes down the failure path: an alert, then the progress bar
                                // hidden, the X and back buttons restored and a back navigation,
                                // queued in that order. The method then returns.
                                if (TaskResult.Result == 1) // Failur
                                {
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        IMAPAlert();
                                    });
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        HideFirstProgressBar();
                                    });
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        ShowXButton();
                                    });
                                    BeginInvokeOnMainThread(() =>
                                    {
                                        EnableTab4BackButton();
                                    });

                                    BeginInvokeOnMainThread(() =>
                                    {
                                        BackButtonClick(null);
                                    });
                                    return;
                                }
                                else
                                {
                                    // A login that did not report failure but left no access token
                                    // is handled exactly like a failed login.
                                    if (Constants.resultTar.AccessToken != null)
                                    {
                                        // The Graph object is built only when a token exists,
                                        // before any file is read.
                                        CreateMSGraphObjTar();
                                    }
                                    else
                                    {
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            IMAPAlert();
                                        });
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            HideFirstProgressBar();
                                        });
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            ShowXButton();
                                        });
                                        BeginInvokeOnMainThread(() =>
                                        {
                                            EnableTab4BackButton();
                                        });

                                        BeginInvokeOnMainThread(() =>
                                        {
                                            BackButtonClick(null);
                                        });
                                        return;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception anywhere in the login path also ends the run
                                // through the same UI steps as a failed login.
                                string strHresult = string.Format("{0} exception caught", ex);

                                Log.WriteErrorLog(" " + strHresult + " in VC.Thread0201");

                                BeginInvokeOnMainThread(() =>
                                {
                                    IMAPAlert();
                                });
                                BeginInvokeOnMainThread(() =>
                                {
                                    HideFirstProgressBar();
                                });
                                BeginInvokeOnMainThread(() =>
                                {
                                    ShowXButton();
                                });
                                BeginInvokeOnMainThread(() =>
                                {
                                    EnableTab4BackButton();
                                });

                                BeginInvokeOnMainThread(() =>
                                {
                                    BackButtonClick(null);
                                });
                                return;
                            }

                        }
                    }
                    else
                    {
                        // Unsupported export types end here, with the wizard sent back a step and
                        // nothing exported.
                        BeginInvokeOnMainThread(() =>
                        {
                            HideFirstProgressBar();
                        });
                        BeginInvokeOnMainThread(() =>
                        {
                            ShowXButton();
                        });
                        BeginInvokeOnMainThread(() =>
                        {
                            EnableTab4BackButton();
                        });

                        BeginInvokeOnMainThread(() =>
                        {
                            BackButtonClick(null);
                        });
                        return;
                    }

                    string strDestFilePathCur;
                    // Keeps the starting destination so that each file begins again from it,
                    // because strDestFilePath is reset on every pass of the loop.
                    strDestFilePathCur = strDestFilePath;
                    string strRootImap = string.Empty;
                    string parentFolderPath = string.Empty;

                    // Without the default-folder option, all files go under one new root folder
                    // named "TalsaTix_" plus the date/time string.
                    if (bDefaultFolder == false)
                    {
                        string strFolderName;
                        strFolderName = strDateFormat[15];
                        strRootImap = "TalsaTix_" + strFolderName;
                        // Without the default-folder option, the root folder is created once here
                        // and again for each file below, under the same name.
                        parentFolderPath = CreateFolderOut(strRootImap);
                    }
                    List<string> strAttachmentsList = new List<string>();
                    // Each entry begins with a single digit for the file type, followed by the
                    // path. The index of the entry in this list is the key used to look up
                    // inputListFin, inputListFinRoot and TotFolderCountList.
                    foreach (string strFileFullPath in inputOSTFilesList)
                    {
                        // Checked before each file starts, so a stop request lets the current file
                        // run to its end and then skips the rest.
                        if (StopFlag)
                        {
                            break;
                        }

                        MboxrdStorageWriter mboxStorageWriter = null;
                        System.IO.FileStream destinationFile = null;

                        // For example, "1/in/a.pst" gives type 1 and the path "/in/a.pst". An
                        // entry whose first character is not a digit makes int.Parse throw, which
                        // ends the whole run.
                        int iFileType = int.Parse(strFileFullPath.Substring(0, 1));
                        string FileFullPath = strFileFullPath.Remove(0, 1);
                        strDestFilePath = strDestFilePathCur;
                        parentFolder = folderInfo_WriteBkp;
                        iFileCountForDispaly++;
                        strAttachmentsList.Clear();

                        // A status slot for this file is added at iFileCount and rewritten to
                        // aborted, Complete or Failed once the file is done.
                        ExportedStatusList.Insert(iFileCount, "in progress");

                        // A file with no folders gets 0 so that the division below never divides
                        // by zero. Otherwise a 25 share over 5 folders gives 5 per folder.
                        if (TotFolderCountList[iFileIndex] == 0)
                        {
                            IntermediateProgressValue = 0;
                        }
                        else
                        {
                            IntermediateProgressValue = ProgressValue / TotFolderCountList[iFileIndex];
                        }

                        // Builds the "done/total" counter shown in the UI, for example "2/5" for
                        // the second of five files.
                        Tab4FilesCountStatusUpdateStr = iFileCountForDispaly.ToString();
                        Tab4FilesCountStatusUpdateStr += "/";
                        Tab4FilesCountStatusUpdateStr += this.inputOSTFilesList.Count.ToString();

                        Tab4FileStatusUpdateStr = FileFullPath;

                        BeginInvokeOnMainThread(() => { Tab4FileStatusUpdate(); });

                        // Each entry has the form "fileIndex:folderPath". Entries whose number
                        // matches the current file add their folder path to strAttachmentsList, so
                        // "0:Inbox" is kept only for the first file. An entry without a colon
                        // leaves the number empty, int.Parse throws, and the run ends in the catch
                        // near the end.
                        foreach (string strFolderPath in inputListFin)
                        {
                            var index = strFolderPath.IndexOf(":", StringComparison.CurrentCultureIgnoreCase);
                            string iFNumIndex = "";
                            if (index != -1)
                            {
                                iFNumIndex = strFolderPath.Substring(0, index);
                            }
                            if (int.Parse(iFNumIndex) == iFileIndex)
                            {
                                // Removes the "N:" prefix, including the colon, so that only the
                                // folder path is stored.
                                strAttachmentsList.Add(strFolderPath.Remove(0, index + 1));
                            }
                        }
                        FileInfo file = new FileInfo(FileFullPath);
                        string fName;
                        fName = file.Name;
                        string strExt;
                        strExt = file.Extension;
                        // Removes the extension from the file name, so "a.pst" becomes "a". In the
                        // branch for types other than 1 this becomes the subfolder name.
                        string emlName = fName.Remove(fName.Length - strExt.Length, strExt.Length);

                        ExchangeFolderInfo exchangeFolderInformation = new ExchangeFolderInfo();
                        string strFolderName;
                        strFolderName = strDateFormat[15];// for name + time;
                        string strTargetLocation = string.Empty;
                        string strSubFolderName;
                        strSubFolderName = "";

                        // strDestFilePathBkp1 is used only in the "Destination Path" log line for
                        // this file.
                        string strDestFilePathBkp1;
                        strDestFilePathBkp1 = strDestFilePath;
                        strTargetLocation = string.Empty;

                        // For type 1, the destination is rebuilt from the file's path relative to
                        // its chosen root. Other types use the file name without its extension.
                        if (iFileType == 1)
                        {
                            if ((iExportType == 11) || (iExportType == Constants.OFFICE365))
                            {
                                string strFolderRoot = inputListFinRoot[iFileIndex];
                                // If the root occurs in the path, the root and the one character
                                // after it (the separator) are removed. With root "/in" and path
                                // "/in/sub/a.pst" this leaves "sub/a.pst". If the root does not
                                // occur, strFolderRoot stays the root itself.
                                int index = FileFullPath.IndexOf(strFolderRoot, StringComparison.CurrentCultureIgnoreCase);
                                if (index != -1)
                                {
                                    strFolderRoot = FileFullPath.Remove(index, strFolderRoot.Length + 1);
                                }
                                if (strFolderRoot.Length > 0)
                                {
                                    strDestFilePathBkp1 = strRootImap + "/" + strFolderRoot;
                                }
                                else
                                {
                                    strDestFilePathBkp1 = strRootImap;
                                }
                                try
                                {
                                    // With the default-folder option, the folder is named after
                                    // the relative path rather than the common root. A failure is
                                    // only logged, and parentFolderPath keeps its previous value.
                                    if (bDefaultFolder == false)
                                    {
                                        parentFolderPath = CreateFolderOut(strRootImap);
                                    }
                                    else
                                    {
                                        parentFolderPath = CreateFolderOut(strFolderRoot);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string strHresult = string.Format("{0} exception caught", ex);

                                    Log.WriteErrorLog(" " + strHresult + " in VC.Thread020401");
                                }
                            }
                        }
                        else
                        {
                            if ((iExportType == 11) || (iExportType == Constants.OFFICE365))
                            {
                                // Types other than 1 place each file in a folder named after the
                                // file, or in the root when that name is empty.
                                strSubFolderName = emlName;
                                strTargetLocation = strDateFormat[15];// for name + time;
                                if (strSubFolderName.Length > 0)
                                {
                                    strDestFilePathBkp1 = strRootImap + "/" + strSubFolderName;
                                }
                                else
                                {
                                    strDestFilePathBkp1 = strRootImap;
                                }
                                try
                                {
                                    if (bDefaultFolder == false)
                                    {
                                        parentFolderPath = CreateFolderOut(strRootImap);
                                    }
                                    else
                                    {
                                        parentFolderPath = CreateFolderOut(strSubFolderName);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string strHresult = string.Format("{0} exception caught", ex);

                                    Log.WriteErrorLog(" " + strHresult + " in VC.Thread020401");
                                }
                            }
                        }
                        try
                        {
                            // Opens the source file read-only (second argument false), and
                            // closes it when this block ends. The converted counters and
                            // per-file count lists are reset before the folder walk fills them.
                            using PersonalStorage pst_OST_PST_FromEml = PersonalStorage.FromFile(FileFullPath, false);
                            // The folder walk starts at the root folder of the source file.
                            FolderInfo folderInfoChild = pst_OST_PST_FromEml.RootFolder;
                            this.folderInfo_WriteBkp = parentFolder;

                            iTotMailConverted = 0;
                            iTotContactConverted = 0;
                            iTotCalendarConverted = 0;

                            // Adds a zeroed slot for this file to each count list, ready for the
                            // walk to fill. If FromFile throws, these inserts are skipped, and the
                            // check further down detects that.
                            TotEmailCountList.Insert(iFileIndex, iTotMailConverted);
                            TotContactCountList.Insert(iFileIndex, iTotContactConverted);
                            TotCalendarCountList.Insert(iFileIndex, iTotCalendarConverted);
                            TotOtherCountList.Insert(iFileIndex, 0);

                            // Per-file totals are reset here. ReadFolderStructureEWS updates them
                            // as it walks, and the log lines after the file print them as
                            // converted/total.
                            iCurFoldersCountInOST = 0;

                            iTotEmailInSourceFile = 0;
                            iTotContactInSourceFile = 0;
                            iTotCalendarInSourceFile = 0;

                            // EWS
                            ReadFolderStructureEWS(iExportType,
                                            folderInfoChild,
                                            pst,
                                            parentFolder,
                                            strRootImap,
                                            string.Empty,
                                            string.Empty,
                                            strAttachmentsList,
                                            pst_OST_PST_FromEml,
                                            iFileIndex,
                                            iFileType,
                                            parentFolderPath);

                            try
                            {

                                // The calendar file last written, named by strPrevPath, is given
                                // the END:VCALENDAR line that closes an iCalendar object, and then
                                // strPrevPath is cleared. Nothing is appended when the path is
                                // empty or the file no longer exists.
                                if (iExportType == Constants.ICS)
                                {
                                    if (this.strPrevPath.Length > 0)
                                    {
                                        if (System.IO.File.Exists(this.strPrevPath))
                                        {
                                            string str = "END:VCALENDAR";
                                            System.IO.File.AppendAllText(this.strPrevPath, str);
                                        }
                                    }
                                    this.strPrevPath = "";
                                }
                            }
                            catch (Exception ex)
                            {
                                string strHresult = string.Format("{0} exception caught", ex);

                                Log.WriteErrorLog(" " + strHresult + " in VC.Thread05");
                            }

                            // Overall progress is this file's share times the number of files
                            // started, so the second of four files gives 50.
                            FileProgress = ProgressValue * (iFileCountForDispaly);
                        }
                        catch (Exception ex)
                        {
                            string strHresult = string.Format("{0} exception caught", ex);

                            Log.WriteErrorLog(" " + strHresult + " in VC.Thread05001");

                        }

                        // The file index moves forward even after a failed file, so the lists
                        // keyed by it stay in step with the input list.
                        iFileIndex++;
                        if (StopFlag == true)
                        {
                            ExportedStatusList[iFileCount] = "aborted";
                        }
                        else
                        {
                            this.ExportedStatusList[iFileCount] = "Complete";
                        }

                        // When this file's entry never reached TotEmailCountList, zeros are
                        // inserted into every per-file list so that the indexed log lines below
                        // still find values, and the status is changed to Failed.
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

                        // The three UI refreshes are queued in order after the per-file lists have
                        // been updated, so they read this file's final values.
                        BeginInvokeOnMainThread(() =>
                        {
                            HideFirstProgressBar();
                        });
                        BeginInvokeOnMainThread(() =>
                        {
                            UpdateExportStatus();
                        });
                        BeginInvokeOnMainThread(() =>
                        {
                            UpdateProgressBar();
                        });

                        // The totals are read at iFileCount before it is incremented a few lines
                        // below, so they belong to the file just finished.
                        Log.WriteLog("Total Folders Processed :" + iCurFoldersCountInOST.ToString() + "/" + TotFolderCountList[iFileCount].ToString());

                        Log.WriteLog("Total Messages Converted : " + TotEmailCountList[iFileCount].ToString() + "/" + iTotEmailInSourceFile.ToString());
                        Log.WriteLog("Total Contacts Converted : " + TotContactCountList[iFileCount].ToString() + "/" + iTotContactInSourceFile.ToString());
                        Log.WriteLog("Total Calendar entries Converted : " + TotCalendarCountList[iFileCount].ToString() + "/" + iTotCalendarInSourceFile.ToString());

                        Log.WriteLog("\n");

                        // Types that write to a mailbox log the account and folder path. Any other
                        // type logs the file destination.
                        if ((iExportType == Constants.GMAIL) || (iExportType == 11)
                            || (iExportType == Constants.YAHOO) || (iExportType == Constants.OFFICE365)
                            || (iExportType == Constants.IMAP))
                        {
                            Log.WriteLog("Destination Path :" + IMAPEmail + "/" + strDestFilePathBkp1);
                        }
                        else
                        {
                            Log.WriteLog("Destination Path :" + strDestFilePath);
                        }
                        Log.WriteLog("\n");//extra line to sepearte
                        // The separator is written only between files, not after the last one.
                        iFileCount++;
                        if (iFileCount < Total1)
                        {
                            Log.WriteLog("----------------------------------------------");
                        }
                        try
                        {
                            if (destinationFile != null)
                            {
                                destinationFile.Close();
                                destinationFile = null;
                            }
                            if (mboxStorageWriter != null)
                            {
                                mboxStorageWriter.Dispose();
                                mboxStorageWriter = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            string strHresult = string.Format("{0} exception caught", ex);

                            Log.WriteErrorLog(" " + strHresult + " in VC.Thread06");
                            if (mboxStorageWriter != null)
                                mboxStorageWriter.Dispose();
                        }

                    }
                    // The temporary message file at emlFilePath is removed once, after all files
                    // have been processed.
                    if (System.IO.File.Exists(emlFilePath))
                    {
                        System.IO.File.Delete(emlFilePath);
                    }
                    if (imapClientMK != null)
                    {
                        try
                        {
                            // Disconnect(true) logs out of the IMAP server before closing. An
                            // error here is logged and does not stop the completion steps that
                            // follow.
                            imapClientMK.Disconnect(true);
                            imapClientMK.Dispose();
                            imapClientMK = null;
                        }
                        catch (Exception ex)
                        {
                            string strHresult = string.Format("{0} exception caught", ex);

                            Log.WriteErrorLog(" " + strHresult + " in VC.Thread0601");
                        }
                    }
                    if (pst != null)
                    {
                        pst.Dispose();
                    }

                    // Completion is queued to the UI before the closing log lines are written.
                    BeginInvokeOnMainThread(() =>
                    {
                        OnExportComplete();
                    });

                    if (StopFlag)
                    {
                        Log.WriteLog("Conversion aborted.");
                    }
                    else
                    {
                        Log.WriteLog("Conversion completed successfully");
                    }

                    Log.WriteLog("----------------------------------------------");

                    //Delete all temp files
                    string strPath = System.IO.Path.GetTempPath();
                    // Adds a trailing "/" if the temp path lacks one, so that appending the folder
                    // name below gives a proper child path.
                    if (strPath.Substring(strPath.Length - 1, 1) != "/")
                    {
                        strPath += "/";
                    }
                    try
                    {
                        strPath += "PDS_WizardTemp";
                        if (System.IO.Directory.Exists(strPath))
                        {
                            // Deletes every file under PDS_WizardTemp, including those in
                            // subfolders, and leaves the folders in place. If the folder does not
                            // exist, nothing happens. A delete error stops the rest of the cleanup
                            // and is logged.
                            foreach (string file in
                                System.IO.Directory.EnumerateFiles(strPath, "*.*",
                                    System.IO.SearchOption.AllDirectories))
                            {
                                System.IO.File.Delete(file);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string strHresult = string.Format("{0} exception caught", ex);

                        Log.WriteErrorLog(" " + strHresult + " in VC.Thread08");
                    }
                }
                catch (Exception ex)
                {
                    // Reached for errors outside the per-file handlers, such as an empty input
                    // list. The UI is told the run ended in error.
                    BeginInvokeOnMainThread(() =>
                    {
                        this.OnExportCompleteInCaseOfError();
                    });

                    string strHresult = string.Format("{0} exception caught", ex);

                    Log.WriteErrorLog(" " + strHresult + " in VC.Thread09");
                }
            }
            catch (Exception ex)
            {
                // Outermost handler: it hides the progress bar and runs the normal completion, so
                // the UI is never left waiting.
                BeginInvokeOnMainThread(() =>
                {
                    this.HideFirstProgressBar();
                });
                BeginInvokeOnMainThread(() =>
                {
                    this.OnExportComplete();
                });
                string strHresult = string.Format("{0} exception caught", ex);

                Log.WriteErrorLog(" " + strHresult + " in VC.Thread10");
            }
        }

        /// <summary>
        /// Shows a blocking critical alert reporting that folder creation failed. RunModal is an
        /// AppKit call, so this method must be called on the main thread.
        /// </summary>
        public void CreatFolderFailedAlert()
        {
            NSAlert alert = new NSAlert();
            {
                alert.AlertStyle = NSAlertStyle.Critical;
                alert.InformativeText = "Create folder failed. Error code: ErrorFolderNotFound";
                alert.MessageText = "Failed";
                alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
            }
            ;

            alert.RunModal();
        }

        /// <summary>
        /// Writes one CSV record for a message to the shared csvWriter. The columns are date,
        /// subject, three body columns, sender, To, Cc, the list of attachment names and, only when
        /// there is at least one attachment, the folder path. Each field has its own try, and a
        /// failed field writes " " so the later columns stay in place. Attachments are saved into
        /// strFolderPath as a side effect. The return value is always the empty string.
        /// </summary>
        public string GetCSVStringFromEmail(MapiMessage mapiMessageObj, MailMessage mailMessageObj, string strFolderPath)
        {
            string strTmpXLfromString = string.Empty;

            try
            {
                //Date
                try
                {
                    // The delivery time is written with DateTime.ToString, so its format depends
                    // on the current culture.
                    DateTime dt = mapiMessageObj.DeliveryTime;
                    csvWriter.WriteField(dt.ToString());

                }
                catch
                {
                    csvWriter.WriteField(" ");
                }
                //Subject
                try
                {
                    csvWriter.WriteField(mapiMessageObj.Subject);
                }
                catch
                {
                    csvWriter.WriteField(" ");
                }
                //Body
                try
                {
                    // Long bodies are split into pieces of 31000 characters, each below the 32767
                    // characters an Excel cell can hold, across at most three cells. A body of
                    // 70000 characters gives 31000, 31000 and 8000. A body of 100000 gives three
                    // cells of 31000, and the last 7000 characters are not written. A body of
                    // exactly 31000 goes to the else branch as one cell.
                    string strDecodedMesssage = mapiMessageObj.Body;
                    string str = strDecodedMesssage;
                    int iLen = strDecodedMesssage.Length;
                    int iCellCount = 0;
                    if (iLen > 31000)
                    {
                        while (iLen > 31000)
                        {
                            // Stops after three full pieces. A fourth pass breaks out, and the
                            // rest of the body is not written.
                            if (iCellCount > 2)
                                break;
                            string substr = str.Substring(0, 31000);

                            csvWriter.WriteField(substr);
                            iCellCount++;
                            str = strDecodedMesssage.Remove(0, 31000);
                            iLen = str.Length;
                            strDecodedMesssage = str;
                        }
                        strDecodedMesssage = str;
                        // The remaining tail is written only if fewer than three cells are used.
                        // For 31001 characters the tail of 1 character becomes the second cell.
                        if (iCellCount < 3)
                        {
                            csvWriter.WriteField(strDecodedMesssage);
                            iCellCount++;
                        }
                    }
                    else
                    {
                        csvWriter.WriteField(strDecodedMesssage);
                        iCellCount++;
                    }
                    // Pads the body to exactly three columns: one used cell gets two blanks, two
                    // used cells get one blank.
                    if (iCellCount == 1)
                    {
                        csvWriter.WriteField(" ");
                        csvWriter.WriteField(" ");
                    }
                    if (iCellCount == 2)
                    {
                        csvWriter.WriteField(" ");
                    }
                }
                catch
                {
                    // A body that cannot be read still takes its three columns.
                    csvWriter.WriteField(" ");
                    csvWriter.WriteField(" ");
                    csvWriter.WriteField(" ");
                }
                //From
                try
                {
                    // Double quotes are removed and commas become semicolons inside the value. A
                    // null address makes Replace throw, and the catch writes a blank instead.
                    string strDMapi = mapiMessageObj.SenderEmailAddress;
                    strDMapi = strDMapi.Replace('"' + "", "");
                    strDMapi = strDMapi.Replace(",", ";");
                    csvWriter.WriteField(strDMapi);
                }
                catch
                {
                    csvWriter.WriteField(" ");
                }
                //To
                try
                {
                    string strDMapi = mapiMessageObj.DisplayTo;
                    strDMapi = strDMapi.Replace('"' + "", "");
                    strDMapi = strDMapi.Replace(",", ";");
                    csvWriter.WriteField(strDMapi);
                }
                catch
                {
                    csvWriter.WriteField(" ");
                }
                //Cc
                try
                {
                    string strDMapi = mapiMessageObj.DisplayCc;
                    strDMapi = strDMapi.Replace('"' + "", "");
                    strDMapi = strDMapi.Replace(",", ";");
                    csvWriter.WriteField(strDMapi);
                }
                catch
                {
                    csvWriter.WriteField(" ");
                }

                //Attachment Name
                string strAttachmentName;
                strAttachmentName = string.Empty;
                try
                {
                    // The name is taken from LongFileName, then DisplayName, then FileName,
                    // whichever is first non-null. An attachment with no name is neither listed
                    // nor saved.
                    foreach (MapiAttachment messageAttachment in mapiMessageObj.Attachments)
                    {
                        string strAttachmentNameCur = string.Empty;
                        if (messageAttachment.LongFileName != null)
                        {
                            strAttachmentNameCur = messageAttachment.LongFileName;
                        }
                        else if (messageAttachment.DisplayName != null)
                        {
                            strAttachmentNameCur = messageAttachment.DisplayName;
                        }
                        else if (messageAttachment.FileName != null)
                        {
                            strAttachmentNameCur = messageAttachment.FileName;
                        }

                        if (strAttachmentNameCur.Length > 0)
                        {
                            // The listed name is the raw one followed by "; ", so "a:b.txt" is
                            // listed as "a:b.txt; " but saved as "a_b.txt".
                            strAttachmentName += strAttachmentNameCur;
                            strAttachmentName += "; ";
                            // Trims the name and replaces characters that are not valid in file
                            // names, or that would form a path, with "_" before saving.
                            strAttachmentNameCur = strAttachmentNameCur.Trim();

                            strAttachmentNameCur = strAttachmentNameCur.Replace(':', '_');
                            strAttachmentNameCur = strAttachmentNameCur.Replace('*', '_');
                            strAttachmentNameCur = strAttachmentNameCur.Replace('?', '_');
                            strAttachmentNameCur = strAttachmentNameCur.Replace('>', '_');
                            strAttachmentNameCur = strAttachmentNameCur.Replace('<', '_');
                            strAttachmentNameCur = strAttachmentNameCur.Replace('|', '_');
                            strAttachmentNameCur = strAttachmentNameCur.Replace('"', '_');
                            strAttachmentNameCur = strAttachmentNameCur.Replace('\\', '_');
                            strAttachmentNameCur = strAttachmentNameCur.Replace('/', '_');
                            strAttachmentNameCur = strAttachmentNameCur.Replace('\t', '_');
                            strAttachmentNameCur = strAttachmentNameCur.Replace('\n', '_');

                            // Each attachment is saved separately. A failed save is logged, and
                            // the loop goes on to the next attachment.
                            try
                            {
                                string strAttachmentFullPath = strFolderPath + "/" + strAttachmentNameCur;
                                messageAttachment.Save(strAttachmentFullPath);
                            }
                            catch (Exception ex)
                            {
                                string strHresult = string.Format("{0} exception caught", ex);

                                Log.WriteErrorLog(" " + strHresult + " in ThreadRunFunc60 func");
                            }
                        }
                    }
                    // Writes the joined names as one field. If the attachment list itself throws,
                    // a blank is written in its place.
                    csvWriter.WriteField(strAttachmentName);
                }
                catch (Exception ex)
                {
                    csvWriter.WriteField(" ");

                    string strHresult = string.Format("{0} exception caught", ex);

                    Log.WriteErrorLog(" " + strHresult + " in ThreadRunFunc61 func");
                }

                try
                {
                    // The folder-path column is added only when some attachment had a name, so
                    // rows without attachments have one field fewer.
                    if (strAttachmentName.Length > 0)
                    {
                        csvWriter.WriteField(strFolderPath);
                    }
                }
                catch (Exception ex)
                {
                    string strHresult = string.Format("{0} exception caught", ex);

                    Log.WriteErrorLog(" " + strHresult + " in ThreadRunFunc62 func");
                }
            }
            catch (Exception ex)
            {
                string strHresult = string.Format("{0} exception caught", ex);

                Log.WriteErrorLog(" " + strHresult + " in ThreadRunFunc63 func");
            }
            // Ends the row even when an outer exception occurred, so the next message starts on a
            // new record.
            csvWriter.NextRecord();
            return strTmpXLfromString;
        }

        /// <summary>
        /// Builds an export file name from the message's subject, sender and delivery time
        /// according to SelectedNamingCon, which takes values 0 to 9. Any other value returns the
        /// empty string. Parts that cannot be read stay empty, so the separators remain, for
        /// example "_" followed by the date when the subject is missing.
        /// </summary>
        public string GetSavingName(MapiMessage mapiMessage, MailMessage mailMessages, int iFileNo)
        {
            string emlName;
            emlName = string.Empty;
            string strSubject;
            strSubject = string.Empty;
            string strEmailFrom;
            strEmailFrom = string.Empty;
            string strDate;
            string strMonth;
            string strYear;
            string strTimeHH;
            string strTimeMM;
            string strTimeSS;
            strDate = string.Empty;
            strMonth = string.Empty;
            strYear = string.Empty;
            strTimeHH = string.Empty;
            strTimeMM = string.Empty;
            strTimeSS = string.Empty;
            try
            {
                // A null Subject throws on ToString and is logged. The subject then stays empty,
                // and the sender part below is still tried.
                if (mailMessages.Subject.ToString().Length > 0)
                {
                    strSubject = mailMessages.Subject.ToString();
                    strSubject = strSubject.Replace(':', '_');
                    strSubject = strSubject.Replace('*', '_');
                    strSubject = strSubject.Replace('?', '_');
                    strSubject = strSubject.Replace('>', '_');
                    strSubject = strSubject.Replace('<', '_');
                    strSubject = strSubject.Replace('|', '_');
                    strSubject = strSubject.Replace('"', '_');
                    strSubject = strSubject.Replace('\\', '_');
                    strSubject = strSubject.Replace('/', '_');
                    strSubject = strSubject.Replace('\t', '_');
                    strSubject = strSubject.Replace('\n', '_');
                }
            }
            catch (Exception ex)
            {
                string strHresult = string.Format("{0} exception caught", ex);

                Log.WriteErrorLog(" " + strHresult + " in GetSavingName01 func");
            }
            try
            {
                // The sender is taken from MailMessage.From as a string and cleaned of the same
                // characters as the subject.
                if (mailMessages.From.ToString().Length > 0)
                {
                    strEmailFrom = mailMessages.From.ToString();
                    strEmailFrom = strEmailFrom.Replace(':', '_');
                    strEmailFrom = strEmailFrom.Replace('*', '_');
                    strEmailFrom = strEmailFrom.Replace('?', '_');
                    strEmailFrom = strEmailFrom.Replace('>', '_');
                    strEmailFrom = strEmailFrom.Replace('<', '_');
                    strEmailFrom = strEmailFrom.Replace('|', '_');
                    strEmailFrom = strEmailFrom.Replace('"', '_');
                    strEmailFrom = strEmailFrom.Replace('\\', '_');
                    strEmailFrom = strEmailFrom.Replace('/', '_');
                    strEmailFrom = strEmailFrom.Replace('\t', '_');
                    strEmailFrom = strEmailFrom.Replace('\n', '_');
                }
            }
            catch (Exception ex)
            {
                string strHresult = string.Format("{0} exception caught", ex);

                Log.WriteErrorLog(" " + strHresult + " in GetSavingName02 func");
            }
            // Pads each delivery-time part to a fixed width: day 5 becomes "05", hour 9 becomes
            // "09", and year 987 becomes "0987".
            try
            {
                //Date
                strDate = mapiMessage.DeliveryTime.Day.ToString();
                if (strDate.Length == 1)
                {
                    strDate = strDate.Insert(0, "0");
                }

                //Month
                strMonth = mapiMessage.DeliveryTime.Month.ToString();
                if (strMonth.Length == 1)
                {
                    strMonth = strMonth.Insert(0, "0");
                }

                //Year
                strYear = mapiMessage.DeliveryTime.Year.ToString();
                if (strYear.Length == 1)
                {
                    strYear = strYear.Insert(0, "000");
                }
                else if (strYear.Length == 2)
                {
                    strYear = strYear.Insert(0, "00");
                }
                else if (strYear.Length == 3)
                {
                    strYear = strYear.Insert(0, "0");
                }

                //HH
                strTimeHH = mapiMessage.DeliveryTime.Hour.ToString();
                if (strTimeHH.Length == 1)
                {
                    strTimeHH = strTimeHH.Insert(0, "0");
                }
                //MM
                strTimeMM = mapiMessage.DeliveryTime.Minute.ToString();
                if (strTimeMM.Length == 1)
                {
                    strTimeMM = strTimeMM.Insert(0, "0");
                }
                //SS
                strTimeSS = mapiMessage.DeliveryTime.Second.ToString();
                if (strTimeSS.Length == 1)
                {
                    strTimeSS = strTimeSS.Insert(0, "0");
                }
            }
            catch (Exception ex)
            {
                // If the MAPI delivery time cannot be read, the parts are taken from
                // MailMessage.Date without padding, so day 5 stays "5".
                string strHresult = string.Format("{0} exception caught", ex);
                //Date
                strDate = mailMessages.Date.Day.ToString();

                //Month
                strMonth = mailMessages.Date.Month.ToString();

                //Year
                strYear = mailMessages.Date.Year.ToString();

                //HH
                strTimeHH = mailMessages.Date.Hour.ToString();

                //MM
                strTimeMM = mailMessages.Date.Minute.ToString();

                //SS
                strTimeSS = mailMessages.Date.Second.ToString();

                Log.WriteErrorLog(" " + strHresult + " in GetSavingName03 func");
            }
            // Each branch orders the parts differently. Option 4 gives "YYYY-MM-DD
            // HH_MM_SS_sender_subject", option 5 joins hour and minute without a separator (hour
            // 9, minute 7 gives "0907"), and option 9 uses only iFileNo.
            if (SelectedNamingCon == 0)//Subject_DDMMYYY
            {
                emlName = strSubject + "_" + strDate + "-" + strMonth + "-" + strYear;
            }
            else if (SelectedNamingCon == 1)//To_Subject_YYYYMMDD
            {
                emlName = strEmailFrom + "_" + strSubject + "_" + strYear + "-" + strMonth + "-" + strDate;
            }
            else if (SelectedNamingCon == 2)//To_Subject_DDMMYYY
            {
                emlName = strEmailFrom + "_" + strSubject + "_" + strDate + "-" + strMonth + "-" + strYear;
            }
            else if (SelectedNamingCon == 3)//DDMMYYYY_To_Subject
            {
                emlName = strDate + "-" + strMonth + "-" + strYear + "_" + strEmailFrom + "_" + strSubject;
            }
            else if (SelectedNamingCon == 4)//YYYYMMDD HHMMSS_To_Subject
            {
                emlName = strYear + "-" + strMonth + "-" + strDate + " " + strTimeHH +
                                "_" + strTimeMM + "_" + strTimeSS + "_" + strEmailFrom + "_" + strSubject;
            }

            else if (SelectedNamingCon == 5)//YYYYMMDD_HHMM
            {
                emlName = strYear + "-" + strMonth + "-" + strDate + "-" + strTimeHH + strTimeMM;
            }
            else if (SelectedNamingCon == 6)//To_YYYYMMDD_HHMM
            {
                emlName = strEmailFrom + "_" + strYear + "-" + strMonth + "-" + strDate + "-" + strTimeHH + strTimeMM;
            }
            else if (SelectedNamingCon == 7)//MMDDYYYY_Subject_To
            {
                emlName = strMonth + "-" + strDate + "-" + strYear + "_" + strSubject + "_" + strEmailFrom;
            }
            else if (SelectedNamingCon == 8)//YYYYMMDD_To_Subject
            {
                emlName = strYear + "-" + strMonth + "-" + strDate + "_" + strEmailFrom + "_" + strSubject;
            }
            else if (SelectedNamingCon == 9)
            {
                emlName = iFileNo.ToString();
            }

            return emlName;
        }

        /// <summary>
        /// Creates the config directory if needed, then creates the file, or truncates an existing
        /// one through FileMode.Create. It writes a single encrypted header line, so any earlier
        /// entries are lost. Errors are only logged.
        /// </summary>
        public void CreateConfigFile(string strFileName)
        {
            try
            {
                if (!System.IO.Directory.Exists(CONFIGFILEPATH))
                {
                    System.IO.Directory.CreateDirectory(CONFIGFILEPATH);
                }

                System.IO.FileStream fs = new System.IO.FileStream(CONFIGFILEPATH + "/" + "" + strFileName + "", System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);

                // Every line is encrypted separately with SECURITY_KEY, which lets the readers
                // decrypt the file one line at a time.
                string encryptedstring = Security.Encrypt(Constants.PRODUCTNAMEDIR + " config File", Constants.SECURITY_KEY);

                sw.WriteLine(encryptedstring);
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                string strHresult = string.Format("{0} exception caught", ex);

                Log.WriteErrorLog(" " + strHresult + " in CreateConfigFile func");
            }
        }

        /// <summary>
        /// Appends one encrypted line to the file at CONFIGFILENAMEWITHPATH. FileMode.Append
        /// creates the file if it does not exist. Errors are only logged.
        /// </summary>
        public void AddEntryInToConfigFile(string strData)
        {
            try
            {
                System.IO.FileStream fs = new System.IO.FileStream(CONFIGFILENAMEWITHPATH, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);

                string encryptedstring = Security.Encrypt(strData, Constants.SECURITY_KEY);

                sw.WriteLine(encryptedstring);
                sw.Close();
                fs.Close();
            }
            catch (Exception ex)
            {
                string strHresult = string.Format("{0} exception caught", ex);

                Log.WriteErrorLog(" " + strHresult + " in AddEntryInToConfigFile func");
            }
        }

        /// <summary>
        /// Returns the text that follows the key on the first decrypted line containing it. It
        /// returns "1" when the file is missing or reading fails, and "" when no line matches.
        /// Lines are decrypted with SECURITY_KEY, the key CreateConfigFile and
        /// AddEntryInToConfigFile encrypt with.
        /// </summary>
        public string ReadEntryFromConfigFile(string strFileName, string strDataToRead)
        {
            string strRet = "";
            try
            {
                // A missing file returns "1" at once, before any stream is opened.
                if (!System.IO.File.Exists(CONFIGFILEPATH + "/" + "" + strFileName + ""))
                {
                    return "1";
                }

                System.IO.FileStream fs = new System.IO.FileStream(CONFIGFILEPATH + "/" + "" + strFileName + "", System.IO.FileMode.Open, System.IO.FileAccess.Read);
                System.IO.StreamReader sr = new System.IO.StreamReader(fs);

                string strReadStr;
                // Every line is decrypted in turn, and the first line that contains the key ends
                // the search.
                while ((strReadStr = sr.ReadLine()) != null)
                {
                    string ReadconfigLicData;
                    ReadconfigLicData = Security.Decrypt(strReadStr, Constants.SECURITY_KEY);

                    if (ReadconfigLicData.Contains(strDataToRead))
                    {
                        // The cut is made by the key's length from the start of the line, so the
                        // result is the text after the key only when the line begins with it. For
                        // example, "PType:2" with the key "PType:" gives "2".
                        strRet = ReadconfigLicData.Substring(strDataToRead.Length);
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                string strHresult = string.Format("{0} exception caught", ex);

                Log.WriteErrorLog(" " + strHresult + " in RConfig");

                // A read or decrypt failure shows a blocking warning. This must run on the main
                // thread, because NSAlert is an AppKit class.
                NSAlert alert = new NSAlert();
                {
                    alert.AlertStyle = NSAlertStyle.Warning;
                    alert.MessageText = "ErrorCode008: Error in reading product config file. ";
                    alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                }
                ;

                alert.RunModal();
                strRet = "1";
            }
            return strRet;
        }

        /// <summary>
        /// Returns 3 when the config file is missing, 1 or 2 from the first PType line whose value
        /// is "1" or "2", 1 on any exception, and 0 when no line matches. Lines with any other
        /// PType value are skipped, and the scan continues.
        /// </summary>
        public int CheckProductType()
        {
            int iRet = 0;
            try
            {
                if (!System.IO.File.Exists(CONFIGFILENAMEWITHPATH))
                {
                    NSAlert alert = new NSAlert();
                    {
                        alert.AlertStyle = NSAlertStyle.Warning;
                        alert.MessageText = "Product config file is missing. You have to re-activate your product.";
                        alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
                    }
                    ;

                    alert.RunModal();

                    // With no config file, the activation button is shown and enabled so that the
                    // product can be activated again.
                    ActLic.Hidden = false;
                    ActLic.Enabled = true;
                    return 3;
                }

                StreamReader file = new System.IO.StreamReader(new System.IO.FileStream(this.CONFIGFILENAMEWITHPATH, FileMode.Open, FileAccess.Read));
                String line;
                while ((line = file.ReadLine()) != null)
                {
                    string strDec;
                    strDec = Security.Decrypt(line, Constants.SECURITY_KEY);

                    if (strDec.Contains("PType:"))
                    {
                        string strProdType;
                        // Six is the length of "PType:", so "PType:2" gives "2". A line that
                        // contains but does not begin with "PType:" is cut at the wrong place.
                        strProdType = strDec.Substring(6);//PType->6chars

                        if (strProdType == "1")
                        {
                            iRet = 1;
                            break;
                        }
                        else if (strProdType == "2")
                        {
                            iRet = 2;
                            break;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                string strHresult = string.Format("{0} exception caught", ex);

                Log.WriteErrorLog(" " + strHresult + " in CheckProductType func");
                iRet = 1;
            }
            return iRet;
        }

        /// <summary>
        /// Reads the product type from the config file and applies it: the window title, the
        /// ActLic button and, for Standard, the export types it offers. Anything but a genuine
        /// "2" or "3" is the trial, "1".
        /// </summary>
        public void ReadProductType()
        {
            // The button starts hidden and is shown again only by the trial branch below.
            ActLic.Hidden = true;

            strProductType = ReadEntryFromConfigFile(Constants.CONFIGFILE, "PType:");
            // Maps any value but "2" or "3" to the trial, including "1" from a missing or
            // unreadable file and "" when no PType line exists.
            if (strProductType != "2" && strProductType != "3")
                strProductType = "1";
            // The result is also stored in Constants.strProdTypeG for code that reads it from
            // there.
            Constants.strProdTypeG = strProductType;
            if (strProductType == "2")
            {
                ActLic.Enabled = false;
                ActLic.Hidden = true;
                SetWindowTitle(Constants.STANDARD_PRODUCTNAME);

                // Standard offers fewer export types, so these items are removed from the popup by
                // title, and the first remaining item is selected.
                PopupExportType.RemoveItem("Gmail");
                PopupExportType.RemoveItem("Outlook.com");
                PopupExportType.RemoveItem("Yahoo");
                PopupExportType.RemoveItem("PDF");
                PopupExportType.RemoveItem("Thunderbird");
                PopupExportType.RemoveItem("Office 365");
                PopupExportType.RemoveItem("IMAP");
                PopupExportType.RemoveItem("DOC");
                PopupExportType.RemoveItem("TXT");
                PopupExportType.RemoveItem("OLM");

                PopupExportType.SelectItem(0);
            }
            else if (strProductType == "3")
            {
                ActLic.Enabled = false;
                ActLic.Hidden = true;

                SetWindowTitle(Constants.PRO_PRODUCTNAME);
            }
            else
            {
                ActLic.Enabled = true;
                ActLic.Hidden = false;

                SetWindowTitle(Constants.PRODUCTNAMEDEMO);
            }
        }

        /// <summary>
        /// Connects the license and about dialogs to this controller before they open. Other segues
        /// only run the base implementation.
        /// </summary>
        public override void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
        {
            base.PrepareForSegue(segue, sender);

            const string LicenseSegue = "LicModalSegue";
            const string AboutSegue = "AbtModalSegue";

            switch (segue.Identifier)
            {
                case LicenseSegue:
                    ActivateLicDlg licenseDlg = segue.DestinationController as ActivateLicDlg;
                    // When the license dialog raises HideActButton, the product type is read again
                    // so that the title, the button and the export types follow a new activation.
                    licenseDlg.HideActButton += (object s, EventArgs e) =>
                    {
                        ReadProductType();
                    };
                    // Presentor gives each dialog a reference back to this controller.
                    licenseDlg.Presentor = this;
                    break;

                case AboutSegue:
                    AboutUsDlg aboutusDlg = segue.DestinationController as AboutUsDlg;
                    aboutusDlg.Presentor = this;
                    break;

                default:
                    break;
            }
        }
    }
}
