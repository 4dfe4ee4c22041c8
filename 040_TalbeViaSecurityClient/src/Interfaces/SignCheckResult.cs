namespace TalbeVia.Security.Client.Interfaces
{
	/// <summary>
	/// NoSign is 0, the default value of an unset result.
	/// </summary>
	public enum SignCheckResult
	{
		Success = 1,
		SignInvalid = 2,
		NotSignedByServer = 4,
		NoSign = 0,
		OtherError = 3,
		/// <summary>
		/// Система безопасности отключена, подпись не проверялась.
		/// </summary>
		SecurityDisabled = 5,
	}
}
