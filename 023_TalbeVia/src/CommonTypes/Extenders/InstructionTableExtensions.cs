using System.Reflection;
using log4net;

namespace TalbeVia.CommonTypes.Extenders
{
	/// <summary> Расширение для таблицы Instructions </summary>
	public static class InstructionTableExtensions
	{
		/// <summary> Логгер </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>Функция устанавливает связи с таблицей ИСО в инструкции</summary>
		/// <param name="row">Запись данных инструкции</param>
		/// <param name="attachedDocumentID">Идентификатор прикреплённого документа</param>
		/// <param name="documentCopyID">Идентификатор подгруженной копии прикреплённого документа</param>
		public static void SetInstructionDocuments(this InstructionDataSet.InstructionsRow row, long attachedDocumentID, long documentCopyID)
		{
			// A null row is logged and skipped without throwing.
			if (row == null)
			{
				log.Error("SetInstructionDocuments: row == null");
				return;
			}

			// Zero means no document, and the column is set to null.
			if (attachedDocumentID != 0)
			{
				row.F_ATTACHEDDOCUMENT = attachedDocumentID;
				row.F_ObjectID = attachedDocumentID;
			}
			else
				row.SetF_ATTACHEDDOCUMENTNull();

			// The copy ID takes priority in F_ObjectID. For example, attached 5 and copy 9 give 9,
			// while attached 5 and copy 0 keep 5.
			if (documentCopyID != 0)
				row.F_ObjectID = documentCopyID;
			else
			{
				// F_ObjectID is cleared only when both IDs are zero, so a set attached document is
				// kept.
				if (attachedDocumentID == 0)
					row.SetF_ObjectIDNull();
			}
		}

		/// <summary>Функция устанавливает связи с таблицей ИСО в промежуточном отчете</summary>
		/// <param name="row">Запись данных введённого промежуточного отчета</param>
		/// <param name="baseTaskDocumentID">Идентификатор основного бланка отчета</param>
		/// <param name="attachedDocumentID">Идентификатор прикреплённого документа</param>
		/// <param name="documentCopyID">Идентификатор подгруженной копии прикреплённого документа</param>
		public static void SetReportDocuments(this InstructionDataSet.InstructionsRow row, long baseTaskDocumentID, long attachedDocumentID, long documentCopyID)
		{
			if (row == null)
			{
				log.Error("SetReportDocuments: row == null");
				return;
			}

			// The base form goes to F_ERCID; zero means no base form, and the column is set to null.
			if (baseTaskDocumentID != 0)
				row.F_ERCID = baseTaskDocumentID;
			else
				row.SetF_ERCIDNull();

			if (attachedDocumentID != 0)
			{
				row.F_ATTACHEDDOCUMENT = attachedDocumentID;
				row.F_ObjectID = attachedDocumentID;
			}
			else
				row.SetF_ATTACHEDDOCUMENTNull();

			// Same order as in SetInstructionDocuments: the copy ID wins.
			if (documentCopyID != 0)
				row.F_ObjectID = documentCopyID;
			else
			{
				if (attachedDocumentID == 0)
					row.SetF_ObjectIDNull();
			}
		}
	}
}
