namespace TalbeVia.Security.Client
{
	/// <summary>
	/// Lifecycle: NotInitialized → Loaded → Initialized or InitFailed; Disabled is terminal.
	/// </summary>
	internal enum SecurityContextState
	{
		NotInitialized,	// библиотека безопасности не загружена
		Loaded,			// библиотека загружена но не инициализирована
		Initialized,	// библиотека инициализирована
		InitFailed,		// библиотека загружена но инициализация закончилась неудачей
		Disabled		// модуль безопасности отключен настройками конфигурации
	}
}
