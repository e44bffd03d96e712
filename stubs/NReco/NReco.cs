// Replacement of NReco.Csv and NReco.PdfGenerator: the members the program calls.
using System;
using System.Diagnostics;
using System.IO;

namespace NReco.Csv
{
	/// <summary>Writes CSV records: fields joined by the delimiter, quoted as RFC 4180 says.</summary>
	public class CsvWriter
	{
		readonly TextWriter writer;
		readonly string delimiter;
		bool firstField = true;

		public CsvWriter (TextWriter writer, string delimiter)
		{
			this.writer = writer;
			this.delimiter = delimiter;
		}

		public void WriteField (string value)
		{
			value ??= "";
			if (!firstField)
				writer.Write (delimiter);
			firstField = false;
			if (value.Contains (delimiter) || value.Contains ('"') || value.Contains ('\r') || value.Contains ('\n') || value.StartsWith (" ") || value.EndsWith (" "))
				value = "\"" + value.Replace ("\"", "\"\"") + "\"";
			writer.Write (value);
		}

		public void NextRecord ()
		{
			writer.Write ("\r\n");
			firstField = true;
		}
	}
}

namespace NReco.PdfGenerator
{
	public class LicenseInfo
	{
		/// <summary>wkhtmltopdf needs no licence; the owner and key are kept and not checked.</summary>
		public void SetLicenseKey (string owner, string key) { }
	}

	/// <summary>Converts HTML to PDF by running wkhtmltopdf from PdfToolPath.</summary>
	public class HtmlToPdfConverter
	{
		public LicenseInfo License { get; } = new LicenseInfo ();
		public string PdfToolPath { get; set; } = "";
		public string WkHtmlToPdfExeName { get; set; } = "wkhtmltopdf";

		public void GeneratePdfFromFile (string htmlFile, string coverHtml, string outputFile)
		{
			var start = new ProcessStartInfo (Path.Combine (PdfToolPath, WkHtmlToPdfExeName)) { RedirectStandardError = true, RedirectStandardOutput = true };
			start.ArgumentList.Add ("-q");
			start.ArgumentList.Add ("--enable-local-file-access");
			if (coverHtml != null) {
				start.ArgumentList.Add ("cover");
				start.ArgumentList.Add (coverHtml);
			}
			start.ArgumentList.Add (htmlFile);
			start.ArgumentList.Add (outputFile);
			using var process = Process.Start (start);
			string errors = process.StandardError.ReadToEnd ();
			process.WaitForExit ();
			if (process.ExitCode != 0 && !File.Exists (outputFile))
				throw new Exception ("wkhtmltopdf failed: " + errors);
		}
	}
}
