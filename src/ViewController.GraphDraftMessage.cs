/*
 * Converts an Aspose.Email MailMessage into a Microsoft Graph message, creates it in a mail folder
 * through Constants.graphClientTar, and then uploads the message's linked resources to it as
 * separate file attachments; it also looks up a contact folder's id by display name. Conversion
 * runs as a chain of independent steps, each with its own try/catch that logs a tagged error and
 * leaves that field at its default, so one unreadable part never stops the rest. Every Graph call
 * whose failure text matches a fixed set of timeout, parsing or token markers is retried once
 * after RefreshOTar succeeds, and a failed refresh ends the method with null or "". Linked
 * resources can only be uploaded after the message post succeeds, because their requests address
 * the returned message's Id. FindContactFolder also writes Constants.parentContactFolder as it
 * scans.
 */
using System;
using AppKit;
using Foundation;

using Azure.Core;
using Microsoft.Graph;
using Microsoft.Graph.Models;


using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Pop3;
using Aspose.Email.Clients.Smtp;
using Aspose.Email.Clients.Imap;

using Microsoft.Graph.Models.ODataErrors;
using System.Collections.Generic;
using System.Threading.Tasks;

using MimeKit;

using System.IO;

using System.Timers;
using Aspose.Words.Saving;
using AppKit;
using Aspose.Words;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{



        /// <summary>
        /// Returns the Graph message created in folderID, or null when the message body could not
        /// be built, the post failed, a token refresh failed, or an unexpected exception escaped
        /// the inner handlers. The flag argument becomes IsRead. The message is posted with its
        /// regular attachments in one request. Linked resources, meaning those on the message and
        /// those on each alternate view, are posted afterwards one request per resource.
        /// </summary>
        public async Task<Microsoft.Graph.Models.Message> CreateMessageMSGraphInDraft(Aspose.Email.MailMessage mailMessage, bool flag, String folderID)
        {

            // Outer guard: anything the step-level handlers do not catch is logged with tag
            // VC.CMMSG.016, the same tag used for a failed post, and the method returns null.
            try {

            // Defaults are an empty HTML body, so a BodyType matching none of the three branches
            // below produces an empty HTML body rather than an error.
            String textBody = string.Empty;
            BodyType textType = Microsoft.Graph.Models.BodyType.Html;

            try
            {
                // Plain text and RTF both send mailMessage.Body as Graph Text. Only the HTML case
                // reads HtmlBody, so RTF formatting is not carried over.
                if (mailMessage.BodyType == Aspose.Email.Mapi.BodyContentType.PlainText)
                {
                    textBody = mailMessage.Body;
                    textType = Microsoft.Graph.Models.BodyType.Text;
                }
                else if (mailMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                {
                    textBody = mailMessage.HtmlBody;
                    textType = Microsoft.Graph.Models.BodyType.Html;
                }
                else if (mailMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Rtf)
                {
                    textBody = mailMessage.Body;
                    textType = Microsoft.Graph.Models.BodyType.Text;
                }

            } catch (Exception e1)
            {
                // Each conversion step logs with its own VC.CMMSG code so a log line points to the
                // field that failed. Execution then continues with whatever value the step had
                // reached.
                var errMsg = String.Format("{0} exception caught", e1);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.001");
            }



            // Each To address becomes a Graph Recipient holding the address and display name. If
            // an exception is raised partway, the recipients added before it are kept.
            List<Microsoft.Graph.Models.Recipient> toRecipients = new List<Microsoft.Graph.Models.Recipient>();
            try {
                foreach (MailAddress address in mailMessage.To)
                {

                    // The address is copied into a local first and set as Address. DisplayName
                    // goes to Name unchanged, so it may be empty.
                    String address2 = address.Address;
                    toRecipients.Add(
                        new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = address2,
                                Name = address.DisplayName
                            }
                        });
                }
            } catch (Exception e2)
            {
                var errMsg = String.Format("{0} exception caught", e2);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.002");
            }

            // Cc recipients are converted exactly like To. A failure here does not affect the To
            // list already built.
            List<Microsoft.Graph.Models.Recipient> ccRecipients = new List<Microsoft.Graph.Models.Recipient>();
            try {
                foreach (MailAddress address in mailMessage.CC)
                {
                    String address2 = address.Address;
                    ccRecipients.Add(
                        new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = address2,
                                Name = address.DisplayName
                            }
                        });
                }
            } catch (Exception e3)
            {
                var errMsg = String.Format("{0} exception caught", e3);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.003");
            }

            // Bcc recipients follow the same conversion and partial-failure rule.
            List<Microsoft.Graph.Models.Recipient> bccRecipients = new List<Microsoft.Graph.Models.Recipient>();
            try { 
                foreach (MailAddress address in mailMessage.Bcc)
                {
                    String address2 = address.Address;
                    bccRecipients.Add(
                        new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = address2,
                                Name = address.DisplayName
                            }
                        });
                }
            } catch (Exception e4)
            {
                var errMsg = String.Format("{0} exception caught", e4);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.004");
            }

            // ReplyToList feeds Graph ReplyTo with the same per-address mapping.
            List<Microsoft.Graph.Models.Recipient> replyTo = new List<Microsoft.Graph.Models.Recipient>();
            try {
                foreach (MailAddress address in mailMessage.ReplyToList)
                {
                    String address2 = address.Address;
                    replyTo.Add(
                        new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = address2,
                                Name = address.DisplayName
                            }
                        });
                }
            } catch (Exception e5)
            {
                var errMsg = String.Format("{0} exception caught", e5);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.005");
            }

            // Date parts are turned into two-digit strings for the timestamp below. For example,
            // month 3 becomes "3" and then "03", while month 12 stays "12".
            String month = string.Empty;
            try
            {
                    month = Convert.ToString(mailMessage.Date.Month);
                    if (month.Length == 1)
                    {
                        month = "0" + month;
                    }
                    if (month.Length == 0)
                    {
                        month = "00" + "";
                    }
            } catch (Exception e6)
            {
                var errMsg = String.Format("{0} exception caught", e6);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.006");
                // If reading the date throws, the part falls back to "00" so the timestamp keeps
                // its shape.
                month = "00";
            }

            // Day is padded the same way, so day 5 becomes "05".
            String day = string.Empty;
            try
            {
                day = Convert.ToString(mailMessage.Date.Day);
                if (day.Length == 1)
                {
                    day = "0" + day;
                }
                if (day.Length == 0)
                {
                    day = "00" + "";
                }
            } catch (Exception e7)
            {
                var errMsg = String.Format("{0} exception caught", e7);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.007");
                day = "00";
            }

            // Hour uses the 24-hour value from Date.Hour. Hour 9 becomes "09" and hour 21 stays
            // "21".
            String hour = string.Empty;
            try
            {
                hour = Convert.ToString(mailMessage.Date.Hour);
                if (hour.Length == 1)
                {
                    hour = "0" + hour;
                }
                if (hour.Length == 0)
                {
                    hour = "00" + "";
                }
            } catch (Exception e8)
            {
                var errMsg = String.Format("{0} exception caught", e8);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.008");
                hour = "00";
            }

            // Minute is padded to two digits in the same way.
            String minute = string.Empty;
            try
            {
                minute = Convert.ToString(mailMessage.Date.Minute);
                if (minute.Length == 1)
                {
                    minute = "0" + minute;
                }
                if (minute.Length == 0)
                {
                    minute = "00" + "";
                }
            } catch (Exception e9)
            {
                var errMsg = String.Format("{0} exception caught", e9);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.009");
                minute = "00";
            }

            // Second is padded in the same way. Its catch logs VC.CMMSG.010 and leaves the value
            // as assigned before the failure.
            String second = string.Empty;
            try
            {
                second = Convert.ToString(mailMessage.Date.Second);
                if (second.Length == 1)
                {
                    second = "0" + second;
                }
                if (second.Length == 0)
                {
                    second = "00" + "";
                }
            } catch (Exception e10)
            {
                var errMsg = String.Format("{0} exception caught", e10);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.010");
            }

            // Builds a "yyyy-MM-ddTHH:mm:ss"-style string with no offset, taken from
            // mailMessage.Date as it stands. Only the year is not padded. With month 3, day 5,
            // hour 9, minute 7 and second 4, the tail after the year is "-03-05T09:07:04".
            String outTime = Convert.ToString(mailMessage.Date.Year) + "-" + month + "-" + day + "T" + hour + ":" + minute + ":" + second;

            bool hasAttachments = false;

            // hasAttachments starts true only when the source reports at least one attachment. It
            // is set again from the converted list further down.
            int attCountMS = 0;
            try
            {
                  attCountMS  = mailMessage.Attachments.Count;
                  if (attCountMS > 0) { hasAttachments = true; }
            } catch (Exception e11)
            {
                var errMsg = String.Format("{0} exception caught", e11);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.01101");
            }

            List<Microsoft.Graph.Models.Attachment> attachments = new List<Microsoft.Graph.Models.Attachment>();

            // The whole attachment loop shares one try, so an exception on one attachment stops
            // the loop. Attachments converted before it stay in the list and are still sent.
            try { 
                if (attCountMS > 0)
                {
                    // Each Aspose attachment becomes a Graph FileAttachment carrying the full
                    // content inline in the create request.
                    foreach (Aspose.Email.Attachment attachment in mailMessage.Attachments)
                    {
                            Stream stream1 = attachment.ContentStream;
                            // Rewinds the content stream so CopyTo reads from the start even if
                            // the stream was read earlier. A non-seekable stream would throw here
                            // and end the loop.
                            stream1.Position = 0;
                            Byte[] bytes = null;
   
                        String name = attachment.Name;

                        // Names fall back in order: Name, then the Content-Disposition filename,
                        // then the Content-Type name, then "Default"; a null or empty name moves
                        // on to the next.
                        if (string.IsNullOrEmpty(name))
                        {
                            name = attachment.ContentDisposition.FileName;
                        }
                        if (string.IsNullOrEmpty(name))
                        {
                            name = attachment.ContentType.Name;
                            if (string.IsNullOrEmpty(name))
                            {
                                name = "Default";
                            }
                        }

                        // Any media type containing "message", such as an embedded message/rfc822
                        // part, gets ".eml" appended unless the name already ends with it. The
                        // search starts four characters from the end, so "note.eml" is kept and
                        // "note" becomes "note.eml". Math.Max keeps the start index at zero for
                        // names shorter than four characters.
                        if (attachment.ContentType.MediaType.IndexOf("message") != -1)
                        {
                            if (name.IndexOf(".eml", Math.Max(0, name.Length - 4)) == -1)
                            {
                                name = name + ".eml";
                            }
                        }


                            // The stream is copied into a byte array because Graph's
                            // FileAttachment takes ContentBytes rather than a stream.
                            using (var memoryStream = new MemoryStream())
                            {
                                stream1.CopyTo(memoryStream);
                                bytes = memoryStream.ToArray();
                            };

                            // ContentBytes receives a copy of the array. IsInline comes from the
                            // Content-Disposition. Size is the content stream length cast to int,
                            // not the length of the copied bytes.
                            Microsoft.Graph.Models.Attachment microsoftGraphAttachment = new Microsoft.Graph.Models.FileAttachment
                            {
                                OdataType = "#microsoft.graph.fileAttachment",
                                Name = name,
                                ContentId = attachment.ContentId,
                                ContentBytes = (byte[]) bytes.Clone(),
                                ContentType = attachment.ContentType.MediaType.ToString(),
                                IsInline = attachment.ContentDisposition.Inline,
                                Size = (int)attachment.ContentStream.Length
                            };
                            attachments.Add(microsoftGraphAttachment);

                        }

                }
            } catch (Exception e13)
            {
                var errMsg = String.Format("{0} exception caught", e13);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.011");
            }

            // lnkFlag decides whether the second upload phase runs after the message is created.
            // It is set by linked resources on the message itself here, or on any alternate view
            // below.
            bool lnkFlag = false;

            try
            {
                if (mailMessage.LinkedResources.Count > 0)
                {
                    lnkFlag = true;
                }
            } catch (Exception e121)
            {
                var errMsg = String.Format("{0} exception caught", e121);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.012");
            }

            try
            {
                // Any alternate view with at least one linked resource sets the flag. Its
                // resources are uploaded in the separate alternate-view pass.
                if (mailMessage.AlternateViews.Count > 0)
                {
                    foreach (AlternateView alternateView in mailMessage.AlternateViews)
                    {
                        if (alternateView.LinkedResources.Count > 0)
                        {
                            lnkFlag = true;
                        }
                    }
                }
            } catch (Exception e131)
            {
                var errMsg = String.Format("{0} exception caught", e131);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.013");
            }

            string FWD = string.Empty;
            string FWD2 = string.Empty;
            string subString = string.Empty;

            // A null Subject throws here, which logs VC.CMMSG.014 and skips the hasAttachments
            // update that follows in this block.
            try {
                subString = mailMessage.Subject;
                if (mailMessage.Subject.IndexOf("Re: ", 0) != -1)
                {
                    mailMessage.Subject.Remove(0, 4);
                }
                if (mailMessage.Subject.IndexOf("Fw: ", 0) != -1)
                {
                    mailMessage.Subject.Remove(0, 4);
                }
                // hasAttachments also becomes true when the converted list is non-empty, so either
                // the source count or the built list can set it.
                if (attachments.Count > 0) { hasAttachments = true; }
            } catch (Exception e14)
            {
                var errMsg = String.Format("{0} exception caught", e14);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.014");
            }

            // A missing From address throws and is logged. Sender and From are then sent with
            // empty strings.
            String senderAddress = string.Empty;
            String senderAddressDN = string.Empty;
            try
            {
                senderAddress = mailMessage.From.Address;
                senderAddressDN = mailMessage.From.DisplayName;
            } catch (Exception e15)
            {
                var errMsg = String.Format("{0} exception caught", e15);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.01401");
            }

            // Stays null if building the request throws. In that case no post is made and the
            // method returns null.
            Microsoft.Graph.Models.Message requestBody = null;   

            try
            {
                // Sender carries only the address while From also carries the display name.
                // Recipients and attachments are the lists built above, possibly partial.
                requestBody = new Microsoft.Graph.Models.Message
                 {

                     Subject = mailMessage.Subject,
                     Body = new Microsoft.Graph.Models.ItemBody
                     {
                         ContentType = textType,
                         Content = textBody
                     },
                     IsRead = flag,
                     ToRecipients = toRecipients,
                     CcRecipients = ccRecipients,
                     BccRecipients = bccRecipients,
                     ReplyTo = replyTo,
                     Sender = new Microsoft.Graph.Models.Recipient
                     {
                         EmailAddress = new Microsoft.Graph.Models.EmailAddress
                         {
                             Address = senderAddress
                         }
                     },
                     From = new Microsoft.Graph.Models.Recipient
                     {
                         EmailAddress = new Microsoft.Graph.Models.EmailAddress
                         {
                             Address = senderAddress,
                             Name = senderAddressDN
                         }
                     },
                     HasAttachments = hasAttachments,
                     Attachments = attachments,
                     SingleValueExtendedProperties = new List<Microsoft.Graph.Models.SingleValueLegacyExtendedProperty>
                     {
                         new Microsoft.Graph.Models.SingleValueLegacyExtendedProperty
                         {
                             // Both legacy extended properties receive the same outTime string, so
                             // the created item carries the source message's timestamp in two
                             // SystemTime properties.
                             Id = "SystemTime 0x0039",
                             Value = outTime
                         },
                         new Microsoft.Graph.Models.SingleValueLegacyExtendedProperty
                         {
                             Id = "SystemTime 0x0E06",
                             Value = outTime
                         }
                     }


                };
            } catch (Exception e16)
            {
                    var errMsg = String.Format("{0} exception caught", e16);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.015");
            }

            // mess stays null unless a post returns a message. The linked-resource phase and the
            // return value both depend on it.
            Microsoft.Graph.Models.Message mess = null;

            // this fails howveer every now and then in obtaining a token
            if (requestBody != null)
            {

                // The failure is captured first and examined after the try so its text can be
                // logged and tested for the refresh markers.
                Exception exXX = null;

                try
                {
                    mess = await Constants.graphClientTar.Me.MailFolders[folderID].Messages.PostAsync(requestBody);
                }
                catch (Exception ex3)
                {
                    exXX = ex3;
                }

                if (exXX != null)
                {
                    var errMsg = String.Format("{0} exception caught", exXX);
                    Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.016");

                    // Matching is by substring over the exception's full ToString text, which
                    // includes type names, messages and stack frames. That is why type names such
                    // as HttpRequestException are listed as markers. Failures matching no marker
                    // are logged once and not retried, leaving mess null.
                    if (errMsg.IndexOf("Connection timed out") != -1 ||
                        errMsg.IndexOf("The OData request is not supported.") != -1 ||
                        errMsg.IndexOf("HttpRequestException") != -1 ||
                        errMsg.IndexOf("TaskCanceledException") != -1 ||
                        errMsg.IndexOf("does not have a factory registered to be parsed") != -1 ||
                        errMsg.IndexOf("InvalidAuthenticationToken") != -1 ||
                        errMsg.IndexOf("IDX14100") != -1 ||
                        errMsg.IndexOf("JWT is not well formed") != -1 ||
                        errMsg.IndexOf("the token is expired") != -1) //so we need to refresh.
                    {
                        // A failed refresh abandons the message and returns null. A successful one
                        // allows exactly one retry, whose failure is logged as VC.CMMSG.017 and
                        // leaves mess null.
                        if (RefreshOTar() == false)
                        {
                            Log.WriteErrorLog("Token Refresh failed 0015");
                            return null;
                        }
                        else
                        {
                            try
                            {
                                mess = await Constants.graphClientTar.Me.MailFolders[folderID].Messages.PostAsync(requestBody);
                            }
                            catch (Exception ex4)
                            {
                                var errMsg1 = String.Format("{0} exception caught", ex4);
                                Log.WriteErrorLog(" " + errMsg1 + " in VC.CMMSG.017");
                            }
                        }
                    }
                }
                // Clears the captured failure. The value is not read again after this.
                exXX = null;
            }


            // Linked resources are uploaded only when the message was created and at least one
            // resource was found. Each upload targets Messages[mess.Id], so the post above must
            // come first.
            if (mess != null && lnkFlag)
            {
                try
                {
                    List<Microsoft.Graph.Models.Attachment> linkedResources = new List<Microsoft.Graph.Models.Attachment>();

                    if (mailMessage.LinkedResources.Count > 0)
                        {
                        
                        // Each message-level linked resource is uploaded as its own attachment
                        // request, one at a time.
                        foreach (Aspose.Email.LinkedResource linkedResource in mailMessage.LinkedResources) {

                            Stream stream2 = linkedResource.ContentStream;
                            // Rewinds before copying so the full content is read.
                            stream2.Position = 0;
                            Byte[] bytes = null;

                            // A copy failure here is logged but does not skip the resource. bytes
                            // stays null and the attachment is still posted with that content.
                            try
                            {
                                using (var memoryStream = new MemoryStream())
                                {
                                    stream2.CopyTo(memoryStream);
                                    bytes = memoryStream.ToArray();
                                };
                            }
                            catch (Exception ecopy)
                            {
                                var errMsg = String.Format("{0} exception caught", ecopy);
                                Log.WriteErrorLog("ListFolders failed - " + errMsg);
                            }

                            // Names fall back from the Content-Disposition filename to the
                            // Content-Type name to "Default". Unlike regular attachments, there is
                            // no Name property check and no ".eml" rule.
                            String namel = linkedResource.ContentDisposition.FileName;

                            if (string.IsNullOrEmpty(namel))
                            {
                                namel = linkedResource.ContentType.Name;
                                if (string.IsNullOrEmpty(namel))
                                {
                                    namel = "Default";
                                }
                            }

                            // AdditionalData adds two extra JSON members to the attachment
                            // request, "@odata.mediaContentType" and "value", both holding the
                            // media type string.
                            Microsoft.Graph.Models.Attachment microsoftGraphLinkedAttachment = new Microsoft.Graph.Models.FileAttachment
                            {
                                OdataType = "#microsoft.graph.fileAttachment",
                                Name = namel,
                                ContentId = linkedResource.ContentId,
                                ContentBytes = bytes,
                                ContentType = linkedResource.ContentType.MediaType.ToString(),
                                IsInline = linkedResource.ContentDisposition.Inline,
                                Size = (int)linkedResource.ContentStream.Length,

                                AdditionalData = new Dictionary<string, object>()
                                {
                                    {"@odata.mediaContentType" , linkedResource.ContentType.MediaType.ToString()},
                                    {"value", linkedResource.ContentType.MediaType.ToString() },
                                },
                            };

                            // The upload failure is captured and then classified with the same
                            // markers and single-retry rule as the message post.
                            Exception exl = null;
                            try { 
                                await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(microsoftGraphLinkedAttachment);
                                }
                            catch (Exception exlx)
                            {
                                exl = exlx;
                                }

                            if (exl != null)
                            {
                                var errMsg = String.Format("{0} exception caught", exl);
                                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.0165");

                                if (errMsg.IndexOf("Connection timed out") != -1 ||
                                       errMsg.IndexOf("The OData request is not supported.") != -1 ||
                                       errMsg.IndexOf("HttpRequestException") != -1 ||
                                       errMsg.IndexOf("TaskCanceledException") != -1 ||
                                       errMsg.IndexOf("does not have a factory registered to be parsed") != -1 ||
                                        errMsg.IndexOf("InvalidAuthenticationToken") != -1 ||
                                        errMsg.IndexOf("IDX14100") != -1 ||
                                        errMsg.IndexOf("JWT is not well formed") != -1 ||
                                        errMsg.IndexOf("the token is expired") != -1)  //so we need to refresh.
                                {
                                    // If the refresh fails, the method returns null even though
                                    // the message already exists in the folder. A caller therefore
                                    // sees the same result as a failed create.
                                    if (RefreshOTar() == false)
                                    {
                                        Log.WriteErrorLog("Token Refresh failed 001551");
                                        return null;
                                    }
                                    else {
                                        // A failed retry is logged as VC.CMMSG.0175 and the loop
                                        // moves on to the next resource, so a message can end up
                                        // with only some of its linked resources.
                                        try {
                                            await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(microsoftGraphLinkedAttachment);
                                        }
                                        catch (Exception ex4)
                                        {
                                            var errMsg1 = String.Format("{0} exception caught", ex4);
                                            Log.WriteErrorLog(" " + errMsg1 + " in VC.CMMSG.0175");
                                        }
                                        }
                                    }
                                }

                            // Reset so each resource starts with no captured failure.
                            exl = null;
                        }
                    }
                 }
                catch (Exception e17)
                {
                    // An exception outside the per-upload handlers ends the message-level pass.
                    // The alternate-view pass below still runs because it has its own try.
                    var errMsg = String.Format("{0} exception caught", e17);
                    Log.WriteErrorLog("ListFolders failed - " + errMsg);
                }
                try
                {
                    // Uploads the linked resources of every alternate view using the same steps as
                    // the message-level pass.
                    if (mailMessage.AlternateViews.Count > 0)
                    {
                        foreach (AlternateView avlinkedResources in mailMessage.AlternateViews)
                        {
                           if (avlinkedResources.LinkedResources.Count > 0)
                           {
                               foreach (Aspose.Email.LinkedResource linkedResource in avlinkedResources.LinkedResources) {
                            {
                                // Unlike the message-level pass, the copy here is not separately
                                // guarded. A copy failure ends the whole alternate-view pass
                                // through the catch below.
                                byte[] bytes = null;

                                Stream stream2 = linkedResource.ContentStream;
                                // Rewinds so CopyTo reads the full resource.
                                stream2.Position = 0;

                                using (var memoryStream = new MemoryStream())
                                {
                                    stream2.CopyTo(memoryStream);
                                    bytes = memoryStream.ToArray();
                                };

                                // Same name fallback as the message-level pass: filename, then
                                // Content-Type name, then "Default".
                                String namel = linkedResource.ContentDisposition.FileName;

                                if (string.IsNullOrEmpty(namel))
                                {
                                    namel = linkedResource.ContentType.Name;
                                    if (string.IsNullOrEmpty(namel))
                                    {
                                        namel = "Default";
                                    }
                                }

                                // Built identically to the message-level linked attachment,
                                // including the two AdditionalData members.
                                Microsoft.Graph.Models.Attachment microsoftGraphAVLinkedResourcesAttachment = new Microsoft.Graph.Models.FileAttachment
                                {
                                    OdataType = "#microsoft.graph.fileAttachment",
                                    Name = namel,
                                    ContentId = linkedResource.ContentId,
                                    ContentBytes = bytes,
                                    ContentType = linkedResource.ContentType.MediaType.ToString(),
                                    IsInline = linkedResource.ContentDisposition.Inline,
                                    Size = (int)linkedResource.ContentStream.Length,

                                    AdditionalData = new Dictionary<string, object>()
                                {
                                    {"@odata.mediaContentType" , linkedResource.ContentType.MediaType.ToString()},
                                    {"value", linkedResource.ContentType.MediaType.ToString() },
                                },
                                };

                                // Failure handling matches the message-level pass, with its own
                                // log codes 0166 and 01756.
                                Exception exl = null;
                                try
                                {
                                    await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(microsoftGraphAVLinkedResourcesAttachment);
                                }
                                catch (Exception exlx)
                                {
                                    exl = exlx;
                                }

                                if (exl != null)
                                {
                                    var errMsg = String.Format("{0} exception caught", exl);
                                    Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.0166");

                                    if (errMsg.IndexOf("Connection timed out") != -1 ||
                                           errMsg.IndexOf("The OData request is not supported.") != -1 ||
                                           errMsg.IndexOf("HttpRequestException") != -1 ||
                                           errMsg.IndexOf("TaskCanceledException") != -1 ||
                                           errMsg.IndexOf("does not have a factory registered to be parsed") != -1 ||
                                            errMsg.IndexOf("InvalidAuthenticationToken") != -1 ||
                                            errMsg.IndexOf("IDX14100") != -1 ||
                                            errMsg.IndexOf("JWT is not well formed") != -1 ||
                                            errMsg.IndexOf("the token is expired") != -1)  //so we need to refresh.
                                    {
                                        // A failed refresh returns null here too, after the
                                        // message and any earlier uploads already exist.
                                        if (RefreshOTar() == false)
                                        {
                                            Log.WriteErrorLog("Token Refresh failed 001552");
                                            return null;
                                        }
                                        else
                                        {
                                            try
                                            {
                                                await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(microsoftGraphAVLinkedResourcesAttachment);
                                            }
                                            catch (Exception ex4)
                                            {
                                                var errMsg1 = String.Format("{0} exception caught", ex4);
                                                Log.WriteErrorLog(" " + errMsg1 + " in VC.CMMSG.01756");
                                            }
                                        }
                                    }
                                }

                                // Reset before the next resource.
                                exl = null;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e17)
                {
                    // Ends the alternate-view pass. Resources uploaded before the failure remain
                    // on the message.
                    var errMsg = String.Format("{0} exception caught", e17);
                    Log.WriteErrorLog("ListFolders failed - " + errMsg);
                }

            }
                // Returns the created message even when some linked-resource uploads failed. Those
                // failures appear only in the log.
                return mess;

            } catch (Exception e17)
            {
                var errMsg = String.Format("{0} exception caught", e17);
                Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.016");
                 // Reached only for exceptions not caught by any step-level handler.
                 return null;
            }
        }

        /// <summary>
        /// Returns the Id of the first contact folder whose DisplayName equals name exactly, using
        /// ordinal case-sensitive string equality. It returns "" when no folder matches, on a
        /// failed refresh, or on any read error. As it scans, it overwrites
        /// Constants.parentContactFolder with each visited folder's ParentFolderId. After a match,
        /// that value is the matched folder's parent; otherwise it is the parent of the last folder
        /// examined.
        /// </summary>
        public async Task<string> FindContactFolder(string name)
        {

            ContactFolderCollectionResponse cfResponse1 = null;

            try
            {
                // Every page of the response is searched, following its next link below.
                cfResponse1 = await Constants.graphClientTar.Me.ContactFolders.GetAsync();
            } catch (Exception e1)
            {
                var errMsg = String.Format("{0} exception caught", e1);
                Log.WriteErrorLog(" " + errMsg + " in VC.FCF.001");

                // Only failures matching the shared marker list lead to a refresh and one retry.
                // For any other failure cfResponse1 stays null, the loop below is skipped, and ""
                // is returned.
                if (errMsg.IndexOf("Connection timed out") != -1 ||
                   errMsg.IndexOf("The OData request is not supported.") != -1 ||
                   errMsg.IndexOf("HttpRequestException") != -1 ||
                   errMsg.IndexOf("TaskCanceledException") != -1 ||
                   errMsg.IndexOf("does not have a factory registered to be parsed") != -1 ||
                    errMsg.IndexOf("InvalidAuthenticationToken") != -1 ||
                    errMsg.IndexOf("IDX14100") != -1 ||
                    errMsg.IndexOf("JWT is not well formed") != -1 ||
                    errMsg.IndexOf("the token is expired") != -1)  //so we need to refresh.
                {
                    // A failed refresh returns "" straight away, without reading any folders.
                    if (RefreshOTar() == false)
                    {
                        Log.WriteErrorLog("Token Refresh failed 0017");
                        return "";
                    }
                    else
                    {

                        try
                        {
                            // A failed retry is logged and returns "" rather than falling through
                            // to the scan.
                            cfResponse1 = await Constants.graphClientTar.Me.ContactFolders.GetAsync();
                        } catch (Exception e2)
                        {
                            var errMsg1 = String.Format("{0} exception caught", e2);
                            Log.WriteErrorLog(" " + errMsg1 + " in VC.FCF.002");
                            return "";
                        }
                    }
                }
                
            }

            try {
                // Walks page by page. The loop ends on a match, when a page has no next link, or
                // when a page fetch throws.
                while (cfResponse1 != null)
                {
                    foreach (var cFolder in cfResponse1.Value)
                    {
                        // Written before the name test, so the shared value is updated even for
                        // folders that do not match.
                        Constants.parentContactFolder = cFolder.ParentFolderId;
                        if (cFolder.DisplayName == name) {
                            return cFolder.Id;
                        }
                    }
                    // A null or empty next link means this was the last page, for example a single
                    // page holding every folder.
                    if (string.IsNullOrEmpty(cfResponse1.OdataNextLink))
                    {
                        break;
                    }
                    // Follows the next link exactly as returned. Failures here are not retried and
                    // are handled by the catch below.
                    cfResponse1 = await Constants.graphClientTar.Me.ContactFolders.WithUrl(cfResponse1.OdataNextLink).GetAsync();
                }
            } catch (Exception e3)
            {
                var errMsg = String.Format("{0} exception caught", e3);
                // Any error during the scan, including a page with a null Value, is logged and the
                // method returns "".
                Log.WriteErrorLog(" " + errMsg + " in VC.FCF.003");
            }
            // Empty string is the single "not found" result, shared by a missing folder and every
            // failure path.
            return "";
       }


    }


}
