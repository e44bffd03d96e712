/*
 * Builds one message's XML record by copying a template file, loading it as text and splicing
 * values from the two message objects into it, either by cutting out a whole element between its
 * opening and closing tag strings and inserting a rebuilt one at the same offset, or by inserting
 * new text ahead of a known tag. Attachments are saved to disk first and described in a list
 * element placed before the plain body element. Then the body, CC, From, message ID, To, subject,
 * three timestamps and the HTML flag are handled in that order, each in its own try block that
 * logs and moves on. The From step must run before the message ID step, because it fills the
 * sender address that the ID is built from. ContainsUnicodeCharacter decides whether an attachment
 * URL needs its non-ASCII characters replaced.
 */
using System;

using Foundation;
using AppKit;
using System.IO;
using Aspose.Email;
using Aspose.Email.Mapi;
using System.Collections.Generic;
using System.Linq;
using NReco.Csv;
using System.Xml.XPath;
using Microsoft.Win32;
using System.Data;
using CoreLocation;
using Azure.Core;
using HtmlAgilityPack;
using System.Xml.Linq;

namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Writes the record for one message to strXMLPath and saves its attachments under
        /// strFolderPath; num is the leading part of the generated message ID. Every failure is
        /// caught and logged with its own code from CXF001 to CXF015, so the caller never sees an
        /// exception and a failed step leaves that part of the template unchanged.
        /// </summary>
        private void CreateXMLFile(MailMessage mailMessage, MapiMessage mapiMessage, string strXMLPath, string strFolderPath, int num)
        {
            // The outer try covers the template copy, the read and the final write, so a failure
            // in any of them is logged as CXF015.
            try
            {
                // Overwrites any existing file at strXMLPath with the template, so each call
                // starts from the same skeleton; the relative template path resolves against the
                // process working directory.
                File.Copy("messsage.dat" , strXMLPath, true);
                byte[] fileBytes;
                // The copied file is read back and decoded as UTF-8; all later edits change only
                // this string, and nothing reaches disk until the single write at the end.
                fileBytes = File.ReadAllBytes(strXMLPath);
                // If a later step fails, the file on disk stays as the plain template copy,
                // because the edited string is written only once.
                string strXMLData = System.Text.Encoding.UTF8.GetString(fileBytes);

                try
                {
                    // Stays empty when there are no attachments; it is inserted into the document
                    // only under the same count check used at the end of this block.
                    string strXMLAttachmentList = string.Empty;

                    //Attachment Folder Path...
                    string strAttachmentFolderPath = strFolderPath + "/" + "com.microsoft.__Attachments";

                    //Create Attachment Folder...
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        // The attachment folder is created only when at least one of the two
                        // collections has items, so messages without attachments leave no empty
                        // folder behind.
                        if (!Directory.Exists(strAttachmentFolderPath))
                        {
                            // CreateDirectory also creates any missing parent folders along
                            // strFolderPath.
                            Directory.CreateDirectory(strAttachmentFolderPath);
                        }

                        try
                        {
                            // Opens the list element here; the matching closing tag is appended
                            // later under the same count condition, so the pair always matches.
                            strXMLAttachmentList = "<OPFMessageCopyAttachmentList" + " xml:space=\"preserve\">";
                        }
                        catch (Exception ex)
                        {
                            string strError = string.Format("{0} exception caught", ex);
                            // Each catch logs the full exception text followed by a short code
                            // that identifies the step that failed.
                            Log.WriteErrorLog(" " + strError + " CXF001");
                        }
                    }

                    //Save Attachments...

                    MapiAttachmentCollection attach = mapiMessage.Attachments;
                    // First pass, over the MAPI attachments: each one gets a name, and only those
                    // whose name appears in the HTML body are saved and described as inline
                    // attachments.
                    for (int i = 0; i < attach.Count; i++)
                    {
                        // The attachment name is taken from LongFileName, then DisplayName, then
                        // FileName, using the first one that is not null.
                        MapiAttachment at1 = attach[i];

                        string strAttachmentName = string.Empty;
                        // A name that is present but empty is not skipped in favour of the next
                        // candidate; it falls through to the "noname" default below.
                        if (at1.LongFileName != null)
                        {
                            strAttachmentName = at1.LongFileName;
                        }
                        else if (at1.DisplayName != null)
                        {
                            strAttachmentName = at1.DisplayName;
                        }
                        else if (at1.FileName != null)
                        {
                            strAttachmentName = at1.FileName;
                        }

                        // Both null and empty names end up as "noname", which the collision loop
                        // below treats as a special case.
                        if (string.IsNullOrEmpty(strAttachmentName))
                        {
                            strAttachmentName = "noname";
                        }
                        else
                        {
                            // A slash in the name would be read as a path separator and point into
                            // a subfolder, so each one becomes an underscore; for example
                            // "a/b.png" becomes "a_b.png".
                            strAttachmentName = strAttachmentName.Replace("/", "_");
                        }

                        //Check whether Body contains Attachment's Name...
                        if (mapiMessage.BodyHtml.Contains(strAttachmentName))
                        {
                            // Reaching this point means the attachment's name was found as plain
                            // text in BodyHtml; attachments whose name does not appear there are
                            // not saved in this loop.
                            try
                            {
                                //CID...
                                string strCID = string.Empty;
                                // A failure to read the Content-ID only logs CXF002 and leaves
                                // strCID empty, so the attachment is still saved but without a
                                // Content-ID attribute.
                                try
                                {
                                    // The non-wide Content-ID property wins when both are present;
                                    // the wide one is used only as a fallback.
                                    if (at1.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID) || at1.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID_W))
                                    {
                                        strCID = at1.Properties.ContainsKey(MapiPropertyTag.PR_ATTACH_CONTENT_ID) ? at1.Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID].GetString() : at1.Properties[MapiPropertyTag.PR_ATTACH_CONTENT_ID_W].GetString(); //get CID value.
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string strError = string.Format("{0} exception caught", ex);
                                    Log.WriteErrorLog(" " + strError + " CXF002");
                                }

                                //Create a folder...
                                if (!Directory.Exists(strAttachmentFolderPath))
                                {
                                    // The folder is checked again here so the save below still has
                                    // a target even if the folder was removed after the first
                                    // check.
                                    Directory.CreateDirectory(strAttachmentFolderPath);
                                }

                                //Save as a File
                                string strAttachmentFilePath = strAttachmentFolderPath + "/" + strAttachmentName;

                                //Check whether a file with same name is existing in the target folder.
                                int q = 1;
                                // strNewAttachmentFileName follows the path that is actually used,
                                // so the XML names the renamed file and not the original name.
                                string strNewAttachmentFileName = strAttachmentName;
                                // Numbered suffixes are tried until a free path is found,
                                // splitting at the first dot: if "report.pdf" exists,
                                // "report_1.pdf" is tried, then "report_2.pdf"; "a.b.c" becomes
                                // "a_1.b.c"; "noname" and names without a dot get a plain suffix,
                                // such as "noname_1".
                                while (File.Exists(strAttachmentFilePath))
                                {
                                    string strName;
                                    if (strAttachmentName == "noname")
                                    {
                                        strAttachmentFilePath = strAttachmentFolderPath + "/" + strAttachmentName + "_" + q.ToString();
                                        strNewAttachmentFileName = strAttachmentName + "_" + q.ToString();
                                    }
                                    else
                                    {
                                        strAttachmentFilePath = strAttachmentFolderPath + "/" + strAttachmentName;
                                        int k = strAttachmentName.IndexOf(".");
                                        if (k != -1)
                                        {
                                            strName = strAttachmentName.Substring(0, k);
                                            string strExtension = strAttachmentName.Substring(k + 1);
                                            strAttachmentFilePath = strAttachmentFolderPath + "/" + strName + "_" + q.ToString() + "." + strExtension;
                                            strNewAttachmentFileName = strName + "_" + q.ToString() + "." + strExtension;
                                        }
                                        else
                                        {
                                            strAttachmentFilePath = strAttachmentFolderPath + "/" + strAttachmentName + "_" + q.ToString();
                                            strNewAttachmentFileName = strAttachmentName + "_" + q.ToString();
                                        }
                                    }
                                    q = q + 1;
                                }
                                // The attachment is written to the free path picked above; the XML
                                // element is built only if a file exists there afterwards.
                                at1.Save(strAttachmentFilePath);


                                if (File.Exists(strAttachmentFilePath))
                                {
                                    // The size recorded is the length of the saved file on disk,
                                    // not a size read from the message.
                                    long length = new System.IO.FileInfo(strAttachmentFilePath).Length;

                                    // The element is built as a string of attributes, each
                                    // followed by a space, and closed when the URL is added.
                                    string strAttachment = "<messageAttachment xml:space=\"preserve\"" + " ";

                                    //Attachment's Extension...
                                    string strAttachmentExtension = string.Empty;
                                    // Uses the attachment's own Extension property when it is set;
                                    // otherwise it takes the text after the last dot of the name,
                                    // so "archive.tar.gz" gives "gz".
                                    if (at1.Extension != null)
                                    {
                                        strAttachmentExtension = at1.Extension;
                                    }
                                    else
                                    {
                                        int iCheck = strAttachmentName.LastIndexOf(".");
                                        if (iCheck != -1)
                                        {
                                            strAttachmentExtension = strAttachmentName.Substring(iCheck + 1);
                                        }
                                    }

                                    strAttachment = strAttachment + "OPFAttachmentContentExtension=" + "\"" + strAttachmentExtension + "\"" + " ";

                                    //Attachment's Size...
                                    string format = "E4";
                                    // The size is written in "E4" scientific notation. For
                                    // example, 12345 bytes gives "1.2345E+004", with a dot as the
                                    // decimal mark whatever the culture.
                                    string strAttachmentSize = length.ToString(format, System.Globalization.CultureInfo.InvariantCulture);

                                    strAttachment = strAttachment + "OPFAttachmentContentFileSize=" + "\"" + strAttachmentSize + "\"" + " ";

                                    //Content-ID Tag of Attachment...
                                    if (strCID.Length > 0)
                                    {
                                        // The Content-ID is wrapped in escaped angle brackets, so
                                        // after parsing the attribute reads as the ID enclosed in
                                        // "<" and ">".
                                        strAttachment = strAttachment + "OPFAttachmentContentID=" + "\"&lt;" + strCID + "&gt;\"" + " ";
                                    }

                                    // Every attachment written by this loop is marked inline,
                                    // because it was selected by its name appearing in the HTML
                                    // body.
                                    strAttachment = strAttachment + "OPFAttachmentIsInline=" + "\"" + "true" + "\"" + " ";

                                    //Attachment's Content-Type Tag...
                                    strAttachment = strAttachment + "OPFAttachmentContentType=" + "\"" + at1.MimeTag + "\"" + " ";

                                    // SecurityElement.Escape turns &, <, >, quotes and apostrophes
                                    // into entities so the file name cannot break the attribute.
                                    strAttachment = strAttachment + "OPFAttachmentName=" + "\"" + System.Security.SecurityElement.Escape(strNewAttachmentFileName) + "\"" + " ";

                                    string strAttachmentURL = string.Empty;
                                    // Makes the path relative by removing strDestFilePath and the
                                    // separator after it: with strDestFilePath "/x/y" and a file
                                    // at "/x/y/f/a.png" the URL becomes "f/a.png". If the path is
                                    // shorter than that prefix, Remove throws and the attachment
                                    // is logged as CXF003.
                                    strAttachmentURL = strAttachmentFilePath.Remove(0, strDestFilePath.Length + 1);
                                    // Any backslashes are turned into forward slashes so the URL
                                    // uses a single separator style.
                                    strAttachmentURL = strAttachmentURL.Replace("\\", "/");

                                    if (ContainsUnicodeCharacter(strAttachmentURL))
                                    {
                                        // Each character above 128 is replaced by an underscore,
                                        // together with every other occurrence of the same
                                        // character; "café.png" becomes "caf_.png". The length
                                        // does not change, so the index stays valid.
                                        for (int k = 0; k < strAttachmentURL.Length; k++)
                                        {
                                            try
                                            {
                                                // Any exception for a single character is swallowed,
                                                // so the loop goes on with the next one.
                                                if (Convert.ToInt32(strAttachmentURL[k]) > 128)
                                                {
                                                    string strK = strAttachmentURL.Substring(k, 1);

                                                    strAttachmentURL = strAttachmentURL.Replace(strK, "_");
                                                }
                                            }
                                            catch
                                            { }
                                        }
                                    }
                                    strAttachment = strAttachment + "OPFAttachmentURL=" + "\"" + System.Security.SecurityElement.Escape(strAttachmentURL) + "\"" + "></messageAttachment>";

                                    // Only attachments that were saved successfully add an element
                                    // to the list.
                                    strXMLAttachmentList = strXMLAttachmentList + strAttachment;
                                }
                            }
                            catch (Exception ex)
                            {
                                string strError = string.Format("{0} exception caught", ex);
                                // A failure here skips only this attachment; the loop goes on with
                                // the next MAPI attachment.
                                Log.WriteErrorLog(" " + strError + " CXF003");
                            }
                        }
                    }


                    //Save Attachments...
                    foreach (var at in mailMessage.Attachments)
                    {
                        // Second pass, over the MailMessage attachments: every one is saved
                        // whatever the body contains, with no inline flag and no Content-ID, and
                        // its name comes only from Name.
                        string strAttachmentName = at.Name;

                        try
                        {
                            // The same "noname" default and slash replacement as in the first loop
                            // apply here.
                            if (string.IsNullOrEmpty(strAttachmentName))
                            {
                                strAttachmentName = "noname";
                            }
                            else
                            {
                                strAttachmentName = strAttachmentName.Replace("/", "_");
                            }

                            //Save as a File
                            string strAttachmentFilePath = strAttachmentFolderPath + "/" + strAttachmentName;

                            //Check whether a file with same name is existing in the target folder.
                            int q = 1;
                            string strNewAttachmentFileName = strAttachmentName;
                            // The same suffix scheme as above; if the first loop already saved a
                            // file under this name, this one gets "_1" or a higher number.
                            while (File.Exists(strAttachmentFilePath))
                            {
                                string strName;
                                if (strAttachmentName == "noname")
                                {
                                    strAttachmentFilePath = strAttachmentFolderPath + "/" + strAttachmentName + "_" + q.ToString();
                                    strNewAttachmentFileName = strAttachmentName + "_" + q.ToString();
                                }
                                else
                                {
                                    strAttachmentFilePath = strAttachmentFolderPath + "/" + strAttachmentName;
                                    int k = strAttachmentName.IndexOf(".");
                                    if (k != -1)
                                    {
                                        strName = strAttachmentName.Substring(0, k);
                                        string strExtension = strAttachmentName.Substring(k + 1);
                                        strAttachmentFilePath = strAttachmentFolderPath + "/" + strName + "_" + q.ToString() + "." + strExtension;
                                        strNewAttachmentFileName = strName + "_" + q.ToString() + "." + strExtension;
                                    }
                                    else
                                    {
                                        strAttachmentFilePath = strAttachmentFolderPath + "/" + strAttachmentName + "_" + q.ToString();
                                        strNewAttachmentFileName = strAttachmentName + "_" + q.ToString();
                                    }
                                }
                                q = q + 1;
                            }

                            // Save writes the attachment to the free path that was chosen.
                            at.Save(strAttachmentFilePath);

                            if (File.Exists(strAttachmentFilePath))
                            {
                                long length = new System.IO.FileInfo(strAttachmentFilePath).Length;

                                string strAttachment = "<messageAttachment xml:space=\"preserve\"" + " ";

                                //Attachment's Extension...
                                string strAttachmentExtension = string.Empty;
                                // The extension is always taken from the text after the last dot
                                // of the name, since this attachment type is not asked for its own
                                // extension.
                                int kkk = strAttachmentName.LastIndexOf(".");
                                if (kkk != -1)
                                {
                                    strAttachmentExtension = strAttachmentName.Substring(kkk + 1);
                                }

                                strAttachment = strAttachment + "OPFAttachmentContentExtension=" + "\"" + strAttachmentExtension + "\"" + " ";

                                //Attachment's Size...
                                string format = "E4";
                                string strAttachmentSize = length.ToString(format, System.Globalization.CultureInfo.InvariantCulture);

                                strAttachment = strAttachment + "OPFAttachmentContentFileSize=" + "\"" + strAttachmentSize + "\"" + " ";

                                // The content type is the media type of the attachment's
                                // ContentType, without any parameters that the header may carry.
                                strAttachment = strAttachment + "OPFAttachmentContentType=" + "\"" + at.ContentType.MediaType + "\"" + " ";

                                strAttachment = strAttachment + "OPFAttachmentName=" + "\"" + System.Security.SecurityElement.Escape(strNewAttachmentFileName) + "\"" + " ";

                                string strAttachmentURL = string.Empty;
                                // The same relative-URL rule as the first loop, which depends on
                                // the attachment folder lying under strDestFilePath.
                                strAttachmentURL = strAttachmentFilePath.Remove(0, strDestFilePath.Length + 1);
                                strAttachmentURL = strAttachmentURL.Replace("\\", "/");

                                // Non-ASCII characters are replaced with underscores just as in
                                // the first loop, keeping the URL ASCII-only.
                                if (ContainsUnicodeCharacter(strAttachmentURL))
                                {
                                    for (int k = 0; k < strAttachmentURL.Length; k++)
                                    {
                                        try
                                        {
                                            if (Convert.ToInt32(strAttachmentURL[k]) > 128)
                                            {
                                                string strK = strAttachmentURL.Substring(k, 1);

                                                strAttachmentURL = strAttachmentURL.Replace(strK, "_");
                                            }
                                        }
                                        catch
                                        { }
                                    }
                                }

                                strAttachment = strAttachment + "OPFAttachmentURL=" + "\"" + System.Security.SecurityElement.Escape(strAttachmentURL) + "\"" + "></messageAttachment>";

                                strXMLAttachmentList = strXMLAttachmentList + strAttachment;
                            }
                        }
                        catch (Exception ex)
                        {
                            string strError = string.Format("{0} exception caught", ex);
                            // Logs CXF004 and goes on with the next MailMessage attachment.
                            Log.WriteErrorLog(" " + strError + " CXF004");
                        }
                    }


                    // The same condition that opened the list now closes it, so the inserted text
                    // is a complete element.
                    if (mailMessage.Attachments.Count > 0 || mapiMessage.Attachments.Count > 0)
                    {
                        // Appends the closing tag of the list started when the attachment folder
                        // was created.
                        strXMLAttachmentList = strXMLAttachmentList + "</OPFMessageCopyAttachmentList>";

                        string strTarget = "<OPFMessageCopyBody";
                        // The list goes in front of the first occurrence of the plain body's
                        // opening tag; if the template lacks that tag, IndexOf returns -1, Insert
                        // throws and the whole list is dropped with CXF005.
                        int start = strXMLData.IndexOf(strTarget, 0);
                        strXMLData = strXMLData.Insert(start, strXMLAttachmentList);
                    }
                }
                catch (Exception ex)
                {
                    string strError = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strError + " CXF005");
                }

                //Message's Body...
                try
                {
                    // The element to rewrite depends on the body type: HTML bodies replace the
                    // HTML body element, and all other types replace the plain body element.
                    string strTarget1;
                    string strTarget2;

                    if (mapiMessage.BodyType == BodyContentType.Html)
                    {
                        strTarget1 = "<OPFMessageCopyHTMLBody";
                        strTarget2 = "</OPFMessageCopyHTMLBody>";
                    }
                    else
                    {
                        strTarget1 = "<OPFMessageCopyBody";
                        strTarget2 = "</OPFMessageCopyBody>";
                    }

                    // The closing tag is searched from the opening tag's offset, so a matching
                    // closing tag that appears earlier in the text cannot be picked.
                    int start = strXMLData.IndexOf(strTarget1, 0);
                    int end = strXMLData.IndexOf(strTarget2, start);

                    // end is moved past the closing tag, so the Remove below cuts the whole
                    // element, including any attributes the template put on it.
                    end = end + strTarget2.Length;
                    // The rebuilt element is inserted at the same start offset, so the body keeps
                    // its place in the document.
                    strXMLData = strXMLData.Remove(start, end - start);

                    string strAddBody = string.Empty;
                    string strBody = string.Empty;

                    // This repeats the choice made above, so the body format always matches the
                    // element that was cut out.
                    if (mapiMessage.BodyType == BodyContentType.Html)
                    {
                        // The HTML goes into CDATA unescaped; a "]]>" inside it is split over two
                        // sections, so it cannot end the section early.
                        strBody = "<![CDATA[" + mapiMessage.BodyHtml.Replace("]]>", "]]]]><![CDATA[>") + "]]>";
                    }
                    else
                    {
                        // Body...
                        strBody = mapiMessage.Body + "";
                        // Fixed special characters conversion issue...
                        strBody = strBody.Replace("&", "&amp;");
                        // The "&" replacement runs first so the entities added by these lines are
                        // not escaped again; "a<b & c" becomes "a&lt;b &amp; c". Appending ""
                        // above turns a null plain body into an empty one.
                        strBody = strBody.Replace("<", "&lt;");
                        strBody = strBody.Replace(">", "&gt;");
                        strBody = strBody.Replace("\"", "&quot;");
                        strBody = strBody.Replace("'", "&apos;");
                    }

                    // The rebuilt element carries only xml:space="preserve", so line breaks and
                    // spacing in the body are kept.
                    strAddBody = strTarget1 + " xml:space=\"preserve\">" + strBody + strTarget2;
                    strXMLData = strXMLData.Insert(start, strAddBody);
                }
                catch (Exception ex)
                {
                    string strError = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strError + " CXF006");
                }

                //CC Addresses...
                try
                {
                    //CC Email Addresses...
                    string strXMLEmailAddresses = string.Empty;

                    // The CC list element is opened only when there is at least one CC address;
                    // with none, nothing is inserted at all.
                    if (mailMessage.CC.Count > 0)
                    {

                        strXMLEmailAddresses = "<OPFMessageCopyCCAddresses xml:space=\"preserve\">";
                    }

                    //Check whether the CC Addresses count is greater than 0...
                    for (int i = 0; i < mailMessage.CC.Count; i++)
                    {
                        // The User part of each address becomes the contact name, and Address
                        // becomes the e-mail address.
                        string strOPFContactEmailAddressName = mailMessage.CC[i].User;

                        // Fixed special characters conversion issue...
                        strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("&", "&amp;");
                        // Each name and address gets the same five-entity escaping as the plain
                        // body, with "&" done first.
                        strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("<", "&lt;");
                        strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace(">", "&gt;");
                        strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("\"", "&quot;");
                        strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("'", "&apos;");


                        string strOPFContactEmailAddressAddress = mailMessage.CC[i].Address;

                        // Fixed special characters conversion issue...
                        strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("&", "&amp;");
                        strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("<", "&lt;");
                        strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace(">", "&gt;");
                        strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("\"", "&quot;");
                        strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("'", "&apos;");


                        // Each recipient becomes an empty emailAddress element whose data sits in
                        // three attributes.
                        strXMLEmailAddresses = strXMLEmailAddresses + "<emailAddress xml:space=\"preserve\" ";

                        strXMLEmailAddresses = strXMLEmailAddresses + "OPFContactEmailAddressAddress=" + "\"" + strOPFContactEmailAddressAddress + "\"" + " ";

                        strXMLEmailAddresses = strXMLEmailAddresses + "OPFContactEmailAddressName=" + "\"" + strOPFContactEmailAddressName + "\"" + " ";
 

                        // The address type attribute is the fixed value "0" for every entry, in
                        // CC, From and To alike.
                        strXMLEmailAddresses = strXMLEmailAddresses + "OPFContactEmailAddressType=\"0\"></emailAddress>";
                    }


                    if (mailMessage.CC.Count > 0)
                    {
                        strXMLEmailAddresses = strXMLEmailAddresses + "</OPFMessageCopyCCAddresses>";
                    }


                    //Save CC Addresses tag into that XML File...
                    if (mailMessage.CC.Count > 0)
                    {
                        // This check always passes when the count is above zero, because the
                        // opening tag was already added to the string.
                        if (strXMLEmailAddresses.Length > 0)
                        {
                            // The CC list is inserted in front of the To element, which the To
                            // step later finds again by searching for its opening tag.
                            string strTarget = "<OPFMessageCopyToAddresses";
                            int start = strXMLData.IndexOf(strTarget, 0);
                            strXMLData = strXMLData.Insert(start, strXMLEmailAddresses);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string strError = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strError + " CXF007");
                }

                // This value is shared with the message ID step: it is "none" when there is no
                // sender, the sender's address otherwise, and stays empty if the From step fails
                // before setting it.
                string strOPFContactEmailAddressAddress1 = string.Empty;
                try
                {
                    //From Addresses...
                    string strTarget10 = "<OPFMessageCopyFromAddresses";
                    string strTarget11 = "</OPFMessageCopyFromAddresses>";
                    // The template's From element is cut out from its opening tag through its
                    // closing tag, and the rebuilt one goes in at the same offset.
                    int start10 = strXMLData.IndexOf(strTarget10, 0);
                    int end10 = strXMLData.IndexOf(strTarget11, start10);

                    end10 = end10 + strTarget11.Length;
                    strXMLData = strXMLData.Remove(start10, end10 - start10);

                    string strXMLFromAddresses = string.Empty;

                    strXMLFromAddresses = "<OPFMessageCopyFromAddresses xml:space=\"preserve\">";
                    // Casting to object makes this a plain reference null check, ignoring any ==
                    // operator the address type may define.
                    if ((object)mailMessage.From == null)
                    {
                        // With no sender, a single entry with an empty name and an empty address
                        // is written, so the From element is never empty.
                        string strOPFContactEmailAddressName = "";
                        string strOPFContactEmailAddressAddress = "";

                        strOPFContactEmailAddressAddress1 = "none";

                        strXMLFromAddresses = strXMLFromAddresses + "<emailAddress xml:space=\"preserve\" ";

                        strXMLFromAddresses = strXMLFromAddresses + "OPFContactEmailAddressAddress=" + "\"" + strOPFContactEmailAddressAddress + "\"" + " ";

                        strXMLFromAddresses = strXMLFromAddresses + "OPFContactEmailAddressName=" + "\"" + strOPFContactEmailAddressName + "\"" + " ";

                        strXMLFromAddresses = strXMLFromAddresses + "OPFContactEmailAddressType=\"0\"></emailAddress>";
                    }
                    else
                    {
                        // From is the one sender address.
                        {
                            // A sender that is present is written as one entry, escaped the same
                            // way as the CC addresses.
                            string strOPFContactEmailAddressName = mailMessage.From.User;

                            // Fixed special characters conversion issue...
                            strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("&", "&amp;");
                            strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("<", "&lt;");
                            strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace(">", "&gt;");
                            strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("\"", "&quot;");
                            strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("'", "&apos;");


                            string strOPFContactEmailAddressAddress = mailMessage.From.Address;

                            // Fixed special characters conversion issue...
                            strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("&", "&amp;");
                            strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("<", "&lt;");
                            strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace(">", "&gt;");
                            strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("\"", "&quot;");
                            strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("'", "&apos;");


                          strXMLFromAddresses = strXMLFromAddresses + "<emailAddress xml:space=\"preserve\" ";

                          strXMLFromAddresses = strXMLFromAddresses + "OPFContactEmailAddressAddress=" + "\"" + strOPFContactEmailAddressAddress + "\"" + " ";

                          strXMLFromAddresses = strXMLFromAddresses + "OPFContactEmailAddressName=" + "\"" + strOPFContactEmailAddressName + "\"" + " ";

                          strXMLFromAddresses = strXMLFromAddresses + "OPFContactEmailAddressType=\"0\"></emailAddress>";
                        }

                        // Reading the address again sits in its own try, so a failure here leaves
                        // the sender value empty without losing the From element built above.
                        try
                        {
                            // The message ID uses the sender's address.
                            strOPFContactEmailAddressAddress1 = mailMessage.From.Address;
                        }
                        catch
                        { }
                    }

                    // The rebuilt element is inserted where the old one was removed.
                    strXMLFromAddresses = strXMLFromAddresses + "</OPFMessageCopyFromAddresses>";
                    strXMLData = strXMLData.Insert(start10, strXMLFromAddresses);
                }
                catch (Exception ex)
                {
                    string strError = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strError + " CXF008");
                }

                //Message ID...
                try
                {
                    string strTarget10 = string.Empty;
                    string strTarget11 = string.Empty;

                    strTarget10 = "<OPFMessageCopyMessageID";
                    strTarget11 = "</OPFMessageCopyMessageID>";

                    // The template's message ID element is replaced in the same cut-and-insert way
                    // as the other single-value elements.
                    int start10 = strXMLData.IndexOf(strTarget10, 0);
                    int end10 = strXMLData.IndexOf(strTarget11, start10);

                    end10 = end10 + strTarget11.Length;
                    strXMLData = strXMLData.Remove(start10, end10 - start10);

                    string strMessageId;
                    strMessageId = num.ToString() + "_" + strOPFContactEmailAddressAddress1 +"@talsatix";

                    // The ID is wrapped in escaped angle brackets, so after parsing it reads as
                    // the ID enclosed in "<" and ">".
                    string strSenderName = strTarget10 + " xml:space=\"preserve\">" + "&lt;" + strMessageId + "&gt;" + strTarget11;
                    strXMLData = strXMLData.Insert(start10, strSenderName);
                }
                catch
                {
                }

                //To Addresses...
                try
                {
                    // The To element is rebuilt even when there are no To recipients, which leaves
                    // it as an empty list element.
                    string strTarget1 = "<OPFMessageCopyToAddresses";
                    string strTarget2 = "</OPFMessageCopyToAddresses>";
                    // The CC list inserted earlier sits in front of this tag, so cutting from here
                    // leaves it in place.
                    int start = strXMLData.IndexOf(strTarget1, 0);
                    int end = strXMLData.IndexOf(strTarget2, start);

                    end = end + strTarget2.Length;
                    strXMLData = strXMLData.Remove(start, end - start);

                    string strXMLEmailAddresses = string.Empty;

                    strXMLEmailAddresses = "<OPFMessageCopyToAddresses xml:space=\"preserve\">";

                    //Check whether the To Addresses count is greater than 0...
                    for (int i = 0; i < mailMessage.To.Count; i++)
                    {
                        // The same name and address mapping and escaping as the CC list.
                        string strOPFContactEmailAddressName = mailMessage.To[i].User;

                        // Fixed special characters conversion issue...
                        strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("&", "&amp;");
                        strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("<", "&lt;");
                        strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace(">", "&gt;");
                        strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("\"", "&quot;");
                        strOPFContactEmailAddressName = strOPFContactEmailAddressName.Replace("'", "&apos;");


                        string strOPFContactEmailAddressAddress = mailMessage.To[i].Address;

                        // Fixed special characters conversion issue...
                        strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("&", "&amp;");
                        strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("<", "&lt;");
                        strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace(">", "&gt;");
                        strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("\"", "&quot;");
                        strOPFContactEmailAddressAddress = strOPFContactEmailAddressAddress.Replace("'", "&apos;");


                        strXMLEmailAddresses = strXMLEmailAddresses + "<emailAddress xml:space=\"preserve\" ";

                        strXMLEmailAddresses = strXMLEmailAddresses + "OPFContactEmailAddressAddress=" + "\"" + strOPFContactEmailAddressAddress + "\"" + " ";

                        strXMLEmailAddresses = strXMLEmailAddresses + "OPFContactEmailAddressName=" + "\"" + strOPFContactEmailAddressName + "\"" + " ";

                        strXMLEmailAddresses = strXMLEmailAddresses + "OPFContactEmailAddressType=\"0\"></emailAddress>";
                    }

                    // The closing tag is added after the loop, so the list element is complete
                    // even with zero recipients.
                    strXMLEmailAddresses = strXMLEmailAddresses + "</OPFMessageCopyToAddresses>";

                    //Save To Addresses tag into that XML File...
                    strXMLData = strXMLData.Insert(start, strXMLEmailAddresses);
                }
                catch (Exception ex)
                {
                    string strError = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strError + " CXF009");
                }

                //Subject...
                try
                {
                    string strTarget10 = "<OPFMessageCopySubject";
                    string strTarget11 = "</OPFMessageCopySubject>";
                    // The subject element is cut out and rebuilt at the same offset.
                    int start10 = strXMLData.IndexOf(strTarget10, 0);
                    int end10 = strXMLData.IndexOf(strTarget11, start10);

                    end10 = end10 + strTarget11.Length;
                    strXMLData = strXMLData.Remove(start10, end10 - start10);

                    string strSubjectAddress = string.Empty;

                    // The subject comes from the MAPI message, while the addresses came from the
                    // MailMessage.
                    string strSubject = mapiMessage.Subject;

                    // Fixed special characters conversion issue...
                    strSubject = strSubject.Replace("&", "&amp;");
                    // The subject gets the same five-entity escaping as the other text values,
                    // with "&" replaced first.
                    strSubject = strSubject.Replace("<", "&lt;");
                    strSubject = strSubject.Replace(">", "&gt;");
                    strSubject = strSubject.Replace("\"", "&quot;");
                    strSubject = strSubject.Replace("'", "&apos;");

                    strSubjectAddress = strTarget10 + " xml:space=\"preserve\">" + strSubject + strTarget11;
                    strXMLData = strXMLData.Insert(start10, strSubjectAddress);
                }
                catch (Exception ex)
                {
                    string strError = string.Format("{0} exception caught", ex);
                    Log.WriteErrorLog(" " + strError + " CXF010");
                }

                //Time Fields...
                {
                    //ModTime...
                    try
                    {
                        string strTarget10 = "<OPFMessageCopyModDate";
                        string strTarget11 = "</OPFMessageCopyModDate>";
                        // The modification date element is rebuilt from DeliveryTime in the form
                        // year-month-dayThour:minute:second.
                        int start10 = strXMLData.IndexOf(strTarget10, 0);
                        int end10 = strXMLData.IndexOf(strTarget11, start10);

                        end10 = end10 + strTarget11.Length;
                        strXMLData = strXMLData.Remove(start10, end10 - start10);

                        DateTime dt;
                        dt = mapiMessage.DeliveryTime;
                        // ToUniversalTime leaves a UTC value unchanged and treats a Local or
                        // Unspecified value as local time, so the written time is in UTC but
                        // carries no zone suffix.
                        dt = dt.ToUniversalTime();


                        string Month = dt.Month.ToString();
                        // Single-digit parts get a leading zero: month 3 becomes "03" while 12
                        // stays "12"; the same applies to day, hour, minute and second.
                        if (Month.Length != 2)
                        {
                            Month = Month.Insert(0, "0");
                        }

                        dt = mapiMessage.DeliveryTime;
                        dt = dt.ToUniversalTime();
                        string Day = dt.Day.ToString();
                        if (Day.Length != 2)
                        {
                            Day = Day.Insert(0, "0");
                        }

                        dt = mapiMessage.DeliveryTime;
                        dt = dt.ToUniversalTime();
                        string Hour = dt.Hour.ToString();
                        if (Hour.Length != 2)
                        {
                            Hour = Hour.Insert(0, "0");
                        }

                        dt = mapiMessage.DeliveryTime;
                        dt = dt.ToUniversalTime();
                        string Minute = dt.Minute.ToString();
                        if (Minute.Length != 2)
                        {
                            Minute = Minute.Insert(0, "0");
                        }

                        dt = mapiMessage.DeliveryTime;
                        dt = dt.ToUniversalTime();
                        string Second = dt.Second.ToString();
                        if (Second.Length != 2)
                        {
                            Second = Second.Insert(0, "0");
                        }

                        // The year is not padded; every other part is two digits, giving a value
                        // shaped like "YYYY-MM-DDTHH:MM:SS".
                        var strModTime = dt.Year.ToString() + "-" + Month + "-" + Day + "T" + Hour + ":" + Minute + ":" + Second;
                        string strTime = string.Empty;

                        strTime = strTarget10 + " xml:space=\"preserve\">" + strModTime + strTarget11;
                        strXMLData = strXMLData.Insert(start10, strTime);
                    }
                    catch (Exception ex)
                    {
                        string strError = string.Format("{0} exception caught", ex);
                        // If formatting the date throws, the template's own modification date
                        // element is kept and CXF011 is logged.
                        Log.WriteErrorLog(" " + strError + " CXF011");
                    }


                    //ReceivedTime...
                    try
                    {
                        string strTarget10 = "<OPFMessageCopyReceivedTime";
                        string strTarget11 = "</OPFMessageCopyReceivedTime>";
                        // The received time is also built from DeliveryTime, so it matches the
                        // modification date exactly.
                        int start10 = strXMLData.IndexOf(strTarget10, 0);
                        int end10 = strXMLData.IndexOf(strTarget11, start10);

                        end10 = end10 + strTarget11.Length;
                        strXMLData = strXMLData.Remove(start10, end10 - start10);

                        DateTime dt;
                        dt = mapiMessage.DeliveryTime;
                        dt = dt.ToUniversalTime();

                        string Month = dt.Month.ToString();
                        if (Month.Length != 2)
                        {
                            Month = Month.Insert(0, "0");
                        }

                        dt = mapiMessage.DeliveryTime;
                        dt = dt.ToUniversalTime();
                        string Day = dt.Day.ToString();
                        if (Day.Length != 2)
                        {
                            Day = Day.Insert(0, "0");
                        }

                        dt = mapiMessage.DeliveryTime;
                        dt = dt.ToUniversalTime();
                        string Hour = dt.Hour.ToString();
                        if (Hour.Length != 2)
                        {
                            Hour = Hour.Insert(0, "0");
                        }

                        dt = mapiMessage.DeliveryTime;
                        dt = dt.ToUniversalTime();
                        string Minute = dt.Minute.ToString();
                        if (Minute.Length != 2)
                        {
                            Minute = Minute.Insert(0, "0");
                        }

                        dt = mapiMessage.DeliveryTime;
                        dt = dt.ToUniversalTime();
                        string Second = dt.Second.ToString();
                        if (Second.Length != 2)
                        {
                            Second = Second.Insert(0, "0");
                        }

                        // The same layout as the modification date: unpadded year, two-digit
                        // parts, a "T" separator and no zone suffix.
                        var strReceivedTime = dt.Year.ToString() + "-" + Month + "-" + Day + "T" + Hour + ":" + Minute + ":" + Second;

                        string strTime = string.Empty;
                        strTime = strTarget10 + " xml:space=\"preserve\">" + strReceivedTime + strTarget11;
                        strXMLData = strXMLData.Insert(start10, strTime);
                    }
                    catch (Exception ex)
                    {
                        string strError = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strError + " CXF012");
                    }


                    //ClientSubmitTime...
                    try
                    {
                        string strTarget10 = "<OPFMessageCopySentTime";
                        string strTarget11 = "</OPFMessageCopySentTime>";
                        // The sent time is built from ClientSubmitTime with the same UTC
                        // conversion and zero padding.
                        int start10 = strXMLData.IndexOf(strTarget10, 0);
                        int end10 = strXMLData.IndexOf(strTarget11, start10);

                        end10 = end10 + strTarget11.Length;
                        strXMLData = strXMLData.Remove(start10, end10 - start10);

                        DateTime dt;
                        dt = mapiMessage.ClientSubmitTime;
                        dt = dt.ToUniversalTime();

                        string Month = dt.Month.ToString();
                        if (Month.Length != 2)
                        {
                            Month = Month.Insert(0, "0");
                        }

                        dt = mapiMessage.ClientSubmitTime;
                        dt = dt.ToUniversalTime();
                        string Day = dt.Day.ToString();
                        if (Day.Length != 2)
                        {
                            Day = Day.Insert(0, "0");
                        }

                        dt = mapiMessage.ClientSubmitTime;
                        dt = dt.ToUniversalTime();
                        string Hour = dt.Hour.ToString();
                        if (Hour.Length != 2)
                        {
                            Hour = Hour.Insert(0, "0");
                        }

                        dt = mapiMessage.ClientSubmitTime;
                        dt = dt.ToUniversalTime();
                        string Minute = dt.Minute.ToString();
                        if (Minute.Length != 2)
                        {
                            Minute = Minute.Insert(0, "0");
                        }

                        dt = mapiMessage.ClientSubmitTime;
                        dt = dt.ToUniversalTime();
                        string Second = dt.Second.ToString();
                        if (Second.Length != 2)
                        {
                            Second = Second.Insert(0, "0");
                        }

                        // The same layout as the other two timestamps, so all three date elements
                        // share one format.
                        var strClientSubmittedTime = dt.Year.ToString() + "-" + Month + "-" + Day + "T" + Hour + ":" + Minute + ":" + Second;

                        string strTime = string.Empty;
                        strTime = strTarget10 + " xml:space=\"preserve\">" + strClientSubmittedTime + strTarget11;
                        strXMLData = strXMLData.Insert(start10, strTime);
                    }
                    catch (Exception ex)
                    {
                        string strError = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strError + " CXF013");
                    }
                }


                //Message Type (HTML/Plain)...
                if (mapiMessage.BodyType == BodyContentType.Html)
                {
                    // The HTML flag is set to "1" only for HTML bodies; for other body types the
                    // template's value is left as it is.
                    try
                    {
                        string strTarget10 = "<OPFMessageGetHasHTML";
                        string strTarget11 = "</OPFMessageGetHasHTML>";
                        int start10 = strXMLData.IndexOf(strTarget10, 0);
                        // The element is cut out and rebuilt like the other single-value elements;
                        // the closing tag is searched only after the opening one.
                        int end10 = strXMLData.IndexOf(strTarget11, start10);

                        end10 = end10 + strTarget11.Length;
                        strXMLData = strXMLData.Remove(start10, end10 - start10);

                        string strHasHTML = strTarget10 + " xml:space=\"preserve\">" + "1" + strTarget11;
                        strXMLData = strXMLData.Insert(start10, strHasHTML);
                    }
                    catch (Exception ex)
                    {
                        string strError = string.Format("{0} exception caught", ex);
                        Log.WriteErrorLog(" " + strError + " CXF014");
                    }
                }

                // A single write replaces the copied template with the edited text, encoded as
                // UTF-8 to match the decoding at the start.
                File.WriteAllBytes(strXMLPath, System.Text.Encoding.UTF8.GetBytes(strXMLData));
            }
            catch (Exception ex)
            {
                string strError = string.Format("{0} exception caught", ex);
                // CXF015 covers failures of the template copy, the read-back or the final write.
                Log.WriteErrorLog(" " + strError + " CXF015");
            }
        }

        /// <summary>
        /// Returns true when any UTF-16 code unit in the string is above 127, and false for an
        /// empty string; a null argument makes Any throw ArgumentNullException.
        /// </summary>
        public bool ContainsUnicodeCharacter(string input)
        {
            return input.Any(c => c > 127);
        }
    }
}
