namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Значения атрибута State поручения (INSTRUCTION), по которым отбираются поручения документа.
	/// </summary>
	public static class InstructionObjectState
	{
		/// <summary>
		/// Новое, активное (к исполнению).
		/// </summary>
		public const int New = 2;
		/// <summary>
		/// В работе или на контроле.
		/// </summary>
		public const int OnControl = 3;
		/// <summary>
		/// Исполнено.
		/// </summary>
		public const int Completed = 4;
	}
}
