// Replacement of Aspose.Email (PST and mbox storage): the members the program calls.
// A real PST or OST file is read through Debian's readpst, which writes the store's folder tree
// with a file per item (.eml mail, .vcf contact, .ics calendar item). Writing a PST is a plain
// stand-in: PersonalStorage.Create writes a zip container holding the same tree, and FromFile
// reads it back through the same tree builder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
	public enum FileFormatVersion { Unicode }

	/// <summary>One item of a folder: the file that holds it.</summary>
	public class MessageInfo
	{
		internal MessageInfo (string path) { Path = path; }
		internal string Path { get; }
	}

	public class MessageInfoCollection : List<MessageInfo> { }
	public class FolderInfoCollection : List<FolderInfo> { }

	public class MessageStore
	{
		readonly PersonalStorage storage;
		internal MessageStore (PersonalStorage storage) { this.storage = storage; }

		/// <summary>The store's name, which the container gives its root folder.</summary>
		public void ChangeDisplayName (string name)
		{
			storage.displayName = name;
			storage.Write ();
		}
	}

	/// <summary>A folder of the store: a directory of the unpacked tree.</summary>
	public class FolderInfo
	{
		internal readonly string Directory;
		readonly string name;
		internal FolderInfo (string directory, string name = null)
		{
			Directory = directory;
			this.name = name;
		}

		public string DisplayName => name ?? System.IO.Path.GetFileName (Directory);

		/// <summary>IPF.Contact or IPF.Appointment when the folder holds contacts or calendar items, else IPF.Note.</summary>
		public string ContainerClass {
			get {
				var items = Items ().Select (f => System.IO.Path.GetExtension (f).ToLowerInvariant ()).ToList ();
				if (items.Count > 0 && items.All (e => e == ".vcf"))
					return "IPF.Contact";
				if (items.Count > 0 && items.All (e => e == ".ics"))
					return "IPF.Appointment";
				return "IPF.Note";
			}
		}

		public int ContentCount => Items ().Count;
		public bool HasSubFolders => System.IO.Directory.EnumerateDirectories (Directory).Any ();

		public FolderInfoCollection GetSubFolders ()
		{
			var folders = new FolderInfoCollection ();
			folders.AddRange (System.IO.Directory.GetDirectories (Directory).OrderBy (d => d, StringComparer.Ordinal).Select (d => new FolderInfo (d)));
			return folders;
		}

		public FolderInfo GetSubFolder (string name)
		{
			string path = System.IO.Path.Combine (Directory, name);
			return name.Length > 0 && !name.Contains ('/') && System.IO.Directory.Exists (path) ? new FolderInfo (path) : null;
		}

		public MessageInfoCollection GetContents (int start, int count)
		{
			var infos = new MessageInfoCollection ();
			infos.AddRange (Items ().Skip (start).Take (count).Select (f => new MessageInfo (f)));
			return infos;
		}

		/// <summary>The item files, in the order readpst numbered them.</summary>
		List<string> Items () => System.IO.Directory.GetFiles (Directory)
			.Where (f => new [] { ".eml", ".vcf", ".ics" }.Contains (System.IO.Path.GetExtension (f).ToLowerInvariant ()))
			.OrderBy (f => int.TryParse (System.IO.Path.GetFileNameWithoutExtension (f), out int n) ? n : int.MaxValue)
			.ThenBy (f => f, StringComparer.Ordinal)
			.ToList ();

		public FolderInfo AddSubFolder (string name) => AddSubFolder (name, "IPF.Note");

		/// <summary>The sub-folder of that name, made when it is missing; its class follows the items added to it.</summary>
		public FolderInfo AddSubFolder (string name, string containerClass)
		{
			string path = System.IO.Path.Combine (Directory, name.Replace ('/', '_'));
			System.IO.Directory.CreateDirectory (path);
			return new FolderInfo (path);
		}

		/// <summary>Adds the item as the folder's next file: .eml for a mail, .vcf for a contact, .ics for a calendar item.</summary>
		public void AddMessage (MapiMessage message)
		{
			int next = Items ().Count + 1;
			while (System.IO.Directory.EnumerateFiles (Directory, next + ".*").Any ())
				next++;
			string file = System.IO.Path.Combine (Directory, next.ToString ());
			if (message.Mime != null) {
				using var stream = File.Create (file + ".eml");
				message.Mime.WriteTo (stream);
			} else
				File.WriteAllText (file + (message.ItemText.Contains ("BEGIN:VCARD") ? ".vcf" : ".ics"), message.ItemText);
		}
	}

	public class PersonalStorage : IDisposable
	{
		static readonly List<string> temporary = new List<string> ();

		static PersonalStorage ()
		{
			AppDomain.CurrentDomain.ProcessExit += (s, e) => {
				lock (created)
					foreach (var storage in created.Values.ToList ())
						storage.Dispose ();
				lock (temporary)
					foreach (string dir in temporary.ToList ())
						RemoveTree (dir);
			};
		}

		/// <summary>The storages this program creates, by path; each is written out when it is disposed or read, and at exit.</summary>
		static readonly Dictionary<string, PersonalStorage> created = new Dictionary<string, PersonalStorage> ();

		/// <summary>The temporary folder that holds the unpacked tree; its one directory is the root folder.</summary>
		readonly string work;
		/// <summary>For a created storage: the container file it is written to, and the store's name.</summary>
		readonly string target;
		internal string displayName;

		PersonalStorage (string work, string target = null)
		{
			this.work = work;
			this.target = target;
			Store = new MessageStore (this);
		}

		public FolderInfo RootFolder => target != null ? new FolderInfo (System.IO.Path.Combine (work, "root"), displayName) : new FolderInfo (System.IO.Directory.GetDirectories (work).Single ());
		public MessageStore Store { get; }

		/// <summary>Opens a PST/OST file (through readpst) or a container this stand-in wrote.</summary>
		public static PersonalStorage FromFile (string path, bool writable)
		{
			lock (created)
				if (created.TryGetValue (System.IO.Path.GetFullPath (path), out var open))
					open.Write ();
			byte [] magic = new byte [4];
			using (var file = File.OpenRead (path))
				file.ReadExactly (magic, 0, Math.Min (4, (int)file.Length));
			string work = NewWorkFolder ();
			try {
				if (Encoding.ASCII.GetString (magic) == "!BDN")
					Unpack (path, work);
				else if (magic [0] == 'P' && magic [1] == 'K')
					ZipFile.ExtractToDirectory (path, work);
				else
					throw new InvalidDataException (path + " is not a PST or OST file");
				if (System.IO.Directory.GetDirectories (work).Length == 0)
					System.IO.Directory.CreateDirectory (System.IO.Path.Combine (work, System.IO.Path.GetFileName (path)));
				return new PersonalStorage (work);
			} catch {
				RemoveTree (work);
				throw;
			}
		}

		/// <summary>Runs readpst in one process (-j 0): with parallel jobs it can end before its output is complete.</summary>
		static void Unpack (string path, string work)
		{
			var start = new ProcessStartInfo ("readpst") { RedirectStandardError = true, RedirectStandardOutput = true };
			foreach (string arg in new [] { "-j", "0", "-e", "-cv", "-8", "-q", "-o", work, path })
				start.ArgumentList.Add (arg);
			using var process = Process.Start (start);
			process.StandardOutput.ReadToEnd ();
			string errors = process.StandardError.ReadToEnd ();
			process.WaitForExit ();
			if (process.ExitCode != 0)
				throw new InvalidDataException ("readpst could not read " + path + " (exit " + process.ExitCode + "): " + errors.Trim ());
		}

		static string NewWorkFolder ()
		{
			string dir = System.IO.Path.Combine (System.IO.Path.GetTempPath (), "pst-" + Guid.NewGuid ().ToString ("N"));
			System.IO.Directory.CreateDirectory (dir);
			lock (temporary)
				temporary.Add (dir);
			return dir;
		}

		static void RemoveTree (string dir)
		{
			try {
				if (System.IO.Directory.Exists (dir))
					System.IO.Directory.Delete (dir, true);
			} catch (IOException) {
			}
			lock (temporary)
				temporary.Remove (dir);
		}

		/// <summary>
		/// A new, empty storage. No served package writes PST, so this stand-in writes a zip container
		/// of the folder tree (a file per item) at the path, which FromFile reads back.
		/// </summary>
		public static PersonalStorage Create (string path, FileFormatVersion version)
		{
			string work = NewWorkFolder ();
			System.IO.Directory.CreateDirectory (System.IO.Path.Combine (work, "root"));
			var storage = new PersonalStorage (work, System.IO.Path.GetFullPath (path)) { displayName = System.IO.Path.GetFileNameWithoutExtension (path) };
			storage.Write ();
			lock (created)
				created [storage.target] = storage;
			return storage;
		}

		/// <summary>Writes the container: the root folder under the store's name, with every folder and item file below it.</summary>
		internal void Write ()
		{
			string root = RootFolder.Directory, temp = target + ".part";
			using (var zip = ZipFile.Open (temp, ZipArchiveMode.Create)) {
				zip.CreateEntry (displayName + "/");
				foreach (string dir in System.IO.Directory.GetDirectories (root, "*", SearchOption.AllDirectories))
					zip.CreateEntry (displayName + "/" + System.IO.Path.GetRelativePath (root, dir) + "/");
				foreach (string file in System.IO.Directory.GetFiles (root, "*", SearchOption.AllDirectories))
					zip.CreateEntryFromFile (file, displayName + "/" + System.IO.Path.GetRelativePath (root, file));
			}
			File.Move (temp, target, true);
		}

		/// <summary>The item in the file that holds it: a mail, or the message carrying a contact or calendar item.</summary>
		public MapiMessage ExtractMessage (MessageInfo info) => MapiMessage.FromItemFile (info.Path);

		public void Dispose ()
		{
			if (target != null && System.IO.Directory.Exists (work)) {
				Write ();
				lock (created)
					created.Remove (target);
			}
			RemoveTree (work);
		}
	}
}

namespace Aspose.Email.Storage.Mbox
{
	/// <summary>Writes messages to an mbox file in the mboxrd form.</summary>
	public class MboxrdStorageWriter : IDisposable
	{
		readonly Stream stream;
		readonly bool leaveOpen;

		public MboxrdStorageWriter (Stream stream, bool leaveOpen)
		{
			this.stream = stream;
			this.leaveOpen = leaveOpen;
		}

		public MboxrdStorageWriter (string path, bool leaveOpen) : this (File.Create (path), false) { }

		/// <summary>
		/// A "From " line with the sender and the date, the message with every line that starts
		/// with any number of '>' and "From " given one more '>', then an empty line.
		/// </summary>
		public void WriteMessage (MailMessage message)
		{
			var eml = new MemoryStream ();
			message.Save (eml, SaveOptions.DefaultEml);
			string text = Encoding.UTF8.GetString (eml.ToArray ()).Replace ("\r\n", "\n");
			var output = new StringBuilder ();
			string sender = message.From?.Address is string a && a.Length > 0 ? a : "MAILER-DAEMON";
			DateTime date = message.Date == default ? DateTime.UtcNow : message.Date;
			output.Append ("From ").Append (sender).Append (' ').Append (date.ToString ("ddd MMM d HH:mm:ss yyyy", System.Globalization.CultureInfo.InvariantCulture)).Append ('\n');
			foreach (string line in text.TrimEnd ('\n').Split ('\n'))
				output.Append (System.Text.RegularExpressions.Regex.IsMatch (line, "^>*From ") ? ">" + line : line).Append ('\n');
			output.Append ('\n');
			byte [] bytes = Encoding.UTF8.GetBytes (output.ToString ());
			stream.Write (bytes, 0, bytes.Length);
			stream.Flush ();
		}

		public void Dispose ()
		{
			if (!leaveOpen)
				stream.Dispose ();
		}
	}
}
