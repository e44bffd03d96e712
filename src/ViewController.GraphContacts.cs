/*
 * Writes to the target account through Microsoft Graph: it looks up a calendar by name, creates
 * contact and calendar folders, and converts an Aspose MapiContact into a Graph Contact and posts
 * it. Every request goes through the shared client Constants.graphClientTar. Each request follows
 * the same recovery pattern: the exception text is logged and searched for a fixed list of phrases
 * about timeouts, transport errors and bad or expired tokens. On a match, RefreshOTar is called,
 * and if it returns true the same request is sent once more. The folder methods report failure
 * with an empty string, and the contact method returns null when its post does not succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Aspose.Email.Mapi;
using Aspose.Email.Tools.Search;
using Aspose.Words;
using Foundation;
using HtmlAgilityPack;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Users.Item.ContactFolders.Item.Contacts;
using Microsoft.Graph.Users.Item.ContactFolders;
using Microsoft.Graph.Users.Item.Events;
using Microsoft.Graph.Users.Item.Messages;
using MimeKit;
using Aspose.Email;
using AppKit;
using String = System.String;
using TaskStatusCode = Aspose.Email.TaskStatusCode;

using System.Threading.Tasks;
using Microsoft.Graph.Me.Calendars.Item.Events;

using Microsoft.Graph.Me.Events;
using Microsoft.Graph.Users;



using Microsoft.Graph.Me.Calendars.Item;


using Azure.Core;


using Microsoft.Identity.Client;

using MailKit;


namespace MacMBoxExport
{
    public partial class ViewController : NSViewController
    {
        /// <summary>
        /// Returns the Id of the first calendar whose Name equals name, or an empty string when no
        /// calendar matches or the lookup fails. The comparison uses string ==, so it is ordinal
        /// and case-sensitive: a calendar called "Work" does not match a search for "work". If two
        /// calendars share the name, the first one in page order wins.
        /// </summary>
        public async Task<string> FindCalendarFolder(string name)
        {
            // tar stays null when the first request fails with an error that is not retried, so
            // the paging loop below is skipped and the method falls through to the empty result.
            CalendarCollectionResponse? tar = null;
            try
            {
                // This first request returns only the first page of calendars. Later pages are
                // fetched inside the loop below.
                tar = await Constants.graphClientTar.Me.Calendars.GetAsync();
            }
            catch (System.Exception e)
            {
                string ss = "";
                // The whole exception, including its type name, inner exceptions and message,
                // becomes a string, so the phrase tests below can match an inner exception type
                // such as HttpRequestException or TaskCanceledException as well as the outer
                // message.
                ss = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + ss + " in VC.FCF.001");
                // Only these phrases lead to a token refresh and a retry. They cover timeouts,
                // cancelled or failed HTTP calls, unparsable responses and token errors. Any other
                // failure, for example a Graph error whose text contains none of them, is logged
                // only, and the method returns an empty string.
                if (ss.IndexOf("Connection timed out", 0) != -1 || ss.IndexOf("The OData request is not supported.") != -1 ||
                    ss.IndexOf("HttpRequestException") != -1 || ss.IndexOf("TaskCanceledException") != -1
                    || ss.IndexOf("does not have a factory registered to be parsed") != -1 ||
                    ss.IndexOf("InvalidAuthenticationToken") != -1 || ss.IndexOf("IDX14100") != -1 ||
                    ss.IndexOf("JWT is not well formed") != -1 || ss.IndexOf("the token is expired") != -1)
                {
                    // A false result from RefreshOTar ends the method at once, with no second
                    // request. The number in the log text differs at each call site in this file,
                    // which shows which method's refresh failed.
                    if (RefreshOTar() == false)
                    {
                        Log.WriteErrorLog("Token Refresh failed 0018");
                        return ("");
                    }
                    else
                    {
                        try
                        {
                            // The retry reads Constants.graphClientTar again, so it uses whatever
                            // client state RefreshOTar left there. A second failure is logged and
                            // returns an empty string; no third attempt is made.
                            tar = await Constants.graphClientTar.Me.Calendars.GetAsync();
                        }
                        catch (Exception e1)
                        {
                            string ss1 = "";
                            ss1 = string.Format("{0} exception caught", e1);
                            Log.WriteErrorLog(" " + ss1 + " in VC.FCF.002");
                            return ("");
                        }
                    }
                }
            }

            // Paging sits in its own try so that an error on a later page, or a null Value
            // collection, is logged and still yields an empty string rather than an exception to
            // the caller.
            try
            {
                // Every page of the response is compared, following its next link.
                while (tar != null)
                {
                    // Each page's Value is scanned in order. A match on an early page returns
                    // before any further page is requested.
                    foreach (var caltar in tar.Value)
                    {
                        // Example: with pages [Calendar, Birthdays] and then [Archive], a search
                        // for "Archive" finds nothing on the first page, follows OdataNextLink,
                        // and returns Archive's Id from the second page.
                        if (caltar.Name == name)
                        {
                            return (caltar.Id);
                        }
                    }
                    // A missing or empty next link marks the last page, so the loop stops and the
                    // method returns an empty string for a name that was not found.
                    if (string.IsNullOrEmpty(tar.OdataNextLink))
                    {
                        break;
                    }
                    // WithUrl sends the service's next-link URL as given, so the page size and any
                    // query options of the first request carry over to the next page.
                    tar = await Constants.graphClientTar.Me.Calendars.WithUrl(tar.OdataNextLink).GetAsync();
                }
            }
            catch (Exception e2)
            {
                string ssa2 = "";
                ssa2 = string.Format("{0} exception caught", e2);
                Log.WriteErrorLog(" " + ssa2 + " in VC.FCF.003");
            }

            // This single exit covers three cases: the name was not found, the first request
            // failed without a retry, or paging threw an error.
            return ("");
        }
        
        /// <summary>
        /// Creates a contact folder named name under Constants.parentContactFolder and returns its
        /// new Id, or an empty string on failure. The method does not check for an existing folder
        /// with the same name before posting.
        /// </summary>
        public async Task<string> CreateContactFolder(string name)
        {
            // The same request body is reused for the retry, so both attempts ask for the same
            // parent and display name.
            var requestBody = new ContactFolder
            {
                ParentFolderId = Constants.parentContactFolder,
                DisplayName = name,
            };

            ContactFolder? result = null;
            try
            {
                // If PostAsync returns null, reading result.Id throws a NullReferenceException.
                // That exception is caught below, but its text holds none of the retry phrases, so
                // it is only logged and the method returns an empty string.
                result = await Constants.graphClientTar.Me.ContactFolders.PostAsync(requestBody);
                return (result.Id);
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
                Log.WriteErrorLog(" " + s + " in VC.CCF.001");
                // Same phrase list as in FindCalendarFolder. Only these failures get a token
                // refresh and a second post.
                if ((s.IndexOf("Connection timed out", 0) != -1 ) || (s.IndexOf("The OData request is not supported.") != -1) ||
                    (s.IndexOf("HttpRequestException") != -1) || (s.IndexOf("TaskCanceledException") != -1) ||
                    (s.IndexOf("does not have a factory registered to be parsed") != -1) ||
                    (s.IndexOf("InvalidAuthenticationToken") != -1) || (s.IndexOf("IDX14100") != -1) ||
                    (s.IndexOf("JWT is not well formed") != -1) || (s.IndexOf("the token is expired") != -1))
                {
                    // A failed refresh returns an empty string without a second post.
                    if (RefreshOTar() == false)
                    {
                        Log.WriteErrorLog("Token Refresh failed 0019");
                        return ("");
                    }
                    else
                    {
                        try
                        {
                            // Unlike the first attempt, the retry checks result for null before
                            // reading Id. A null result here falls through to the empty-string
                            // return.
                            result = await Constants.graphClientTar.Me.ContactFolders.PostAsync(requestBody);
                            if (result != null)
                            {
                                return (result.Id);
                            }
                        }
                        catch(Exception e1)
                        {
                            string s1 = "";
                            s1 = string.Format("{0} exception caught", e1);
                            // The log tag here is the same one FindCalendarFolder uses for its
                            // retry failure, so the surrounding log lines are needed to tell the
                            // two apart.
                            Log.WriteErrorLog(" " + s1 + " in VC.FCF.002");
                        }
                    }
                }
            }

            // An empty string is the only failure signal. Callers must test for it before using
            // the value as a folder Id, for example as the folderID argument of
            // CreateSingleContact.
            return ("");
        }

        /// <summary>
        /// Creates a calendar named name in the signed-in user's calendars and returns its Id, or
        /// an empty string on failure. It uses the same try, refresh and retry-once sequence as
        /// CreateContactFolder.
        /// </summary>
        public async Task<string> CreateCandendarFolder(string name)
        {
            // Only Name is set, so every other calendar property is left for the service to fill
            // in.
            var requestBody = new Microsoft.Graph.Models.Calendar
            {
                Name = name,
            };

            Microsoft.Graph.Models.Calendar? result = null;
            try
            {
                // As in CreateContactFolder, a null result makes result.Id throw. The exception
                // text matches no retry phrase, so the call ends with an empty string.
                result = await Constants.graphClientTar.Me.Calendars.PostAsync(requestBody);
                return (result.Id);
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
                // The log tags in this method repeat the ones used for contact folders, so the tag
                // alone does not show whether a calendar or a contact folder failed.
                Log.WriteErrorLog(" " + s + " in VC.CCF.001");
                // Same phrase list as the other methods. A match leads to one refresh and one
                // repeat of the same post.
                if ((s.IndexOf("Connection timed out", 0) != -1 ) || (s.IndexOf("The OData request is not supported.") != -1) ||
                    (s.IndexOf("HttpRequestException") != -1) || (s.IndexOf("TaskCanceledException") != -1) ||
                    (s.IndexOf("does not have a factory registered to be parsed") != -1) ||
                    (s.IndexOf("InvalidAuthenticationToken") != -1) || (s.IndexOf("IDX14100") != -1) ||
                    (s.IndexOf("JWT is not well formed") != -1) || (s.IndexOf("the token is expired") != -1))
                {
                    // A false result from RefreshOTar returns an empty string at once.
                    if (RefreshOTar() == false)
                    {
                        Log.WriteErrorLog("Token Refresh failed 0020");
                        return ("");
                    }
                    else
                    {
                        try
                        {
                            // The second post uses the same request body. A null result or a
                            // second exception both end in the empty string below.
                            result = await Constants.graphClientTar.Me.Calendars.PostAsync(requestBody);
                            if (result != null)
                            {
                                return(result.Id);
                            }
                        }
                        catch(Exception e1)
                        {
                            string s1 = "";
                            s1 = string.Format("{0} exception caught", e1);
                            Log.WriteErrorLog(" " + s1 + " in VC.FCF.002");
                        }
                    }
                }
            }

            // Reached when the first error matched no retry phrase, or when the retry failed or
            // returned null.
            return ("");
        }

        /// <summary>
        /// Copies a MapiContact field by field into a Graph Contact and posts it, returning the
        /// created contact or null. Each source value is read inside its own try, so a getter that
        /// throws affects only that field, which then keeps its default of an empty string, an
        /// empty list or an empty address. When isRoot is true the contact goes to the user's
        /// default contacts and folderID is ignored; otherwise it goes to the contact folder with
        /// that Id.
        /// </summary>
        public async Task<Contact?> CreateSingleContact(MapiContact mapiContact, string folderID, bool isRoot)
        {
            // Collects up to three addresses, in the order Email1, Email2, Email3. An address slot
            // that is null adds nothing, so a contact with only Email2 set sends a single entry.
            List<EmailAddress> tar = new List<EmailAddress>();

            // The null test sits outside any try, so an exception from reading ElectronicAddresses
            // itself is not caught here and reaches the caller.
            if (mapiContact.ElectronicAddresses.Email1 != null)
            {
                EmailAddress se1 = new EmailAddress();
                try
                {
                    // The address is copied only when AddressType is non-empty; otherwise Address
                    // is an empty string. Example: Email1 with AddressType "SMTP" and a filled
                    // EmailAddress keeps that address, while the same entry with an empty
                    // AddressType is sent with Address "".
                    if (mapiContact.ElectronicAddresses.Email1.AddressType != null &&
                        mapiContact.ElectronicAddresses.Email1.AddressType.Length > 0)
                    {
                        se1.Address = mapiContact.ElectronicAddresses.Email1.EmailAddress;
                    }
                    else
                    {
                        se1.Address = "";
                    }
                }
                catch (System.Exception e)
                {
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                    se1.Address = "";
                }

                // Name is read in a separate try from Address, so a failure reading DisplayName
                // still keeps an address that was already copied, and the reverse.
                try
                {
                    if (mapiContact.ElectronicAddresses.Email1.DisplayName != null &&
                        mapiContact.ElectronicAddresses.Email1.DisplayName.Length > 0)
                    {
                        se1.Name = mapiContact.ElectronicAddresses.Email1.DisplayName;
                    }
                    else
                    {
                        se1.Name = "";
                    }
                }
                catch (System.Exception e)
                {
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                    se1.Name = "";
                }
                // The entry is added even when both Address and Name ended up as empty strings,
                // because only the null test on the slot decides whether an entry is added.
                tar.Add(se1);
            }

            // Same steps as Email1: the address depends on a non-empty AddressType, and the name
            // falls back to an empty string.
            if (mapiContact.ElectronicAddresses.Email2 != null)
            {
                EmailAddress se2 = new EmailAddress();
                try
                {
                    if (mapiContact.ElectronicAddresses.Email2.AddressType != null &&
                        mapiContact.ElectronicAddresses.Email2.AddressType.Length > 0)
                    {
                        se2.Address = mapiContact.ElectronicAddresses.Email2.EmailAddress;
                    }
                    else
                    {
                        se2.Address = "";
                    }
                }
                catch (System.Exception e)
                {
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                    se2.Address = "";
                }

                try
                {
                    if (mapiContact.ElectronicAddresses.Email2.DisplayName != null &&
                        mapiContact.ElectronicAddresses.Email2.DisplayName.Length > 0)
                    {
                        se2.Name = mapiContact.ElectronicAddresses.Email2.DisplayName;
                    }
                    else
                    {
                        se2.Name = "";
                    }
                }
                catch (System.Exception e)
                {
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                    se2.Name = "";
                }

                tar.Add(se2);
            }

            // Same steps for the third slot. The result list therefore holds between zero and
            // three entries, in slot order.
            if (mapiContact.ElectronicAddresses.Email3 != null)
            {
                EmailAddress se3 = new EmailAddress();
                try
                {
                    if (mapiContact.ElectronicAddresses.Email3.AddressType != null &&
                        mapiContact.ElectronicAddresses.Email3.AddressType.Length > 0)
                    {
                        se3.Address = mapiContact.ElectronicAddresses.Email3.EmailAddress;
                    }
                    else
                    {
                        se3.Address = "";
                    }
                }
                catch (System.Exception e)
                {
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                    se3.Address = "";
                }

                try
                {
                    if (mapiContact.ElectronicAddresses.Email3.DisplayName != null &&
                        mapiContact.ElectronicAddresses.Email3.DisplayName.Length > 0)
                    {
                        se3.Name = mapiContact.ElectronicAddresses.Email3.DisplayName;
                    }
                    else
                    {
                        se3.Name = "";
                    }
                }
                catch (System.Exception e)
                {
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                    se3.Name = "";
                }

                tar.Add(se3);
            }

            // The name parts start as empty strings, and each is replaced only by a non-empty
            // source value. A null or empty GivenName is sent as "" rather than left out.
            string surname = "";
            string midName = "";
            string firstName = "";

            // Each NameInfo read has its own try, so an exception on one name part leaves that
            // part empty and does not stop the reads that follow.
            try
            {
                if (mapiContact.NameInfo.GivenName != null && mapiContact.NameInfo.GivenName.Length > 0)
                {
                    firstName = mapiContact.NameInfo.GivenName;
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            try
            {
                if (mapiContact.NameInfo.MiddleName != null && mapiContact.NameInfo.MiddleName.Length > 0)
                {
                    midName = mapiContact.NameInfo.MiddleName;
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            try
            {
                if (mapiContact.NameInfo.Surname != null && mapiContact.NameInfo.Surname.Length > 0)
                {
                    surname = mapiContact.NameInfo.Surname;
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // Generation, DisplayName, FileUnder, Initials and Nickname use the same non-empty
            // rule. FileUnder is copied into the contact's FileAs.
            string gen = "";
            try
            {
                if (mapiContact.NameInfo.Generation != null && mapiContact.NameInfo.Generation.Length > 0)
                {
                    gen = mapiContact.NameInfo.Generation;
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // DisplayName is copied as given and is not built from the name parts, so a contact
            // without a display name is sent with "".
            string display = "";
            try
            {
                if (mapiContact.NameInfo.DisplayName != null && mapiContact.NameInfo.DisplayName.Length > 0)
                {
                    display = mapiContact.NameInfo.DisplayName;
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // FileUnder becomes FileAs on the Graph contact.
            string file = "";
            try
            {
                if (mapiContact.NameInfo.FileUnder != null && mapiContact.NameInfo.FileUnder.Length > 0)
                {
                    file = mapiContact.NameInfo.FileUnder;
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            string init = "";
            try
            {
                if (mapiContact.NameInfo.Initials != null && mapiContact.NameInfo.Initials.Length > 0)
                {
                    init = mapiContact.NameInfo.Initials;
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            string nick = "";
            try
            {
                if (mapiContact.NameInfo.Nickname != null && mapiContact.NameInfo.Nickname.Length > 0)
                {
                    nick = mapiContact.NameInfo.Nickname;
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // Home phones form a list of up to two numbers, home first and then home 2. Each
            // number is added only when it is non-empty, so a contact with only Home2 set sends a
            // one-item list.
            List<string> home = new List<string>();
            try
            {
                if (mapiContact.Telephones.HomeTelephoneNumber != null &&
                    mapiContact.Telephones.HomeTelephoneNumber.Length > 0)
                {
                    home.Add(mapiContact.Telephones.HomeTelephoneNumber);
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // A failure reading Home2 does not remove a home number that was already added.
            try
            {
                if (mapiContact.Telephones.Home2TelephoneNumber != null &&
                    mapiContact.Telephones.Home2TelephoneNumber.Length > 0)
                {
                    home.Add(mapiContact.Telephones.Home2TelephoneNumber);
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // Business phones follow the same rule: at most two entries, business first, each kept
            // only when non-empty.
            List<string> bus = new List<string>();
            try
            {
                if (mapiContact.Telephones.BusinessTelephoneNumber != null &&
                    mapiContact.Telephones.BusinessTelephoneNumber.Length > 0)
                {
                    bus.Add(mapiContact.Telephones.BusinessTelephoneNumber);
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            try
            {
                if (mapiContact.Telephones.Business2TelephoneNumber != null &&
                    mapiContact.Telephones.Business2TelephoneNumber.Length > 0)
                {
                    bus.Add(mapiContact.Telephones.Business2TelephoneNumber);
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // The mobile number is a single string, not a list, and stays "" when the source is
            // null or empty.
            string mobile = "";
            try
            {
                if (mapiContact.Telephones.MobileTelephoneNumber != null &&
                    mapiContact.Telephones.MobileTelephoneNumber.Length > 0)
                {
                    mobile = mapiContact.Telephones.MobileTelephoneNumber;
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // phy1 is the business address. It is always passed to the contact, so a missing work
            // address still sends an empty PhysicalAddress object rather than null.
            PhysicalAddress phy1 = new PhysicalAddress();
            // The null test is outside the try, so an exception from reading PhysicalAddresses
            // itself reaches the caller.
            if (mapiContact.PhysicalAddresses.WorkAddress != null)
            {
                try
                {
                    // All five address parts share one try. If a getter throws partway through,
                    // the parts already copied stay set and the rest stay unset. Country maps to
                    // CountryOrRegion, and StateOrProvince maps to State.
                    if (mapiContact.PhysicalAddresses.WorkAddress.Street != null &&
                        mapiContact.PhysicalAddresses.WorkAddress.Street.Length > 0)
                    {
                        phy1.Street = mapiContact.PhysicalAddresses.WorkAddress.Street;
                    }

                    if (mapiContact.PhysicalAddresses.WorkAddress.City != null &&
                        mapiContact.PhysicalAddresses.WorkAddress.City.Length > 0)
                    {
                        phy1.City = mapiContact.PhysicalAddresses.WorkAddress.City;
                    }

                    if (mapiContact.PhysicalAddresses.WorkAddress.Country != null &&
                        mapiContact.PhysicalAddresses.WorkAddress.Country.Length > 0)
                    {
                        phy1.CountryOrRegion = mapiContact.PhysicalAddresses.WorkAddress.Country;
                    }

                    if (mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince != null &&
                        mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince.Length > 0)
                    {
                        phy1.State = mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince;
                    }

                    if (mapiContact.PhysicalAddresses.WorkAddress.PostalCode != null &&
                        mapiContact.PhysicalAddresses.WorkAddress.PostalCode.Length > 0)
                    {
                        phy1.PostalCode = mapiContact.PhysicalAddresses.WorkAddress.PostalCode;
                    }
                }
                catch (System.Exception e)
                {
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                }
            }

            // phy2 is the home address, built with the same rules as the business address.
            PhysicalAddress phy2 = new PhysicalAddress();
            if (mapiContact.PhysicalAddresses.HomeAddress != null)
            {
                try
                {
                    if (mapiContact.PhysicalAddresses.HomeAddress.Street != null &&
                        mapiContact.PhysicalAddresses.HomeAddress.Street.Length > 0)
                    {
                        phy2.Street = mapiContact.PhysicalAddresses.HomeAddress.Street;
                    }

                    if (mapiContact.PhysicalAddresses.HomeAddress.City != null &&
                        mapiContact.PhysicalAddresses.HomeAddress.City.Length > 0)
                    {
                        phy2.City = mapiContact.PhysicalAddresses.HomeAddress.City;
                    }

                    if (mapiContact.PhysicalAddresses.HomeAddress.Country != null &&
                        mapiContact.PhysicalAddresses.HomeAddress.Country.Length > 0)
                    {
                        phy2.CountryOrRegion = mapiContact.PhysicalAddresses.HomeAddress.Country;
                    }

                    if (mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince != null &&
                        mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince.Length > 0)
                    {
                        phy2.State = mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince;
                    }

                    if (mapiContact.PhysicalAddresses.HomeAddress.PostalCode != null &&
                        mapiContact.PhysicalAddresses.HomeAddress.PostalCode.Length > 0)
                    {
                        phy2.PostalCode = mapiContact.PhysicalAddresses.HomeAddress.PostalCode;
                    }
                }
                catch (System.Exception e)
                {
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                }
            }

            // phy3 is the other address, built the same way and always sent, even when empty.
            PhysicalAddress phy3 = new PhysicalAddress();
            if (mapiContact.PhysicalAddresses.OtherAddress != null)
            {
                try
                {
                    if (mapiContact.PhysicalAddresses.OtherAddress.Street != null &&
                        mapiContact.PhysicalAddresses.OtherAddress.Street.Length > 0)
                    {
                        phy3.Street = mapiContact.PhysicalAddresses.OtherAddress.Street;
                    }

                    if (mapiContact.PhysicalAddresses.OtherAddress.City != null &&
                        mapiContact.PhysicalAddresses.OtherAddress.City.Length > 0)
                    {
                        phy3.City = mapiContact.PhysicalAddresses.OtherAddress.City;
                    }

                    if (mapiContact.PhysicalAddresses.OtherAddress.Country != null &&
                        mapiContact.PhysicalAddresses.OtherAddress.Country.Length > 0)
                    {
                        phy3.CountryOrRegion = mapiContact.PhysicalAddresses.OtherAddress.Country;
                    }

                    if (mapiContact.PhysicalAddresses.OtherAddress.StateOrProvince != null &&
                        mapiContact.PhysicalAddresses.OtherAddress.StateOrProvince.Length > 0)
                    {
                        phy3.State = mapiContact.PhysicalAddresses.OtherAddress.StateOrProvince;
                    }

                    if (mapiContact.PhysicalAddresses.OtherAddress.PostalCode != null &&
                        mapiContact.PhysicalAddresses.OtherAddress.PostalCode.Length > 0)
                    {
                        phy3.PostalCode = mapiContact.PhysicalAddresses.OtherAddress.PostalCode;
                    }
                }
                catch (System.Exception e)
                {
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                }
            }

            // The professional fields are assigned directly, with no empty-string test, so a null
            // source value is passed on as null. The "" default holds only when the getter throws.
            string asis = "";
            try
            {
                // ProfessionalInfo.Assistant is sent as AssistantName.
                asis = mapiContact.ProfessionalInfo.Assistant;
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            string com = "";
            try
            {
                com = mapiContact.ProfessionalInfo.CompanyName;
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            string dpt = "";
            try
            {
                dpt = mapiContact.ProfessionalInfo.DepartmentName;
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            string man = "";
            try
            {
                man = mapiContact.ProfessionalInfo.ManagerName;
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            string off = "";
            try
            {
                off = mapiContact.ProfessionalInfo.OfficeLocation;
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            string pro = "";
            try
            {
                pro = mapiContact.ProfessionalInfo.Profession;
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            string tit = "";
            try
            {
                tit = mapiContact.ProfessionalInfo.Title;
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // Each child name is copied into a new list in source order. A failure partway through
            // keeps the names copied so far.
            List<string> cho = new List<string>();
            try
            {
                if (mapiContact.PersonalInfo.Children != null && mapiContact.PersonalInfo.Children.Length > 0)
                {
                    foreach (string s in mapiContact.PersonalInfo.Children)
                    {
                        cho.Add(s);
                    }
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // Spouse name and business home page are copied as read, with the same
            // direct-assignment rule as the professional fields.
            string spo = "";
            try
            {
                spo = mapiContact.PersonalInfo.SpouseName;
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            string bus1 = "";
            try
            {
                bus1 = mapiContact.PersonalInfo.BusinessHomePage;
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // The instant-messaging list gets the single InstantMessagingAddress value.
            List<string> imp = new List<string>();
            try
            {
                // There is no emptiness test here, so the list has one entry whenever the getter
                // returns, even if that entry is null or empty. It stays empty only when the
                // getter throws.
                imp.Add(mapiContact.PersonalInfo.InstantMessagingAddress);
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // Notes is sent as PersonalNotes.
            string note = "";
            try
            {
                note = mapiContact.PersonalInfo.Notes;
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // Categories are copied element by element, in source order, into a new list.
            List<string> cat = new List<string>();
            try
            {
                if (mapiContact.Categories != null && mapiContact.Categories.Length > 0)
                {
                    foreach (string s in mapiContact.Categories)
                    {
                        cat.Add(s);
                    }
                }
            }
            catch (System.Exception e)
            {
                string s = "";
                s = string.Format("{0} exception caught", e);
            }

            // Every field is set explicitly, so source values that were missing are sent as empty
            // strings, empty lists or empty address objects rather than left out of the request.
            // ToList makes a separate copy of each list for the request body.
            var requestBody = new Contact
            {
                EmailAddresses = tar.ToList(),
                Surname = surname,
                MiddleName = midName,
                GivenName = firstName,
                Generation = gen,
                DisplayName = display,
                FileAs = file,
                Initials = init,
                NickName = nick,
                HomePhones = home.ToList(),
                BusinessPhones = bus.ToList(),
                MobilePhone = mobile,
                BusinessAddress = phy1,
                HomeAddress = phy2,
                OtherAddress = phy3,
                AssistantName = asis,
                CompanyName = com,
                Department = dpt,
                Manager = man,
                OfficeLocation = off,
                Profession = pro,
                Title = tit,
                Children = cho.ToList(),
                SpouseName = spo,
                BusinessHomePage = bus1,
                ImAddresses = imp.ToList(),
                PersonalNotes = note,
                Categories = cat.ToList()
            };

            Contact? result = null;
            // This choice decides where the contact is created. The two branches differ only in
            // the target collection and in their refresh log numbers.
            if ( isRoot == true ) {
                try
                {
                    // Posts to the user's default contacts. If this throws with text that matches
                    // no retry phrase, result stays null and null is returned.
                    result = await Constants.graphClientTar.Me.Contacts.PostAsync(requestBody);
                }
                catch (System.Exception e)
                { 
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                    // Both branches write the same VC.CSC.001 tag, so the log tag alone does not
                    // show whether the root or the folder target failed.
                    Log.WriteErrorLog(" " + s + " in VC.CSC.001");
                    // Same phrase list as in the folder methods. Only these failures trigger a
                    // refresh and a second post of the same request body.
                    if ((s.IndexOf("Connection timed out", 0) != -1 ) || (s.IndexOf("The OData request is not supported.") != -1) ||
                        (s.IndexOf("HttpRequestException") != -1) || (s.IndexOf("TaskCanceledException") != -1) ||
                        (s.IndexOf("does not have a factory registered to be parsed") != -1) ||
                        (s.IndexOf("InvalidAuthenticationToken") != -1) || (s.IndexOf("IDX14100") != -1) ||
                        (s.IndexOf("JWT is not well formed") != -1) || (s.IndexOf("the token is expired") != -1))
                    {
                        // A false result from RefreshOTar returns null with no second attempt.
                        if (RefreshOTar() == false)
                        {
                            Log.WriteErrorLog("Token Refresh failed 0021");
                            return null;
                        }
                        else
                        {
                            try
                            {
                                // An error on this second attempt is logged. The result stays
                                // null, and so null is returned.
                                result = await Constants.graphClientTar.Me.Contacts.PostAsync(requestBody);
                            }
                            catch (System.Exception e2)
                            {
                                Log.WriteErrorLog(" " + string.Format("{0} exception caught", e2) + " in VC.CSC.002");
                            }
                        }
                    }  
                }
            }
            else
            {
                try
                {
                    // folderID is used as given. The folder methods return an empty string on
                    // failure, so a caller must check that value before passing it here with
                    // isRoot false.
                    result = await Constants.graphClientTar.Me.ContactFolders[folderID].Contacts.PostAsync(requestBody);
                }
                catch (System.Exception e)
                {
                    string s = "";
                    s = string.Format("{0} exception caught", e);
                    Log.WriteErrorLog(" " + s + " in VC.CSC.001");
                    // Same retry rule as the root branch.
                    if ((s.IndexOf("Connection timed out", 0) != -1 ) || (s.IndexOf("The OData request is not supported.") != -1) ||
                        (s.IndexOf("HttpRequestException") != -1) || (s.IndexOf("TaskCanceledException") != -1) ||
                        (s.IndexOf("does not have a factory registered to be parsed") != -1) ||
                        (s.IndexOf("InvalidAuthenticationToken") != -1) || (s.IndexOf("IDX14100") != -1) ||
                        (s.IndexOf("JWT is not well formed") != -1) || (s.IndexOf("the token is expired") != -1))
                    {
                        // A false result from RefreshOTar returns null without a second post.
                        if (RefreshOTar() == false)
                        {
                            Log.WriteErrorLog("Token Refresh failed 0022");
                            return null;
                        }
                        else
                        {
                            try
                            {
                                // An error here is logged and leaves the result null, as in the
                                // root branch.
                                result = await Constants.graphClientTar.Me.ContactFolders[folderID].Contacts.PostAsync(requestBody);
                            }
                            catch (System.Exception e2)
                            {
                                Log.WriteErrorLog(" " + string.Format("{0} exception caught", e2) + " in VC.CSC.002");
                            }
                        }
                    }  
                }
            }
            // The result is non-null only when one of the posts succeeded. Null covers an error
            // that matched no retry phrase, a failed refresh, and a failed retry.
            return result;
        }

    }
}
