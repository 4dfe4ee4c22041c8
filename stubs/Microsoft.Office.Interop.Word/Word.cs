// Stand-in for Microsoft.Office.Interop.Word: the Word object model; starting Word fails because it is not installed.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
	/// <summary>
	/// Word itself. "new Application()" starts Word; here Word is not installed, so it fails with
	/// the COM error "class not registered".
	/// </summary>
	[ComImport, Guid("00020970-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
	public interface Application
	{
		/// <summary>
		/// The open documents (013's Documents type, reached late-bound).
		/// </summary>
		dynamic Documents { get; }

		Selection Selection { get; }

		bool Visible { get; set; }

		WdWindowState WindowState { get; set; }

		void Activate();

		void Quit([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);
	}

	/// <summary>
	/// The Word application class; Word is not installed, so it cannot be created.
	/// </summary>
	public class ApplicationClass
	{
		public ApplicationClass()
		{
			// Throws on every call, installed or not; Word's own class starts Word.
			throw new COMException("Microsoft Word is not installed.", unchecked((int)0x80040154));
		}
	}

	[ComImport, Guid("0002096B-0000-0000-C000-000000000046")]
	public interface _Document
	{
		Application Application { get; }

		Window ActiveWindow { get; }

		Paragraphs Paragraphs { get; }

		Tables Tables { get; }

		Sections Sections { get; }

		PageSetup PageSetup { get; }

		WdProtectionType ProtectionType { get; }

		string Path { get; }

		string Name { get; }

		int SaveFormat { get; }

		Range Range([Optional] ref object Start, [Optional] ref object End);

		void Activate();

		void Save();

		void SaveAs([Optional] ref object FileName, [Optional] ref object FileFormat, [Optional] ref object LockComments, [Optional] ref object Password, [Optional] ref object AddToRecentFiles, [Optional] ref object WritePassword, [Optional] ref object ReadOnlyRecommended, [Optional] ref object EmbedTrueTypeFonts, [Optional] ref object SaveNativePictureFormat, [Optional] ref object SaveFormsData, [Optional] ref object SaveAsAOCELetter, [Optional] ref object Encoding, [Optional] ref object InsertLineBreaks, [Optional] ref object AllowSubstitutions, [Optional] ref object LineEnding, [Optional] ref object AddBiDiMarks);

		void Close([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);

		void ExportAsFixedFormat(string OutputFileName, object ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM, object CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr);
	}

	[ComImport, Guid("00020906-0000-0000-C000-000000000046")]
	public interface Document : _Document, DocumentEvents2_Event
	{
	}

	/// <summary>Raised when the document is closed.</summary>
	public delegate void DocumentEvents2_CloseEventHandler();

	/// <summary>Events of a document.</summary>
	public interface DocumentEvents2_Event
	{
		event DocumentEvents2_CloseEventHandler Close;
	}

	public interface Window
	{
		WdWindowState WindowState { get; set; }
	}

	public interface Selection
	{
		Range Range { get; }

		int EndKey(ref object Unit, ref object Extend);

		int HomeKey(ref object Unit, ref object Extend);

		void PasteAndFormat(WdRecoveryType Type);
	}

	public interface Range
	{
		string Text { get; set; }

		Font Font { get; set; }

		int Bold { get; set; }

		void Select();

		void Copy();

		void InsertAfter(string Text);

		void InsertParagraphAfter();
	}

	public interface Font
	{
		string Name { get; set; }

		float Size { get; set; }

		int Bold { get; set; }

		int Italic { get; set; }

		WdColorIndex ColorIndex { get; set; }
	}

	public interface Paragraphs : IEnumerable
	{
		int Count { get; }

		Paragraph this[int Index] { get; }

		Paragraph Add(ref object Range);
	}

	public interface Paragraph
	{
		Range Range { get; }

		WdParagraphAlignment Alignment { get; set; }
	}

	public interface Tables : IEnumerable
	{
		int Count { get; }

		Table this[int Index] { get; }

		Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior);
	}

	public interface Table
	{
		Rows Rows { get; }

		float PreferredWidth { get; set; }

		WdPreferredWidthType PreferredWidthType { get; set; }

		Cell Cell(int Row, int Column);

		void AutoFitBehavior(WdAutoFitBehavior Behavior);
	}

	public interface Rows : IEnumerable
	{
		int Count { get; }

		WdRowHeightRule HeightRule { get; set; }

		Row this[int Index] { get; }
	}

	public interface Row
	{
		Cells Cells { get; }

		void Delete();
	}

	/// <summary>
	/// Only enumerable here; Word's Cells also has Count and Item.
	/// </summary>
	public interface Cells : IEnumerable
	{
	}

	public interface Cell
	{
		Range Range { get; }

		void Merge(Cell MergeTo);
	}

	public interface Sections : IEnumerable
	{
		Section this[int Index] { get; }
	}

	public interface Section
	{
		HeadersFooters Headers { get; }

		HeadersFooters Footers { get; }
	}

	public interface HeadersFooters : IEnumerable
	{
		HeaderFooter this[WdHeaderFooterIndex Index] { get; }
	}

	public interface HeaderFooter
	{
		Range Range { get; }

		PageNumbers PageNumbers { get; }
	}

	public interface PageNumbers : IEnumerable
	{
		PageNumber Add(ref object PageNumberAlignment, ref object FirstPage);
	}

	public interface PageNumber
	{
	}

	public interface PageSetup
	{
		WdOrientation Orientation { get; set; }

		WdPaperSize PaperSize { get; set; }

		float TopMargin { get; set; }

		float BottomMargin { get; set; }

		float RightMargin { get; set; }

		float LeftMargin { get; set; }

		float FooterDistance { get; set; }

		float HeaderDistance { get; set; }

		WdLayoutMode LayoutMode { get; set; }

		void TogglePortrait();
	}

	public enum WdWindowState
	{
		wdWindowStateNormal = 0,
		wdWindowStateMaximize = 1,
		wdWindowStateMinimize = 2
	}

	public enum WdParagraphAlignment
	{
		wdAlignParagraphLeft = 0,
		wdAlignParagraphCenter = 1
	}

	public enum WdAutoFitBehavior
	{
		wdAutoFitFixed = 0,
		wdAutoFitWindow = 2
	}

	public enum WdDefaultTableBehavior
	{
		wdWord9TableBehavior = 1
	}

	public enum WdPreferredWidthType
	{
		wdPreferredWidthPercent = 2
	}

	public enum WdRowHeightRule
	{
		wdRowHeightAuto = 0
	}

	public enum WdUnits
	{
		wdStory = 6
	}

	public enum WdMovementType
	{
		wdMove = 0
	}

	public enum WdHeaderFooterIndex
	{
		wdHeaderFooterPrimary = 1
	}

	public enum WdOrientation
	{
		wdOrientPortrait = 0,
		wdOrientLandscape = 1
	}

	public enum WdPageNumberAlignment
	{
		wdAlignPageNumberLeft = 0,
		wdAlignPageNumberCenter = 1,
		wdAlignPageNumberRight = 2
	}

	public enum WdColorIndex
	{
		wdAuto = 0
	}

	public enum WdProtectionType
	{
		wdNoProtection = -1
	}

	public enum WdRecoveryType
	{
		wdFormatOriginalFormatting = 16
	}

	public enum WdPaperSize
	{
		wdPaperA4 = 7
	}

	public enum WdLayoutMode
	{
		wdLayoutModeDefault = 0
	}

	public enum WdExportOptimizeFor
	{
		wdExportOptimizeForPrint = 0
	}

	public enum WdExportRange
	{
		wdExportAllDocument = 0
	}

	public enum WdExportItem
	{
		wdExportDocumentContent = 0
	}
}
