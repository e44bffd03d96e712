// Replacement of Aspose.Email (contact and calendar items): MapiContact and MapiCalendar read from
// and written as vCard and iCalendar text, the forms readpst gives them in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Aspose.Email.Mapi
{
	/// <summary>One content line of vCard or iCalendar text: NAME;PARAM=V;...:VALUE.</summary>
	class ContentLine
	{
		public string Name = "", Value = "";
		public Dictionary<string, string> Parameters = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase);

		public string Param (string name) => Parameters.TryGetValue (name, out var v) ? v : "";
		/// <summary>The TYPE values, also in the vCard 2.1 form NAME;WORK;FAX.</summary>
		public bool HasType (string type) => Param ("TYPE").ToUpperInvariant ().Split (',').Contains (type) || Parameters.ContainsKey (type);

		/// <summary>Unfolds the text and splits it into content lines.</summary>
		public static List<ContentLine> Parse (string text)
		{
			var lines = new List<ContentLine> ();
			foreach (string raw in text.Replace ("\r\n", "\n").Replace ("\n ", "").Replace ("\n\t", "").Split ('\n')) {
				int colon = IndexOutsideQuotes (raw, ':');
				if (colon <= 0)
					continue;
				var parts = raw.Substring (0, colon).Split (';');
				var line = new ContentLine { Name = parts [0].ToUpperInvariant (), Value = raw.Substring (colon + 1) };
				if (line.Name.Contains ('.'))
					line.Name = line.Name.Substring (line.Name.IndexOf ('.') + 1);
				foreach (string p in parts.Skip (1)) {
					int eq = p.IndexOf ('=');
					line.Parameters [eq < 0 ? p : p.Substring (0, eq)] = eq < 0 ? "" : p.Substring (eq + 1).Trim ('"');
				}
				lines.Add (line);
			}
			return lines;
		}

		static int IndexOutsideQuotes (string s, char c)
		{
			bool quoted = false;
			for (int i = 0; i < s.Length; i++) {
				if (s [i] == '"')
					quoted = !quoted;
				else if (s [i] == c && !quoted)
					return i;
			}
			return -1;
		}

		/// <summary>The value's text with the escapes of RFC 6350 / 5545 undone.</summary>
		public static string Unescape (string value) => value.Replace ("\\n", "\n").Replace ("\\N", "\n").Replace ("\\,", ",").Replace ("\\;", ";").Replace ("\\\\", "\\");
		public static string Escape (string value) => (value ?? "").Replace ("\\", "\\\\").Replace (";", "\\;").Replace (",", "\\,").Replace ("\r\n", "\\n").Replace ("\n", "\\n");

		/// <summary>The components of a structured value (N, ADR, ORG), split on unescaped semicolons.</summary>
		public string [] Components ()
		{
			var result = new List<string> ();
			var current = new StringBuilder ();
			for (int i = 0; i < Value.Length; i++) {
				if (Value [i] == '\\' && i + 1 < Value.Length) {
					current.Append (Value [i]).Append (Value [++i]);
				} else if (Value [i] == ';') {
					result.Add (Unescape (current.ToString ()));
					current.Clear ();
				} else
					current.Append (Value [i]);
			}
			result.Add (Unescape (current.ToString ()));
			return result.ToArray ();
		}

		/// <summary>Writes NAME:VALUE folded at 75 octets.</summary>
		public static void Write (StringBuilder output, string line)
		{
			var bytes = Encoding.UTF8.GetBytes (line);
			int start = 0, limit = 75;
			while (bytes.Length - start > limit) {
				int end = start + limit;
				while ((bytes [end] & 0xC0) == 0x80)
					end--;
				output.Append (Encoding.UTF8.GetString (bytes, start, end - start)).Append ("\r\n ");
				start = end;
				limit = 74;
			}
			output.Append (Encoding.UTF8.GetString (bytes, start, bytes.Length - start)).Append ("\r\n");
		}

		/// <summary>A DATE or DATE-TIME value; UTC ("Z") values and TZID values are taken as given.</summary>
		public static DateTime ParseDate (string value)
		{
			string [] formats = { "yyyyMMdd'T'HHmmss'Z'", "yyyyMMdd'T'HHmmss", "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyy-MM-dd'T'HH:mm:ss" };
			return DateTime.TryParseExact (value.Trim (), formats, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : default;
		}
	}

	public partial class MapiContact
	{
		/// <summary>A contact from vCard text (versions 2.1, 3.0 and 4.0).</summary>
		internal static MapiContact FromVCard (string text)
		{
			// This stub parses vCard text passed in directly, whereas Aspose.Email's
			// MapiContact.FromVCard takes the path of a file to load.
			var c = new MapiContact ();
			int emails = 0;
			foreach (var line in ContentLine.Parse (text)) {
				string value = ContentLine.Unescape (line.Value);
				switch (line.Name) {
				case "FN": c.NameInfo.DisplayName = value; break;
				case "N":
					var n = line.Components ();
					c.NameInfo.Surname = n.ElementAtOrDefault (0) ?? "";
					c.NameInfo.GivenName = n.ElementAtOrDefault (1) ?? "";
					c.NameInfo.MiddleName = n.ElementAtOrDefault (2) ?? "";
					c.NameInfo.DisplayNamePrefix = n.ElementAtOrDefault (3) ?? "";
					c.NameInfo.Generation = n.ElementAtOrDefault (4) ?? "";
					break;
				case "NICKNAME": c.NameInfo.Nickname = value; break;
				case "ORG":
					var org = line.Components ();
					c.ProfessionalInfo.CompanyName = org [0];
					c.ProfessionalInfo.DepartmentName = org.ElementAtOrDefault (1) ?? "";
					break;
				case "TITLE": c.ProfessionalInfo.Title = value; break;
				case "ROLE": c.ProfessionalInfo.Profession = value; break;
				case "EMAIL":
					var email = new MapiContactElectronicAddress { AddressType = "SMTP", EmailAddress = value, DisplayName = value };
					if (emails == 0) c.ElectronicAddresses.Email1 = email;
					else if (emails == 1) c.ElectronicAddresses.Email2 = email;
					else if (emails == 2) c.ElectronicAddresses.Email3 = email;
					emails++;
					break;
				case "TEL":
					if (line.HasType ("FAX")) {
						var fax = new MapiContactElectronicAddress { AddressType = "FAX", FaxNumber = value };
						if (line.HasType ("HOME")) c.ElectronicAddresses.HomeFax = fax; else c.ElectronicAddresses.BusinessFax = fax;
					} else if (line.HasType ("CELL")) c.Telephones.MobileTelephoneNumber = value;
					else if (line.HasType ("WORK")) {
						if (string.IsNullOrEmpty (c.Telephones.BusinessTelephoneNumber)) c.Telephones.BusinessTelephoneNumber = value; else c.Telephones.Business2TelephoneNumber = value;
					} else if (line.HasType ("HOME")) {
						if (string.IsNullOrEmpty (c.Telephones.HomeTelephoneNumber)) c.Telephones.HomeTelephoneNumber = value; else c.Telephones.Home2TelephoneNumber = value;
					} else c.Telephones.OtherTelephoneNumber = value;
					break;
				case "ADR":
					var adr = line.Components ();
					var address = new MapiContactPhysicalAddress {
						Street = adr.ElementAtOrDefault (2) ?? "", City = adr.ElementAtOrDefault (3) ?? "", StateOrProvince = adr.ElementAtOrDefault (4) ?? "",
						PostalCode = adr.ElementAtOrDefault (5) ?? "", Country = adr.ElementAtOrDefault (6) ?? ""
					};
					if (line.HasType ("WORK")) c.PhysicalAddresses.WorkAddress = address;
					else if (line.HasType ("HOME")) c.PhysicalAddresses.HomeAddress = address;
					else c.PhysicalAddresses.OtherAddress = address;
					break;
				case "BDAY": c.Events.Birthday = ContentLine.ParseDate (value); break;
				case "ANNIVERSARY": case "X-ANNIVERSARY": case "X-MS-ANNIVERSARY": c.Events.WeddingAnniversary = ContentLine.ParseDate (value); break;
				case "NOTE": c.Body = value; c.PersonalInfo.Notes = value; break;
				case "URL": c.PersonalInfo.BusinessHomePage = value; break;
				case "CATEGORIES": c.Categories = line.Value.Split (',').Select (ContentLine.Unescape).ToArray (); break;
				case "GENDER": c.PersonalInfo.Gender = value.StartsWith ("F") ? MapiContactGender.Female : value.StartsWith ("M") ? MapiContactGender.Male : MapiContactGender.Unspecified; break;
				case "X-SPOUSE": case "X-MS-SPOUSE": c.PersonalInfo.SpouseName = value; break;
				case "X-ASSISTANT": case "X-MS-ASSISTANT": c.ProfessionalInfo.Assistant = value; break;
				case "X-MANAGER": case "X-MS-MANAGER": c.ProfessionalInfo.ManagerName = value; break;
				case "IMPP": case "X-AIM": c.PersonalInfo.InstantMessagingAddress = value; break;
				}
			}
			if (c.NameInfo.DisplayName.Length == 0)
				c.NameInfo.DisplayName = string.Join (" ", new [] { c.NameInfo.GivenName, c.NameInfo.Surname }.Where (s => !string.IsNullOrEmpty (s)));
			return c;
		}

		/// <summary>The contact as vCard 3.0 text.</summary>
		internal string ToVCard ()
		{
			var o = new StringBuilder ();
			void Line (string name, string value, bool escape = true)
			{
				if (!string.IsNullOrEmpty (value))
					ContentLine.Write (o, name + ":" + (escape ? ContentLine.Escape (value) : value));
			}
			string E (string v) => ContentLine.Escape (v ?? "");
			ContentLine.Write (o, "BEGIN:VCARD");
			ContentLine.Write (o, "VERSION:3.0");
			ContentLine.Write (o, "FN:" + E (NameInfo.DisplayName));
			ContentLine.Write (o, "N:" + string.Join (";", new [] { NameInfo.Surname, NameInfo.GivenName, NameInfo.MiddleName, NameInfo.DisplayNamePrefix, NameInfo.Generation }.Select (E)));
			Line ("NICKNAME", NameInfo.Nickname);
			if (!string.IsNullOrEmpty (ProfessionalInfo.CompanyName) || !string.IsNullOrEmpty (ProfessionalInfo.DepartmentName))
				Line ("ORG", E (ProfessionalInfo.CompanyName) + ";" + E (ProfessionalInfo.DepartmentName), false);
			Line ("TITLE", ProfessionalInfo.Title);
			Line ("ROLE", ProfessionalInfo.Profession);
			foreach (var email in new [] { ElectronicAddresses.Email1, ElectronicAddresses.Email2, ElectronicAddresses.Email3 })
				Line ("EMAIL;TYPE=INTERNET", email?.EmailAddress);
			Line ("TEL;TYPE=WORK,VOICE", Telephones.BusinessTelephoneNumber);
			Line ("TEL;TYPE=WORK,VOICE", Telephones.Business2TelephoneNumber);
			Line ("TEL;TYPE=HOME,VOICE", Telephones.HomeTelephoneNumber);
			Line ("TEL;TYPE=HOME,VOICE", Telephones.Home2TelephoneNumber);
			Line ("TEL;TYPE=CELL", Telephones.MobileTelephoneNumber);
			Line ("TEL;TYPE=VOICE", Telephones.OtherTelephoneNumber);
			Line ("TEL;TYPE=WORK,FAX", ElectronicAddresses.BusinessFax?.FaxNumber);
			Line ("TEL;TYPE=HOME,FAX", ElectronicAddresses.HomeFax?.FaxNumber);
			foreach (var (type, a) in new [] { ("WORK", PhysicalAddresses.WorkAddress), ("HOME", PhysicalAddresses.HomeAddress), ("OTHER", PhysicalAddresses.OtherAddress) })
				if (a != null && new [] { a.Street, a.City, a.StateOrProvince, a.PostalCode, a.Country }.Any (v => !string.IsNullOrEmpty (v)))
					Line ("ADR;TYPE=" + type, ";;" + string.Join (";", new [] { a.Street, a.City, a.StateOrProvince, a.PostalCode, a.Country }.Select (E)), false);
			if (Events.Birthday != default)
				Line ("BDAY", Events.Birthday.ToString ("yyyy-MM-dd"));
			if (Events.WeddingAnniversary != default)
				Line ("ANNIVERSARY", Events.WeddingAnniversary.ToString ("yyyy-MM-dd"));
			Line ("URL", PersonalInfo.BusinessHomePage);
			Line ("NOTE", Body.Length > 0 ? Body : PersonalInfo.Notes);
			if (Categories != null && Categories.Length > 0)
				Line ("CATEGORIES", string.Join (",", Categories.Select (E)), false);
			ContentLine.Write (o, "END:VCARD");
			return o.ToString ();
		}
	}

	public partial class MapiCalendar
	{
		/// <summary>The first event of iCalendar text.</summary>
		internal static MapiCalendar FromICalendar (string text)
		{
			var c = new MapiCalendar ();
			bool inEvent = false, inAlarm = false;
			foreach (var line in ContentLine.Parse (text)) {
				string value = ContentLine.Unescape (line.Value);
				if (line.Name == "BEGIN") {
					inEvent |= line.Value == "VEVENT";
					inAlarm |= line.Value == "VALARM";
					if (line.Value == "VALARM")
						c.ReminderSet = true;
					continue;
				}
				if (line.Name == "END") {
					if (line.Value == "VALARM") inAlarm = false;
					if (line.Value == "VEVENT") break;
					continue;
				}
				if (!inEvent || inAlarm)
					continue;
				switch (line.Name) {
				case "SUMMARY": c.Subject = value; break;
				case "LOCATION": c.Location = value; break;
				case "DESCRIPTION": c.Body = value; break;
				case "DTSTART":
					c.StartDate = ContentLine.ParseDate (line.Value);
					c.IsAllDay = line.Param ("VALUE") == "DATE" || line.Value.Trim ().Length == 8;
					c.StartDateTimeZone.KeyName = line.Param ("TZID");
					break;
				case "DTEND":
					c.EndDate = ContentLine.ParseDate (line.Value);
					c.EndDateTimeZone.KeyName = line.Param ("TZID");
					break;
				case "ORGANIZER":
					c.Organizer = new MapiElectronicAddress { DisplayName = line.Param ("CN"), EmailAddress = StripMailto (line.Value) };
					break;
				case "ATTENDEE":
					c.Attendees.AppointmentRecipients.Add (new MapiRecipient { DisplayName = line.Param ("CN"), EmailAddress = StripMailto (line.Value) });
					break;
				case "CATEGORIES": c.Categories = line.Value.Split (',').Select (ContentLine.Unescape).Where (s => s.Length > 0).ToArray (); break;
				}
			}
			if (c.EndDate == default)
				c.EndDate = c.IsAllDay ? c.StartDate.AddDays (1) : c.StartDate;
			return c;
		}

		static string StripMailto (string value) => value.StartsWith ("mailto:", StringComparison.OrdinalIgnoreCase) ? value.Substring (7) : value;

		/// <summary>
		/// The event as iCalendar text. Its calendar lines are the ones the program strips from every
		/// item after the first when it merges items into one file.
		/// </summary>
		internal string ToICalendar ()
		{
			var o = new StringBuilder ();
			void Line (string line) => ContentLine.Write (o, line);
			string Date (DateTime d) => IsAllDay ? ";VALUE=DATE:" + d.ToString ("yyyyMMdd") : ":" + d.ToString ("yyyyMMdd'T'HHmmss'Z'");
			Line ("BEGIN:VCALENDAR");
			Line ("VERSION:2.0");
			Line ("METHOD:REQUEST");
			Line ("PRODID:-//Aspose Ltd//iCalendar Builder (v3.0)//EN");
			Line ("BEGIN:VEVENT");
			Line ("UID:" + Guid.NewGuid ());
			Line ("DTSTAMP:" + DateTime.UtcNow.ToString ("yyyyMMdd'T'HHmmss'Z'"));
			Line ("DTSTART" + Date (StartDate));
			Line ("DTEND" + Date (EndDate));
			Line ("SUMMARY:" + ContentLine.Escape (Subject));
			if (Location.Length > 0) Line ("LOCATION:" + ContentLine.Escape (Location));
			if (Body.Length > 0) Line ("DESCRIPTION:" + ContentLine.Escape (Body));
			if (!string.IsNullOrEmpty (Organizer?.EmailAddress)) Line ("ORGANIZER;CN=\"" + Organizer.DisplayName + "\":mailto:" + Organizer.EmailAddress);
			foreach (var a in Attendees.AppointmentRecipients)
				Line ("ATTENDEE;CN=\"" + a.DisplayName + "\":mailto:" + a.EmailAddress);
			if (Categories.Length > 0) Line ("CATEGORIES:" + string.Join (",", Categories.Select (ContentLine.Escape)));
			if (ReminderSet) {
				Line ("BEGIN:VALARM");
				Line ("TRIGGER:-PT15M");
				Line ("ACTION:DISPLAY");
				Line ("DESCRIPTION:Reminder");
				Line ("END:VALARM");
			}
			Line ("END:VEVENT");
			Line ("END:VCALENDAR");
			return o.ToString ();
		}
	}
}
