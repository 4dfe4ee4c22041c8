namespace Talbevia.Client.CommonTypes
	{

	/// <summary>
	 /// Константы
	 /// </summary>
	public static class ServerConnectConstants
		{
		/// <summary>
		/// Наименование параметра пользователя
		/// </summary>
		public const string UserName = "ServerUserName";
		/// <summary>
		/// Наименование параметра пароля
		/// </summary>
		public const string Password = "ServerPassword";
		
		/// <summary>
		/// Наименование параметра "Вид авторизации соединения" в маппинге провайдера
		/// </summary>
		public const string IsWindowsAuthentication = "ServerWindowsAuthentication";
		
		/// <summary>
		/// "Наименование параметра "Версия ServerExtension в маппинге провайдера
		/// </summary>
		public const string ServerVersion = "ServerVersion";
		
		/// <summary>
		/// "Наименование параметра "ИспользоватьIdenitty в маппинге провайдера
		/// </summary>
		public const string EnableServerDnsIdentity = "EnableServerDnsIdentity";

		/// <summary>
		/// "Наименование параметра "Валидировать серверный сертификат" в маппинге провайдера
		/// </summary>
		public const string ValidateServerCertificate = "ValidateServerCertificate";

		/// <summary>
		/// Наименование параметра Схемы в маппинге провайдера (Http/Tcp)
		/// </summary>
		public const string ServerSchema = "ServerSchema";
		
		/// <summary>
		/// Схема соединения
		/// </summary>
		public const string DefaultSchema = "tcp";
		/// <summary>
		/// Имя параметра "имя объекта сервера"
		/// </summary>
		public const string ServerObjectNameParameter = "ServerObjectName";
		/// <summary>
		/// Имя объекта, через которого обеспечивается взаимодействие с сервером
		/// </summary>
		public const string DefaultServerObjectName = "DorvaDor";

		/// <summary>
		/// Параметр: номер tcp-порта сервера
		/// </summary>
		public const string ServerTcpPortParameter = "ServerTcpPort";
		/// <summary>
		/// Номер порта Tcp сервера
		/// </summary>
		public const int DefaultServerTcpPort = 5777;
		 /// <summary>
		 /// Параметр: Имя(IP) - хоста сервера
		 /// </summary>
		public const string ServerHostParameter = "ServerHost";
		/// <summary>
		/// Имя хоста по умолчанию
		/// </summary>
		public const string DefaultServerHost = "localhost";
		/// <summary>
		/// Имя параметра "Вид авторизации соединения" в маппинге провайдера
		/// </summary>
		public const string WindowsAuthenticationParameter = "WindowsAuthentication";
		/// <summary>
		/// Значение параметра "Вид авторизации соединения" по умолчанию
		/// </summary>
		public const bool DefaultWindowsAuthentication = false; 
		#region Для Client Http
		/// <summary>
		/// Номер http - порта сервера (по умолчанию)
		/// </summary>
		public const int DefaultServerHttpPort = 80;
		/// <summary>
		/// Наименование виртуальной директории
		/// </summary>
		public const string DefaultServerVirtualDir = "LDWebAccess";
		#endregion
		}
	}
