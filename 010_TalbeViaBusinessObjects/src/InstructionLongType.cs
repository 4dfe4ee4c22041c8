namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Идентификаторы типов поручений (атрибут InstructionTypeID).
	/// </summary>
	public static class InstructionLongType
	{
		/// <summary>
		/// Отчет об исполнении (тот же идентификатор, что ExecReportInstructionTypeId в CreateCoWorkerDataSource).
		/// </summary>
		public const long WORKNOTEINSTRUCTION = 132L;
	}
}
