namespace TalbeVia.Security.Client
{
	/// <summary>
	/// Результат выполнения операции библиотекой безопасности
	/// </summary>
	public enum SecurityResult
	{
		/// <summary>
		/// Модуль безопасности отключен пользователем, работа с прикрепленными файлами ведется в нормальном режиме
		/// </summary>
		SS_RES_DISABLED = -100,	
		/// <summary>
		/// Рекурсивный переход текущей операции безопасности к самой себе
		/// </summary>
		SS_RES_RECURSION = -200,
		/// <summary>
		/// Водяной знак (маркант) файла не прошел проверку
		/// </summary>
		MarkantError = -300,
		/// <summary>
		/// Водяной знак (маркант) файла не найден
		/// </summary>
		MarkantNotFound = -400,
		/// <summary>
		/// Непредвиденная ошибка сервера документов при работе с маркантом
		/// </summary>
		UnexpectedDocServerError = -500,
		/// <summary>
		/// У пользователей (получателей) нет действующего закрытого ключа
		/// </summary>
		UserNoActiveKeyPrivate = -600,
		/// <summary>
		/// Операция безопасности успешно завершена
		/// </summary>
		SS_RES_OK = 0,
		/// <summary>
		/// Попытка выполнить операцию без предварительной инициализации библиотеки безопасности
		/// </summary>
		SS_RES_NOT_INITIALIZED = 1,
		/// <summary>
		/// Файл конфигурации библитеки безопасности не найден
		/// </summary>
		SS_RES_CONFIG_NOT_FOUND,
		/// <summary>
		/// В файле конфигурации не определен путь к каталогу контейнеров библиотеки безопасности,
		/// ожидаемом параметром CP_CONFIG_CONTAINER_PATH 
		/// </summary>
		SS_RES_CONTAINER_PATH_NOT_DEFINED,
		/// <summary>
		/// В файле конфигурации не определен режим использования каталога контейнеров библиотеки безопасности,
		/// ожидаемом параметром CP_CONFIG_CONTAINER_MODE
		/// </summary>
		SS_RES_MODE_NOT_DEFINED,
		/// <summary>
		/// В файле конфигурации не определен адрес сервера библиотеки безопасности,
		/// ожидаемом параметром CP_CONFIG_SERVER 
		/// </summary>
		SS_RES_SERVER_NOT_DEFINED,
		/// <summary>
		/// В файле конфигурации не определен путь к локальному репозиторию сертификатов библиотеки безопасности,
		/// ожидаемом параметром CP_CONFIG_CERT_REPOSITORY
		/// </summary>
		SS_RES_CERT_REPOSITORY_NOT_DEFINED,
		/// <summary>
		/// Контейнер безопасности не найден по пути к каталогу контейнеров библиотеки безопасности (подкаталоги его не просматриваются)
		/// </summary>
		SS_RES_CONTAINER_NOT_FOUND,
		/// <summary>
		/// Локальный репозиторий сертификатов не найден по указанному пути
		/// </summary>
		SS_RES_CERT_REPOSITORY_NOT_FOUND,
		/// <summary>
		/// Превышено максимальное число попыток ввода пароля
		/// </summary>
		SS_RES_MAX_PASSWORD_TRY_EXCEEDED,
		/// <summary>
		/// Повторная попытка инициализации контекста безопасности
		/// </summary>
		SS_RES_ALREADY_INITIALIZED, 
		/// <summary>
		/// Размер выходного буфера не достаточен для помещения всех результатов операции
		/// Требуется ввести намного больший размер буфера под результирующие данные,
		/// например, в 4 раза больше, чем входной буфер для операций обработки данных 
		/// и память для получения 4-х байт под строку XML-документа для других операций.
		/// Пожалуйста, проверьте спецификацию вашего языка программирования на отношение
		/// линейного размера соответствующего типа к байтовому размеру типа
		/// или минимальный размер этого типа.
		/// </summary>
		SS_RES_BUFFER_TOO_SMALL,
		/// <summary>
		/// Операция отменена пользователем
		/// </summary>
		SS_RES_CANCELED,
		/// <summary>
		/// Values are fixed by the native library; explicit numbers mark gaps in its code table, so
		/// members must not be reordered or inserted.
		/// </summary>
		SS_RES_INVALID_MESSAGE_KEY = 14,
		SS_RES_NO_ACTIVE_KEY,
		SS_RES_NO_CA_CERTIFICATE,
		SS_RES_NO_TIMESTAMPER_CERTIFICATE,
		SS_RES_NO_SERVER_CERTIFICATE,
		SS_RES_RECIPIENT_KEY_ERROR,
		SS_RES_SERVER_NOT_FOUND,
		SS_RES_WRONG_PASSWORD,
		SS_RES_WRONG_SIGNATURE,
		SS_RES_WRONG_SIGNATURE_VERSION,
		SS_RES_WRONG_TIMESTAMP,
		SS_RES_INCORRECT_DATA,
		/// <summary>
		/// 25 and 26 are skipped; adding a member above this line would shift the values that
		/// follow.
		/// </summary>
		SS_RES_NO_USER_CERTIFICATE = 27,
		SS_RES_WRONG_USER_CERTIFICATE,
		SS_RES_WRONG_CA_CERTTIFICATE,
		SS_RES_WRONG_SERVER_CERTIFICATE,
		SS_RES_NO_TIMESTAMP,
		SS_RES_FILE_ERROR,
		SS_RES_COMMON_ERROR,
		SS_RES_SIGN_OUT_OF_VALIDITY_PERIOD,
		SS_RES_TIMESTAMP_OUT_OF_VALIDITY_PERIOD,
		SS_RES_CERT_REQUEST_DIR_NOT_FOUND,
		SS_RES_REVOKED,
		SS_RES_OFFLINE_REQUIRED,
		SS_RES_CRYPTO_PROVIDER_SPECIFIC,
		SS_RES_WRONG_CERTIFICATE_SIGNATURE,
		SS_RES_DATE_TIME,
		SS_RES_ONLINE_REQUIRED_FOR_TIMESTAMP,
		/// <summary>
		/// The count jumps from 44 to 45 here; the explicit value holds the native number.
		/// </summary>
		SS_RES_CA_REVOKED = 45,
		SS_RES_CERT_CA_VALIDITY_PERIOD,

		SS_RES_INVALID_PARAMETER = 50,
		SS_RES_OBJECT_NOT_FOUND,
		SS_RES_INVALID_HANDLE,
		SS_RES_NO_ANSI_TRANSLATION,
		SS_RES_DATA_TOO_LONG,

		/// <summary>
		/// The 100 to 171 block is the library's context and crypto-provider error range.
		/// </summary>
		SS_RES_CONTEXT_NO_MEMORY = 100,   /* generic 'out of memory' error          */
		SS_RES_CONTEXT_MORE_DATA,         /* more data to be had, continue the loop */
		SS_RES_CONTEXT_OPEN_ERROR,        /* error opening file or dir              */
		SS_RES_CONTEXT_WRITE_ERROR,       /* error writing the file                 */
		SS_RES_CONTEXT_READ_ERROR,        /* error reading the file                 */
		SS_RES_CONTEXT_INVALID_CONTEXT,   /* oops - invalid context passed to fcn   */
		SS_RES_CONTEXT_INVALID_TASK,      /* ? not in task context ?                */
		SS_RES_CONTEXT_INVALID_KEY,       /* no such key in the context             */
		SS_RES_CONTEXT_TASK_TYPE,         /* invalid operation for task type        */
		SS_RES_CONTEXT_BUSY,              /* device is busy?                        */
		SS_RES_CONTEXT_HASH_STATE,        /* no current hash, but one requested     */
		SS_RES_CONTEXT_NO_MULTIPLE_IMPORT,/* About to import > once                 */
		SS_RES_CONTEXT_NO_MORE_ITEMS,     /* When using continue on enum type       */
		SS_RES_CONTEXT_BAD_ALGID,          /* Invalid algorithm ID passed            */
		SS_RES_CONTEXT_BAD_PARAM_ID,       /* Invalid parameter id                   */
		SS_RES_CONTEXT_BAD_PARAM_DATA,     /* Invalid parameter data value           */
		SS_RES_CONTEXT_BAD_CONTAINER_NAME, /* Name is blank, or too long             */
		SS_RES_CONTEXT_BAD_TEMPLATE,       /* Template is NULL, or not valid         */
		SS_RES_CONTEXT_KEYS_TIME,         /* out of time while computing keys       */
		SS_RES_CONTEXT_MULTIPLE_TEMPLATE, /* two or more templates match the argument */
		SS_RES_CONTEXT_RESTRICT_ALG,      /* unsupported algorithm                  */
		SS_RES_CONTEXT_RESTRICT_APQ,      /* Has no APQ values, but needs it        */
		SS_RES_CONTEXT_RESTRICT_KEY_COUNT, /* Has max number of keys already         */
		SS_RES_CONTEXT_NO_LIBKEY,         /* query libkeys, but none available      */
		SS_RES_CONTEXT_NO_SERIAL_NUM,     /* request serial number, but none avail  */
		SS_RES_CONTEXT_NO_TEMPLATE,       /* cannot locate container's template     */
		SS_RES_CONTEXT_NO_PRIVATE_KEY,    /* opening container without priv keys    */
		SS_RES_CONTEXT_NO_IV,             /* Init Vector was expected, but not avail*/
		SS_RES_CONTEXT_NO_IMPORTED_KEY,   /* key export wanted uninitialized key    */
		SS_RES_CONTEXT_BAD_SHARE_COMPONENT, /* ? nonsensical share component value ?  */
		SS_RES_CONTEXT_DELETE_ERROR,      /* Error deleting key store or reg values */
		SS_RES_CONTEXT_DYNALOAD,          /* Error dynaloading cryptography dlls    */

		SS_RES_CONTEXT_UNSUPPORTED_ALGORITHM = 150, /* The algorithm is not supported with this task */
		SS_RES_CONTEXT_UNSUPPORTED_MODE, /* The encryption mode is not supported with this algorithm */
		SS_RES_CONTEXT_UNSUPPORTED_KEY_TYPE, /* The key type is not supported with this algorithm and encryption mode */
		SS_RES_CONTEXT_WRONG_KEY_BLOB_SIZE,
		SS_RES_CONTEXT_WRONG_SIGN_BLOB_SIZE,
		SS_RES_CONTEXT_WRONG_KEY_ALGORITHM,
		SS_RES_CONTEXT_NO_KEY,
		SS_RES_CONTEXT_KEY_CONTAINER_FULL,
		SS_RES_CONTEXT_WRONG_KEY_TYPE,
		/// <summary>
		/// Thrown by CheckSID when the container SID differs from the current user.
		/// </summary>
		SS_RES_CONTEXT_WRONG_USER_ID,
		SS_RES_CONTEXT_VERIFICATION_ONLY,
		SS_RES_CONTEXT_WRONG_SESSION_KEY_BLOB_SIZE,
		SS_RES_CONTEXT_BAD_CONTAINER,  /* Запрошенный контекст отсутствует в каталоге */
		/// <summary>
		/// Explicit values again because the native codes skip numbers here.
		/// </summary>
		SS_RES_BAD_CRL_FORMAT = 168,
		SS_RES_CONTEXT_PUBLIC_KEY_NOT_SPECIFIED = 171,

		/// <summary>
		/// Certificate errors start at 201, store errors at 300.
		/// </summary>
		SS_RES_CERT_INVALID_OPERATION = 201,   /* какая-та глобальная одна операция  */
		SS_RES_CERT_INVALID_CONTEXT,    /* плохой контекст для операция       */
		SS_RES_CERT_CHECK_FIXED,        /* невозможная операция на фиксированном хранилище */
		SS_RES_CERT_READONLY,           /* невозможная операция на хранилище, находящемя в режиме чтения */
		SS_RES_CERT_NO_PROPERTY,        /* несуществующее свойство сертификата */
		SS_RES_CERT_ALREADY_EXISTS,     /* такой сертификат уже есть */
		SS_RES_CERT_BAD_OID,            /* недопустимое значение OID     */
		SS_RES_CERT_BAD_DATA,           /* некорректные данные сертификата */
		SS_RES_CERT_BAD_CHAIN,		      /* некорректная цепочка сертификатов*/
		SS_RES_CERT_BAD_ISSUER,         /* некорректный издатель сертификата*/
		SS_RES_CERT_VALIDITY_PERIOD,    /* некорректное время действия      */
		SS_RES_CERT_CANT_TRUST,         /* Нельзя доверять данному корневому сертификату */

		SS_RES_STORE_BAD_PARAM = 300,   /* некорректный параметр */
		SS_RES_STORE_BAD_SPROV,         /* некорректный провайдер сертификатов */
		SS_RES_STORE_BAD_STORE,         /* некорректное хранилище */
		SS_RES_STORE_BAD_QUERY,         /* некорректный запрос */
		SS_RES_STORE_BAD_OPERATION,     /* некорректная операция */
		SS_RES_STORE_NO_MORE            /* больше нет данных */

	}
}
