using Microsoft.Office.Interop.Excel;

namespace TalbeVia.BusinessObjects.Utils
{
	internal partial class ConvertXLS2PDFA
	{
		/// <summary>
		/// Книга считается пустой, если ни на одном ее листе нет заполненной ячейки.
		/// </summary>
		private static bool IsWorkbookEmpty(Workbook workbook)
		{
			foreach (dynamic sheet in workbook.Sheets)
			{
				Range used = sheet.UsedRange;
				foreach (Range cell in used)
				{
					object formula = cell.FormulaR1C1;
					if (formula != null && !string.Empty.Equals(formula))
						return false;
				}
			}
			return true;
		}
	}
}
