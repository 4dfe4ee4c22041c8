// Stand-in for the DevExpress library: namespaces the code imports without using their types, each with one small type.
namespace DevExpress.Utils.Drawing
{
	/// <summary>Caches pens and brushes of a painting (nothing is painted by the stand-in).</summary>
	public class GraphicsCache
	{
	}
}

namespace DevExpress.Utils.Localization
{
	/// <summary>Base of the localizers that give texts by id.</summary>
	public abstract class XtraLocalizer<T>
	{
		public abstract string GetLocalizedString(T id);
	}
}

namespace DevExpress.Utils.Controls
{
	public interface IXtraResizableControl
	{
	}
}

namespace DevExpress.XtraSplashScreen
{
	/// <summary>Shows a wait form over the program.</summary>
	public static class SplashScreenManager
	{
	}
}

namespace DevExpress.XtraTreeList.StyleFormatConditions
{
	public enum FormatConditionEnum { None, Equal, NotEqual, Between, NotBetween, Less, Greater, GreaterOrEqual, LessOrEqual, Expression }
}

namespace DevExpress.XtraTab.ViewInfo
{
	public enum XtraTabHitTest { None, PageHeader, PageHeaderButtons, PageClient }
}

namespace DevExpress.XtraTab.Buttons
{
	public enum TabButtons { None = 0, Prev = 1, Next = 2, Close = 4, Default = 8 }
}

namespace DevExpress.XtraTabbedMdi
{
	public enum ClosePageButtonShowMode { Default, InActiveTabPageHeader, InAllTabPageHeaders }
}

namespace DevExpress.XtraSpreadsheet.Export
{
	public enum SpreadsheetExportFormat { Xls, Xlsx, Csv }
}

namespace DevExpress.Spreadsheet
{
	public enum DocumentFormat { Undefined, Xls, Xlsx, Csv, Text }
}

namespace DevExpress.XtraPdfViewer
{
	public enum PdfZoomMode { Custom, ActualSize, FitToWidth, FitToVisible }
}

namespace DevExpress.XtraPrintingLinks
{
	public enum LinkPrintMode { Default, Landscape, Portrait }
}

namespace DevExpress.XtraPrinting.Native
{
	public enum PageOrientation { Default, Portrait, Landscape }
}

namespace DevExpress.XtraRichEdit.Layout
{
	public enum LayoutType { Page, PageArea, Row, Box }
}

namespace DevExpress.XtraGrid.Views.Layout
{
	public enum LayoutViewMode { SingleRecord, Row, Column, MultiRow, MultiColumn, Carousel }
}

namespace DevExpress.XtraGrid.Events
{
	public enum GridEventKind { None, Focus, Selection }
}

namespace DevExpress.XtraLayout.Customization
{
	public enum CustomizationModes { Default, Quick }
}

namespace DevExpress.XtraEditors.Container
{
	/// <summary>Component that hosts editors in cells.</summary>
	public class EditorContainer : System.Windows.Forms.Control
	{
	}
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
	/// <summary>Grid view whose columns are grouped under bands.</summary>
	public class BandedGridView : DevExpress.XtraGrid.Views.Grid.GridView
	{
	}
}
