// Replacement of iText 7 (kernel, layout, html2pdf): the members the program calls. Opening and
// changing a PDF, embedded files and the watermark hand on to PDFsharp (fonts from Debian's
// fonts-dejavu-core); HtmlConverter hands on to wkhtmltopdf.
using System;
using System.Diagnostics;
using System.IO;
using iText.Kernel.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace iText.IO.Font
{
	public class FontProgram
	{
		internal string Name;
	}

	public static class FontProgramFactory
	{
		/// <summary>
		/// Keeps only the name and reads no file, unlike iText, which loads the font program and
		/// throws when it cannot be found.
		/// </summary>
		public static FontProgram CreateFont (string name) => new FontProgram { Name = name };
	}

	/// <summary>Gives PDFsharp the DejaVu fonts for every family the program names.</summary>
	class DejaVuFontResolver : IFontResolver
	{
		const string Folder = "/usr/share/fonts/truetype/dejavu/";
		public FontResolverInfo ResolveTypeface (string familyName, bool isBold, bool isItalic) => new FontResolverInfo (isBold ? "DejaVuSans-Bold" : "DejaVuSans");
		public byte [] GetFont (string faceName) => File.ReadAllBytes (Folder + faceName + ".ttf");

		internal static void Install ()
		{
			lock (typeof (DejaVuFontResolver))
				if (GlobalFontSettings.FontResolver == null)
					GlobalFontSettings.FontResolver = new DejaVuFontResolver ();
		}
	}
}

namespace iText.IO.Font.Constants
{
	/// <summary>Imported by the program; nothing in this namespace is called.</summary>
	public static class FontConstantsNamespace { }
}

namespace iText.Kernel.Colors
{
	public class Color
	{
		internal XColor Value;
	}

	public static class ColorConstants
	{
		public static readonly Color RED = new Color { Value = XColors.Red };
	}
}

namespace iText.Kernel.Font
{
	public class PdfFont
	{
		internal iText.IO.Font.FontProgram Program;
	}

	public static class PdfFontFactory
	{
		public static PdfFont CreateFont (iText.IO.Font.FontProgram program) => new PdfFont { Program = program };
	}
}

namespace iText.Kernel.Geom
{
	public class PageSize
	{
		internal double Width, Height;
	}
}

namespace iText.Kernel.Pdf
{
	public enum PdfVersion { PDF_1_7, PDF_2_0 }

	public class WriterProperties
	{
		internal PdfVersion Version = PdfVersion.PDF_1_7;
		public WriterProperties SetPdfVersion (PdfVersion version) { Version = version; return this; }
	}

	public class PdfReader
	{
		internal readonly string Path;
		public PdfReader (string path) { Path = path; }
	}

	public class PdfWriter
	{
		internal readonly string Path;
		internal readonly WriterProperties Properties;
		public PdfWriter (string path) : this (path, new WriterProperties ()) { }
		public PdfWriter (string path, WriterProperties properties) { Path = path; Properties = properties; }
	}

	/// <summary>A content stream drawn before the page's own content.</summary>
	public class PdfStream
	{
		internal PdfPage Page;
	}

	public class PdfResources { }

	public class PdfPage
	{
		internal PdfSharp.Pdf.PdfPage Page;
		public PdfStream NewContentStreamBefore () => new PdfStream { Page = this };
	}

	/// <summary>The document read from the reader's file; Close writes it to the writer's file.</summary>
	public class PdfDocument
	{
		internal readonly PdfSharp.Pdf.PdfDocument Document;
		readonly PdfWriter writer;

		public PdfDocument (PdfReader reader, PdfWriter writer)
		{
			iText.IO.Font.DejaVuFontResolver.Install ();
			Document = PdfSharp.Pdf.IO.PdfReader.Open (reader.Path, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
			this.writer = writer;
		}

		public int GetNumberOfPages () => Document.PageCount;
		public PdfPage GetFirstPage () => GetPage (1);
		public PdfPage GetPage (int number) => new PdfPage { Page = Document.Pages [number - 1] };
		/// <summary>
		/// Gives the first page's size, unlike iText, which gives the document's default page size
		/// (A4 unless one was set).
		/// </summary>
		public iText.Kernel.Geom.PageSize GetDefaultPageSize () => new iText.Kernel.Geom.PageSize { Width = Document.Pages [0].Width.Point, Height = Document.Pages [0].Height.Point };

		public void AddFileAttachment (string name, iText.Kernel.Pdf.Filespec.PdfFileSpec spec)
		{
			Document.AddEmbeddedFile (name, new MemoryStream (spec.Content));
		}

		public void Close ()
		{
			if (writer.Properties.Version == PdfVersion.PDF_2_0)
				Document.Version = 20;
			Document.Save (writer.Path);
			Document.Close ();
		}
	}
}

namespace iText.Kernel.Pdf.Filespec
{
	public class PdfFileSpec
	{
		internal byte [] Content;
		/// <summary>
		/// Keeps only the bytes and drops the description, display name, MIME type, parameters and
		/// relationship, all of which iText records in the file spec.
		/// </summary>
		public static PdfFileSpec CreateEmbeddedFileSpec (PdfDocument doc, byte [] content, string description, string fileDisplay, object mimeType, object fileParameter, object relationship) => new PdfFileSpec { Content = content };
	}
}

namespace iText.Kernel.Pdf.Extgstate
{
	public class PdfExtGState
	{
		internal float FillOpacity = 1;
		public PdfExtGState SetFillOpacity (float opacity) { FillOpacity = opacity; return this; }
	}
}

namespace iText.Kernel.Pdf.Canvas
{
	/// <summary>Draws on a page: before its content (a stream from NewContentStreamBefore) or over it.</summary>
	public class PdfCanvas
	{
		internal readonly PdfPage Page;
		readonly bool before;
		internal XColor Fill = XColors.Black;
		internal float Opacity = 1;
		XGraphics graphics;

		public PdfCanvas (PdfPage page) { Page = page; }
		public PdfCanvas (PdfStream stream, PdfResources resources, PdfDocument document) { Page = stream.Page; before = true; }

		internal XGraphics Graphics => graphics ??= XGraphics.FromPdfPage (Page.Page, before ? XGraphicsPdfPageOptions.Prepend : XGraphicsPdfPageOptions.Append);

		public PdfCanvas SetFillColor (iText.Kernel.Colors.Color color) { Fill = color.Value; return this; }
		public PdfCanvas SaveState () { Graphics.Save (); return this; }
		public PdfCanvas RestoreState () { Graphics.Restore (); Opacity = 1; return this; }
		public PdfCanvas SetExtGState (iText.Kernel.Pdf.Extgstate.PdfExtGState state) { Opacity = state.FillOpacity; return this; }
	}
}

namespace iText.Kernel.Pdf.Xobject
{
	/// <summary>Imported by the program; nothing in this namespace is called.</summary>
	public static class XobjectNamespace { }
}

namespace iText.Layout.Properties
{
	public enum TextAlignment { LEFT, CENTER, RIGHT }
	public enum VerticalAlignment { TOP, MIDDLE, BOTTOM }
}

namespace iText.Layout.Element
{
	public class Paragraph
	{
		internal readonly string Text;
		internal iText.Kernel.Font.PdfFont Font;
		internal float FontSize = 12;
		public Paragraph (string text) { Text = text; }
		public Paragraph SetFont (iText.Kernel.Font.PdfFont font) { Font = font; return this; }
		public Paragraph SetFontSize (float size) { FontSize = size; return this; }
	}
}

namespace iText.Layout
{
	public class Document
	{
		public Document (PdfDocument document) { }
	}

	public class Canvas
	{
		readonly iText.Kernel.Pdf.Canvas.PdfCanvas canvas;
		readonly iText.Kernel.Geom.PageSize size;
		public Canvas (iText.Kernel.Pdf.Canvas.PdfCanvas canvas, iText.Kernel.Geom.PageSize size) { this.canvas = canvas; this.size = size; }

		/// <summary>Draws the text at (x, y) from the bottom left, aligned on that point as asked, turned by angle radians.</summary>
		public Canvas ShowTextAligned (iText.Layout.Element.Paragraph paragraph, float x, float y, int pageNumber, iText.Layout.Properties.TextAlignment alignment, iText.Layout.Properties.VerticalAlignment vertical, float angle)
		{
			// The page number is ignored and the text goes on the canvas's own page, whereas iText
			// draws on the page it is given.
			var g = canvas.Graphics;
			var font = new XFont (paragraph.Font?.Program?.Name ?? "Helvetica", paragraph.FontSize);
			var brush = new XSolidBrush (XColor.FromArgb ((int)(canvas.Opacity * 255), canvas.Fill));
			var textSize = g.MeasureString (paragraph.Text, font);
			double left = alignment == iText.Layout.Properties.TextAlignment.CENTER ? x - textSize.Width / 2 : alignment == iText.Layout.Properties.TextAlignment.RIGHT ? x - textSize.Width : x;
			double top = size.Height - y;
			if (vertical == iText.Layout.Properties.VerticalAlignment.MIDDLE)
				top -= textSize.Height / 2;
			else if (vertical == iText.Layout.Properties.VerticalAlignment.BOTTOM)
				top -= textSize.Height;
			var state = g.Save ();
			g.RotateAtTransform (-angle * 180 / Math.PI, new XPoint (x, size.Height - y));
			g.DrawString (paragraph.Text, font, brush, new XRect (left, top, textSize.Width, textSize.Height), XStringFormats.TopLeft);
			g.Restore (state);
			return this;
		}
	}
}

namespace iText.Html2pdf
{
	public class ConverterProperties { }

	public static class HtmlConverter
	{
		/// <summary>Converts the HTML to PDF with wkhtmltopdf, writing the PDF to the stream.</summary>
		public static void ConvertToPdf (string html, Stream output, ConverterProperties properties)
		{
			var start = new ProcessStartInfo ("wkhtmltopdf") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (string arg in new [] { "-q", "-", "-" })
				start.ArgumentList.Add (arg);
			using var process = Process.Start (start);
			var errors = process.StandardError.ReadToEndAsync ();
			var writing = System.Threading.Tasks.Task.Run (() => {
				process.StandardInput.Write (html);
				process.StandardInput.Close ();
			});
			process.StandardOutput.BaseStream.CopyTo (output);
			writing.Wait ();
			process.WaitForExit ();
			output.Flush ();
			if (process.ExitCode != 0 && output.Length == 0)
				throw new IOException ("wkhtmltopdf failed: " + errors.Result);
		}
	}
}

namespace iText.Html2pdf.Resolver.Font
{
	/// <summary>Imported by the program; nothing in this namespace is called.</summary>
	public static class FontResolverNamespace { }
}

namespace iText.StyledXmlParser.Node
{
	/// <summary>Imported by the program; nothing in this namespace is called.</summary>
	public static class NodeNamespace { }
}
