// Replacement of Aspose.Words: a document loaded from HTML, saved as DOC, PDF or text.
using System;
using System.IO;
using System.Text;

namespace Aspose.Words
{
	public enum SaveFormat { Doc, Pdf, Text }

	public class Document
	{
		public Document (Stream html, Aspose.Words.Loading.LoadOptions options) => throw new NotImplementedException ("comes with the DOC, PDF and TXT export");
		public void Save (string path, SaveFormat format) => throw new NotImplementedException ();
	}
}

namespace Aspose.Words.Loading
{
	public class LoadOptions
	{
		public Encoding Encoding { get; set; } = Encoding.UTF8;
	}
}

namespace Aspose.Words.Saving
{
	/// <summary>Imported by the program; nothing in this namespace is called.</summary>
	public static class SavingNamespace { }
}
