using System.IdentityModel.Tokens;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Common.Authentication
{
	/// <summary>
	/// Результат аутентификации пользователя
	/// </summary>
	public class AuthenticationResult
	{
		/// <summary>
		/// Security токен, сформированный По итогам аутентификации
		/// </summary>
		private readonly GenericXmlSecurityToken _token;

		/// <summary>
		/// Результат Decrypt'а токена
		/// </summary>
		private readonly LoginResult _loginResult;

		/// <summary>
		/// Stores the issued token together with the server's decoding of it; either may be used
		/// later to open a session or check for a fault.
		/// </summary>
		public AuthenticationResult(GenericXmlSecurityToken token, LoginResult loginResult)
		{
			_token = token;
			_loginResult = loginResult;
		}
		
		/// <summary>
		/// Security токен, сформированный По итогам аутентификации
		/// </summary>
		public GenericXmlSecurityToken Token
		{
			get { return _token; }
		}

		/// <summary>
		/// Результат Decrypt'а токена
		/// </summary>
		public LoginResult LoginResult
		{
			get { return _loginResult; }
		}


		/// <summary>
		/// Проверить результат аутентификации и выкинуть исключение, если аутентификация прошла с ошибкой
		/// </summary>
		public void CheckFault()
		{
			// A null LoginResult or FaultCodes.None counts as success, so callers can call this
			// unconditionally.
			if (LoginResult == null || LoginResult.FaultCode == FaultCodes.None)
				return;

			// Raises the exception matching the server's fault code, message and subcode.
			FaultCodeUtils.CheckFaultCode(LoginResult.FaultCode, LoginResult.FaultMessage, LoginResult.FaultSubCode);
		}
	}
}
