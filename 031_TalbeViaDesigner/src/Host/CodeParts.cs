using System;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Части кода открытой карточки: пользовательский код, XML и сгенерированный C#.
	/// Изменение части извещает подписчиков (вкладки главного окна)
	/// </summary>
	public static class CodeParts
	{
		private static string userCode = string.Empty;
		private static string xml = string.Empty;
		private static string cs = string.Empty;

		public static event Action UserCodeChanged;
		public static event Action XmlCodeChanged;
		public static event Action CSCodeChanged;

		/// <summary>
		/// Пользовательский код карточки (обработчики событий и дополнительные члены класса)
		/// </summary>
		public static string UserCode
		{
			get { return userCode; }
			set
			{
				if (userCode == value)
				{
					return;
				}
				userCode = value;
				if (UserCodeChanged != null)
				{
					UserCodeChanged();
				}
			}
		}

		/// <summary>
		/// XML-код карточки
		/// </summary>
		public static string XML
		{
			get { return xml; }
			set
			{
				xml = value;
				if (XmlCodeChanged != null)
				{
					XmlCodeChanged();
				}
			}
		}

		/// <summary>
		/// Сгенерированный код C# карточки
		/// </summary>
		public static string CS
		{
			get { return cs; }
			set
			{
				cs = value;
				if (CSCodeChanged != null)
				{
					CSCodeChanged();
				}
			}
		}
	}
}
