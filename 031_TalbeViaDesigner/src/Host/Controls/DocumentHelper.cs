namespace TalbeVia.Designer.Host.Controls {
	using DevExpress.XtraRichEdit.API.Native;

	/// <summary>
	/// Позиции в документе редактора
	/// </summary>
	public static class DocumentHelper {
		/// <summary>
		/// Смещение начала абзаца от начала документа
		/// </summary>
		public static int GetParagraphStart(Paragraph paragraph) {
			return paragraph.Range.Start.ToInt();
		}
	}
}
