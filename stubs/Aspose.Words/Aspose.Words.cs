// Replacement of Aspose.Words: a document loaded from HTML, saved as DOC (through LibreOffice),
// PDF (through wkhtmltopdf) or text (the HTML's text, through HtmlAgilityPack).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace Aspose.Words
{
	/// <summary>
	/// Only three formats exist here, while Aspose.Words's SaveFormat has many more, such as Docx
	/// and Html.
	/// </summary>
	public enum SaveFormat { Doc, Pdf, Text }

	public class Document
	{
		readonly string html;

		/// <summary>
		/// The stream is always taken as HTML, whatever it holds, whereas Aspose.Words detects the
		/// format unless LoadOptions names one.
		/// </summary>
		public Document (Stream html, Aspose.Words.Loading.LoadOptions options)
		{
			html.Position = 0;
			using var reader = new StreamReader (html, options.Encoding, true, 4096, true);
			this.html = reader.ReadToEnd ();
		}

		public void Save (string path, SaveFormat format)
		{
			if (format == SaveFormat.Text) {
				var doc = new HtmlAgilityPack.HtmlDocument ();
				doc.LoadHtml (html.Replace ("<br />", "\n").Replace ("<br>", "\n"));
				File.WriteAllText (path, WebUtility.HtmlDecode (doc.DocumentNode.InnerText));
				return;
			}
			string work = Path.Combine (Path.GetTempPath (), "words-" + Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (work);
			try {
				string source = Path.Combine (work, "document.html");
				File.WriteAllText (source, html, Encoding.UTF8);
				if (format == SaveFormat.Pdf) {
					Run ("wkhtmltopdf", "-q", "--encoding", "utf-8", source, path);
				} else {
					Run ("soffice", "-env:UserInstallation=file://" + work + "/profile", "--headless", "--convert-to", "doc:MS Word 97", "--outdir", work, source);
					File.Move (Path.Combine (work, "document.doc"), path, true);
				}
			} finally {
				Directory.Delete (work, true);
			}
		}

		static void Run (string program, params string [] args)
		{
			var start = new ProcessStartInfo (program) { RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (string arg in args)
				start.ArgumentList.Add (arg);
			using var process = Process.Start (start);
			var output = process.StandardOutput.ReadToEndAsync ();
			string errors = process.StandardError.ReadToEnd ();
			process.WaitForExit ();
			if (process.ExitCode != 0)
				throw new IOException (program + " failed: " + errors + output.Result);
		}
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
