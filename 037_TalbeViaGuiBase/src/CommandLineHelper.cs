using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Параметры командной строки клиента, в том виде, в каком их передаёт внешний API:
	/// -service (работа как служба, без окна входа), -w (вход Windows), -u:имя, -p:пароль,
	/// -a:адрес сервера; -multiuser - настройки для нескольких пользователей одного компьютера.
	/// Неизвестный или повторённый параметр - ArgumentException.
	/// </summary>
	public static class CommandLineHelper
	{
		private static string[] _arguments;

		/// <summary>
		/// Аргументы командной строки без имени программы.
		/// </summary>
		public static string[] Arguments
		{
			get { return _arguments ?? (_arguments = Environment.GetCommandLineArgs().Skip(1).ToArray()); }
			set { _arguments = value; }
		}

		public static bool GetAsService()
		{
			return Parse().ContainsKey("service");
		}

		public static bool GetMultiUser()
		{
			return Parse().ContainsKey("multiuser");
		}

		public static bool IsWindowsAuthentication()
		{
			return Parse().ContainsKey("w");
		}

		/// <summary>
		/// Имя пользователя; null, если параметра нет, пустая строка, если он задан без значения.
		/// </summary>
		public static string GetUserName()
		{
			return GetValue("u");
		}

		public static string GetPassword()
		{
			return GetValue("p");
		}

		public static string GetServerAddress()
		{
			return GetValue("a");
		}

		private static string GetValue(string name)
		{
			string value;
			return Parse().TryGetValue(name, out value) ? value : null;
		}

		/// <summary>
		/// Флаги (service, w, multiuser) не имеют значения, u, p и a - только со значением после ':'.
		/// </summary>
		private static Dictionary<string, string> Parse()
		{
			var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string argument in Arguments)
			{
				if (argument.Length < 2 || (argument[0] != '-' && argument[0] != '/'))
					throw new ArgumentException(string.Format("неизвестный параметр командной строки '{0}'", argument));
				int colon = argument.IndexOf(':');
				string name = colon < 0 ? argument.Substring(1) : argument.Substring(1, colon - 1);
				string value = colon < 0 ? null : argument.Substring(colon + 1);
				bool isFlag = name.Equals("service", StringComparison.OrdinalIgnoreCase) || name.Equals("w", StringComparison.OrdinalIgnoreCase)
					|| name.Equals("multiuser", StringComparison.OrdinalIgnoreCase);
				bool isValue = name.Equals("u", StringComparison.OrdinalIgnoreCase) || name.Equals("p", StringComparison.OrdinalIgnoreCase)
					|| name.Equals("a", StringComparison.OrdinalIgnoreCase);
				if ((isFlag && value != null) || (isValue && value == null) || (!isFlag && !isValue))
					throw new ArgumentException(string.Format("неизвестный параметр командной строки '{0}'", argument));
				if (result.ContainsKey(name))
					throw new ArgumentException(string.Format("параметр командной строки '{0}' задан дважды", argument));
				result.Add(name, value);
			}
			return result;
		}
	}
}
