namespace MacMBoxExport {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Threading.Tasks;
	using AppKit;
	using Aspose.Email.Mapi;
	using Microsoft.Graph.Models;

	using File = System.IO.File;

    public partial class ViewController : NSViewController {


		/// <summary>
		/// Posts the event to calendar folderID of the target mailbox, then patches the organizer's
		/// name, address type and address onto it as extended properties. Returns the patched
		/// event, the unpatched created event if only the patch fails, or null if the post fails.
		/// </summary>
		public async Task<Microsoft.Graph.Models.Event> CreateEventInTarget(Microsoft.Graph.Models.Event @event, String folderID) {

			Microsoft.Graph.Models.Event createdEvent = null;

			try {

				createdEvent = await Constants.graphClientTar.Me.Calendars[folderID].Events.PostAsync(@event);

            } catch (Exception e1) {
				
				string sError = String.Format("{0} exception caught", e1);
				Log.WriteErrorLog(" " + sError + " in VC.CEIT.001");

				// The match is on the text of the whole exception, not its type, so a marker
				// anywhere in the type name, message, inner exception or stack trace counts. Only
				// these connection, parsing and token failures lead to a token refresh and one
				// retry; any other failure leaves createdEvent null.
				if (sError.IndexOf("Connection timed out", 0) != -1
                || sError.IndexOf("The OData request is not supported.", 0) != -1
                || sError.IndexOf("HttpRequestException", 0) != -1
                || sError.IndexOf("TaskCanceledException", 0) != -1
                || sError.IndexOf("does not have a factory registered to be parsed", 0) != -1
                || sError.IndexOf("InvalidAuthenticationToken", 0) != -1
                || sError.IndexOf("IDX14100", 0) != -1
                || sError.IndexOf("JWT is not well formed", 0) != -1
                || sError.IndexOf("the token is expired", 0) != -1
                ) {

					// A failed refresh gives up at once and returns null without retrying the
					// post.
					if (!RefreshOTar()) {
						Log.WriteErrorLog("Token Refresh failed 0024");
						return null;
					}else{
						try
						{
							createdEvent = await Constants.graphClientTar.Me.Calendars[folderID].Events.PostAsync(@event);
							return createdEvent;
						}
						catch (Exception e2)
						{

                            // A failure of the retry is only logged; createdEvent stays null, so
                            // the organizer patch below is skipped.
                            String sError2 = String.Format("{0} exception caught", e2);
                            Log.WriteErrorLog(" " + sError2 + " in VC.CEIT.002");

                        }

                    }

				}

			}

			Microsoft.Graph.Models.Event eventprops = null;
			//need to add the organizer as the extended prop
			//workflow is:
			//PostAsync
			//PatchAsync
			//continue

			try {


				// If the post failed and its retry did not succeed, createdEvent is null here, the
				// patch is skipped and the method returns null.
				if (createdEvent != null) {
					//SingleValueLegacyExtendedProperty(0x0042, PR_SENT_REPRESENTING_NAME, String, Organizer Name)
					//SingleValueLegacyExtendedProperty(0x0064, PR_SENT_REPRESENTING_ADDRTYPE, String, "SMTP")
					//SingleValueLegacyExtendedProperty(0x0065, PR_SENT_REPRESENTING_EMAIL_ADDRESS, String, Organizer address)

					eventprops = new Microsoft.Graph.Models.Event {

					SingleValueExtendedProperties = new List<SingleValueLegacyExtendedProperty>()
					{
						new SingleValueLegacyExtendedProperty()
						{
							// Reading @event.Organizer.EmailAddress throws if either is null; the
							// exception is caught below and logged under VC.CEIT.004, and the
							// created event comes back without the organizer properties.
							Id = @"String 0x0042",
							Value = @event.Organizer.EmailAddress.Name
						},

						new SingleValueLegacyExtendedProperty()
						{
							Id = @"String 0x0064",
							Value = "SMTP"
						},

						new SingleValueLegacyExtendedProperty()
						{
							Id = @"String 0x065",
							Value = @event.Organizer.EmailAddress.Address
						}

					}
					};

					// On success the server's response to the patch is returned rather than
					// createdEvent.
					return await Constants.graphClientTar.Me.Calendars[folderID].Events[createdEvent.Id]
					.PatchAsync(eventprops);

				}

			} catch (Exception e2) {
				String sError = String.Format("{0} exception caught", e2);
				Log.WriteErrorLog(" " + sError + " in VC.CEIT.004");

                // These are the same markers as for the post; here a refresh leads to one retry of
                // the patch.
                if (sError.IndexOf("Connection timed out", 0) != -1
                || sError.IndexOf("The OData request is not supported.", 0) != -1
				|| sError.IndexOf("HttpRequestException", 0) != -1
                || sError.IndexOf("TaskCanceledException", 0) != -1
				|| sError.IndexOf("does not have a factory registered to be parsed", 0) != -1
                || sError.IndexOf("InvalidAuthenticationToken", 0) != -1
                || sError.IndexOf("IDX14100", 0) != -1
                || sError.IndexOf("JWT is not well formed", 0) != -1
                || sError.IndexOf("the token is expired", 0) != -1
                ) {

					// A failed refresh here does not return; execution falls through to return the
					// unpatched createdEvent.
					if (!RefreshOTar()) {
						Log.WriteErrorLog("Token Refresh failed 0025");
					}else{
						try {
	                        // createdEvent is always non-null in this catch, because the try above
	                        // only does any work when it is set.
	                        return await Constants.graphClientTar.Me.Calendars[folderID].Events[createdEvent.Id]
	                        .PatchAsync(eventprops);
						} catch (Exception e3) {
							// A failed patch retry is only logged, and the unpatched event is
							// returned.
							String sError3 = String.Format("{0} exception caught", e3);
							Log.WriteErrorLog(" " + sError3 + " in VC.CEIT.005");
						}
                    }

				}


			}

			// The event was created even when its organizer could not be patched.
			return createdEvent;

		}

        /// <summary>
        /// Builds a Graph event from a MAPI calendar item without sending it. Returns null only if
        /// building the event object itself throws; failures in single fields are logged or ignored
        /// and leave defaults.
        /// </summary>
        public Microsoft.Graph.Models.Event CreateSingleCalendar(Aspose.Email.Mapi.MapiCalendar mapiCalendar) { 

			// Organizer may be null; the null-conditional reads then leave the address and name
			// null rather than throwing.
			Aspose.Email.Mapi.MapiElectronicAddress meaOrg = mapiCalendar.Organizer;

			// The recipient is always built, so even with no organizer the event carries an
			// EmailAddress whose fields are null.
			Microsoft.Graph.Models.Recipient recOrg = new Microsoft.Graph.Models.Recipient {
			EmailAddress = new EmailAddress {
				Address = meaOrg?.EmailAddress,
				Name = meaOrg?.DisplayName
			}
			};

			//    - Categories 
			List<string> stringCategories = new List<string>();

			try { //if any categories are present on client, use them 
				// A null Categories makes foreach throw; the catch swallows it, and any categories
				// added before a failure are kept.
				foreach (string c in mapiCalendar.Categories) {
					stringCategories.Add(c);
				}
			} catch {
				//continue 
			}

			bool bAllDay = mapiCalendar.IsAllDay;

			// - Subject 
			String strSubject = mapiCalendar.Subject;

			// - Body 
			String strBody = string.Empty;

			// Body types other than the three handled keep an empty body marked as HTML.
			Microsoft.Graph.Models.BodyType bt = Microsoft.Graph.Models.BodyType.Html;
			if (mapiCalendar.BodyType == BodyContentType.PlainText) {
				strBody = mapiCalendar.Body;
				bt = Microsoft.Graph.Models.BodyType.Text;
			} else if (mapiCalendar.BodyType == BodyContentType.Html) {
				strBody = mapiCalendar.BodyHtml;
				bt = Microsoft.Graph.Models.BodyType.Html;
			} else if (mapiCalendar.BodyType == BodyContentType.Rtf) {
				// RTF bodies are sent as the plain-text Body with type Text, so RTF formatting is
				// dropped.
				strBody = mapiCalendar.Body;
				bt = Microsoft.Graph.Models.BodyType.Text;
			}

			ItemBody ibBody = new ItemBody {
				ContentType = bt,
				Content = strBody
			};

			//    - Date Start 
			//        "start": {             "@odata.type": "microsoft.graph.dateTimeTimeZone", 
			//        "dateTime": "2017-08-29T04:00:00.0000000", 
			//        "timeZone": "Pacific Standard Time" }, 

			//Need to build a string with format: 2017-08-29T04:00:00.0000000 

			DateTime dt;
			String strMonth = String.Empty;
			try {
				dt = mapiCalendar.StartDate;
				// Each part is zero-padded to two digits, e.g. month 8 becomes "08". A failure
				// logs the error and substitutes "00".
				int iTemp = dt.Month;
				strMonth = iTemp.ToString();
				if (strMonth.Length == 1) {
					strMonth = "0" + strMonth;
				}
				if (strMonth.Length == 0) {
					strMonth = "00" + strMonth;
				}
			} catch (Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
				strMonth = "00";
			}

			//
			String strDay = String.Empty;
			try {
				dt = mapiCalendar.StartDate;
				int iTemp = dt.Day;
				strDay = iTemp.ToString();
				if (strDay.Length == 1) {
					strDay = "0" + strDay;
				}
				if (strDay.Length == 0) {
					strDay = "00" + strDay;
				}
			} catch (Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
				strDay = "00";
			}

			//
			String strHour = String.Empty;
			try {
				dt = mapiCalendar.StartDate;
				int iTemp = dt.Hour;
				strHour = iTemp.ToString();
				if (strHour.Length == 1) {
					strHour = "0" + strHour;
				}
				if (strHour.Length == 0) {
					strHour = "00" + strHour;
				}
			} catch (Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
				strHour = "00";
			}

			//
			String strMinute = String.Empty;
			try {
				dt = mapiCalendar.StartDate;
				int iTemp = dt.Minute;
				strMinute = iTemp.ToString();
				if (strMinute.Length == 1) {
					strMinute = "0" + strMinute;
				}
				if (strMinute.Length == 0) {
					strMinute = "00" + strMinute;
				}
			} catch (Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
				strMinute = "00";
			}

			//
			String strSecond = String.Empty;
			try {
				dt = mapiCalendar.StartDate;
				int iTemp = dt.Second;
				strSecond = iTemp.ToString();
				if (strSecond.Length == 1) {
					strSecond = "0" + strSecond;
				}
				if (strSecond.Length == 0) {
					strSecond = "00" + strSecond;
				}
			} catch (Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
				strSecond = "00";
			}

			// This gives local wall-clock text with no offset and no fractional seconds, e.g.
			// "2017-08-29T04:05:09" for 29 August 2017 at 4:05:09. Graph reads it in the zone
			// named by TimeZone. The year is not padded.
			string strDateStart =
				mapiCalendar.StartDate.Year.ToString() + "-" +
				strMonth + "-" +
				strDay + "T" +
				strHour + ":" +
				strMinute + ":" +
				strSecond;

			// This is outside any try, so a failure reading the zone throws out of the method to
			// the caller.
			string sStartTimeZone = mapiCalendar.StartDateTimeZone.KeyName;

			//    - Date Stop 
			//Need to build a string with format: 2017-08-29T04:00:00.0000000 

			String strMonth2 = String.Empty;
			try {
				dt = mapiCalendar.EndDate;
                int iTemp = dt.Month;
				strMonth2 = iTemp.ToString();
				if (strMonth2.Length == 1) {
					strMonth2 = "0" + strMonth2;
				}
				if (strMonth2.Length == 0) {
					strMonth2 = "00" + strMonth2;
				}
			} catch (Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
				strMonth2 = "00";
			}

			//
			String strDay2 = String.Empty;
			try {
				dt = mapiCalendar.EndDate;
                int iTemp = dt.Day;

                strDay2 = iTemp.ToString();
				if (strDay2.Length == 1) {
					strDay2 = "0" + strDay2;
				}
				if (strDay2.Length == 0) {
					strDay2 = "00" + strDay2;
				}
			} catch (Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
				strDay2 = "00";
			}

			//
			String strHour2 = String.Empty;
			try {
				dt = mapiCalendar.EndDate;
                int iTemp = dt.Hour;

                strHour2 = iTemp.ToString();
				if (strHour2.Length == 1) {
					strHour2 = "0" + strHour2;
				}
				if (strHour2.Length == 0) {
					strHour2 = "00" + strHour2;
				}
			} catch (Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
				strHour2 = "00";
			}

			//
			String strMinute2 = String.Empty;
			try {
				dt = mapiCalendar.EndDate;
                int iTemp = dt.Minute;
				strMinute2 = iTemp.ToString();
				if (strMinute2.Length == 1) {
					strMinute2 = "0" + strMinute2;
				}
				if (strMinute2.Length == 0) {
					strMinute2 = "00" + strMinute2;
				}
			} catch (Exception e) { 
			    Log.WriteErrorLog(String.Format("{0} exception caught", e));
                strMinute2 = "00";
			}

            //
            String strSecond2 = string.Empty;
			try {
				dt = mapiCalendar.EndDate;
                int iTemp = dt.Second;
				strSecond2 = iTemp.ToString();
				if (strSecond2.Length == 1) {
					strSecond2 = "0" + strSecond2;
				}
				if (strSecond2.Length == 0) {
					strSecond2 = "00" + strSecond2;
				}
			} catch (Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
				strSecond2 = "00";
			}

			// Built the same way as the start, but from EndDate.
			string strDateEnd =
					mapiCalendar.EndDate.Year.ToString() + "-" +
					strMonth2 + "-" +
					strDay2 + "T" +
					strHour2 + ":" +
					strMinute2 + ":" +
					strSecond2; ;

			// As with the start zone, a failure here is not caught inside the method.
			string sEndTimeZone = mapiCalendar.EndDateTimeZone.KeyName;


			string strLocation = mapiCalendar.Location;
			
			
			Microsoft.Graph.Models.Location locLocation = new Microsoft.Graph.Models.Location();
			locLocation.DisplayName = strLocation;


			//create the attendees
			List<Microsoft.Graph.Models.Attendee> atts = new List<Microsoft.Graph.Models.Attendee>();

			try {
				// A failure part way through keeps the attendees already added, and the event is
				// still returned.
				foreach (Aspose.Email.Mapi.MapiRecipient recipient in mapiCalendar.Attendees.AppointmentRecipients) {
					atts.Add(new Microsoft.Graph.Models.Attendee {
						EmailAddress = new EmailAddress {
							Address = recipient.EmailAddress,
							Name = recipient.DisplayName
						}
					});
				}
			} catch (Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
				//continue
			}


			try {
				var reBuilt = new Microsoft.Graph.Models.Event {
					Start = new DateTimeTimeZone {
						DateTime = strDateStart,
						TimeZone = sStartTimeZone
					},
					End = new DateTimeTimeZone {
						DateTime = strDateEnd,
						TimeZone = sEndTimeZone
					},
					Location = locLocation,
					Body = ibBody,
					IsAllDay = bAllDay,
					Subject = strSubject,
					Categories = stringCategories,
					Organizer = recOrg
				};

				try {
					reBuilt.Attendees = atts;
				}catch {
					//continue
				}
				return reBuilt;
			} catch (System.Exception e) {
				Log.WriteErrorLog(String.Format("{0} exception caught", e));
			}

            return null;
        }


        /// <summary>
        /// Fills a fresh copy of the template file with this contact's values and appends it to
        /// strMainContactsPath. Each field is handled on its own: a null value or any failure is
        /// logged and leaves that template element unchanged, and an empty value also leaves it
        /// unchanged.
        /// </summary>
        private void CreateContactsXMLFile(Aspose.Email.Mapi.MapiContact mapiMessage, string strMainContactsPath) {

            try { //hardcoded XML file is Outlook XML 
				// The relative path resolves against the process's current directory. A missing or
				// unreadable file ends the method through the outer catch (CCXF019), and nothing
				// is written.
				byte[] byXML = File.ReadAllBytes(@"messsagec.dat");
				string strXMLContact = new UTF8Encoding().GetString(byXML);

				try { //Notes 
					String stringOPENTAG = String.Empty;
					String stringCLOSETAG = String.Empty;
					if (mapiMessage.BodyType == Aspose.Email.Mapi.BodyContentType.Html) {
						String strText = mapiMessage.BodyHtml;
						// A null BodyHtml throws here and is caught by the outer catch (CCXF002).
						// That also skips the plain-text notes below, since they sit inside the
						// same outer try.
						if (strText.Length > 0) {

							//https://stackoverflow.com/questions/76051/where-and-why-do-i-have-to-put-the-ampersand-escape-in-a-restful-url/11243#4243 
							strText = strText.Replace("&", "&amp;");

							// "<OPFContactCopyNotes" is also a prefix of
							// "<OPFContactCopyNotesPlain", so this relies on the first match in
							// the template being the Notes element itself.
							stringOPENTAG = "<OPFContactCopyNotes";
							stringCLOSETAG = "</OPFContactCopyNotes>";

							// The open tag is matched without its closing '>', so any attributes
							// on the template element are removed along with it. If the tag is
							// absent, iStart is -1 and the next IndexOf throws
							// ArgumentOutOfRangeException, which the field's catch logs.
							int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
							int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
							iFinish = iFinish + stringCLOSETAG.Length;


							// The whole element, from its open tag through its close tag, is cut
							// out and the new one is inserted at the same index, so the element
							// keeps its place in the template.
							strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);
							string strInsert = string.Empty;


							//Actual XML values conflict with XML itself, so replace 
							//them on the notes level, as the tags used are the same
							strText = strText.Replace("<", "&lt;");
							// The & is replaced before < and >, so the &lt; and &gt; added here
							// are not escaped a second time.
							strText = strText.Replace(">", "&gt;");

							//Insert XML Value 
							strInsert = stringOPENTAG + " xml:space=\"preserve\">" + strText + stringCLOSETAG;

							strXMLContact = strXMLContact.Insert(iStart, strInsert);

						}
					}

					// -- `   - Notes (TEXT...) 
					try {

						// Plain notes are filled whenever Body is non-empty, whatever the body
						// type, so an HTML contact can fill both notes elements.
						String strTextPlain = mapiMessage.Body;
						if (strTextPlain.Length > 0) {


							//https://stackoverflow.com/questions/76051/where-and-why-do-i-have-to-put-the-ampersand-escape-in-a-restful-url/11243#4243 
							strTextPlain = strTextPlain.Replace("&", "&amp;");

							stringOPENTAG = "<OPFContactCopyNotesPlain";
							stringCLOSETAG = "</OPFContactCopyNotesPlain>";


							int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
							int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
							iFinish = iFinish + stringCLOSETAG.Length;


							strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);
							string strInsert = string.Empty;

							//Actual XML values conflict with XML itself, so replace
							//them on the notes level, as the tags used are the same
							strTextPlain = strTextPlain.Replace("<", "&lt;");
							strTextPlain = strTextPlain.Replace(">", "&gt;");

							//Insert XML Value
							strInsert = stringOPENTAG + " xml:space=\"preserve\">" + strTextPlain + stringCLOSETAG;

							strXMLContact = strXMLContact.Insert(iStart, strInsert);


						}
					} catch (System.Exception e) {
                        String sError = String.Format("{0} exception caught", e);
                        Log.WriteErrorLog(" " + sError + " CCXF001");
						//continue
					}

				} catch (System.Exception e) {

					String sError = String.Format("{0} exception caught", e);
					Log.WriteErrorLog(" " + sError + " CCXF002");
				}

				try { //BusinessCity 
					String stringActualValue = mapiMessage.PhysicalAddresses.WorkAddress.City;

					if (stringActualValue.Length > 0) {

						// SecurityElement.Escape replaces &, <, >, " and ' with entities.
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyBusinessCity";
						stringCLOSETAG = "</OPFContactCopyBusinessCity>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;


						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF003");
					//continue 
				}

				try { //BusinessCompany 
					String stringActualValue = mapiMessage.ProfessionalInfo.CompanyName;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyBusinessCompany";
						stringCLOSETAG = "</OPFContactCopyBusinessCompany>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;


						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + "CCXF004");
                    //continue 
				}

				try { //BusinessCountry 
					String stringActualValue = mapiMessage.PhysicalAddresses.WorkAddress.Country;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyBusinessCountry";
						stringCLOSETAG = "</OPFContactCopyBusinessCountry>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;


						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF005");
                    //continue 
				}

				try { //BusinessFax 
					String stringActualValue = mapiMessage.ElectronicAddresses.BusinessFax.FaxNumber;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyBusinessFax";
						stringCLOSETAG = "</OPFContactCopyBusinessFax>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF006");
                    //continue 
				}

				try { //BusinessOffice 
					String stringActualValue = mapiMessage.ProfessionalInfo.DepartmentName;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyBusinessOffice";
						stringCLOSETAG = "</OPFContactCopyBusinessOffice>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF007");
                    //continue 
				}

				try { //BusinessPhone 
					String stringActualValue = mapiMessage.Telephones.BusinessTelephoneNumber;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyBusinessPhone";
						stringCLOSETAG = "</OPFContactCopyBusinessPhone>";

						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF008");
                    //continue 
				}

				try { //BusinessState 
					String stringActualValue = mapiMessage.PhysicalAddresses.WorkAddress.StateOrProvince;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyBusinessState";
						stringCLOSETAG = "</OPFContactCopyBusinessState>";

						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF009");
                    //continue 
				}

				try { //BusinessStreetAddress 
					String stringActualValue = mapiMessage.PhysicalAddresses.WorkAddress.Street;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyBusinessStreetAddress";
						stringCLOSETAG = "</OPFContactCopyBusinessStreetAddress>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF010");
                    //continue 
				}

				try { //BusinessTitle 
					String stringActualValue = mapiMessage.ProfessionalInfo.Title;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyBusinessTitle";
						stringCLOSETAG = "</OPFContactCopyBusinessTitle>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF011");
                    //continue 
				}

				try { //DefaultEmailAddress 
					String stringActualValue = mapiMessage.ElectronicAddresses.Email1.EmailAddress;

					if (stringActualValue.Length > 0) {
						// Escaping matters most here because the address goes inside a
						// double-quoted attribute. The element gets a nested contactEmailAddress
						// flagged as default, type 0, in place of plain text.
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyDefaultEmailAddress";
						stringCLOSETAG = "</OPFContactCopyDefaultEmailAddress>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);
						string strInsert = string.Empty;
						strInsert = "<OPFContactCopyDefaultEmailAddress xml:space=\"preserve\">";
						string strNewValue = stringActualValue;

						strInsert = strInsert + "<contactEmailAddress xml:space=\"preserve\" " +
									"OPFContactEmailAddressAddress=" + "\"" + strNewValue + "\"" + " " +
									"OPFContactEmailAddressIsDefault=\"1\" OPFContactEmailAddressType=\"0\">";

						strInsert = strInsert + "</contactEmailAddress>";
						strInsert = strInsert + "</OPFContactCopyDefaultEmailAddress>";

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + "CCXF012");
                    //continue 
				}

				try { //FirstName 
					String stringActualValue = mapiMessage.NameInfo.GivenName;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyFirstName";
						stringCLOSETAG = "</OPFContactCopyFirstName>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF014");
                    //continue 
				}

				try { //HomeFax 
					String stringActualValue = mapiMessage.ElectronicAddresses.HomeFax.FaxNumber;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyHomeFax";
						stringCLOSETAG = "</OPFContactCopyHomeFax>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF015");
                    //continue 
				}

				try { //HomePhone 
					String stringActualValue = mapiMessage.Telephones.HomeTelephoneNumber;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyHomePhone";
						stringCLOSETAG = "</OPFContactCopyHomePhone>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF016");
                    //continue 
				}

				try { //LastName 
					String stringActualValue = mapiMessage.NameInfo.Surname;

					if (stringActualValue.Length > 0) {
						stringActualValue = System.Security.SecurityElement.Escape(stringActualValue);

						string stringOPENTAG = string.Empty;
						string stringCLOSETAG = string.Empty;

						stringOPENTAG = "<OPFContactCopyLastName";
						stringCLOSETAG = "</OPFContactCopyLastName>";


						int iStart = strXMLContact.IndexOf(stringOPENTAG, 0);
						int iFinish = strXMLContact.IndexOf(stringCLOSETAG, iStart);
						iFinish = iFinish + stringCLOSETAG.Length;


						strXMLContact = strXMLContact.Remove(iStart, iFinish - iStart);

						string strInsert = string.Empty;
						//Insert XML Value
						strInsert = stringOPENTAG + " xml:space=\"preserve\">" + stringActualValue + stringCLOSETAG;

						strXMLContact = strXMLContact.Insert(iStart, strInsert);

					}
				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF017");
                    //continue 
				}


				try {

					//now write to our main contact file 

					if (!File.Exists(strMainContactsPath)) {
						// File.Exists decides between create and append, and both write UTF-8.
						// Each call adds one whole filled template, so the file ends up as all
						// written contacts placed one after another.
						File.WriteAllBytes(strMainContactsPath, new UTF8Encoding().GetBytes(strXMLContact));
					} else {
						File.AppendAllText(strMainContactsPath, strXMLContact);
					}

				} catch (System.Exception e) {
                    string sError = String.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + sError + " CCXF018");
                    //continue 
				}


			} catch (System.Exception e) {
                string sError = "";

                sError = String.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + sError + " CCXF019");
            }

        }

    }

}
