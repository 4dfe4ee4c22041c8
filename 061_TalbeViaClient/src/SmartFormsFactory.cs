namespace TalbeVia.SmartForms
{
	/// <summary>
	/// Фабрика окон клиента, назначаемая при запуске.
	/// </summary>
	public static class SmartFormsFactory
	{
		public static TalbeviaSmartFormsFactory Factory { get; set; }
	}

	/// <summary>
	/// Фабрика окон настольного клиента TalbeVia.
	/// </summary>
	public class TalbeviaSmartFormsFactory
	{
	}
}
