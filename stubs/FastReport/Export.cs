// Stand-in for FastReport.Export.Pdf: the namespace the client imports.
namespace FastReport.Export.Pdf
{
	/// <summary>
	/// Export of a prepared report to PDF (no caller uses it; the namespace is imported).
	/// </summary>
	public class PDFExport
	{
	}
}
