using System;

namespace TalbeVia.Web.BusinessLogic.Exceptions
{
	/// <summary>
	/// Веб-сессия не содержит сессии сервера приложений.
	/// </summary>
	public class SessionException : Exception
	{
		public SessionException()
		{
		}
	}
}
