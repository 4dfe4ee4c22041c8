using System;
using System.Runtime.InteropServices;

namespace TalbeVia.Security.Client.Api
{
	/// <summary>
	/// Bit flags; combine them with OR when filling dwFlags.
	/// </summary>
	[Flags]
	enum InitInfoFlags
	{
		Zero = 0,
		/// <summary>
		/// The size field must be set to Marshal.SizeOf(InitInfoW), which lets the native side
		/// check the structure layout.
		/// </summary>
		AutoContainer = 0x00000001,
		/// <summary>Преимущественная работа с контейнером, указанным при инициализации библиотеки. 
		/// Если контейнер не указан пользователем при инициализации библиотеки или не найден 
		/// по указанному пути, то будет выполняться поиск контейнера по параметрам системы 
		/// и текущего пользователя, при этом для поиска используется файл конфигурации библиотеки.
		/// </summary>
		PreferredContainer = 0x00000002,
		ActiveSignKeys = 0x00000004,
		ActiveEncodeKeys = 0x00000008,
		ExternalKeysOnly = 0x00000010
	}


	// структура инициализации библиотеки безопасности
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	struct InitInfoW
	{
		/// <summary>
		/// размер структуры
		/// </summary>
		public Int32 dwSizeOfStructure;
		/// <summary>
		/// флаги инициализации
		/// </summary>
		public InitInfoFlags dwFlags; 
		/// <summary>
		/// идентификатор пользователя
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszUserSID;
		/// <summary>
		/// преффикс к имени контейнера(s)
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszPrefix;
		/// <summary>
		/// имя контейнера
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszContainer;
		/// <summary>
		/// пароль
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszPassword;
	}
}
