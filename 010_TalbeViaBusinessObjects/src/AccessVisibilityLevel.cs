namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Уровни доступа к документу (значения атрибута AccessID).
	/// </summary>
	public enum AccessVisibilityLevel
	{
		/// <summary>
		/// Общедоступный документ.
		/// </summary>
		Limited = 1,
		/// <summary>
		/// Персональный документ.
		/// </summary>
		Private = 999,
		/// <summary>
		/// Конфиденциальный документ.
		/// </summary>
		Restricted = 1000
	}
}
