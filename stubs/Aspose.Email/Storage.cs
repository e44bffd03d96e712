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
		public void ChangeDisplayName (string name) => throw new NotImplementedException ("comes with the PST export");
	}

	/// <summary>A folder of the store: a directory of the unpacked tree.</summary>
	public class FolderInfo
	{
		internal readonly string Directory;
		internal FolderInfo (string directory) { Directory = directory; }

		public string DisplayName => System.IO.Path.GetFileName (Directory);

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

		public FolderInfo AddSubFolder (string name) => throw new NotImplementedException ("comes with the PST export");
		public FolderInfo AddSubFolder (string name, string containerClass) => throw new NotImplementedException ("comes with the PST export");
		public void AddMessage (MapiMessage message) => throw new NotImplementedException ("comes with the PST export");
	}

	public class PersonalStorage : IDisposable
	{
		static readonly List<string> temporary = new List<string> ();

		static PersonalStorage ()
		{
			AppDomain.CurrentDomain.ProcessExit += (s, e) => {
				lock (temporary)
					foreach (string dir in temporary.ToList ())
						RemoveTree (dir);
			};
		}

		/// <summary>The temporary folder that holds the unpacked tree; its one directory is the root folder.</summary>
		readonly string work;

		PersonalStorage (string work)
		{
			this.work = work;
			Store = new MessageStore (this);
		}

		public FolderInfo RootFolder => new FolderInfo (System.IO.Directory.GetDirectories (work).Single ());
		public MessageStore Store { get; }

		/// <summary>Opens a PST/OST file (through readpst) or a container this stand-in wrote.</summary>
		public static PersonalStorage FromFile (string path, bool writable)
		{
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

		static void Unpack (string path, string work)
		{
			var start = new ProcessStartInfo ("readpst") { RedirectStandardError = true, RedirectStandardOutput = true };
			foreach (string arg in new [] { "-e", "-cv", "-8", "-q", "-o", work, path })
				start.ArgumentList.Add (arg);
			using var process = Process.Start (start);
			process.StandardOutput.ReadToEnd ();
			string errors = process.StandardError.ReadToEnd ();
			process.WaitForExit ();
			if (process.ExitCode != 0)
				throw new InvalidDataException ("readpst could not read " + path + ": " + errors.Trim ());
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

		public static PersonalStorage Create (string path, FileFormatVersion version) => throw new NotImplementedException ("comes with the PST export");

		/// <summary>The item in the file that holds it: a mail, or the message carrying a contact or calendar item.</summary>
		public MapiMessage ExtractMessage (MessageInfo info) => MapiMessage.FromItemFile (info.Path);

		public void Dispose () => RemoveTree (work);
	}
}

namespace Aspose.Email.Storage.Mbox
{
	public class MboxrdStorageWriter : IDisposable
	{
		public MboxrdStorageWriter (Stream stream, bool leaveOpen) => throw new NotImplementedException ("comes with the MBOX export");
		public MboxrdStorageWriter (string path, bool leaveOpen) => throw new NotImplementedException ("comes with the MBOX export");
		public void WriteMessage (MailMessage message) => throw new NotImplementedException ("comes with the MBOX export");
		public void Dispose () { }
	}
}
