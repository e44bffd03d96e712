// Replacement of Aspose.Email (PST and mbox storage): the members the program calls.
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
	public enum FileFormatVersion { Unicode }

	public class MessageInfo
	{
		internal string Path;
	}

	public class MessageInfoCollection : List<MessageInfo> { }
	public class FolderInfoCollection : List<FolderInfo> { }

	public class MessageStore
	{
		public void ChangeDisplayName (string name) => throw new NotImplementedException ("comes with the PST export");
	}

	public class FolderInfo
	{
		public string DisplayName { get; internal set; } = "";
		public string ContainerClass { get; internal set; } = "";
		public int ContentCount => throw new NotImplementedException ("comes with the scan");
		public bool HasSubFolders => throw new NotImplementedException ("comes with the scan");
		public FolderInfoCollection GetSubFolders () => throw new NotImplementedException ("comes with the scan");
		public FolderInfo GetSubFolder (string name) => throw new NotImplementedException ("comes with the scan");
		public MessageInfoCollection GetContents (int start, int count) => throw new NotImplementedException ("comes with the scan");
		public FolderInfo AddSubFolder (string name) => throw new NotImplementedException ("comes with the PST export");
		public FolderInfo AddSubFolder (string name, string containerClass) => throw new NotImplementedException ("comes with the PST export");
		public void AddMessage (MapiMessage message) => throw new NotImplementedException ("comes with the PST export");
	}

	public class PersonalStorage : IDisposable
	{
		public FolderInfo RootFolder { get; internal set; }
		public MessageStore Store { get; } = new MessageStore ();
		public static PersonalStorage FromFile (string path, bool writable) => throw new NotImplementedException ("comes with the scan");
		public static PersonalStorage Create (string path, FileFormatVersion version) => throw new NotImplementedException ("comes with the PST export");
		public MapiMessage ExtractMessage (MessageInfo info) => throw new NotImplementedException ("comes with the scan");
		public void Dispose () { }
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
