namespace TalbeVia.Common.Services.WIF
{
	/// <summary>
	/// Token service of the application server (see SecurityTokenServiceBase).
	/// </summary>
	public interface IAuthorizationServer
	{
	}
}
