// Replacement of Aspose.Email (MAPI items): the members the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Email.Calendar;

namespace Aspose.Email.Mapi
{
	public enum BodyContentType { PlainText, Html, Rtf }
	public enum ContactSaveFormat { VCard }
	public enum MapiContactGender { Unspecified, Female, Male }

	public static class MapiPropertyTag
	{
		public const long PR_ATTACH_CONTENT_ID = 0x3712001E;
		public const long PR_ATTACH_CONTENT_ID_W = 0x3712001F;
	}

	public class MapiProperty
	{
		readonly string value;
		public MapiProperty (string value) { this.value = value; }
		public string GetString () => value;
	}

	public class MapiConversionOptions
	{
		public static MapiConversionOptions UnicodeFormat => new MapiConversionOptions ();
	}

	public class MapiAttachment
	{
		public string DisplayName { get; set; }
		public string FileName { get; set; }
		public string LongFileName { get; set; }
		public string Extension { get; set; }
		public string MimeTag { get; set; }
		public Dictionary<long, MapiProperty> Properties { get; } = new Dictionary<long, MapiProperty> ();
		public byte [] BinaryData { get; set; } = new byte [0];
		public void Save (string path) => File.WriteAllBytes (path, BinaryData);
	}

	public class MapiAttachmentCollection : List<MapiAttachment> { }

	public class MapiRecipient
	{
		public string DisplayName { get; set; }
		public string EmailAddress { get; set; }
	}

	public class MapiElectronicAddress
	{
		public string DisplayName { get; set; }
		public string EmailAddress { get; set; }
	}

	/// <summary>A contact or a calendar item, as MapiMessage.ToMapiMessageItem gives it.</summary>
	public interface IMapiMessageItem { }

	/// <summary>An Outlook item: a mail, or the message that carries a contact or calendar item.</summary>
	public class MapiMessage
	{
		public string Subject { get; set; } = "";
		public string Body { get; set; } = "";
		public string BodyHtml { get; set; } = "";
		public BodyContentType BodyType { get; set; }
		public DateTime ClientSubmitTime { get; set; }
		public DateTime DeliveryTime { get; set; }
		public string DisplayTo { get; set; } = "";
		public string DisplayCc { get; set; } = "";
		public string SenderEmailAddress { get; set; } = "";
		public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection ();

		/// <summary>The MIME message of a mail item; null for a contact or calendar item.</summary>
		internal MimeKit.MimeMessage Mime;
		/// <summary>The vCard or iCalendar text of a contact or calendar item.</summary>
		internal string ItemText;

		internal static MapiMessage FromItemFile (string path)
		{
			if (!path.EndsWith (".eml", StringComparison.OrdinalIgnoreCase))
				return new MapiMessage { ItemText = File.ReadAllText (path) };
			return FromMime (MimeKit.MimeMessage.Load (path));
		}

		internal static MapiMessage FromMime (MimeKit.MimeMessage mime)
		{
			var m = new MapiMessage {
				Mime = mime,
				Subject = mime.Subject ?? "",
				Body = mime.TextBody ?? "",
				BodyHtml = mime.HtmlBody ?? "",
				BodyType = mime.HtmlBody != null ? BodyContentType.Html : BodyContentType.PlainText,
				DeliveryTime = mime.Date.UtcDateTime,
				ClientSubmitTime = mime.Date.UtcDateTime,
				SenderEmailAddress = mime.From.Mailboxes.FirstOrDefault ()?.Address ?? "",
				DisplayTo = string.Join ("; ", mime.To.Mailboxes.Select (a => a.Name ?? a.Address)),
				DisplayCc = string.Join ("; ", mime.Cc.Mailboxes.Select (a => a.Name ?? a.Address)),
			};
			foreach (var part in mime.Attachments.OfType<MimeKit.MimePart> ()) {
				var content = new MemoryStream ();
				part.Content?.DecodeTo (content);
				string name = part.FileName ?? "attachment";
				var a = new MapiAttachment {
					DisplayName = name, FileName = name, LongFileName = name,
					Extension = Path.GetExtension (name), MimeTag = part.ContentType.MimeType,
					BinaryData = content.ToArray ()
				};
				if (part.ContentId != null)
					a.Properties [MapiPropertyTag.PR_ATTACH_CONTENT_ID_W] = new MapiProperty (part.ContentId);
				m.Attachments.Add (a);
			}
			return m;
		}

		public static MapiMessage FromMailMessage (MailMessage message, MapiConversionOptions options) => FromMime (message.ToMime ());

		/// <summary>The mail; a contact or calendar item becomes a message with its name and its text as the body.</summary>
		public MailMessage ToMailMessage (MailConversionOptions options)
		{
			if (Mime != null)
				return MailMessage.FromMime (Mime);
			var lines = ItemText.Replace ("\r\n", "\n").Split ('\n');
			string title = lines.Where (l => l.StartsWith ("FN:") || l.StartsWith ("SUMMARY:")).Select (l => l.Substring (l.IndexOf (':') + 1)).FirstOrDefault () ?? "";
			return new MailMessage { Subject = title, Body = ItemText, Date = DeliveryTime };
		}
		/// <summary>The contact or calendar item the message carries; null for a mail.</summary>
		public IMapiMessageItem ToMapiMessageItem ()
		{
			if (ItemText == null)
				return null;
			return ItemText.Contains ("BEGIN:VCARD") ? MapiContact.FromVCard (ItemText) : MapiCalendar.FromICalendar (ItemText);
		}
		/// <summary>Writes the item as an Outlook MSG file.</summary>
		public void Save (Stream stream) => ToMailMessage (null).Save (stream, Aspose.Email.SaveOptions.DefaultMsg);
	}

	public class MapiCalendarTimeZone
	{
		public string KeyName { get; set; } = "";
	}

	public class MapiCalendarAttendees
	{
		public List<MapiRecipient> AppointmentRecipients { get; } = new List<MapiRecipient> ();
	}

	public partial class MapiCalendar : IMapiMessageItem
	{
		public string Subject { get; set; } = "";
		public string Location { get; set; } = "";
		public string Body { get; set; } = "";
		public string BodyHtml { get; set; } = "";
		public BodyContentType BodyType { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public MapiCalendarTimeZone StartDateTimeZone { get; set; } = new MapiCalendarTimeZone ();
		public MapiCalendarTimeZone EndDateTimeZone { get; set; } = new MapiCalendarTimeZone ();
		public bool IsAllDay { get; set; }
		public bool ReminderSet { get; set; }
		public string ReminderFileParameter { get; set; } = "";
		public string Billing { get; set; } = "";
		public string Mileage { get; set; } = "";
		public string [] Categories { get; set; } = new string [0];
		public MapiElectronicAddress Organizer { get; set; } = new MapiElectronicAddress ();
		public MapiCalendarAttendees Attendees { get; } = new MapiCalendarAttendees ();
		public void Save (string path, AppointmentSaveFormat format) => File.WriteAllText (path, ToICalendar ());
	}

	public class MapiContactNamePropertySet
	{
		public string DisplayName { get; set; } = "";
		public string DisplayNamePrefix { get; set; } = "";
		public string GivenName { get; set; } = "";
		public string MiddleName { get; set; } = "";
		public string Surname { get; set; } = "";
		public string Generation { get; set; } = "";
		public string FileUnder { get; set; } = "";
		public string Initials { get; set; } = "";
		public string Nickname { get; set; } = "";
	}

	public class MapiContactElectronicAddress
	{
		public string AddressType { get; set; } = "";
		public string DisplayName { get; set; } = "";
		public string EmailAddress { get; set; } = "";
		public string FaxNumber { get; set; } = "";
	}

	public class MapiContactElectronicAddressPropertySet
	{
		public MapiContactElectronicAddress Email1 { get; set; } = new MapiContactElectronicAddress ();
		public MapiContactElectronicAddress Email2 { get; set; } = new MapiContactElectronicAddress ();
		public MapiContactElectronicAddress Email3 { get; set; } = new MapiContactElectronicAddress ();
		public MapiContactElectronicAddress BusinessFax { get; set; } = new MapiContactElectronicAddress ();
		public MapiContactElectronicAddress HomeFax { get; set; } = new MapiContactElectronicAddress ();
	}

	public class MapiContactEventPropertySet
	{
		public DateTime Birthday { get; set; }
		public DateTime WeddingAnniversary { get; set; }
	}

	public class MapiContactPersonalInfoPropertySet
	{
		public string BusinessHomePage { get; set; } = "";
		public string [] Children { get; set; }
		public MapiContactGender Gender { get; set; }
		public string InstantMessagingAddress { get; set; } = "";
		public string Notes { get; set; } = "";
		public string SpouseName { get; set; } = "";
	}

	public class MapiContactPhysicalAddress
	{
		public string Street { get; set; } = "";
		public string City { get; set; } = "";
		public string StateOrProvince { get; set; } = "";
		public string PostalCode { get; set; } = "";
		public string Country { get; set; } = "";
	}

	public class MapiContactPhysicalAddressPropertySet
	{
		public MapiContactPhysicalAddress HomeAddress { get; set; } = new MapiContactPhysicalAddress ();
		public MapiContactPhysicalAddress WorkAddress { get; set; } = new MapiContactPhysicalAddress ();
		public MapiContactPhysicalAddress OtherAddress { get; set; } = new MapiContactPhysicalAddress ();
	}

	public class MapiContactProfessionalPropertySet
	{
		public string Assistant { get; set; } = "";
		public string CompanyName { get; set; } = "";
		public string DepartmentName { get; set; } = "";
		public string ManagerName { get; set; } = "";
		public string OfficeLocation { get; set; } = "";
		public string Profession { get; set; } = "";
		public string Title { get; set; } = "";
	}

	public class MapiContactTelephonePropertySet
	{
		public string BusinessTelephoneNumber { get; set; } = "";
		public string Business2TelephoneNumber { get; set; } = "";
		public string HomeTelephoneNumber { get; set; } = "";
		public string Home2TelephoneNumber { get; set; } = "";
		public string MobileTelephoneNumber { get; set; } = "";
		public string OtherTelephoneNumber { get; set; } = "";
	}

	public partial class MapiContact : IMapiMessageItem
	{
		public string Body { get; set; } = "";
		public string BodyHtml { get; set; } = "";
		public string BodyRtf { get; set; } = "";
		public BodyContentType BodyType { get; set; }
		public string [] Categories { get; set; }
		public MapiContactNamePropertySet NameInfo { get; } = new MapiContactNamePropertySet ();
		public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; } = new MapiContactElectronicAddressPropertySet ();
		public MapiContactEventPropertySet Events { get; } = new MapiContactEventPropertySet ();
		public MapiContactPersonalInfoPropertySet PersonalInfo { get; } = new MapiContactPersonalInfoPropertySet ();
		public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; } = new MapiContactPhysicalAddressPropertySet ();
		public MapiContactProfessionalPropertySet ProfessionalInfo { get; } = new MapiContactProfessionalPropertySet ();
		public MapiContactTelephonePropertySet Telephones { get; } = new MapiContactTelephonePropertySet ();

		public void SetBodyContent (string content, BodyContentType type)
		{
			BodyType = type;
			if (type == BodyContentType.Html)
				BodyHtml = content;
			else
				Body = content;
		}

		public void Save (string path, ContactSaveFormat format) => File.WriteAllText (path, ToVCard ());
	}
}
