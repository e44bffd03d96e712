// Replacement of iText 7 (kernel, layout, html2pdf): the members the program calls.
using System;
using System.IO;
using iText.Kernel.Pdf;

namespace iText.IO.Font
{
	public class FontProgram
	{
		internal string Name;
	}

	public static class FontProgramFactory
	{
		public static FontProgram CreateFont (string name) => new FontProgram { Name = name };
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
		internal byte R, G, B;
	}

	public static class ColorConstants
	{
		public static readonly Color RED = new Color { R = 255 };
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

	public class PdfStream { }
	public class PdfResources { }

	public class PdfPage
	{
		public PdfStream NewContentStreamBefore () => throw new NotImplementedException ("comes with the PDF export");
	}

	public class PdfDocument
	{
		public PdfDocument (PdfReader reader, PdfWriter writer) => throw new NotImplementedException ("comes with the PDF export");
		public int GetNumberOfPages () => throw new NotImplementedException ();
		public PdfPage GetFirstPage () => throw new NotImplementedException ();
		public PdfPage GetPage (int number) => throw new NotImplementedException ();
		public iText.Kernel.Geom.PageSize GetDefaultPageSize () => throw new NotImplementedException ();
		public void AddFileAttachment (string name, iText.Kernel.Pdf.Filespec.PdfFileSpec spec) => throw new NotImplementedException ();
		public void Close () => throw new NotImplementedException ();
	}
}

namespace iText.Kernel.Pdf.Filespec
{
	public class PdfFileSpec
	{
		public static PdfFileSpec CreateEmbeddedFileSpec (PdfDocument doc, byte [] content, string description, string fileDisplay, object mimeType, object fileParameter, object relationship) => throw new NotImplementedException ("comes with the PDF export");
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
	public class PdfCanvas
	{
		public PdfCanvas (PdfPage page) => throw new NotImplementedException ("comes with the PDF export");
		public PdfCanvas (PdfStream stream, PdfResources resources, PdfDocument document) => throw new NotImplementedException ("comes with the PDF export");
		public PdfCanvas SetFillColor (iText.Kernel.Colors.Color color) => throw new NotImplementedException ();
		public PdfCanvas SaveState () => throw new NotImplementedException ();
		public PdfCanvas RestoreState () => throw new NotImplementedException ();
		public PdfCanvas SetExtGState (iText.Kernel.Pdf.Extgstate.PdfExtGState state) => throw new NotImplementedException ();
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
		public Canvas (iText.Kernel.Pdf.Canvas.PdfCanvas canvas, iText.Kernel.Geom.PageSize size) => throw new NotImplementedException ("comes with the PDF export");
		public Canvas ShowTextAligned (iText.Layout.Element.Paragraph paragraph, float x, float y, int pageNumber, iText.Layout.Properties.TextAlignment alignment, iText.Layout.Properties.VerticalAlignment vertical, float angle) => throw new NotImplementedException ();
	}
}

namespace iText.Html2pdf
{
	public class ConverterProperties { }

	public static class HtmlConverter
	{
		public static void ConvertToPdf (string html, Stream output, ConverterProperties properties) => throw new NotImplementedException ("comes with the PDF export");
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
