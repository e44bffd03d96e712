/*
 * Copies one Aspose mail message into a Microsoft Graph mailbox folder as a new message, mainly
 * through one async method. Each part of the message (body, each recipient list, date parts,
 * attachments, sender) is read in its own try/catch, so a failure in one part is logged with its
 * own code and the rest carries on with defaults. The built message is posted to the folder
 * through the shared target Graph client. Once the post returns a message, linked resources are
 * uploaded one by one as attachments of that created message. Transient or token errors trigger
 * one token refresh and one retry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using Aspose.Email.Mapi;
using Foundation;
using AppKit;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Pop3;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using MailKit.Net.Imap;
using MailKit.Search;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using Task = System.Threading.Tasks.Task;

namespace MacMBoxExport
{
	public partial class ViewController : NSViewController
	{
		#region MSGraph
		
		/// <summary>
		/// Returns the created Graph message, or null when building or posting fails, when the
		/// outer catch fires, or when a token refresh fails; flag becomes IsRead and folderID picks
		/// the target mail folder.
		/// </summary>
		public async System.Threading.Tasks.Task<Microsoft.Graph.Models.Message> CreateMessageMSGraph(Aspose.Email.MailMessage mailMessage, bool flag, string folderID)
		{

			// Stays null unless a post succeeds, so it doubles as the success signal that gates
			// the linked-resource upload phase.
			Microsoft.Graph.Models.Message mess = null;
			// Set when the message or any alternate view has linked resources; only then does the
			// second upload phase run.
			bool linkedresFlag = false;
			try
			{
				string bodyContent = string.Empty;
				// Defaults to Html with empty content, which is what gets posted when BodyType
				// matches none of the three branches.
				Microsoft.Graph.Models.BodyType bodyType = Microsoft.Graph.Models.BodyType.Html;
				try
				{
					// PlainText and Rtf both send the plain Body as Text; only Html uses HtmlBody.
					if (mailMessage.BodyType == Aspose.Email.Mapi.BodyContentType.PlainText)
					{
						bodyContent = mailMessage.Body;
						bodyType = Microsoft.Graph.Models.BodyType.Text;
					}
					else if (mailMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
					{
						bodyContent = mailMessage.HtmlBody;
						bodyType = Microsoft.Graph.Models.BodyType.Html;
					}
					else if (mailMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Rtf)
					{
						bodyContent = mailMessage.Body;
						bodyType = Microsoft.Graph.Models.BodyType.Text;
					}
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.001");
				}

				// To, CC, Bcc and ReplyTo are each converted the same way, keeping address and
				// display name; an exception in one list leaves that list with the entries added
				// before the failure.
				List<Microsoft.Graph.Models.Recipient> toList = new List<Microsoft.Graph.Models.Recipient>();
				try
				{
					foreach (MailAddress address in mailMessage.To)
					{
						string recTo = address.Address;
						toList.Add(new Microsoft.Graph.Models.Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = recTo, Name = address.DisplayName } });
					}
				}catch(Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.002");
				}

				List<Microsoft.Graph.Models.Recipient> ccList = new List<Microsoft.Graph.Models.Recipient>();
				try
				{
					foreach (MailAddress address in mailMessage.CC)
					{
						string recTo = address.Address;
						ccList.Add(new Microsoft.Graph.Models.Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = recTo, Name = address.DisplayName } });
					}
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.003");
				}
				List<Microsoft.Graph.Models.Recipient> bccList = new List<Microsoft.Graph.Models.Recipient>();
				try
				{
					foreach (MailAddress address in mailMessage.Bcc)
					{
						string recTo = address.Address;
						bccList.Add(new Microsoft.Graph.Models.Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = recTo, Name = address.DisplayName } });
					}
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.004");
				}
				List<Microsoft.Graph.Models.Recipient> recList = new List<Microsoft.Graph.Models.Recipient>();
				try
				{
					foreach (MailAddress address in mailMessage.ReplyToList)
					{
						string recTo = address.Address;
						recList.Add(new Microsoft.Graph.Models.Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = recTo, Name = address.DisplayName } });
					}
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.005");
				}
				// Each date part is zero-padded to two digits, e.g. month 3 gives "3", length 1,
				// so it becomes "03"; a failing part falls back to "00" in most of these blocks.
				string sDate = string.Empty;
				try
				{
					DateTime dtDate = mailMessage.Date;
					int iDate = dtDate.Month;
					sDate = iDate.ToString();
					if (sDate.Length == 1)
						sDate = "0" + sDate;
					if (sDate.Length == 0)
						sDate = "00";
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.006");
					sDate = "00";
				}
				string sDate1 = string.Empty;
				try
				{
					DateTime dtDate = mailMessage.Date;
					int iDate = dtDate.Day;
					sDate1 = iDate.ToString();
					if (sDate1.Length == 1)
						sDate1 = "0" + sDate1;
					if (sDate1.Length == 0)
						sDate1 = "00";
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.007");
					sDate1 = "00";
				}
				string sDate2 = string.Empty;
				try
				{
					DateTime dtDate = mailMessage.Date;
					int iDate = dtDate.Hour;
					sDate2 = iDate.ToString();
					if (sDate2.Length == 1)
						sDate2 = "0" + sDate2;
					if (sDate2.Length == 0)
						sDate2 = "00";
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.008");
					sDate2 = "00";
				}
				string sDate3 = string.Empty;
				try
				{
					DateTime dtDate = mailMessage.Date;
					int iDate = dtDate.Minute;
					sDate3 = iDate.ToString();
					if (sDate3.Length == 1)
						sDate3 = "0" + sDate3;
					if (sDate3.Length == 0)
						sDate3 = "00";
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.009");
					sDate3 = "00";
				}
				string sDate4 = string.Empty;
				try
				{
					DateTime dtDate = mailMessage.Date;
					int iDate = dtDate.Second;
					sDate4 = iDate.ToString();
					if (sDate4.Length == 1)
						sDate4 = "0" + sDate4;
					if (sDate4.Length == 0)
						sDate4 = "00";
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.010");
				}
				// Produces a yyyy-MM-ddTHH:mm:ss string with no offset, used below as the value of
				// two extended properties.
				string fDate = mailMessage.Date.Year.ToString() + "-" + sDate + "-" + sDate1 + "T" + sDate2 + ":" + sDate3 + ":" + sDate4;

				// attFlag can only be switched on here and again at the later count check, never
				// switched off.
				bool attFlag = false;
				int count = 0;
				try
				{
					count = mailMessage.Attachments.Count;
					if (count > 0) attFlag = true;
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.01101");
				}
				// Builds Graph file attachments in memory so they are sent inline with the message
				// create request instead of as separate uploads; any exception inside the loop
				// stops the remaining attachments from being added.
				List<Microsoft.Graph.Models.Attachment> attList = new System.Collections.Generic.List<Microsoft.Graph.Models.Attachment>();
				try
				{
					if (count > 0)
					{
						foreach (Aspose.Email.Attachment att in mailMessage.Attachments)
						{

							Aspose.Email.ContentType attType = att.ContentType;
							Stream streamAtt = att.ContentStream;

							// Rewinds the stream before copying, since it may already have been
							// read and CopyTo starts at the current position.
							streamAtt.Position = 0;
							byte[] fileContent = null;

							// Name fallback order is attachment name, then content-disposition
							// file name, then content-type name, then "Default".
							string attName = att.Name;
							if (string.IsNullOrEmpty(attName))
							{
								attName = att.ContentDisposition.FileName;
							}
							if (string.IsNullOrEmpty(attName))
							{
								attName = attType.Name;
							}
							if (string.IsNullOrEmpty(attName))
							{
								attName = "Default";
							}
							// Message-type media gets an ".eml" suffix unless the name already
							// ends with it, e.g. "Forwarded" becomes "Forwarded.eml" while
							// "note.eml" is kept since ".eml" is found at index 4.
							if (attType.MediaType.IndexOf("message") != -1 && (attName.Length < 4 || attName.IndexOf(".eml", attName.Length - 4) == -1))
							{
								attName = attName + ".eml";
							}

							using (MemoryStream ms = new MemoryStream())
							{
								streamAtt.CopyTo(ms);
								fileContent = ms.ToArray();
							}

							// Size is the stream length cast to int, and the modification date is
							// only relabelled as UTC by SpecifyKind, not converted.
							attList.Add(new Microsoft.Graph.Models.FileAttachment
							{
								Name = attName,

								ContentId = att.ContentId,
								ContentBytes = fileContent,
								ContentType = attType.MediaType,
								OdataType = "#microsoft.graph.fileAttachment",
								IsInline = att.ContentDisposition.Inline,
								Size = (int)att.ContentStream.Length,
								LastModifiedDateTime = DateTime.SpecifyKind(att.ContentDisposition.ModificationDate, DateTimeKind.Utc)

							});
						}
					}
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.011");
				}
				
				// These two checks only decide whether phase two runs; the resources themselves
				// are read again after the post.
				try
				{
					if (mailMessage.LinkedResources.Count > 0)
					{
						linkedresFlag = true;
					}
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.012");
				}
				try
				{
					if (mailMessage.AlternateViews.Count > 0)
					{
						foreach (AlternateView alternateView in mailMessage.AlternateViews)
						{
							if (alternateView.LinkedResources.Count > 0)
							{
								linkedresFlag = true;
							}

						}
					}
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.013");
				}
				string subjectds = string.Empty;
				string notetext = string.Empty;
				// subjectds and notetext are filled or declared here but not used further in this
				// method.
				try
				{
					subjectds = mailMessage.Subject;
					if (mailMessage.Subject.IndexOf("Re: ", 0) != -1) { mailMessage.Subject.Remove(0, 4); }
					if (mailMessage.Subject.IndexOf("Fw: ", 0) != -1) { mailMessage.Subject.Remove(0, 4); }
					// Recomputes count from the attachments actually built, so attFlag is raised
					// if at least one made it into the list.
					count = attList.Count;
					if (count > 0) attFlag = true;
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.014");
				}
				string senderEmail = string.Empty;
				string senderName = string.Empty;
				try
				{
					// If From is null the exception is logged and sender fields stay empty
					// strings.
					senderEmail = mailMessage.From.Address;
					senderName = mailMessage.From.DisplayName;
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.01401");
				}
				// Stays null if building the request throws, which skips the post entirely and
				// makes the method return null.
				Microsoft.Graph.Models.Message requestBody = null;

				try
				{
					// Sender carries only the address, while From carries both address and display
					// name.
					requestBody = new Microsoft.Graph.Models.Message
					{
						Subject = mailMessage.Subject,
						Body = new Microsoft.Graph.Models.ItemBody
						{
							ContentType = bodyType,
							Content = bodyContent,
						},
						IsRead = flag,
						ToRecipients = toList,
						CcRecipients = ccList,
						BccRecipients = bccList,
						ReplyTo = recList,
						Sender = new Microsoft.Graph.Models.Recipient
						{
							EmailAddress = new Microsoft.Graph.Models.EmailAddress
							{
								Address = senderEmail,
							},
						},
						From = new Microsoft.Graph.Models.Recipient
						{
							EmailAddress = new Microsoft.Graph.Models.EmailAddress
							{
								Address = senderEmail,
								Name = senderName
							},
						},
						HasAttachments = attFlag,
						Attachments = attList,
						SingleValueExtendedProperties = new List<Microsoft.Graph.Models.SingleValueLegacyExtendedProperty>
						{
							new Microsoft.Graph.Models.SingleValueLegacyExtendedProperty
							{
								// These extended properties are sent with the create request; the
								// two SystemTime entries both take the fDate string built above.
								Id = "Integer 0x0E07",
								Value = "4",
							},
							new Microsoft.Graph.Models.SingleValueLegacyExtendedProperty
							{
								Id = "SystemTime 0x0039",
								Value = fDate,
							},
							new Microsoft.Graph.Models.SingleValueLegacyExtendedProperty
							{
								Id = "SystemTime 0x0E06",
								Value = fDate,
							},

						},
					};
				}
				catch (Exception ex)
				{
					string errMsg = $"{ex} exception caught";
					Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.015");
				}

				if (requestBody != null)
				{
					try
					{
						// Posts the full message with its inline attachment list to the chosen
						// folder of the signed-in user.
						mess = await Constants.graphClientTar.Me.MailFolders[folderID].Messages.PostAsync(requestBody);
					}
					catch (Exception e)
					{
						string errMsg = $"{e} exception caught";
						Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.016");
						// The retry decision matches substrings in the full exception text,
						// including type names and token error markers; any other failure is only
						// logged and mess stays null.
						if (errMsg.IndexOf("Connection timed out", 0) != -1 || errMsg.IndexOf("The OData request is not supported.", 0) != -1 || errMsg.IndexOf("HttpRequestException", 0) != -1 || errMsg.IndexOf("TaskCanceledException", 0) != -1 || errMsg.IndexOf("does not have a factory registered to be parsed", 0) != -1 || errMsg.IndexOf("InvalidAuthenticationToken", 0) != -1 || errMsg.IndexOf("IDX14100", 0) != -1 || errMsg.IndexOf("JWT is not well formed", 0) != -1 || errMsg.IndexOf("the token is expired", 0) != -1)
						{
							// One refresh, then one retry; a failed refresh returns null from the
							// whole method straight away.
							bool flg = RefreshOTar();
							if (!flg)
							{
								Log.WriteErrorLog("Token Refresh failed 0015");
								return null;
							}
							try
							{
								// A failure of this retry is logged and leaves mess null, so the
								// linked-resource phase is skipped.
								mess = await Constants.graphClientTar.Me.MailFolders[folderID].Messages.PostAsync(requestBody);
							}
							catch (Exception ex)
							{
								string errMsg1 = $"{ex} exception caught";
								Log.WriteErrorLog(" " + errMsg1 + " in VC.CMMSG.017");
							}
						}
					}
				}
				// Phase two needs mess.Id, so linked resources can only be uploaded once the
				// message exists on the server.
				if (mess != null)
				{
					if (linkedresFlag)
					{
						try
						{
							// Top-level linked resources are uploaded first, then those inside
							// alternate views, each in a separate try block so a failure in one
							// group does not stop the other.
							if (mailMessage.LinkedResources.Count > 0)
							{
								LinkedResourceCollection linkedResources = mailMessage.LinkedResources;
								foreach (LinkedResource linkedResource in linkedResources)
								{
									Stream streamAtt = linkedResource.ContentStream;
									streamAtt.Position = 0;
									byte[] fileContent = null;
									// If the copy throws, fileContent stays null and the
									// attachment is still built and posted with null content.
									try
									{
										using (MemoryStream ms = new MemoryStream())
										{

											streamAtt.CopyTo(ms);
											fileContent = ms.ToArray();
										}

									}
									catch (Exception ex)
									{
										string errMsg = string.Format("{0} exception caught", ex);
										Log.WriteErrorLog("ListFolders failed - " + errMsg);
									}
									// Linked resources skip the attachment-name step and start
									// from the content-disposition file name, then content-type
									// name, then "Default".
									string attName = linkedResource.ContentDisposition.FileName;
									if (string.IsNullOrEmpty(attName))
									{
										attName = linkedResource.ContentType.Name;
									}
									if (string.IsNullOrEmpty(attName))
									{
										attName = "Default";
									}
									// Besides the usual fields, the media type is also placed in
									// AdditionalData under two extra keys sent with the
									// attachment.
									Microsoft.Graph.Models.FileAttachment fileAttachment = new Microsoft.Graph.Models.FileAttachment
									{
										Name = attName,

										ContentId = linkedResource.ContentId,
										ContentBytes = fileContent,
										ContentType = linkedResource.ContentType.MediaType,
										OdataType = "#microsoft.graph.fileAttachment",
										IsInline = linkedResource.ContentDisposition.Inline,
										Size = (int)linkedResource.ContentStream.Length,

										AdditionalData = new System.Collections.Generic.Dictionary<string, object>
									{
									  {
										  "@odata.mediaContentType",
										  linkedResource.ContentType.MediaType
									  },
										{
										  $"value",
										  linkedResource.ContentType.MediaType
									  },

									},
									};
									// Each resource is posted separately to the created message's
									// attachments, using the same refresh-and-retry-once rule as
									// the message post.
									try
									{
										await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(fileAttachment);
									}
									catch (Exception e)
									{
										string errMsg = $"{e} exception caught";
										Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.0161");
										if (errMsg.IndexOf("Connection timed out", 0) != -1 || errMsg.IndexOf("The OData request is not supported.", 0) != -1 || errMsg.IndexOf("HttpRequestException", 0) != -1 || errMsg.IndexOf("TaskCanceledException", 0) != -1 || errMsg.IndexOf("does not have a factory registered to be parsed", 0) != -1 || errMsg.IndexOf("InvalidAuthenticationToken", 0) != -1 || errMsg.IndexOf("IDX14100", 0) != -1 || errMsg.IndexOf("JWT is not well formed", 0) != -1 || errMsg.IndexOf("the token is expired", 0) != -1)
										{
											// A failed refresh here returns null even though the
											// message itself was already created, ending all
											// remaining uploads.
											bool flg = RefreshOTar();
											if (!flg)
											{
												Log.WriteErrorLog("Token Refresh failed 001512");
												return null;
											}
											try
											{
												await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(fileAttachment);
											}
											catch (Exception ex)
											{
												string errMsg1 = $"{ex} exception caught";
												Log.WriteErrorLog(" " + errMsg1 + " in VC.CMMSG.0171");
											}
										}
									}
								}
							}

						}
						catch (Exception ex)
						{
							string errMsg = string.Format("{0} exception caught", ex);
							Log.WriteErrorLog("ListFolders failed - " + errMsg);
						}
						// Repeats the upload for resources nested in alternate views; unlike the
						// top-level loop, a failed stream copy here throws to the outer catch and
						// stops the remaining views.
						try
						{
							if (mailMessage.AlternateViews.Count > 0)
							{
								AlternateViewCollection alternateViews = mailMessage.AlternateViews;
								foreach (AlternateView alternateView in alternateViews)
								{
									if (alternateView.LinkedResources.Count > 0)
									{
										LinkedResourceCollection linkedResources = alternateView.LinkedResources;
										foreach (LinkedResource linkedResource in linkedResources)
										{
											byte[] fileContent = null;
											Stream streamAtt = linkedResource.ContentStream;
											streamAtt.Position = 0;
											using (MemoryStream ms = new MemoryStream())
											{

												streamAtt.CopyTo(ms);
												fileContent = ms.ToArray();
											}
											string attName = linkedResource.ContentDisposition.FileName;
											if (string.IsNullOrEmpty(attName))
											{
												attName = linkedResource.ContentType.Name;
											}
											if (string.IsNullOrEmpty(attName))
											{
												attName = "Default";
											}
											// The list holds exactly one attachment, so the loop
											// below posts it once.
											List<Microsoft.Graph.Models.Attachment> attList1 = new System.Collections.Generic.List<Microsoft.Graph.Models.Attachment>();
											attList1.Add(new Microsoft.Graph.Models.FileAttachment
											{
												Name = attName,

												ContentId = linkedResource.ContentId,
												ContentBytes = fileContent,
												ContentType = linkedResource.ContentType.MediaType,
												OdataType = "#microsoft.graph.fileAttachment",
												IsInline = linkedResource.ContentDisposition.Inline,
												Size = (int)linkedResource.ContentStream.Length,

												AdditionalData = new System.Collections.Generic.Dictionary<string, object>
										{
										  {
											  "@odata.mediaContentType",
											  linkedResource.ContentType.MediaType
										  },
											{
											  $"value",
											  linkedResource.ContentType.MediaType
										  },

										},
											});
											foreach (Microsoft.Graph.Models.Attachment fileAttachment in attList1)
											{
												try
												{
													await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(fileAttachment);
												}
												catch (Exception e)
												{
													string errMsg = $"{e} exception caught";
													Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.0162");
													// Same retry conditions as the message post; a
													// non-matching error is logged and the loop moves on
													// to the next resource.
													if (errMsg.IndexOf("Connection timed out", 0) != -1 || errMsg.IndexOf("The OData request is not supported.", 0) != -1 || errMsg.IndexOf("HttpRequestException", 0) != -1 || errMsg.IndexOf("TaskCanceledException", 0) != -1 || errMsg.IndexOf("does not have a factory registered to be parsed", 0) != -1 || errMsg.IndexOf("InvalidAuthenticationToken", 0) != -1 || errMsg.IndexOf("IDX14100", 0) != -1 || errMsg.IndexOf("JWT is not well formed", 0) != -1 || errMsg.IndexOf("the token is expired", 0) != -1)
													{
														bool flg = RefreshOTar();
														if (!flg)
														{
															Log.WriteErrorLog("Token Refresh failed 001513");
															return null;
														}
														try
														{
															await Constants.graphClientTar.Me.MailFolders[folderID].Messages[mess.Id].Attachments.PostAsync(fileAttachment);
														}
														catch (Exception ex)
														{
															string errMsg1 = $"{ex} exception caught";
															Log.WriteErrorLog(" " + errMsg1 + " in VC.CMMSG.0172");
														}
													}
												}
											}
										}
									}
								}
							}

						}
						catch (Exception ex)
						{
							string errMsg = string.Format("{0} exception caught", ex);
							Log.WriteErrorLog("ListFolders failed - " + errMsg);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception not caught by an inner block lands here and the method returns
				// null, even if a message was already posted.
				string errMsg = string.Format("{0} exception caught", ex);
				Log.WriteErrorLog(" " + errMsg + " in VC.CMMSG.016");
				return null;
			}
			// Returns the message as created by the server, without re-reading the attachments
			// uploaded afterwards.
			return mess;
		}
        #endregion MSGraph
    }
}
