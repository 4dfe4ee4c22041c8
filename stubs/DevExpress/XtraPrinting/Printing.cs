// Stand-in for the DevExpress library: printing and export of a grid or tree list as a table (preview, xls, xlsx, rtf).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting
{
	public enum ExportTarget { Xls, Xlsx, Rtf, Pdf, Html, Mht, Text, Csv, Image }
	public enum RtfExportMode { SingleFile, SingleFilePageByPage }

	public class ExportOptionsBase
	{
	}

	public class XlsExportOptions : ExportOptionsBase
	{
	}

	public class XlsxExportOptions : ExportOptionsBase
	{
	}

	public class RtfExportOptions : ExportOptionsBase
	{
		public RtfExportMode ExportMode { get; set; }
	}

	/// <summary>A control whose content can be printed as a table: headers and rows of texts.</summary>
	public interface IPrintable
	{
		string[] GetPrintHeaders();
		IEnumerable<string[]> GetPrintRows();
	}

	/// <summary>Owner of the links to print.</summary>
	public class PrintingSystem : Component
	{
		public List<PrintableComponentLink> Links { get; } = new List<PrintableComponentLink>();
	}

	/// <summary>Prints or exports its component's table.</summary>
	public class PrintableComponentLink : Component
	{
		public PrintableComponentLink() { }
		public PrintableComponentLink(PrintingSystem printingSystem) { PrintingSystem = printingSystem; }

		public IPrintable Component { get; set; }
		public bool Landscape { get; set; }
		public PaperKind PaperKind { get; set; } = PaperKind.A4;
		public PrintingSystem PrintingSystem { get; set; }
		public PrintingSystem PrintingSystemBase { get; set; }

		/// <summary>
		/// Empty here, because export and preview read the component's rows directly; in DevExpress
		/// this builds the document that they use.
		/// </summary>
		public void CreateDocument() { }

		/// <summary>
		/// Opens the WinForms PrintPreviewDialog on a plain grid of headers and rows, not the
		/// DevExpress preview form, and long cell text is cut with an ellipsis instead of wrapping.
		/// </summary>
		public void ShowPreview() { TableExport.ShowPreview(Component, Landscape, PaperKind); }

		/// <summary>
		/// Writes XML Spreadsheet 2003 text, not the binary Excel 97-2003 workbook that DevExpress
		/// produces.
		/// </summary>
		public void ExportToXls(string path) { TableExport.Export(Component, ExportTarget.Xls, path); }
		public void ExportToXlsx(string path) { TableExport.Export(Component, ExportTarget.Xlsx, path); }
		public void ExportToRtf(string path) { TableExport.Export(Component, ExportTarget.Rtf, path); }
		/// <summary>
		/// The options are ignored, so ExportMode has no effect, unlike DevExpress.
		/// </summary>
		public void ExportToRtf(string path, RtfExportOptions options) { TableExport.Export(Component, ExportTarget.Rtf, path); }
	}

	/// <summary>Writes a table to a file or shows it in a print preview.</summary>
	internal static class TableExport
	{
		public static void Export(IPrintable source, ExportTarget target, string path)
		{
			var headers = source.GetPrintHeaders();
			var rows = source.GetPrintRows().ToList();
			switch (target)
			{
				case ExportTarget.Xlsx: WriteXlsx(path, headers, rows); break;
				case ExportTarget.Xls: WriteSpreadsheetXml(path, headers, rows); break;
				case ExportTarget.Rtf: WriteRtf(path, headers, rows); break;
				case ExportTarget.Csv: case ExportTarget.Text:
					File.WriteAllLines(path, new[] { headers }.Concat(rows).Select(r => string.Join(target == ExportTarget.Csv ? ";" : "\t", r.Select(c => target == ExportTarget.Csv ? "\"" + c.Replace("\"", "\"\"") + "\"" : c))), Encoding.UTF8);
					break;
				default: throw new NotSupportedException("Export to " + target + " is not supported.");
			}
		}

		public static void ShowPreview(IPrintable source, bool landscape, PaperKind paperKind)
		{
			var headers = source.GetPrintHeaders();
			var rows = source.GetPrintRows().ToList();
			int next = 0;
			using (var document = new PrintDocument())
			{
				document.DefaultPageSettings.Landscape = landscape;
				document.DefaultPageSettings.Margins = new Margins(50, 50, 50, 50);
				foreach (PaperSize size in document.PrinterSettings.PaperSizes) if (size.Kind == paperKind) document.DefaultPageSettings.PaperSize = size;
				document.BeginPrint += (s, e) => next = 0;
				document.PrintPage += (s, e) =>
				{
					var font = SystemFonts.DefaultFont;
					var bold = new Font(font, FontStyle.Bold);
					var area = e.MarginBounds;
					float width = headers.Length == 0 ? area.Width : (float)area.Width / headers.Length;
					float y = area.Top, height = font.GetHeight(e.Graphics) + 4;
					Action<string[], Font> line = (cells, f) =>
					{
						for (int i = 0; i < cells.Length; i++)
						{
							var cell = new RectangleF(area.Left + i * width, y, width, height);
							e.Graphics.DrawRectangle(Pens.Gray, cell.X, cell.Y, cell.Width, cell.Height);
							e.Graphics.DrawString(cells[i], f, Brushes.Black, cell, new StringFormat { Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap });
						}
						y += height;
					};
					line(headers, bold);
					while (next < rows.Count && y + height <= area.Bottom) line(rows[next++], font);
					e.HasMorePages = next < rows.Count;
				};
				using (var dialog = new PrintPreviewDialog { Document = document, Width = 800, Height = 600 }) dialog.ShowDialog();
			}
		}

		private static void WriteRtf(string path, string[] headers, List<string[]> rows)
		{
			var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\fs18 ");
			int width = headers.Length == 0 ? 9000 : 9000 / headers.Length;
			foreach (var row in new[] { headers }.Concat(rows))
			{
				rtf.Append(@"\trowd");
				for (int i = 1; i <= row.Length; i++) rtf.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx").Append(i * width);
				foreach (var cell in row) rtf.Append(@"\pard\intbl ").Append(RtfText(cell)).Append(@"\cell ");
				rtf.Append(@"\row ");
			}
			rtf.Append("}");
			File.WriteAllText(path, rtf.ToString(), Encoding.ASCII);
		}

		private static string RtfText(string text)
		{
			var sb = new StringBuilder();
			foreach (char c in text ?? string.Empty)
			{
				if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
				else if (c == '\n') sb.Append(@"\line ");
				else if (c > 127) sb.Append(@"\u").Append((int)(short)c).Append('?');
				else if (c >= 32) sb.Append(c);
			}
			return sb.ToString();
		}

		private static void WriteSpreadsheetXml(string path, string[] headers, List<string[]> rows)
		{
			var xml = new StringBuilder("<?xml version=\"1.0\"?><?mso-application progid=\"Excel.Sheet\"?><Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet ss:Name=\"Sheet1\"><Table>");
			foreach (var row in new[] { headers }.Concat(rows))
			{
				xml.Append("<Row>");
				foreach (var cell in row) xml.Append("<Cell><Data ss:Type=\"String\">").Append(SecurityElement.Escape(cell ?? string.Empty)).Append("</Data></Cell>");
				xml.Append("</Row>");
			}
			xml.Append("</Table></Worksheet></Workbook>");
			File.WriteAllText(path, xml.ToString(), Encoding.UTF8);
		}

		private static void WriteXlsx(string path, string[] headers, List<string[]> rows)
		{
			if (File.Exists(path)) File.Delete(path);
			using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				Action<string, string> add = (name, content) => { using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(content); };
				add("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
				add("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
				add("xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
				add("xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
				var sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
				foreach (var row in new[] { headers }.Concat(rows))
				{
					sheet.Append("<row>");
					// Each cell is written as an inline string, so numbers and dates reach Excel
					// as text, whereas DevExpress exports typed values.
					foreach (var cell in row) sheet.Append("<c t=\"inlineStr\"><is><t>").Append(SecurityElement.Escape(cell ?? string.Empty)).Append("</t></is></c>");
					sheet.Append("</row>");
				}
				sheet.Append("</sheetData></worksheet>");
				add("xl/worksheets/sheet1.xml", sheet.ToString());
			}
		}
	}
}
