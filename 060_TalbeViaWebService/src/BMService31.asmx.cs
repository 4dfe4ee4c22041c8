using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using BraleMex;
using BraleMex.Folders;
using BraleMex.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Exceptions;
using TalbeVia.Web.BusinessLogic.Exceptions.Documents;
using TalbeVia.Web.BusinessLogic.Exceptions.Instructions;
using TalbeVia.WebServices.Client.Interfaces;
using TalbeVia.WebServices.Server.Interfaces;
using log4net;
using BraleMex.DataAdapter;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;
using SessionParameters = TalbeVia.Web.BusinessLogic.SessionParameters;
using DocOperationState = TalbeVia.WebServices.Server.Interfaces.DocOperationState;
using ConstraintGroups = TalbeVia.Repository.ConstraintGroups;

namespace TalbeVia.WebService
{
	/// <summary>
	/// Веб-сервис предоставляет методы, для выполнения базовых функций в системе документооборота TalbeVia.
	/// Данный сервис совместим с версией 3.1.0.
	/// Веб-методы сервиса вызывают бизнес-методы сервера приложений TalbeVia.
	/// Используйте, пожалуйста, данный сервис вместо LDService.
	/// </summary>
	[WebService(Namespace = "http://schemas.talbevia.example/ContentServer/BMService/201304",
		Description =
			"Веб-сервис предоставляет методы, для выполнения базовых функций в системе документооборота TalbeVia. \r\n" +
			"Данный сервис совместим с версией 3.1.0."+
			" Веб-методы сервиса вызывают бизнес-методы сервера приложений TalbeVia. \r\n" +
			"Используйте, пожалуйста, данный сервис вместо LDService.")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
	[ToolboxItem(false)]
	public class BMService31 : System.Web.Services.WebService, IBMService31Soap12
	{

		#region Fields

		/// <summary>
		/// One logger for the whole class, named after its type. The same logger is handed to the
		/// fault constructors that accept it.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

        /// <summary>
        /// Fault messages shared by the document-operation methods at the end of the class.
        /// </summary>
        private const String MsgExDocOperAlreadyExists = "Такая операция по документу уже существует.";
        private const String MsgExDocOperNotFound = "Операция по документу не найдена.";
        private const String MsgExDocOpersAbsent = "По документу отсутствуют операции.";
        private const String MsgExDocAccessDenied = "Отсутствуют права на редактирование документа.";

		#region IBMService31Soap12 members

		#region Авторизация

		/// <summary>
		/// Авторизоваться и открыть сессию на сервере приложений.
		/// </summary>
		/// <param name="login">Логин пользователя.</param>
		/// <param name="password">Пароль пользователя.</param>
		/// <returns>Признак того, что сессия открыта.</returns>
		[WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений.")]
		public bool OpenServerSession(string login, string password)
		{
			// Any session already held by this ASP.NET session is closed first, so the new login
			// starts without the previous connection. A failure to close is only logged, so a
			// broken old session does not block the new login.
			try
			{
				CloseSession();
			}
			catch (Exception e)
			{
				log.WarnFormat("OpenServerSession. Ошибка закрытия предыдущей сессии ({0}): {1}", PortalUtils.BuildVersion, e);
			}

			try
			{
				log.InfoFormat("OpenServerSession. Открытие сессии для: [{0}]", login);
				// The version is null and the last flag is false. OpenVersionedServerSession
				// passes the client version in this place.
				BMWebSession.CreateSession(Session, login, password, null, false);
				return true;
			}
			catch (WSAuthenticationException ex)
			{
				// Wrong credentials are reported as false rather than as a SOAP fault. Any other
				// error is logged and rethrown to the client.
				log.WarnFormat("OpenServerSession. Ошибка аутентификации: {0}", ex);
				return false;
			}
			catch (Exception e)
			{
				log.ErrorFormat("OpenServerSession. Ошибка отрытия сессии ({0}): {1}", PortalUtils.BuildVersion, e);
				throw;
			}
		}
        /// <summary>
        /// Открыть сессию замещения на сервере приложений.
        /// </summary>
        /// <param name="delegatingUserID">Идентификатор замещаемого пользователя.</param>
        [WebMethod(true, Description = "Открыть сессию замещения на сервере приложений.")]
        public void OpenDeputySession(long delegatingUserID)
        {
            try
            {
                // Unlike the sign-in methods, this one does not close the current session first.
                log.InfoFormat("OpenDeputySession. Открытие сессии замещения для: [{0}]", delegatingUserID);
                BMWebSession.CreateDeputySession(Session, delegatingUserID, null);
            }
            catch (WSAuthenticationException ex)
            {
                // Authentication errors are rethrown here. OpenServerSession, by contrast, turns
                // them into false.
                log.WarnFormat("OpenDeputySession. Ошибка аутентификации: {0}", ex);
                throw;
            }
            catch (AccessDeniedException ex)
            {
                // A refused delegation reaches the client as DocAccessDeniedFault with its own
                // message, not as the original AccessDeniedException.
                throw new DocAccessDeniedFault(log, ex, "Пользователь не имеет права замещать данного сотрудника");
            }
            catch (Exception e)
            {
                log.ErrorFormat("OpenDeputySession. Ошибка отрытия сессии ({0}): {1}", PortalUtils.BuildVersion, e);
                throw;
            }
        }
		/// <summary>
		/// Авторизоваться и открыть сессию на сервере приложений для определенной версии клиента.
		/// </summary>
		/// <param name="login">Логин пользователя.</param>
		/// <param name="password">Пароль пользователя.</param>
		/// <param name="version">Версия клиента.</param>
		/// <returns>Признак того, что сессия открыта.</returns>
		[WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений для определенной версии клиента.")]
		public bool OpenVersionedServerSession(string login, string password, string version)
		{
			try
			{
				CloseSession();
			}
			catch (Exception e)
			{
				log.WarnFormat("OpenVersionedServerSession. Ошибка закрытия предыдущей сессии ({0}): {1}", PortalUtils.BuildVersion, e);
			}

			try
			{
				log.InfoFormat("OpenVersionedServerSession. Открытие сессии для: [{0}], version=[{1}]", login, version);
				BMWebSession.CreateSession(Session, login, password, version, false);

				// The version is also kept in the ASP.NET session parameters. They are written
				// back only when SetVersion reports a change.
				SessionParameters sessParams = BMWebSession.GetSessionParameters(Session);
				bool changed = sessParams.SetVersion(version);

				if (changed)
				{
					BMWebSession.SetSessionParameters(Session, sessParams);
				}

				// The result reports whether the login worked, whatever SetVersion reports.
				// Wrong credentials return false.
				return true;
			}
			catch (WSAuthenticationException ex)
			{
				log.WarnFormat("OpenVersionedServerSession. Ошибка аутентификации: {0}", ex);
				return false;
			}
			catch (Exception e)
			{
				log.ErrorFormat("OpenVersionedServerSession. Ошибка отрытия сессии ({0}): {1}", PortalUtils.BuildVersion, e);
				throw;
			}
		}

		/// <summary>
		/// Авторизоваться и открыть сессию на сервере приложений, при включенной windows аутентификации на web-service.
		/// </summary>
		/// <returns>Признак того, что сессия открыта.</returns>
		[WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений, при включенной windows аутентификации на web-service.")]
		public bool OpenSSOSession()
		{
			// Same behaviour as OpenWindowsServerSession, exposed under a second web method name.
			return OpenWindowsServerSession();
		}

		/// <summary>
		/// Авторизоваться и открыть сессию на сервере приложений, при включенной windows аутентификации на web-service.
		/// </summary>
		/// <returns>Признак того, что сессия открыта.</returns>
		[WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений, при включенной windows аутентификации на web-service.")]
		public bool OpenWindowsServerSession()
		{
			try
			{
				CloseSession();
			}
			catch (Exception e)
			{
				log.WarnFormat("OpenWindowsServerSession. Ошибка закрытия предыдущей сессии ({0}): {1}", PortalUtils.BuildVersion, e);
			}

			try
			{
				log.InfoFormat("OpenWindowsServerSession. Открытие сессии для: [{0}]", User.Identity == null ? "null" : User.Identity.Name);

				// A missing or empty name is refused before the authentication flag is read. Both
				// checks run before any server session is created.
				if (User.Identity == null || String.IsNullOrEmpty(User.Identity.Name))
				{
					throw new InvalidArgumentFault(log, "Не удалось определить имя пользователя");
				}
				if (!User.Identity.IsAuthenticated)
				{
					// The account name is placed in the fault text so the log shows which identity
					// was rejected.
					throw new InvalidOperationFault("Пользователь не аутентифицирован: [{0}]", User.Identity.Name);
				}

				// Only the Windows account name is sent. No password is involved in this sign-in.
				BMWebSession.CreateWindowsSession(Session, User.Identity.Name, null);
				return true;
			}
			catch (WSAuthenticationException ex)
			{
				log.WarnFormat("OpenWindowsServerSession. Ошибка аутентификации: {0}", ex);
				return false;
			}
			catch (Exception e)
			{
				log.ErrorFormat("OpenWindowsServerSession. Ошибка отрытия сессии ({0}): {1}", PortalUtils.BuildVersion, e);
				throw;
			}
		}

		/// <summary>
		/// Закрыть сессию.
		/// </summary>
		/// <returns>Результат закрытия сессии.</returns>
		[WebMethod(true, Description = "Закрыть сессию.")]
		public bool CloseSession()
    {
			// Declared outside the try so the catch can log which session failed to close. It
			// stays Guid.Empty if the failure happened before a connection was obtained.
			Guid sessionId = Guid.Empty;

			try
			{
				// No active session is not an error. The method returns false and closes nothing,
				// which lets every sign-in method call it unconditionally.
				if (!BMWebSession.UserSessionExists(Session))
				{
					log.Info("CloseSession. Сессия пользователя неактивна.");
					return false;
				}

        log.Debug("CloseSession. Закрытие активной сессии.");

				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// The ID is captured before anything is closed, so it is still available for
					// the catch block's message.
					sessionId = connection.SessionID;
					log.InfoFormat("CloseSession: {0}", sessionId);

					// Abandon only marks the ASP.NET session for removal at the end of the
					// request, so Session is still usable here. The server connection is closed
					// next and then disposed when the using block ends.
					Session.Abandon();
					connection.Close();
				}

				return true;
			}
			catch (Exception e)
			{
				log.ErrorFormat("CloseSession. Ошибка закрытия сессии {0} ({1}): {2}", sessionId, PortalUtils.BuildVersion, e);
				throw;
			}
		}

		/// <summary>
		/// Проверить активна ли сессия и уведомить ее о своем существовании.
		/// </summary>
		/// <returns>Найдена ли сессия.</returns>
		[WebMethod(true, Description = "Проверить активна ли сессия и уведомить ее о своем существовании.")]
		public bool Ping()
		{
            log.InfoFormat("Ping");
			// Ping never throws. A missing ASP.NET session, an inactive server session and any
			// other error all return false.
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// PingSession also tells the application server that the session is still in
					// use.
					bool result = connection.Server.PingSession(connection.SessionID);
					if (!result)
					{
						log.Warn("Ping. Сессия неактивна на сервере приложений");
					}
					return result;
				}
			}
            catch (SessionException)
            {
                // A SessionException means the ASP.NET side has no session. It is logged at Info
                // level, while other errors are logged as warnings.
                log.InfoFormat("Ping. ASP.NET сессия неактивна");
                return false;
            }
			catch (Exception ex)
			{
				log.Warn("Ping. Ошибка выполнения команды", ex);
				return false;
			}
		}
      
		/// <summary>
		/// Установить номер версии, на которое рассчитывает приложение.
		/// </summary>
		/// <param name="version">Номер версии, на который рассчитывается данный клиент.</param>
		[WebMethod(true, Description = "Установить номер версии, на которое рассчитывает приложение.")]
		public void SetVersion(string version)
		{
			log.InfoFormat("SetVersion. version={0}", version);

			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// The version is set on the application server first and then in the ASP.NET
					// session parameters. If the local update reports no change, the server-side
					// value stays set and only a warning is logged.
					connection.Server.SetSessionParams(connection.SessionID, TalbeVia.CommonTypes.SessionParameters.PortalVersion, version);

					SessionParameters sessParams = BMWebSession.GetSessionParameters(Session);
					bool changed = sessParams.SetVersion(version);
					if (changed)
					{
						BMWebSession.SetSessionParameters(Session, sessParams);
					}
					else
					{
						log.Warn("Не удалось установить версию для сессии: " + version);
					}
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("SetVersion. Ошибка изменения номера версии ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Установить значение параметра для активной сессии
		/// </summary>
		/// <param name="name">Имя параметра</param>
		/// <param name="value">Значение параметра</param>
		[WebMethod(true, Description = "Установить значение параметра для активной сессии")]
		public bool SetSessionParameter(string name, string value)
		{
			log.InfoFormat("SetSessionParameter. name=[{0}], value=[{1}]", name, value);

			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// The server connection is refreshed before the ASP.NET session parameters are
					// read or written.
					Utils.RefreshSession(connection);
					SessionParameters sessParams = BMWebSession.GetSessionParameters(Session);
					// Only the copy in the ASP.NET session is changed. No server call sets this
					// parameter.
					bool result = sessParams.SetValue(name, value);
					if (result)
					{
						BMWebSession.SetSessionParameters(Session, sessParams);
					}
					else
					{
						log.InfoFormat("Не удалось установить значение параметра: name=[{0}], value=[{1}]", name, value);
					}
					return result;
				}
			}
			catch (Exception)
			{
				// Any failure, including a missing session, returns false rather than a fault. A
				// false result can mean a rejected value or a failure.
				log.Warn("Не удалось обновить соединение: " + name);
				return false;
			}
		}
		/// <summary>
		/// Получить значение параметра для активной сессии
		/// </summary>
		/// <param name="name">Имя параметра</param>
		[WebMethod(true, Description = "Получить значение параметра для активной сессии")]
		public string GetSessionParameter(string name)
		{
			log.InfoFormat("GetSessionParameter. name=[{0}]", name);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					Utils.RefreshSession(connection);
					SessionParameters sessParams = BMWebSession.GetSessionParameters(Session);
					return sessParams.GetValue(name);
				}
			}
			catch (Exception)
			{
				// Any failure returns null, so a null result does not by itself show that the
				// parameter has no value.
				log.Warn("Не удалось обновить соединение: " + name);
				return null;
			}
		}

		#endregion

		#region Журналы

		/// <summary>
		/// Получить список журналов.
		/// </summary>
		/// <param name="journalType">Тип журнала (рабочий, архивный или все).</param>
		/// <param name="groupAttributes">Атрибуты.</param>
		/// <param name="members">Колонки для выборки.</param>
		/// <param name="constraint">Ограничения.</param>
		/// <returns>Набор журналов в виде XML.</returns>
		[WebMethod(true, Description = "Получить список журналов.")]
		public string GetJournalsList(JournalType journalType, GroupAttributes groupAttributes, string[] members,
									  string constraint)
		{
			log.InfoFormat("GetJournalsList. members={0}, constraint={1}, journalType={2}", members.GetText(),
						   constraint, journalType);

			try
			{
				//формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// The XML, ObjectData[] and ObjectDataRS[] variants of each list call share
					// one Impl. The formatter chooses the output shape, and the last string is the
					// method name handed to the helper.
					return BMHelper.GetJournalsListImpl(connection, journalType, groupAttributes, members, constraint,
														new BMHelper.XmlObjectFormatter(), "GetJournalsList");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetJournalsList. Ошибка получения списка журналов ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получить список журналов.
		/// </summary>
		/// <param name="journalType">Тип журнала (рабочий, архивный или все).</param>
		/// <param name="groupAttributes">Атрибуты.</param>
		/// <param name="members">Колонки для выборки.</param>
		/// <param name="constraint">Ограничения.</param>
		/// <returns>Набор журналов в виде объекта.</returns>
		[WebMethod(true, Description = "Получить список журналов.")]
		public ObjectData[] GetJournalsListObj(JournalType journalType, GroupAttributes groupAttributes,
											   string[] members, string constraint)
		{
			log.InfoFormat("GetJournalsListObj. members={0}, constraint={1}, journalType={2}", 
                members.GetText(), constraint, journalType);

			try
			{
				//формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					var data = BMHelper.GetJournalsListImpl(connection, journalType, groupAttributes, members, constraint, 
                        new BMHelper.ObjectDataFormatter(), "GetJournalsListObj");

                    return data;
                }
			}
            catch (Exception ex)
			{
				log.ErrorFormat("GetJournalsListObj. Ошибка получения списка журналов ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}
        /// <summary>
        /// Получить список журналов.
        /// </summary>
        /// <param name="journalType">Тип журнала (рабочий, архивный или все).</param>
        /// <param name="groupAttributes">Атрибуты.</param>
        /// <param name="members">Колонки для выборки.</param>
        /// <param name="constraint">Ограничения.</param>
        /// <returns>Набор журналов в виде объекта.</returns>
        [WebMethod(true, Description = "Получить список журналов.")]
        public ObjectDataRS[] GetJournalsListObjRS(JournalType journalType, GroupAttributes groupAttributes,
                                               string[] members, string constraint)
        {
            log.InfoFormat("GetJournalsListObjRS. members={0}, constraint={1}, journalType={2}",
                members.GetText(), constraint, journalType);

            try
            {
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    var data = BMHelper.GetJournalsListImpl(connection, journalType, groupAttributes, members, constraint,
                        new BMHelper.ObjectDataRSFormatter(), "GetJournalsListObj");

                    return data;
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetJournalsListObjRS. Ошибка получения списка журналов ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
		
		/// <summary>
		/// Универсальный метод получения списка объектов.
		/// </summary>
		/// <param name="objectType">Тип запрашиваемого объекта.
		/// Например: JOURNAL, FOLDER, DOCUMENT, USER, FILE, VERSION, FILTER, SIGN, SECTION, MEMBERS и т.д.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.
		/// Например: ([SECTIONS.PARENTID] = 1 Or [SECTIONS.ID] = 1) And [SECTIONS.PARENTID] = 0 And [SECTIONS.ID] = 1</param>
		/// <returns>Возвращает набор объектов для заданного типа и выборки.</returns>
		[WebMethod(true, Description = "Универсальный метод получения списка объектов.")]
		public string GetObjectsList(string objectType, int startPosition, int itemCount,
											GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetObjectsList. objectType={0}, startPosition={1}, itemCount={2}, groupAttributes={3},  members={4}, constraint={5}",
				objectType, startPosition, itemCount, groupAttributes, members.GetText(), constraint);
			try
			{
				//формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetObjectsListImpl(connection, objectType, startPosition, itemCount, groupAttributes, members,
                                                     constraint, new BMHelper.XmlObjectFormatter(), "GetObjectsList");
                }
			}
            catch (Exception ex)
			{
				log.ErrorFormat("GetObjectsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Универсальный метод получения списка объектов.
		/// </summary>
		/// <param name="objectType">Тип запрашиваемого объекта.
		/// Например: JOURNAL, FOLDER, DOCUMENT, USER, FILE, VERSION, FILTER, SIGN, SECTION, MEMBERS и т.д.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.
		/// Например: ([SECTIONS.PARENTID] = 1 Or [SECTIONS.ID] = 1) And [SECTIONS.PARENTID] = 0 And [SECTIONS.ID] = 1</param>
		/// <returns>Возвращает набор объектов для заданного типа и выборки.</returns>
		[WebMethod(true, Description = "Универсальный метод получения списка объектов.")]
		public ObjectData[] GetObjectsListObj(string objectType, int startPosition, int itemCount,
											GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetObjectsListObj. objectType={0}, startPosition={1}, itemCount={2}, groupAttributes={3},  members={4}, constraint={5}",
				objectType, startPosition, itemCount, groupAttributes, members.GetText(), constraint);
			try
			{
				//формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetObjectsListImpl(connection, objectType, startPosition, itemCount, groupAttributes, members,
														 constraint, new BMHelper.ObjectDataFormatter(), "GetObjectsListObj");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetObjectsListObj. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}
        /// <summary>
        /// Универсальный метод получения списка объектов.
        /// </summary>
        /// <param name="objectType">Тип запрашиваемого объекта.
        /// Например: JOURNAL, FOLDER, DOCUMENT, USER, FILE, VERSION, FILTER, SIGN, SECTION, MEMBERS и т.д.</param>
        /// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
        /// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
        /// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
        /// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
        /// <param name="constraint">Ограничение для выборки объектов.
        /// Например: ([SECTIONS.PARENTID] = 1 Or [SECTIONS.ID] = 1) And [SECTIONS.PARENTID] = 0 And [SECTIONS.ID] = 1</param>
        /// <returns>Возвращает набор объектов для заданного типа и выборки.</returns>
        [WebMethod(true, Description = "Универсальный метод получения списка объектов.")]
        public ObjectDataRS[] GetObjectsListObjRS(string objectType, int startPosition, int itemCount,
                                            GroupAttributes groupAttributes, string[] members, string constraint)
        {
            log.InfoFormat("GetObjectsListObjRS. objectType={0}, startPosition={1}, itemCount={2}, groupAttributes={3},  members={4}, constraint={5}",
                objectType, startPosition, itemCount, groupAttributes, members.GetText(), constraint);
            try
            {
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetObjectsListImpl<ObjectDataRS[]>(connection, objectType, startPosition, itemCount, groupAttributes, members,
                                                         constraint, new BMHelper.ObjectDataRSFormatter(), "GetObjectsListObjRS");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetObjectsListObjRS. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
		#endregion

		#region Фильтры

		/// <summary>
		/// Получить список фильтров для журнала.
		/// </summary>
		/// <param name="journalID">Идентификатор журнала.</param>
		/// <param name="userID">Идентификатор пользователя.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <returns>Набор фильтров для запрашиваемого журнала в формате XML.</returns>
		[WebMethod(true, Description = "Получить список фильтров для журнала.")]
		public string GetFiltersList(int journalID, int userID, GroupAttributes groupAttributes, string[] members)
		{
			log.InfoFormat("GetFiltersList. journalID={0}, userID={1}, members={2}, groupAttributes={3}",
						   journalID, userID, members.GetText(), groupAttributes);
			try
			{
				//формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetFiltersListImpl(connection, journalID, userID, groupAttributes, members,
                                                     new BMHelper.XmlObjectFormatter(), "GetFiltersList");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetFiltersList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получить список фильтров для журнала.
		/// </summary>
		/// <param name="journalID">Идентификатор журнала.</param>
		/// <param name="userID">Идентификатор пользователя.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <returns>Набор фильтров для запрашиваемого журнала в формате объекта.</returns>
		[WebMethod(true, Description = "Получить список фильтров для журнала.")]
		public ObjectData[] GetFiltersListObj(int journalID, int userID, GroupAttributes groupAttributes, string[] members)
		{
			log.InfoFormat("GetFiltersListObj. journalID={0}, userID={1}, members={2}, groupAttributes={3}",
						   journalID, userID, members.GetText(), groupAttributes);
			try
			{
				//формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetFiltersListImpl(connection, journalID, userID, groupAttributes, members,
														 new BMHelper.ObjectDataFormatter(), "GetFiltersListObj");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetFiltersList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

        /// <summary>
        /// Получить список фильтров для журнала.
        /// </summary>
        /// <param name="journalID">Идентификатор журнала.</param>
        /// <param name="userID">Идентификатор пользователя.</param>
        /// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
        /// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
        /// <returns>Набор фильтров для запрашиваемого журнала в формате объекта.</returns>
        [WebMethod(true, Description = "Получить список фильтров для журнала.")]
        public ObjectDataRS[] GetFiltersListObjRS(int journalID, int userID, GroupAttributes groupAttributes, string[] members)
        {
            log.InfoFormat("GetFiltersListObjRS. journalID={0}, userID={1}, members={2}, groupAttributes={3}",
                           journalID, userID, members.GetText(), groupAttributes);
            try
            {
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetFiltersListImpl(connection, journalID, userID, groupAttributes, members,
                                                         new BMHelper.ObjectDataRSFormatter(), "GetFiltersListObjRS");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFiltersListRS. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		#endregion

		#region Документы

		/// <summary>
		/// Получение списка документов.
		/// </summary>
		/// <param name="journalID">Идентификатор журнала.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Набор документов.</returns>
		[WebMethod(true, Description = "Получение списка документов.")]
		public string GetDocumentsList(int journalID, int startPosition, int itemCount,
											 GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetDocumentsList. journalID={0}, startPosition={1}, itemCount={4}, members={2}, groupAttributes={3}, constraint={5}",
				journalID, startPosition, members.GetText(), groupAttributes, itemCount, constraint);

            // Both paging values are changed in place by ref. The helper gets the adjusted values,
            // while the log line above shows those the client sent. This call runs before the try,
            // so its errors are not logged by the catch below.
            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            try
			{
				// формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetDocumentsListImpl(connection, journalID, startPosition, itemCount, groupAttributes,
                                                         members, constraint, new BMHelper.XmlObjectFormatter(), "GetDocumentsList");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetDocumentsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получение списка документов.
		/// </summary>
		/// <param name="journalID">Идентификатор журнала.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Набор документов.</returns>
		[WebMethod(true, Description = "Получение списка документов.")]
		public ObjectData[] GetDocumentsListObj(int journalID, int startPosition, int itemCount,
											 GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetDocumentsListObj. journalID={0}, startPosition={1}, itemCount={4}, members={2}, groupAttributes={3}, constraint={5}",
				journalID, startPosition, members.GetText(), groupAttributes, itemCount, constraint);

            try
			{
                // Here the adjustment is inside the try, so its errors are logged with this
                // method's message.
                PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

				// формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetDocumentsListImpl(connection, journalID, startPosition, itemCount, groupAttributes,
                                                         members, constraint, new BMHelper.ObjectDataFormatter(), "GetDocumentsListObj");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetDocumentsListObj. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

        /// <summary>
        /// Получение списка документов.
        /// </summary>
        /// <param name="journalID">Идентификатор журнала.</param>
        /// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
        /// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
        /// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
        /// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
        /// <param name="constraint">Ограничение для выборки объектов.</param>
        /// <returns>Набор документов.</returns>
        [WebMethod(true, Description = "Получение списка документов.")]
        public ObjectDataRS[] GetDocumentsListObjRS(int journalID, int startPosition, int itemCount,
                                             GroupAttributes groupAttributes, string[] members, string constraint)
        {
            log.InfoFormat("GetDocumentsListObjRS. journalID={0}, startPosition={1}, itemCount={4}, members={2}, groupAttributes={3}, constraint={5}",
                journalID, startPosition, members.GetText(), groupAttributes, itemCount, constraint);
            
            try
            {
                PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

                // формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetDocumentsListImpl(connection, journalID, startPosition, itemCount, groupAttributes,
                                                         members, constraint, new BMHelper.ObjectDataRSFormatter(), "GetDocumentsListObjRS");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetDocumentsListObjRS. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		/// <summary>
		/// Получить реквизиты документа.
		/// </summary>
		/// <param name="documentTypeID">
		/// Идентификатор типа документа.
        /// 0 - Директива,
        /// 20 - Кадровый приказ.
        /// 30 - Распорядительный документ.
        /// 50 - Входящий,
        /// 60 - Исходящий,
        /// 70 - Внутренний,
        /// 80 - Бухгалтерский,
        /// 110 - Журнал учета.
		/// </param>
		/// <param name="documentID">Идентификатор документа.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">
		/// Массив имен атрибутов для объекта, которые необходимо вернуть.
		/// Если <b>null</b>, будут возвращены все атрибуты.
		/// </param>
		/// <param name="disableLogging">
		/// Отключать журналирование для операций с данным неизменяющим данные методом.
		/// В случае, если значение параметра будет равно "true", то отключение журналирования произойдет для всей сессии.
		/// </param>
		/// <returns>Реквизиты документа.</returns>
		[WebMethod(true, Description = "Получить реквизиты документа.")]
		public string GetDocument(int documentTypeID, int documentID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			log.InfoFormat("GetDocument. documentTypeID={0}, documentID={1}, members={2}, groupAttributes={3}, disableLogging={4}",
				documentTypeID, documentID, members.GetText(), groupAttributes, disableLogging);

			try
			{
				//формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetDocumentImpl(connection, documentTypeID, documentID, 
                                groupAttributes, members, disableLogging,
                                new BMHelper.XmlObjectFormatter(), "GetDocument");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetDocument. Ошибка получения реквизита документа ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}
		/// <summary>
		/// Получить реквизиты документа.
		/// </summary>
		/// <param name="documentTypeID">
		/// Идентификатор типа документа.
        /// 0 - Директива,
        /// 20 - Кадровый приказ.
        /// 30 - Распорядительный документ.
        /// 50 - Входящий,
        /// 60 - Исходящий,
        /// 70 - Внутренний,
        /// 80 - Бухгалтерский,
        /// 110 - Журнал учета.
		/// </param>
		/// <param name="documentID">Идентификатор документа.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">
		/// Массив имен атрибутов для объекта, которые необходимо вернуть.
		/// Если <b>null</b>, будут возвращены все атрибуты.
		/// </param>
		/// <param name="disableLogging">
		/// Отключать журналирование для операций с данным неизменяющим данные методом.
		/// В случае, если значение параметра будет равно "true", то отключение журналирования произойдет для всей сессии.
		/// </param>
		/// <returns>Реквизиты документа.</returns>
		[WebMethod(true, Description = "Получить реквизиты документа.")]
		public ObjectData[] GetDocumentObj(int documentTypeID, int documentID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
		{
			log.InfoFormat("GetDocumentObj. documentTypeID={0}, documentID={1}, members={2}, groupAttributes={3}, disableLogging={4}",
				documentTypeID, documentID, members.GetText(), groupAttributes, disableLogging);

			try
			{
				//формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetDocumentImpl(connection, documentTypeID, documentID,
                                                groupAttributes, members, disableLogging,
                                                new BMHelper.ObjectDataFormatter(), "GetDocumentObj");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetDocumentObj. Ошибка получения реквизита документа ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}
        /// <summary>
        /// Получить реквизиты документа.
        /// </summary>
        /// <param name="documentTypeID">
        /// Идентификатор типа документа.
        /// 0 - Директива,
        /// 20 - Кадровый приказ.
        /// 30 - Распорядительный документ.
        /// 50 - Входящий,
        /// 60 - Исходящий,
        /// 70 - Внутренний,
        /// 80 - Бухгалтерский,
        /// 110 - Журнал учета.
        /// </param>
        /// <param name="documentID">Идентификатор документа.</param>
        /// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
        /// <param name="members">
        /// Массив имен атрибутов для объекта, которые необходимо вернуть.
        /// Если <b>null</b>, будут возвращены все атрибуты.
        /// </param>
        /// <param name="disableLogging">
        /// Отключать журналирование для операций с данным неизменяющим данные методом.
        /// В случае, если значение параметра будет равно "true", то отключение журналирования произойдет для всей сессии.
        /// </param>
        /// <returns>Реквизиты документа.</returns>
        [WebMethod(true, Description = "Получить реквизиты документа.")]
        public ObjectDataRS[] GetDocumentObjRS(int documentTypeID, int documentID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
        {
            log.InfoFormat("GetDocumentObjRS. documentTypeID={0}, documentID={1}, members={2}, groupAttributes={3}, disableLogging={4}",
                documentTypeID, documentID, members.GetText(), groupAttributes, disableLogging);

            try
            {
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetDocumentImpl(connection, documentTypeID, documentID,
                                                groupAttributes, members, disableLogging,
                                                new BMHelper.ObjectDataRSFormatter(), "GetDocumentObjRS");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetDocumentObjRS. Ошибка получения реквизита документа ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
		#endregion

		#region Передача файлов
		
		/// <summary>
		/// Получить тело файла или версии в формате base64.
		/// </summary>
		/// <param name="fileID">Идентификатор файла, если нет версий или идентификатор версии, если файл содержит версии.</param>
		/// <returns>Информация о файле или версии в формате base64.</returns>
		[WebMethod(true, Description = "Получить тело файла или версии в формате base64.")]
		public byte[] GetFile(int fileID)
		{
			log.InfoFormat("GetFile. fileID={0}", fileID);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
                    return BMService.GetFileBytes(fileID, connection);
				}
			}
			catch (Exception ex)
			{
                log.ErrorFormat("GetFile. Ошибка получения тела файла или версии в формате base64. ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Добавить файл к документу.
		/// </summary>
		/// <param name="documentID">Идентификатор документа, к которому добавляется файл.</param>
		/// <param name="fileTypeID">Идентификатор типа файла. 10 - Оригинал, 14 - Подпись.</param>
		/// <param name="name">Имя файла.</param>
		/// <param name="content">Файл в формате base64.</param>
		/// <returns>Идентификатор добавленного файла.</returns>
		[WebMethod(true, Description = "Добавить файл к документу.")]
		public int AddFileToDocument(int documentID, int fileTypeID, string name, byte[] content)
		{
			log.InfoFormat("AddFileToDocument. documentID={0}, fileTypeID={1}, name={2}, content={3}",
						   documentID, fileTypeID, name, content.GetText());

			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
				    return BMService.AddFile(documentID, fileTypeID, name, content, connection);
				}
			}
			catch (Exception ex)
			{
                log.ErrorFormat("AddFileToDocument. Ошибка добавления файла к документу ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Добавить версию файла.
		/// </summary>
		/// <param name="fileID">Идентификатор файла, которому добавляется версия.</param>
		/// <param name="content">Файл в формате base64.</param>
		/// <returns>Идентификатор добавленной версии файла.</returns>
		[WebMethod(true, Description = "Добавить версию файла.")]
		public int AddVersionToFile(int fileID, byte[] content)
		{
            log.InfoFormat("AddVersionToFile. fileID={0}, content={1}", fileID, content.GetText());
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
                    return BMService.AddVersion(fileID, content, connection);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("AddVersionToFile. Ошибка добавления версии файла ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		#endregion

		#region Методы изменения объектов
		
		/// <summary>
		/// Зарегистрировать документ в журнале.
		/// </summary>
		/// <param name="documentTypeID">Идентификатор типа документа. 50 - Входящий, 60 - Исходящий и т.д.</param>
		/// <param name="journalID">Идентификатор журнала.</param>
		/// <param name="memberNames">Массив имен атрибутов для объекта, которые необходимо задать.</param>
		/// <param name="memberValues">Массив значений атрибутов для объекта, которые необходимо задать.</param>
		/// <returns>Идентификатор нового документа.</returns>
		[WebMethod(true, Description = "Зарегистрировать документ в журнале.")]
		public int RegisterDocument(int documentTypeID, int journalID, string[] memberNames, string[] memberValues)
		{
			log.InfoFormat("RegisterDocument. documentTypeID={0}, journalID={1}, memberNames={2}, memberValues={3}",
				documentTypeID, journalID, memberNames.GetText(), memberValues.GetText());

			// The name and value arrays are validated before the try and before a connection is
			// taken.
			BMHelper.ValidateKeyValues("RegisterDocument", memberNames, memberValues);

            try
            {
                long result;
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    // Перевод строки памяти в окно
                    // см. http://stackoverflow.com/questions/3424137/code-snippet-format-convert-string-memo-to-window-memo
                    var keyValueParams = new Dictionary<string, object>(memberNames.Length);
                    for (int i = 0; i < memberNames.Length; i++)
                    {
                        // Line breaks are normalized to CRLF. Existing CRLF pairs are first
                        // collapsed to LF so they are not doubled: "a\nb\r\nc" becomes
                        // "a\r\nb\r\nc", and a lone CR is left unchanged. The caller's array is
                        // modified in place, and every value must be non-null because Replace is
                        // called on it.
                        memberValues[i] = memberValues[i].Replace("\r\n", "\n").Replace("\n", "\r\n");
                        // A repeated member name makes Add throw ArgumentException, so nothing is
                        // registered.
                        keyValueParams.Add(memberNames[i], memberValues[i]);
                    }

                    // Both IDs are widened to long for the server call. The new document ID comes
                    // back as long.
                    result  =  connection.Server.RegisterDocument(connection.SessionID, (long)documentTypeID,
                                              (long)journalID, keyValueParams);
                }
                return (int)result;
            }
            catch (Exception ex)
			{
				log.ErrorFormat("RegisterDocument. Ошибка регистрации документа в журнале ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получить число документов в журнале.
		/// </summary>
		/// <param name="journalID">Идентификатор журнала, для которого получается число документов.</param>
		/// <param name="constraint">Ограничение выборки.</param>
		/// <returns>Число документов в журнале.</returns>
		[WebMethod(true, Description = "Получить число документов в журнале.")]
		public long GetDocumentsCount(int journalID, string constraint)
		{
			log.InfoFormat("GetDocumentsCount. journalID={0}, constraint={1}", journalID, constraint);

			try
			{
				// формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return connection.Server.GetDocumentsCount(connection.SessionID, (long)journalID, constraint);
				}
			}
			catch (Exception ex)
			{
                log.ErrorFormat("GetDocumentsCount. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Изменить документ.
		/// </summary>
		/// <param name="documentID">Идентификатор документа.</param>
		/// <param name="names">Имена меняемых свойств в виде массива.</param>
		/// <param name="values">Значения, которые необходимо задать для соответствующих свойств в виде массива.</param>
		[WebMethod(true, Description = "Изменить документ.")]
		public void UpdateDocument(int documentID, string[] names, string[] values)
		{
			log.InfoFormat("UpdateDocument. documentID={0}, names={1}, values={2}", documentID, names.GetText(), values.GetText());

			// The length check runs before the try, so a mismatch never takes a connection.
			if (names.Length != values.Length)
			{
				throw new InvalidArgumentFault(log, "Не совпадает длина параметров-массивов");
			}

			try
			{
				// The property map is built before any connection is taken. A repeated name
				// therefore fails without reaching the server.
				Dictionary<string, object> keyValues = new Dictionary<string, object>(names.Length);
				for (int i = 0; i < names.Length; i++)
				{
					// Перевод строки памяти в окно
					// см. http://stackoverflow.com/questions/3424137/code-snippet-format-convert-string-memo-to-window-memo
					values[i] = values[i].Replace("\r\n", "\n").Replace("\n", "\r\n");
					keyValues.Add(names[i], values[i]);
				}

                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// Every update is sent with REGISTEREDDOCUMENT as the type, whatever the
					// document's own type is.
					ServerTypes.DocumentType docType = ServerTypes.DocumentType.REGISTEREDDOCUMENT;
                    connection.Server.UpdateDocument(connection.SessionID, documentID,
                        docType, keyValues);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("UpdateDocument. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Универсальный метод получения числа объектов определенного типа.
		/// </summary>
		/// <param name="objectType">Тип объекта, для которого получается число.</param>
		/// <param name="constraint">Ограничение выборки.</param>
		/// <returns>Число объектов.</returns>
		[WebMethod(true, Description = "Универсальный метод получения числа объектов определенного типа.")]
		public long GetObjectsCount(string objectType, string constraint)
		{
			log.InfoFormat("GetObjectsCount. objectType={0}, constraint={1}", objectType, constraint);

			try
			{
				// формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return connection.Server.GetObjectsCount(connection.SessionID, objectType, constraint);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetObjectsCount. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		#endregion

        #region Подпись файлов

		/// <summary>
		/// Получить список подписей файла.
		/// </summary>
		/// <param name="fileID">Идентификатор файла.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">
		/// Массив имен атрибутов для объекта, которые необходимо вернуть.
		/// Если <b>null</b>, будут возвращены все атрибуты.
		/// </param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Набор подписей файла в формате XML.</returns>
		[WebMethod(true, Description = "Получить список подписей файла.")]
		public string GetFileSignsList(int fileID, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetFileSignsList. fileID={0}, groupAttributes={1}, members={2}, constraint={3}",
				fileID, groupAttributes, members.GetText(), constraint);
			try
			{
				//формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetFileSignsListImpl(connection, fileID, groupAttributes, members, constraint, 
                                                new BMHelper.XmlObjectFormatter(), "GetFileSignsList");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetFileSignsList. Ошибка получения списка подписей файла ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получить список подписей файла.
		/// </summary>
		/// <param name="fileID">Идентификатор файла.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">
		/// Массив имен атрибутов для объекта, которые необходимо вернуть.
		/// Если <b>null</b>, будут возвращены все атрибуты.
		/// </param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Набор подписей файла в формате объекта.</returns>
		[WebMethod(true, Description = "Получить список подписей файла.")]
		public ObjectData[] GetFileSignsListObj(int fileID, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetFileSignsListObj. fileID={0}, groupAttributes={1}, members={2}, constraint={3}",
				fileID, groupAttributes, members.GetText(), constraint);
			try
			{
				//формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetFileSignsListImpl(connection, fileID, groupAttributes, members, constraint, 
                                                new BMHelper.ObjectDataFormatter(), "GetFileSignsListObj");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetFileSignsListObj. Ошибка получения списка подписей файла ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}
        /// <summary>
        /// Получить список подписей файла.
        /// </summary>
        /// <param name="fileID">Идентификатор файла.</param>
        /// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
        /// <param name="members">
        /// Массив имен атрибутов для объекта, которые необходимо вернуть.
        /// Если <b>null</b>, будут возвращены все атрибуты.
        /// </param>
        /// <param name="constraint">Ограничение для выборки объектов.</param>
        /// <returns>Набор подписей файла в формате объекта.</returns>
        [WebMethod(true, Description = "Получить список подписей файла.")]
        public ObjectDataRS[] GetFileSignsListObjRS(int fileID, GroupAttributes groupAttributes, string[] members, string constraint)
        {
            log.InfoFormat("GetFileSignsListObjRS. fileID={0}, groupAttributes={1}, members={2}, constraint={3}",
                fileID, groupAttributes, members.GetText(), constraint);
            try
            {
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetFileSignsListImpl(connection, fileID, groupAttributes, members, constraint,
                                                new BMHelper.ObjectDataRSFormatter(), "GetFileSignsListObjRS");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFileSignsListObjRS. Ошибка получения списка подписей файла ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        #endregion

		#region Файловые версии

		/// <summary>
		/// Получить коллекцию с именами и идентификаторами версий модулей репозитория
		/// </summary>
		/// <param name="moduleNames">Массив имен модулей во входных версиях</param>
		/// <param name="moduleVersionIDs">Массив идентификаторов версий модулей во входных версиях</param>
		[WebMethod(true, Description = "Получить коллекцию с именами и идентификаторами версий модулей репозитория")]
		public bool GetRepositoryModuleVersions(out string[] moduleNames, out string[] moduleVersionIDs)
		{
			log.InfoFormat("GetRepositoryModuleVersions");
			try
			{
				IDictionary<string, Guid> moduleVersion;

				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					Guid sessionID = connection.SessionID;
					moduleVersion = connection.Server.GetRepositoryVersion(sessionID);
				}

				// The connection is already released when the arrays are filled. moduleNames[i]
				// and moduleVersionIDs[i] describe the same module, in the dictionary's
				// enumeration order.
				moduleNames = new string[moduleVersion.Count];
				moduleVersionIDs = new string[moduleVersion.Count];

				int i = 0;
				foreach (KeyValuePair<string, Guid> kvp in moduleVersion)
				{
					moduleNames[i] = kvp.Key;
					// Each module version Guid is sent to the client as a string.
					moduleVersionIDs[i] = CommonUtils.ConvertTo<string>(kvp.Value);
					i++;
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetRepositoryModuleVersions. Ошибка получения коллекции с именами и идентификаторами версий модулей репозитория ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
			// Every path that does not throw returns true. The data travels only in the out
			// arrays.
			return true;
		}

		/// <summary>
		/// Метод, используемый для получения текста модуля репозитория с заданным именем.
		/// </summary>
		/// <param name="name">Имя модуля.</param>
		/// <returns>Текст модуля.</returns>
		[WebMethod(true, Description = "Метод, используемый для получения текста модуля репозитория с заданным именем.")]
		public string GetRepositoryModule(string name)
		{
			log.InfoFormat("GetRepositoryModule. name={0}", name);

			string result; 
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					result = connection.Server.GetRepositoryModule(name, connection.SessionID);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetRepositoryModule. Ошибка получения текста модуля репозитория с заданным именем ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
			return result;
		}

		/// <summary>
		/// Получить список версий файла.
		/// </summary>
		/// <param name="fileId">Идентификатор файла.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">
		/// Массив имен атрибутов для объекта, которые необходимо вернуть.
		/// Если <b>null</b>, будут возвращены все атрибуты.
		/// </param>
		/// <returns>Набор версий файла в формате XML.</returns>
		[WebMethod(true, Description = "Получить список версий файла.")]
		public string GetFileVersionsList(int fileId, GroupAttributes groupAttributes, string[] members)
		{
			log.InfoFormat("GetFileVersionList. fileId={0}, groupAttributes={1}, members={2}", 
                fileId, groupAttributes, members.GetText());
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetFileVersionsListImpl(connection, fileId, groupAttributes, members, 
                        new BMHelper.XmlObjectFormatter(), "GetFileVersionList");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetFileVersionsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получить список версий файла.
		/// </summary>
		/// <param name="fileId">Идентификатор файла.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">
		/// Массив имен атрибутов для объекта, которые необходимо вернуть.
		/// Если <b>null</b>, будут возвращены все атрибуты.
		/// </param>
		/// <returns>Набор версий файла в формате объекта.</returns>
		[WebMethod(true, Description = "Получить список версий файла.")]
		public ObjectData[] GetFileVersionsListObj(int fileId, GroupAttributes groupAttributes, string[] members)
		{
			log.InfoFormat("GetFileVersionListObj. fileId={0}, groupAttributes={1}, members={2}",
                fileId, groupAttributes, members.GetText());
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetFileVersionsListImpl(connection, fileId, groupAttributes, members,
                                                new BMHelper.ObjectDataFormatter(), "GetFileVersionsListObj");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetFileVersionsListObj. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

        /// <summary>
        /// Получить список версий файла.
        /// </summary>
        /// <param name="fileId">Идентификатор файла.</param>
        /// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
        /// <param name="members">
        /// Массив имен атрибутов для объекта, которые необходимо вернуть.
        /// Если <b>null</b>, будут возвращены все атрибуты.
        /// </param>
        /// <returns>Набор версий файла в формате объекта.</returns>
        [WebMethod(true, Description = "Получить список версий файла.")]
        public ObjectDataRS[] GetFileVersionsListObjRS(int fileId, GroupAttributes groupAttributes, string[] members)
        {
            log.InfoFormat("GetFileVersionListObjRS. fileId={0}, groupAttributes={1}, members={2}",
                fileId, groupAttributes, members.GetText());
            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetFileVersionsListImpl(connection, fileId, groupAttributes, members,
                                                new BMHelper.ObjectDataRSFormatter(), "GetFileVersionsListObjRS");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFileVersionsListObjRS. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
		
		#endregion

        #region Выборки

        #region Параметры запроса

		/// <summary>
		/// Получить список параметров фильтра.
		/// </summary>
		/// <param name="IDFilter">Идентификатор фильтра.</param>
		/// <returns>Набор параметров фильтра.</returns>
		[WebMethod(true, Description = "Получить список параметров фильтра.")]
        public string GetFilterParametersList(int IDFilter)
        {
            log.InfoFormat("GetFilterParametersList. IDFilter={0}", IDFilter);
            try
            {
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetFilterParametersListImpl(connection, IDFilter,
                                                     new BMHelper.XmlObjectFormatter(), "GetFilterParametersList");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFilterParametersList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		/// <summary>
		/// Получить список параметров фильтра.
		/// </summary>
		/// <param name="IDFilter">Идентификатор фильтра.</param>
		/// <returns>Набор параметров фильтра.</returns>
		[WebMethod(true, Description = "Получить список параметров фильтра.")]
		public ObjectData[] GetFilterParametersListObj(int IDFilter)
        {
            log.InfoFormat("GetFilterParametersListObj. IDFilter={0}", IDFilter);
            try
            {
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetFilterParametersListImpl(connection, IDFilter,
                                                     new BMHelper.ObjectDataFormatter(), "GetFilterParametersListObj");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFilterParametersListObj. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Получить список параметров фильтра.
        /// </summary>
        /// <param name="IDFilter">Идентификатор фильтра.</param>
        /// <returns>Набор параметров фильтра.</returns>
        [WebMethod(true, Description = "Получить список параметров фильтра.")]
        public ObjectDataRS[] GetFilterParametersListObjRS(int IDFilter)
        {
            log.InfoFormat("GetFilterParametersListObj. IDFilter={0}", IDFilter);
            try
            {
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetFilterParametersListImpl(connection, IDFilter,
                                                     new BMHelper.ObjectDataRSFormatter(), "GetFilterParametersListObjRS");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFilterParametersListObjRS. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
		#endregion

		#endregion

        #region Сценарии "Участники", "Пользователи", "Файлы"

		/// <summary>
		/// Получить список участников делопроизводственного процесса.
		/// </summary>
		/// <returns>Набор участников в формате XML.</returns>
		[WebMethod(true, Description = "Получить список участников делопроизводственного процесса.")]
		public string GetMembersList()
		{
            log.InfoFormat("GetMembersList.");
            try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetMembersListImpl(connection, new BMHelper.XmlObjectFormatter(), "GetMembersList");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetMembersList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получить список сотрудников.
		/// </summary>
		/// <returns>Набор сотрудников в формате XML.</returns>
		[WebMethod(true, Description = "Получить список сотрудников.")]
		public string GetUsersList()
		{
			log.InfoFormat("GetUsersList.");
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetUsersListImpl(connection, new BMHelper.XmlObjectFormatter(), "GetUsersList");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetUsersList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}
        /// <summary>
        /// Получить список типов файлов
        /// </summary>
        /// <returns>Набор типов файлов</returns>
        [WebMethod(true, Description = "Получить список типов файлов")]
        public string GetFileTypes()
        {
            log.InfoFormat("GetFileTypes.");
            try
            {
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetFileTypesImpl(connection, new BMHelper.XmlObjectFormatter(), "GetFileTypes");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFileTypes. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		#endregion

		#region Сценарий "Права"

		/// <summary>
		/// Проверить право на действие
		/// </summary>
		/// <param name="mainAction">mainAction.</param>
		/// <param name="subAction">subAction.</param>
		/// <param name="parentID">id родительского объекта.</param>
		/// <param name="objectID">Идентификатор объекта.</param>
		/// <param name="parentEntityName">Имя объекта -родителя.</param>
		/// <param name="chilEntityName">Имя объекта - ребенка.</param>
		/// <param name="childName">Имя свойства объекта-ребенка через точку.</param>
		/// <returns>Имеет ли право пользователь.</returns>
      [WebMethod(true, Description = "Проверить право на действие")]
      public bool CheckAction(string mainAction, string subAction, object parentID, object objectID, string parentEntityName, string chilEntityName, string childName)
        {
            log.InfoFormat("CheckAction. mainAction={0}, subAction={1}, parentID={2}, objectID={3}, parentEntityName={4}, chilEntityName={5}, childName={6}",
                           mainAction, subAction, parentID, objectID, parentEntityName, chilEntityName, childName);
            try
            {
                //формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    // parentID and objectID arrive as untyped objects. They pass through
                    // GuidHelper.GetGuid and a cast to CompoundKey before the rights check.
                    return connection.Server.CheckActionRights(connection.SessionID, mainAction, subAction, (CompoundKey)GuidHelper.GetGuid(parentID), parentEntityName,
                                                          (CompoundKey)GuidHelper.GetGuid(objectID), chilEntityName, childName);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CheckAction. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		#endregion

		#region Сценарии "Объекты" и "Удаленные объекты"

		/// <summary>
		/// Создать объект.
		/// </summary>
		/// <param name="operationTypeID">Идентификатор типа операции, которая привела к изменениям в карточке документа.</param>
		/// <param name="objectType">Тип создаваемого объекта.</param>
		/// <param name="parentID">Идентификатор родительского объекта.</param>
		/// <param name="memberNames">Массив имен атрибутов для объекта, которые необходимо задать.</param>
		/// <param name="memberValues">Массив значений атрибутов для объекта, которые необходимо задать.</param>
		/// <returns>Идентификатор нового объекта.</returns>
		[WebMethod(true, Description = "Создать объект.")]
		public long CreateObject(int operationTypeID, string objectType, string parentID, string[] memberNames, string[] memberValues)
		{
			log.InfoFormat("CreateObject. operationTypeID={0}, objectType={1}, parentID={2}, memberNames={3}, memberValues={4}",
				operationTypeID, objectType, parentID, memberNames.GetText(), memberValues.GetText());

			BMHelper.ValidateKeyValues("CreateObject", memberNames, memberValues);
            
            try
			{
				// Unlike RegisterDocument and UpdateDocument, values are passed exactly as sent,
				// without line-break conversion. A repeated name makes Add throw before a
				// connection is taken.
				var propertyValues = new Dictionary<string, object>(memberNames.Length);
                var i = 0;
				for (; i < memberNames.Length; i++)
				{
					propertyValues.Add(memberNames[i], memberValues[i]);
				}

				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// An operationTypeID of zero or less means no operation type. Null is sent,
					// and no name lookup is made on the server.
					string operationType = operationTypeID > 0
												? BMHelper.GetOperTypeName(connection, operationTypeID)
												: null;

					// parentID arrives as a string and is converted to int here. A value that does
					// not convert fails inside the try and is logged there.
					return connection.Server.CreateObject(connection.SessionID, operationType, objectType, CommonUtils.ConvertTo<int>(parentID), propertyValues);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("CreateObject. Ошибка создания объекта ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Удалить объект по составному ключу.
		/// </summary>
		/// <param name="operationTypeID">Идентификатор типа операции, которая привела к изменениям в карточке документа.</param>
		/// <param name="objectType">Тип удаляемого объекта.</param>
		/// <param name="keyNames">Имена атрибутов в массиве составного ключа.</param>
		/// <param name="keyValues">Значения атрибутов в массиве составного ключа.</param>
		/// <returns>Признак удаления.</returns>
		[WebMethod(true, Description = "Удалить объект по составному ключу.")]
		public bool DeleteObjectByKey(int operationTypeID, string objectType, string[] keyNames, int[] keyValues)
		{
			log.InfoFormat("DeleteObjectByKey. operationTypeID={0}, objectType={1}, objectID={2}",
				operationTypeID, objectType, keyNames.GetText(), keyValues.GetText());

			BMHelper.ValidateKeyValues("DeleteObjectByKey", keyNames, keyValues);

			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
                    // The repository is made available on this connection before the compound key
                    // is built from the object type and the key names.
                    BMHelper.EnsureRepository(connection);

					string operationType = operationTypeID > 0
												? BMHelper.GetOperTypeName(connection, operationTypeID)
												: null;

					// Key names and values pair up by index, in the order the client sent them.
					CompoundKey key = BMHelper.BuildCompoundKey(objectType, keyNames, keyValues);
					connection.Server.DeleteObject(connection.SessionID, operationType, objectType, key);
				}
			}
			catch (SoapException ex)
			{
				// Exceptions that are already SOAP faults are logged only as warnings, and
				// everything else as errors. Both kinds are rethrown.
				log.WarnFormat("DeleteObjectByKey. Известная ошибка при удалении объекта: {0}", ex);
				throw;
			}
			catch (Exception ex)
			{
				log.ErrorFormat("DeleteObjectByKey. Ошибка удаления объекта ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
			// true is the only value returned. A failed delete always reaches the client as a
			// fault.
			return true;
		}

		/// <summary>
		/// Удалить объект.
		/// </summary>
		/// <param name="operationTypeID">Идентификатор типа операции, которая привела к изменениям в карточке документа.</param>
		/// <param name="objectType">Тип удаляемого объекта.</param>
		/// <param name="objectID">Идентификатор удаляемого объекта.</param>
		/// <returns>Признак удаления.</returns>
		[WebMethod(true, Description = "Удалить объект.")]
		public bool DeleteObject(int operationTypeID, string objectType, int objectID)
		{
			log.InfoFormat("DeleteObject. operationTypeID={0}, objectType={1}, objectID={2}", 
                operationTypeID, objectType, objectID);

			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					string operationType = operationTypeID > 0
												? BMHelper.GetOperTypeName(connection, operationTypeID)
												: null;

					connection.Server.DeleteObject(connection.SessionID, operationType, objectType, objectID);
				}
			}
			catch (Exception ex)
			{
                log.ErrorFormat("DeleteObject. Ошибка удаления объекта ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
			return true;
		}

		/// <summary>
		/// Удалить файл.
		/// </summary>
		/// <param name="fileID">Идентификатор файла.</param>
		/// <param name="documentID">Идентификатор документа, к которому прикреплен файл.</param>
		/// <returns>Признак удаления.</returns>
		[WebMethod(true, Description = "Удалить файл.")]
		public bool DeleteFile(int fileID, int documentID)
		{
			log.InfoFormat("DeleteFile. fileID={0}, documentID={1}", fileID, documentID);

			// result is set only after the server call succeeds, and the catch rethrows, so false
			// is never returned.
			bool result = false;
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					connection.Server.DeleteFile(connection.SessionID, fileID, documentID);
				}
				result = true;
			}
			catch (Exception ex)
			{
                log.ErrorFormat("DeleteFile. Ошибка удаления файла ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
			return result;
		}
		/// <summary>
		/// Удалить версию файла.
		/// </summary>
		/// <param name="versionID">Идентификатор версии.</param>
		/// <param name="documentID">Идентификатор документа, к которому прикреплен файл.</param>
		/// <returns>Признак удаления.</returns>
		[WebMethod(true, Description = "Удалить версию файла.")]
        public bool DeleteVersion(int versionID, int documentID)
        {
            log.InfoFormat("DeleteVersion. versionID={0}, documentID={1}", versionID, documentID);

            // Same pattern as DeleteFile: false is never returned.
            bool result = false;
            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    connection.Server.DeleteVersion(connection.SessionID, versionID, documentID);
                }
                result = true;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("DeleteFile. Ошибка удаления версии файла: {0}", ex);
                throw;
            }
            return result;
        }

		/// <summary>
		/// Удалить объект логически.
		/// </summary>
		/// <param name="objectID">Идентификатор объекта.</param>
		/// <param name="objectType">Тип объекта.</param>
		/// <param name="operationTypeID">Идентификатор типа операции, которая привела к изменениям в карточке документа.</param>
		[WebMethod(true, Description = "Удалить объект логически.")]
		public void DeleteObjectLogical(long objectID, string objectType, int operationTypeID)
		{
			log.InfoFormat("DeleteObjectLogical. objectID={0}, objectType=[{1}], operationTypeID={2}", objectID, objectType, operationTypeID);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					var operType = operationTypeID > 0
									   ? BMHelper.GetOperTypeName(connection, operationTypeID)
									   : null;
					connection.Server.DeleteObjectLogical(connection.SessionID, operType, objectType, objectID);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("DeleteObjectLogical. Ошибка логического удаления объекта: {0}", ex);
				throw;
			}
		}

		/// <summary>
		/// Восстановить логически удаленный документ.
		/// </summary>
		/// <param name="documentID">Идентификатор документа.</param>
		/// <returns>Признак удаления.</returns>
		[WebMethod(true, Description = "Восстановить логически удаленный документ.")]
		public bool UndeleteDocument(long documentID)
		{
			log.InfoFormat("UndeleteDocument. documentID={0}", documentID);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return connection.Server.UndeleteDocument(connection.SessionID, documentID);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("UndeleteDocument. Ошибка восстановления логически удаленного документа: {0}", ex);
				throw;
			}
		}

		/// <summary>
		/// Обновить объект.
		/// </summary>
		/// <param name="operationTypeID">Идентификатор типа операции, которая привела к изменениям в карточке документа.</param>
		/// <param name="objectID">Идентификатор объекта, который нужно обновить.</param>
		/// <param name="memberNames">Массив имен атрибутов для объекта, которые необходимо задать.</param>
		/// <param name="memberValues">Массив значений атрибутов для объекта, которые необходимо задать.</param>
		[WebMethod(true, Description = "Обновить объект.")]
		public void UpdateObject(int operationTypeID, int objectID, string[] memberNames, string[] memberValues)
		{
			log.InfoFormat("UpdateObject. operationTypeID={0}, objectID={1}, memberNames={2}, memberValues={3}",
				operationTypeID, objectID, memberNames.GetText(), memberValues.GetText());

			BMHelper.ValidateKeyValues("UpdateObject", memberNames, memberValues);

			try
			{
				// Values are passed as sent, without the CRLF conversion used by UpdateDocument.
				var propertyValues = new Dictionary<string, object>(memberNames.Length);
				int i = 0;
				for (; i < memberNames.Length; i++)
				{
					propertyValues.Add(memberNames[i], memberValues[i]);
				}

				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					string operationType = operationTypeID > 0
											   ? BMHelper.GetOperTypeName(connection, operationTypeID)
											   : null;

					connection.Server.UpdateObject(connection.SessionID, operationType, objectID, VersionOption.None, propertyValues);
				}
			}
			catch (Exception ex)
			{
                log.ErrorFormat("UpdateObject. Ошибка обновления объекта ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Обновить объект.
		/// </summary>
		/// <param name="operationTypeID">Идентификатор типа операции, которая привела к изменениям в карточке документа.</param>
		/// <param name="objectType">Тип обновляемого объекта.</param>
		/// <param name="memberNames">Массив имен атрибутов для объекта, которые необходимо задать.</param>
		/// <param name="memberValues">Массив значений атрибутов для объекта, которые необходимо задать.</param>
		[WebMethod(true, Description = "Обновить объект.")]
		public void UpdateObjectWithType(int operationTypeID, string objectType, string[] memberNames, string[] memberValues)
		{
			log.InfoFormat("UpdateObjectWithType. operationTypeID={0}, objectType=`{1}`, memberNames={2}, memberValues={3}",
				operationTypeID, objectType, memberNames.GetText(), memberValues.GetText());

			BMHelper.ValidateKeyValues("UpdateObjectWithType", memberNames, memberValues);

			try
			{
				var propertyValues = new Dictionary<string, object>(memberNames.Length);
				int i = 0;
				for (; i < memberNames.Length; i++)
				{
					propertyValues.Add(memberNames[i], memberValues[i]);
				}

				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					string operationType = operationTypeID > 0
											   ? BMHelper.GetOperTypeName(connection, operationTypeID)
											   : null;

					// No object ID is passed here. The server receives only the type and the
					// attribute values.
					connection.Server.UpdateObjectWithType(connection.SessionID, operationType, objectType, VersionOption.None, propertyValues);
				}
			}
			catch (Exception ex)
			{
                log.ErrorFormat("UpdateObjectWithType. Ошибка обновления объекта ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}
		#endregion

		#region Сценарии "Папки" и "Папки на документ"

		/// <summary>
		/// Получить список папок.
		/// </summary>
		/// <returns>Набор папок в формате XML.</returns>
		[WebMethod(true, Description = "Получить список папок.")]
		public string GetFoldersList()
		{
			log.InfoFormat("GetFoldersList.");
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetFoldersListImpl(connection, new BMHelper.XmlObjectFormatter(), "GetFoldersList");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetFoldersList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Создать ярлык документа.
		/// </summary>
		/// <param name="folderID">Идентификатор папки.</param>
		/// <param name="docID">Идентификатор документа, ссылку на который нужно добавить в папку.</param>
		/// <returns>Идентификатор документа в папке.</returns>
		[WebMethod(true, Description = "Создать ярлык документа.")]
		public string CreateDocumentShortcut(int folderID, int docID)
		{
			log.InfoFormat("CreateDocumentShortcut. folderID={0}, docID={1}", folderID, docID);

			try
			{
				// формирование результата
				string result;
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					connection.Server.CreateDocumentShortcut(connection.SessionID, folderID, docID);
					// The returned key is built locally from the folder and document IDs, not read
					// back from the server. It is therefore the same string for every call with
					// that pair.
					result = new CompoundKey(folderID, docID).ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				log.ErrorFormat("CreateDocumentShortcut. Ошибка создания ярлыка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получение списка документов для папки.
		/// </summary>
		/// <param name="folderID">Идентификатор папки.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Набор документов.</returns>
		[WebMethod(true, Description = "Получение списка документов для папки.")]
		public string GetFolderDocumentsList(int folderID, int startPosition, int itemCount,
											 GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetFolderDocumentsList. folderID={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}",
				folderID, startPosition, itemCount, groupAttributes, members.GetText(), constraint);

			try
			{
				// формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
                    return BMHelper.GetFolderDocumentsListImpl(connection, folderID, startPosition, itemCount, groupAttributes,
                                                         members, constraint, new BMHelper.XmlObjectFormatter(), "GetFolderDocumentsList");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetFolderDocumentsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получение списка документов для папки.
		/// </summary>
		/// <param name="folderID">Идентификатор папки.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Набор документов.</returns>
		[WebMethod(true, Description = "Получение списка документов для папки.")]
		public ObjectData[] GetFolderDocumentsListObj(int folderID, int startPosition, int itemCount,
											 GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetFolderDocumentsListObj. folderID={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}",
				folderID, startPosition, itemCount, groupAttributes, members.GetText(), constraint);

			try
			{
				// формирование результата
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
                    return BMHelper.GetFolderDocumentsListImpl(connection, folderID, startPosition, itemCount, groupAttributes,
                                                         members, constraint, new BMHelper.ObjectDataFormatter(), "GetFolderDocumentsListObj");
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetFolderDocumentsListObj. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

        /// <summary>
        /// Получение списка документов для папки.
        /// </summary>
        /// <param name="folderID">Идентификатор папки.</param>
        /// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
        /// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
        /// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
        /// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
        /// <param name="constraint">Ограничение для выборки объектов.</param>
        /// <returns>Набор документов.</returns>
        [WebMethod(true, Description = "Получение списка документов для папки.")]
        public ObjectDataRS[] GetFolderDocumentsListObjRS(int folderID, int startPosition, int itemCount,
                                             GroupAttributes groupAttributes, string[] members, string constraint)
        {
            log.InfoFormat("GetFolderDocumentsListObjRS. folderID={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}",
                folderID, startPosition, itemCount, groupAttributes, members.GetText(), constraint);

            try
            {
                // формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetFolderDocumentsListImpl(connection, folderID, startPosition, itemCount, groupAttributes,
                                                         members, constraint, new BMHelper.ObjectDataRSFormatter(), "GetFolderDocumentsListObjRS");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFolderDocumentsListObjRS. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
		#endregion

		#region Документы -  Создание документа

		/// <summary>
		/// Создать связку документов.
		/// </summary>
		/// <param name="parentID">Идентификатор родительского документа.</param>
		/// <param name="childID">Идентификатор дочернего документа.</param>
		/// <param name="sheafTypeID">Идентификатор типа связки.</param>
		/// <param name="comment">Комментарий.</param>
		/// <returns>Идентификатор созданной связки документов.</returns>
		[WebMethod(true, Description = "Создать связку документов.")]
        public long CreateDocumentSheaf(long parentID, long childID, long sheafTypeID, string comment)
        {
            log.InfoFormat("CreateDocumentSheaf. parentID={0}, childID={1}, sheafTypeID={2}, comment={3}", parentID, childID, sheafTypeID, comment);
            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    // parentID is sent twice, once as the parent argument of CreateObject and once
                    // as the ParentID property.
                    var propertyValues = new Dictionary<string, object>(4)
				    {
				        { "SheafTypeID", sheafTypeID },
				        { "Comments", comment },
				        { "ParentID", parentID },
				        { "ChildID", childID }
				    };

                    // The fixed operation type is NEWSHEAF and the object type is DOCUMENTSHEAF.
                    // DeleteDocumentSheaf uses DELSHEAF with the same object type.
                    return connection.Server.CreateObject(connection.SessionID, "NEWSHEAF", "DOCUMENTSHEAF", parentID, propertyValues);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CreateDocumentSheaf. Ошибка создания связки документов: {0}", ex);
                throw;
            }
        }

		/// <summary>
		/// Удалить связку документов.
		/// </summary>
		/// <param name="ID">Идентификатор связки.</param>
		[WebMethod(true, Description = "Удалить связку документов.")]
		public void DeleteDocumentSheaf(int ID)
        {
            log.InfoFormat("DeleteDocumentSheaf. ID={0}", ID);

            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
				    connection.Server.DeleteObject(connection.SessionID, "DELSHEAF", "DOCUMENTSHEAF", ID);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("DeleteDocumentSheaf. Ошибка удаления связки документов ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		#endregion

		#region Документы - Отправка документа

		/// <summary>
		/// Получить лист согласования.
		/// </summary>
		/// <param name="documentID">Идентификатор документа.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Лист согласования.</returns>
		[WebMethod(true, Description = "Получить лист согласования.")]
		public string GetDocumentOperationsList(int documentID, int startPosition, int itemCount, string constraint)
        {
            log.InfoFormat("GetDocumentOperationsList. startPosition={0}, itemCount={1}, constraint={2},", startPosition, itemCount, constraint);

            // Only the XML variant adjusts paging. The Obj and ObjRS variants pass startPosition
            // and itemCount to the helper as received.
            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetDocumentOperationsListImpl(connection, documentID, startPosition, itemCount, constraint, new BMHelper.XmlObjectFormatter(), "GetDocumentOperationsList");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetDocumentOperationsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		/// <summary>
		/// Получить лист согласования.
		/// </summary>
		/// <param name="documentID">Идентификатор документа.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Лист согласования.</returns>
		[WebMethod(true, Description = "Получить лист согласования.")]
        public ObjectData[] GetDocumentOperationsListObj(int documentID, int startPosition, int itemCount, string constraint)
        {
            log.InfoFormat("GetDocumentOperationsListObj. startPosition={0}, itemCount={1}, constraint={2},", startPosition, itemCount, constraint);

            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetDocumentOperationsListImpl(connection, documentID, startPosition, itemCount, constraint, new BMHelper.ObjectDataFormatter(), "GetDocumentOperationsListObj");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetDocumentOperationsListObj. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Получить лист согласования.
        /// </summary>
        /// <param name="documentID">Идентификатор документа.</param>
        /// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
        /// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
        /// <param name="constraint">Ограничение для выборки объектов.</param>
        /// <returns>Лист согласования.</returns>
        [WebMethod(true, Description = "Получить лист согласования.")]
        public ObjectDataRS[] GetDocumentOperationsListObjRS(int documentID, int startPosition, int itemCount, string constraint)
        {
            log.InfoFormat("GetDocumentOperationsListObjRS. startPosition={0}, itemCount={1}, constraint={2},", startPosition, itemCount, constraint);

            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetDocumentOperationsListImpl(connection, documentID, startPosition, itemCount, constraint, new BMHelper.ObjectDataRSFormatter(), "GetDocumentOperationsListObjRS");
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetDocumentOperationsListObjRS. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
		#endregion

		#region Файлы - Редактирование тела

		/// <summary>
		/// Перезагрузить файл.
		/// </summary>
		/// <param name="fileID">Идентификатор файла.</param>
		/// <param name="versionID">Идентификатор версии.</param>
		/// <param name="content">Файл в формате base64.</param>
		/// <returns>Идентификатор файлового содержимого.</returns>
		[WebMethod(true, Description = "Перезагрузить файл.")]
        public int ReloadVersion(int fileID, int versionID, byte[] content)
        {
            log.InfoFormat("ReloadVersion. fileID={0}, versionID={1}, content={2},", fileID, versionID, content.GetText());
            try
            {
	            long result;
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// A null body becomes an empty stream, so the server always receives a stream.
					var ms = new MemoryStream(content ?? new byte[0]);
					result = connection.Server.ReloadFileVersion(connection.SessionID, (long)fileID, versionID, ms);
				}
	            return (int)result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ReloadVersion. Ошибка перезагрузки файла ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		#endregion

		#region Файлы - Просмотр цепочки

		/// <summary>
		/// Проверить подпись файла.
		/// </summary>
		/// <param name="FileID">Идентификатор версии, для которой необходимо проверить подпись, или идентификатор файла, для которого необходимо проверить подпись - если файл не содержит версий.</param>
		/// <param name="OperID">Идентификатор операции.</param>
		/// <param name="UserID">Идентификатор пользователя.</param>
		/// <returns>Идентификатор подписи.</returns>
		[WebMethod(true, Description = "Проверить подпись файла.")]
        public int CheckFileSign(int FileID, int OperID, int UserID)
        {
            log.InfoFormat("CheckFileSign. FileID={0}, OperID={1}, UserID={2},", FileID, OperID, UserID);
            try
            {
                int result;
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    result = connection.Server.CheckFileSign(connection.SessionID, FileID, OperID, UserID);
                }
                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CheckFileSign. Ошибка проверки подписи файла ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		#endregion

		#region Документы - Подписание-ознакомление

        /// <summary>
        /// Сохранить ЭЦП операции над документом.
        /// </summary>
        /// <param name="operationTypeID">Идентификатор типа операции.</param>
        /// <param name="objectID">Идентификатор документа.</param>
        /// <param name="operationESign">Подпись операции, закодированная в Base64.</param>
        /// <param name="filesIDs">Массив идентификаторов файлов, для которых ставится подпись.</param>
        /// <param name="filesSigns">Массив подписей, закодированных в Base64.</param>
        /// <returns>Результат выполнения операции.</returns>
        [WebMethod(true, Description = "Сохранить ЭЦП операции над документом.")]
        public string SaveDocumentSign(int operationTypeID, int objectID, string operationESign, int[] filesIDs, string[] filesSigns)
        {
            log.InfoFormat("SaveDocumentSign. operationTypeID={0}, objectID={1}, operationESign={2}, filesIDs={3}, filesSigns={4}",
                operationTypeID, objectID, operationESign, filesIDs.GetText(), filesSigns.GetText());

            // These checks run before the try and before a connection is taken, so no connection
            // is opened when they fail.
            if (filesIDs == null)
            {
                throw new InvalidArgumentFault(log, "SaveDocumentSign. fileIDs не задан");
            }
            if (filesSigns == null)
            {
                throw new InvalidArgumentFault(log, "SaveDocumentSign. filesSigns не задан");
            }
            // File IDs and signatures pair up by index, so the two arrays must be the same length.
            if(filesIDs.Length != filesSigns.Length)
            {
                throw new InvalidArgumentFault(log, "SaveDocumentSign. Не совпадает количество идентификаторов файлов и количество подписей");
            }
            try
            {
                // формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    Dictionary<long, byte[]> filesESigns = new Dictionary<long, byte[]>( );
                    for (int i = 0; i < filesIDs.Length; i++)
                    {
                        // Each file signature is decoded from Base64 here. A malformed string
                        // makes Convert throw FormatException, and a repeated file ID makes Add
                        // throw. In both cases nothing is saved.
                        filesESigns.Add((long)filesIDs[i], Convert.FromBase64String(filesSigns[i]));
                    }
                
                	// An operationTypeID of zero or less sends a null operation type, as in the
                	// other methods.
                	string operationType = operationTypeID > 0
											   ? BMHelper.GetOperTypeName(connection, operationTypeID)
											   : null;

                    // operationESign is decoded only now, after the file signatures, and must also
                    // be valid Base64. A null value makes Convert throw ArgumentNullException.
                    connection.Server.SaveDocumentSign(connection.SessionID, operationType, objectID,
                        Convert.FromBase64String(operationESign), filesESigns, false, null, null);
                }
                // Success is reported as a fixed string. Every failure reaches the client as a
                // SOAP fault instead.
                return "Success";
            }
            catch(Exception ex)
            {
                log.ErrorFormat("SaveDocumentSign. Ошибка сохранения ЭЦП ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
	    /// <summary>
	    /// Сохранить операцию над документом без подписи.
	    /// </summary>
	    /// <param name="operationTypeID">Идентификатор типа операции.</param>
	    /// <param name="objectID">Идентификатор документа.</param>
	    /// <param name="rejected">Признак отклонения операции.</param>
	    /// <param name="message">Сообщение.</param>
	    /// <returns>Результат выполнения операции.</returns>
	    [WebMethod(true, Description = "Сохранить операцию над документом без подписи.")]
	    public string SaveDocumentOperation(int operationTypeID, int objectID, bool rejected, string message)
	    {
		    log.InfoFormat("SaveDocumentOperation. operationTypeID={0}, objectID={1}, rejected={2}", operationTypeID, objectID, rejected);
		    // формирование результата
		    try
		    {
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					string operationType = operationTypeID > 0
											   ? BMHelper.GetOperTypeName(connection, operationTypeID)
											   : null;
					// The status code sent depends only on rejected. The message goes to the
					// server but is not written to the log line above.
					long res = connection.Server.SaveOperToLog(connection.SessionID, null,
					                                           rejected ? 3 : 2,
					                                           operationType, objectID,
					                                           null, message);
		            // A zero result from SaveOperToLog is reported as the string "Failed" rather
		            // than as a fault.
		            return res == 0 ? "Failed" : "Success";
		        }
		    }
		    catch (Exception ex)
		    {
			    log.ErrorFormat("SaveDocumentOperation. Ошибка сохранения ЭЦП ({0}): {1}", PortalUtils.BuildVersion, ex);
			    throw;
		    }
	    }

        /// <summary>
        /// Сохранить ЭЦП операции над файлам.
        /// </summary>
        /// <param name="operationTypeID">Идентификатор типа операции.</param>
        /// <param name="operationESign">Подпись операции, закодированная в Base64.</param>
        /// <param name="fileID">Идентификатор файла.</param>
        /// <param name="fileSign">Подпись, закодированная в Base64.</param>
        /// <returns>Результат выполнения операции.</returns>
        [WebMethod(true, Description = "Сохранить ЭЦП операции над файлам.")]
        public string SaveFileVersionSign(int operationTypeID, byte[] operationESign, int fileID, byte[] fileSign)
        {
            log.InfoFormat("SaveFileVersionSign. operationTypeID={0}, operationESign={1}, fileID={2}, fileSign={3}",
                operationTypeID, operationESign.GetText(), fileID, fileSign.GetText());

            // Both signatures arrive as byte arrays that the SOAP layer has already decoded from
            // base64Binary. SaveDocumentSign, by contrast, takes strings and decodes them itself.
            if (operationESign == null)
            {
                throw new InvalidArgumentFault(log, "SaveFileVersionSign. operationESign не задана");
            }
            if (fileSign == null)
            {
                throw new InvalidArgumentFault(log, "SaveFileVersionSign. fileSign не задан");
            }
            try
            {
                // формирование результата
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    // The operation type name is always resolved here, including for IDs of zero
                    // or less, which the other methods turn into a null type.
                    connection.Server.SaveFileVersionSign(connection.SessionID, BMHelper.GetOperTypeName(connection, operationTypeID), operationESign, fileID, fileSign);
                }
                return "Success";
            }
            catch (Exception ex)
            {
                log.ErrorFormat("SaveFileVersionSign. Ошибка сохранения ЭЦП ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		#endregion

		#region Поручения - Папка входящих поручений конкретного пользователя

		/// <summary>
		/// Получить список входящих поручений в папке конкретного пользователя.
		/// </summary>
		/// <param name="folderID">Идентификатор папки.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Входящие поручения конкретного пользователя.</returns>
		[WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
		public string GetInstructionsFolderList(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetInstructionsFolderList. folderID={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}", folderID, startPosition, itemCount, groupAttributes, members.GetText(), constraint);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetInstructionsFolderListImpl(connection, folderID, startPosition, itemCount, groupAttributes, members, constraint,
                                                                  new BMHelper.XmlObjectFormatter(), "GetInstructionsFolderList", false);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetInstructionsFolderList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}
		
		/// <summary>
		/// Получить список входящих поручений в папке конкретного пользователя.
		/// </summary>
		/// <param name="folderID">Идентификатор папки.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Входящие поручения конкретного пользователя.</returns>
		[WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
		public ObjectData[] GetInstructionsFolderListObj(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetInstructionsFolderListObj. folderID={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}", folderID, startPosition, itemCount, groupAttributes, members.GetText(), constraint);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					return BMHelper.GetInstructionsFolderListImpl(connection, folderID, startPosition, itemCount, groupAttributes, members, constraint,
                                                                  new BMHelper.ObjectDataFormatter(), "GetInstructionsFolderListObj", false);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetInstructionsFolderListObj. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

        /// <summary>
        /// Получить список входящих поручений в папке конкретного пользователя.
        /// </summary>
        /// <param name="folderID">Идентификатор папки.</param>
        /// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
        /// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
        /// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
        /// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
        /// <param name="constraint">Ограничение для выборки объектов.</param>
        /// <returns>Входящие поручения конкретного пользователя.</returns>
        [WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
        public ObjectDataRS[] GetInstructionsFolderListObjRS(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
        {
            log.InfoFormat("GetInstructionsFolderListObjRS. folderID={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}", folderID, startPosition, itemCount, groupAttributes, members.GetText(), constraint);
            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetInstructionsFolderListImpl(connection, folderID, startPosition, itemCount, groupAttributes, members, constraint,
                                                                  new BMHelper.ObjectDataRSFormatter(), "GetInstructionsFolderListObjRS", false);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetInstructionsFolderListObjRS. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
		/// Получить список входящих поручений в папке конкретного пользователя.
		/// </summary>
		/// <param name="folderID">Идентификатор папки.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Число входящих поручений конкретного пользователя.</returns>
		[WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
		public int GetInstructionsFolderListCount(int folderID, string constraint)
        {
            log.InfoFormat("GetInstructionsFolderListCount. folderID={0}, constraint={1}", folderID, constraint);
            try
            {
                int result;
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
	                // The archive check costs a server call on the same connection. Its result
	                // adjusts the client's constraint before counting.
	                bool isArchive = FolderHelper.IsArchive(connection, folderID);
					constraint = Folder.AdjustConstraint(constraint, isArchive);

					result = connection.Server.GetFolderInstructionsCount(connection.SessionID, folderID, constraint);
				}
                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetInstructionsFolderListCount. Ошибка получения списка входящих поручений в папке конкретного пользователя ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		#endregion

		#region Поручения - Очередь поручений конкретного пользователя

		/// <summary>
		/// Получить список поручений конкретного пользователя по типу поручений.
		/// </summary>
		/// <param name="instructionType">Тип поручения.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
        /// <param name="disableLogging">Ключ отключения журналирования сессии</param>
		/// <returns>Поручения конкретного пользователя.</returns>
		[WebMethod(true, Description = "Получить список поручений конкретного пользователя по типу поручений.")]
		public string GetInstructionsList(InstructionType instructionType, int startPosition, int itemCount,
                                          GroupAttributes groupAttributes, string[] members, string constraint,
                                          bool disableLogging)
		{
			log.InfoFormat("GetInstructionsList. instructionType={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}, disableLogging={6}",
                instructionType, startPosition, itemCount, groupAttributes, members.GetText(), constraint, disableLogging);

		    // As with documents, only the XML variant adjusts paging. The Obj and ObjRS variants
		    // pass the values through unchanged.
		    PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
                    return BMHelper.GetInstructionsListImpl(connection, instructionType, startPosition, itemCount, groupAttributes,
                                                            members, constraint, new BMHelper.XmlObjectFormatter(), 
                                                            "GetInstructionsList", disableLogging);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetInstructionsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получить список поручений конкретного пользователя по типу поручений.
		/// </summary>
		/// <param name="instructionType">Тип поручения.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
        /// <param name="disableLogging">Ключ отключения журналирования сессии</param>
		/// <returns>Поручения конкретного пользователя.</returns>
		[WebMethod(true, Description = "Получить список поручений конкретного пользователя по типу поручений.")]
        public ObjectData[] GetInstructionsListObj(InstructionType instructionType, int startPosition, int itemCount,
                                                   GroupAttributes groupAttributes, string[] members, string constraint,
                                                   bool disableLogging)
		{
            log.InfoFormat("GetInstructionsListObj. instructionType={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}, disableLogging={6}",
                instructionType, startPosition, itemCount, groupAttributes, members.GetText(), constraint, disableLogging);

		    try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
                    return BMHelper.GetInstructionsListImpl(connection, instructionType, startPosition, itemCount, groupAttributes,
                                                            members, constraint, new BMHelper.ObjectDataFormatter(),
                                                            "GetInstructionsListObj", disableLogging);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetInstructionsListObj. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

        /// <summary>
        /// Получить список поручений конкретного пользователя по типу поручений.
        /// </summary>
        /// <param name="instructionType">Тип поручения.</param>
        /// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
        /// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
        /// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
        /// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
        /// <param name="constraint">Ограничение для выборки объектов.</param>
        /// <param name="disableLogging">Ключ отключения журналирования сессии</param>
        /// <returns>Поручения конкретного пользователя.</returns>
        [WebMethod(true, Description = "Получить список поручений конкретного пользователя по типу поручений.")]
        public ObjectDataRS[] GetInstructionsListObjRS(InstructionType instructionType, int startPosition, int itemCount,
                                                   GroupAttributes groupAttributes, string[] members, string constraint,
                                                   bool disableLogging)
        {
            log.InfoFormat("GetInstructionsListObjRS. instructionType={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}, disableLogging={6}",
                instructionType, startPosition, itemCount, groupAttributes, members.GetText(), constraint, disableLogging);

            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetInstructionsListImpl(connection, instructionType, startPosition, itemCount, groupAttributes,
                                                            members, constraint, new BMHelper.ObjectDataRSFormatter(),
                                                            "GetInstructionsListObjRS", disableLogging);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetInstructionsListObjRS. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
		/// <summary>
		/// Получить список входящих поручений в папке конкретного пользователя.
		/// </summary>
		/// <param name="instructionType">Тип поручения.</param>
		/// <param name="documentID">Идентификатор документа.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Число входящих поручений конкретного пользователя.</returns>
		[WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
		public int GetInstructionsListCount(InstructionType instructionType, long documentID, string constraint)
		{
            log.InfoFormat("GetInstructionsListCount. instructionType={0}, constraint={1}", instructionType, constraint);
			try
			{
				int result;
			    // The client enum is mapped to the server enum before a connection is taken. Here
			    // the archive flag comes from the instruction type, not from a folder.
			    ServerTypes.InstructionType serverInstructionType = BMHelper.FromInstructionType31(instructionType);
				using(IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					bool isArchive = FolderHelper.IsArchive(serverInstructionType);
					constraint = Folder.AdjustConstraint(constraint, isArchive);

					result = connection.Server.GetInstructionsCount(connection.SessionID, serverInstructionType, documentID, constraint);
				}
				return result;
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetInstructionsListCount. Ошибка получения списка входящих поручений в папке конкретного пользователя ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		/// <summary>
		/// Получить реквизиты поручения.
		/// </summary>
		/// <param name="instructionID">Идентификатор поручения.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">
		/// Массив имен атрибутов для объекта, которые необходимо вернуть.
		/// Если <b>null</b>, будут возвращены все атрибуты.
		/// </param>
		/// <param name="disableLogging">
		/// Отключать журналирование для операций с данным неизменяющим данные методом.
		/// В случае, если значение параметра будет равно "true", то отключение журналирования произойдет для всей сессии.
		/// </param>
		/// <returns>Реквизиты поручения.</returns>
		[WebMethod(true, Description = "Получить реквизиты поручения.")]
		public string GetInstruction(int instructionID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
        {
            log.InfoFormat("GetInstruction. instructionID={0}, groupAttributes={1}, members={2}, disableLogging={3}",
                instructionID, groupAttributes, members.GetText(), disableLogging.ToString());
            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetInstructionImpl(connection, instructionID, groupAttributes, members,
                                                        new BMHelper.XmlObjectFormatter(), "GetInstruction", disableLogging);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetInstruction. Ошибка получения реквизитов поручения ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

		/// <summary>
		/// Получить реквизиты поручения.
		/// </summary>
		/// <param name="instructionID">Идентификатор поручения.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">
		/// Массив имен атрибутов для объекта, которые необходимо вернуть.
		/// Если <b>null</b>, будут возвращены все атрибуты.
		/// </param>
		/// <returns>Реквизиты поручения.</returns>
		[WebMethod(true, Description = "Получить реквизиты поручения.")]
		public ObjectData[] GetInstructionObj(int instructionID, GroupAttributes groupAttributes, string[] members)
		{
			log.InfoFormat("GetInstructionObj. instructionID={0}, groupAttributes={1}, members={2}", 
                instructionID, groupAttributes, members.GetText());
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// disableLogging is always true for the Obj and ObjRS variants. Only
					// GetInstruction lets the client choose.
					return BMHelper.GetInstructionImpl(connection, instructionID, groupAttributes, members,
                                                        new BMHelper.ObjectDataFormatter(), "GetInstructionObj", true);
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetInstructionObj. Ошибка получения реквизитов поручения ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

        /// <summary>
        /// Получить реквизиты поручения.
        /// </summary>
        /// <param name="instructionID">Идентификатор поручения.</param>
        /// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
        /// <param name="members">
        /// Массив имен атрибутов для объекта, которые необходимо вернуть.
        /// Если <b>null</b>, будут возвращены все атрибуты.
        /// </param>
        /// <returns>Реквизиты поручения.</returns>
        [WebMethod(true, Description = "Получить реквизиты поручения.")]
        public ObjectDataRS[] GetInstructionObjRS(int instructionID, GroupAttributes groupAttributes, string[] members)
        {
            log.InfoFormat("GetInstructionObjRS. instructionID={0}, groupAttributes={1}, members={2}",
                instructionID, groupAttributes, members.GetText());
            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.GetInstructionImpl(connection, instructionID, groupAttributes, members,
                                                        new BMHelper.ObjectDataRSFormatter(), "GetInstructionObjRS", true);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetInstructionObjRS. Ошибка получения реквизитов поручения ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
		#endregion

		#region Полнотекстовый поиск
		
		/// <summary>
		/// Получение списка документов при полнотекстовом поиске.
		/// </summary>
		/// <param name="text">FTS-текст для поиска.</param>
		/// <param name="startPosition">Позиция, с которой начинается выборка. Нумерация позиций начинается с нуля.</param>
		/// <param name="itemCount">Количество объектов, которые нужно вернуть. Если <b>-1</b>, будут возвращены все объекты.</param>
		/// <param name="groupAttributes">Группа атрибутов, которые нужно вернуть.</param>
		/// <param name="members">Массив имен атрибутов для объекта, которые необходимо вернуть. Если <b>null</b>, будут возвращены все атрибуты.</param>
		/// <param name="constraint">Ограничение для выборки объектов.</param>
		/// <returns>Набор документов.</returns>
		[WebMethod(true, Description = "Получение списка документов при полнотекстовом поиске.")]
		public string GetDocumentsFullTextSearch(string text, int startPosition, int itemCount,
												 GroupAttributes groupAttributes, string[] members, string constraint)
		{
			log.InfoFormat("GetDocmentsFullTextSearch. text={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}",
				text, startPosition, itemCount, groupAttributes, members.GetText(), constraint);

            // Paging is adjusted before the text check. A null or empty search text is refused
            // before any connection is taken.
            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            if (String.IsNullOrEmpty(text))
			{
				throw new InvalidArgumentFault(log, "Обязательно введите текст поиска!");
			}

			try
			{
				DataSet tables;
				ServerTypes.GroupAttributes serverAttributes = BMHelper.FromGroupAttributes31(groupAttributes);

				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					tables = connection.Server.GetDocumentsFullTextSearchData(connection.SessionID, text,
						startPosition, itemCount, serverAttributes, members, constraint);

					// The data set is preprocessed while the connection is still open.
					// Serialization to a string happens after the connection is released.
					BMHelper.PreprocessDataSet(tables, "DOCUMENT");
				}
				return DataSerializer.AsString(tables);
			}
			catch (Exception ex)
			{
				log.ErrorFormat("GetDocmentsFullTextSearch. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		#endregion

		#region Методы, в которых упразднено использование параметра SessionID

		/// <summary>
		/// Выставляет флаг «прочитан/непрочитан» для объекта.
		/// </summary>
		/// <param name="objectId">Ид объекта, которому устанваливается новый read-флаг.</param>
		/// <param name="read">
		/// Если <code>true</code> то для объекта будет установлен флаг
		/// «прочитан», иначе - «непрочитан».
		/// </param>
		[WebMethod(true, Description = "Выставляет флаг «прочитан/непрочитан» для объекта.")]
		public void SetReadFlag(int objectId, bool read)
		{
			log.InfoFormat("SetReadFlag. objectId={0}, read={1}", objectId, read);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// Existence is checked first, so an unknown ID gets ObjectNotFoundFault
					// instead of whatever AddViewer or RemoveViewer would report.
					if(!BMHelper.Exist(connection, objectId))
					{
						throw new ObjectNotFoundFault("Объект с идентификатором {0} не существует в БД", objectId);
					}

					// true adds the current session as a viewer of the object, and false removes
					// it.
					if (read)
					{
						connection.Server.AddViewer(connection.SessionID, objectId);
					}
					else
					{
						connection.Server.RemoveViewer(connection.SessionID, objectId);
					}
				}
			}
			catch (Exception ex)
			{
                log.ErrorFormat("SetReadFlag. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
				throw;
			}
		}

		#endregion

		#region Методы которые можно вызывать без отрытия сессии

		/// <summary>
		/// Возвращает текущую версию сервиса
		/// </summary>
		/// <returns>Версия сервиса.</returns>
		[WebMethod(Description = "Возвращает текущую версию сервиса")]
		public string GetServiceVersion()
		{
			// The only web method here without session state enabled. It works before any session
			// is opened and makes no server call.
			log.InfoFormat("GetServiceVersion.");
			return PortalUtils.BuildVersion;
		}
		#endregion

		#region Методы, введенные после 2.4.86

		/// <summary>
		/// Лочит файлы для версий и возвращает актуальные файлы
		/// </summary>
		/// <param name="versions">Версии</param>
		/// <returns>Файлы</returns>
		[WebMethod(true, Description = "Лочит файлы для версий и возвращает актуальные файлы")]
		public int[] LockFilesForVersions(int[] versions)
		{
			log.InfoFormat("LockFilesForVersions. versions={0}", versions.GetText());

			try
			{
				// формирование результата
				long[] versionLongs = new long[versions.Length];
				// Each int is widened to long for the server call, keeping the input order.
				int i = 0;
				foreach(var ver in versions)
				{
					versionLongs[i] = ver;
					i++;
				}
				long[] results;
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					results = connection.Server.LockFilesForVersions(connection.SessionID, versionLongs, false);

				}
				// Output pairs with input by index, so a different count is refused rather than
				// returned.
				if(results.Length != versions.Length)
				{
					throw new InvalidOperationFault("Полученное число файлов не совпадает с числом версий");
				}
				var result = new int[results.Length];
				i = 0;
				foreach(var id in results)
				{
					// The cast is checked, so a file ID outside the int range throws
					// OverflowException, which is logged and rethrown.
					result[i] = checked((int)id);
					i++;
				}
				// The input-to-output mapping is logged only after every ID has passed the range
				// check.
				log.InfoFormat("LockFilesForVersions. input={0}, output={1}", versions.GetText(), result.GetText());
				return result;
			}
			catch (Exception ex)
			{
				log.Error("LockFilesForVersions", ex);
				throw;
			}
		}
		/// <summary>
		/// Блокировка объекта
		/// </summary>
		/// <param name="objectID">Объект</param>
		/// <returns>Результат блокировки</returns>
		[WebMethod(true, Description = "Блокировка объекта")]
		public bool LockObject(int objectID)
		{
			log.InfoFormat("LockObject. id={0}", objectID);
			try
			{
				bool result;
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					result = connection.Server.LockObject(connection.SessionID, objectID);
				}
				// A false result becomes a fault, so LockObject either returns true or throws.
				// UnlockObject follows the same rule.
				if(!result)
				{
					throw new InvalidOperationFault("Не удалось заблокировать объект, id={0}", objectID);
				}
				return result;
			}
			catch (SoapException ex)
			{
				// For SOAP faults only the message is logged, as a warning. Other exceptions are
				// logged in full.
				log.WarnFormat("LockObject: {0}", ex.Message);
				throw;
			}
			catch (Exception ex)
			{
				log.Error("LockObject", ex);
				throw;
			}
		}
		/// <summary>
		/// Разблокировка объекта
		/// </summary>
		/// <param name="objectID">Объект</param>
		/// <returns>Результат разблокировки</returns>
		[WebMethod(true, Description = "Разблокировка объекта")]
		public bool UnlockObject(int objectID)
		{
			log.InfoFormat("UnlockObject. id={0}", objectID);
			try
			{
				bool result;
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					result = connection.Server.UnlockObject(connection.SessionID, objectID);
				}
				if(!result)
				{
					throw new InvalidOperationFault("Не удалось разблокировать объект, id={0}", objectID);
				}
				return result;
			}
			catch (SoapException ex)
			{
				log.WarnFormat("UnlockObject: {0}", ex.Message);
				throw;
			}
			catch (Exception ex)
			{
				log.Error("UnlockObject", ex);
				throw;
			}
		}
        /// <summary>
        /// Вызвать метод сущности. Представить данные в виде таблицы.
        /// </summary>
        /// <param name="entity">Имя сущности</param>
        /// <param name="method">Имя метода</param>
        /// <param name="parameters">Параметры</param>
        /// <returns>Таблица данных</returns>
        [WebMethod(true, Description = "Вызвать метод сущности. Представить данные в виде таблицы.")]
        public CallResult CallMethod(string entity, string method, NameValue[] parameters)
        {
            log.InfoFormat("CallMethod. entity=[{0}], method=[{1}], params=[{2}]", entity, method,
                           BMHelper.ParametersToText(parameters));
            
            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    // Both CallMethod variants share one Impl. The formatter chooses between table
                    // output and record-set output.
                    return BMHelper.CallMethodImpl<CallResult>(connection, entity, method, parameters,
                                                               new BMHelper.CallResultFormatter());
                }
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при вызове процедуры сущности.", ex);
                throw;
            }
        }
        /// <summary>
        /// Вызвать метод сущности. Представить данные в виде набора записей.
        /// </summary>
        /// <param name="entity">Имя сущности</param>
        /// <param name="method">Имя метода</param>
        /// <param name="parameters">Параметры</param>
        /// <returns>Набор записей</returns>
        [WebMethod(true, Description = "Вызвать метод сущности. Представить данные в виде набора записей.")]
        public CallResultRS CallMethodRS(string entity, string method, NameValue[] parameters)
        {
            log.InfoFormat("CallMethodRS. entity=[{0}], method=[{1}], params=[{2}]", entity, method,
                           BMHelper.ParametersToText(parameters));

            try
            {
                using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
                {
                    return BMHelper.CallMethodImpl<CallResultRS>(connection, entity, method, parameters,
                                                               new BMHelper.CallResultRSFormatter());
                }
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при вызове процедуры сущности.", ex);
                throw;
            }
        }
		#endregion

		#region Методы обработки объекта CDocOperation
		/// <summary>
		/// Создать операцию по документу.
		/// </summary>
		/// <param name="docId">Идентификатор документа.</param>
		/// <param name="operTypeId">Идентификатор типа операции.</param>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <returns>Идентификатор созданной операции.</returns>
		[WebMethod(true, Description = "Создать операцию по документу.")]
		public long CreateDocumentOperation(long docId, long operTypeId, long userId)
		{
			log.InfoFormat("{0}. docId={1}, operTypeId={2}, userId={3}", "CreateDocumentOperation", docId, operTypeId, userId);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// The type name is resolved first, so an unknown operTypeId fails before
					// rights or duplicates are checked.
					string operTypeName = BMHelper.GetOperTypeName(connection, (int)operTypeId);

					// Adding an operation requires the UPDATE right on the document within its
					// journal.
					if(!IsDocumentUpdatable(connection, docId))
					{
						throw new DocAccessDeniedFault(log, MsgExDocAccessDenied);

					}

					// At most one operation per document, type and user is created this way. A
					// second request for the same triple is refused with the already-exists fault.
					if (GetDocumentOperationInfo(connection, docId, operTypeId, userId, false) != null)
					{
						throw new OperationDeniedFault(log, MsgExDocOperAlreadyExists);
					}

					// Only the document, the type name and the user come from the caller. Every
					// other argument is the same fixed value for each operation created here.
					return connection.Server.NewDocumentOperation(
						connection.SessionID, -1, docId, -1, operTypeName, -1, 1,
						null, null, -1, -1, null, userId);
				}
			}
			catch (Exception ex)
			{
				log.Error("CreateDocumentOperation", ex);
				throw;
			}
		}

		/// <summary>
		/// Удалить операцию по документу.
		/// </summary>
		/// <param name="docId">Идентификатор документа.</param>
		/// <param name="operTypeId">Идентификатор типа операции.</param>
		/// <param name="userId">Идентификатор пользователя.</param>
		[WebMethod(true, Description = "Удалить операцию по документу.")]
		public void DeleteDocumentOperation(long docId, long operTypeId, long userId)
		{
			log.InfoFormat("{0}. docId={1}, operTypeId={2}, userId={3}", "DeleteDocumentOperation", docId, operTypeId, userId);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// Existence is tested before rights. Deleting an operation that does not exist
					// returns without error, even for a caller without rights, so repeating the
					// call gives the same result.
					var docOper = GetDocumentOperationInfo(connection, docId, operTypeId, userId, false);
					if (docOper == null)
					{
						return;
					}

					if (!IsDocumentUpdatable(connection, docId))
					{
						throw new DocAccessDeniedFault(log, MsgExDocAccessDenied);
					}

					// Only an operation still Executing can be deleted. Any other state is
					// refused with InvalidOperationFault.
					if (docOper.State != DocOperationState.Executing)
					{
						throw new InvalidOperationFault("Невозможно удалить операцию по документу не в состоянии \"На выполнении\".");
					}

					// Deleted by its OperationID with a null operation type, the same value the
					// other delete methods send when no operation type is given.
					connection.Server.DeleteObject(connection.SessionID, null, "DOCOPERATION", docOper.OperationID);
				}
			}
			catch (Exception ex)
			{
				log.Error("DeleteDocumentOperation", ex);
				throw;
			}
		}

		/// <summary>
		/// Проставить отметку на операцию по документу.
		/// </summary>
		/// <param name="docId">Идентификатор документа.</param>
		/// <param name="operTypeId">Идентификатор типа операции.</param>
		/// <param name="userId">Идентификатор пользователя.</param>
		[WebMethod(true, Description = "Проставить отметку на операцию по документу.")]
		public void MarkDocumentOperation(long docId, long operTypeId, long userId)
		{
			log.InfoFormat("{0}. docId={1}, operTypeId={2}, userId={3}", "MarkDocumentOperation", docId, operTypeId, userId);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// Here rights come before existence. A caller without rights gets the access
					// fault whether or not the operation exists.
					if (!IsDocumentUpdatable(connection, docId))
					{
						throw new DocAccessDeniedFault(log, MsgExDocAccessDenied);
					}

					var docOper = GetDocumentOperationInfo(connection, docId, operTypeId, userId, false);
					if (docOper == null)
					{
						throw new OperationDeniedFault(log, MsgExDocOperNotFound);
					}

					// Only Signed is refused. Any other state, including a row already marked,
					// is overwritten with State 3 and a new SignDate.
					if (docOper.State == DocOperationState.Signed)
					{
						throw new InvalidOperationFault("Невозможно проставить отметку на уже подписанную операцию.");
					}

					// SignDate is the web server's local time from DateTime.Now, not UTC, and it
					// is sent as a DateTime object.
					var attribValues = new Dictionary<string, object>
				                       	{
				                       		{"State", 3},
				                       		{"SignDate", DateTime.Now}
				                       	};
					// OperationID is narrowed to int for UpdateObject. No operation type is
					// recorded with the change.
					connection.Server.UpdateObject(
						connection.SessionID, null, (int)docOper.OperationID, VersionOption.None, attribValues);
				}
			}
			catch (Exception ex)
			{
				log.Error("MarkDocumentOperation", ex);
				throw;
			}
		}

		/// <summary>
		/// Выполнить операцию по документу.
		/// </summary>
		/// <param name="docId">Идентификатор документа.</param>
		/// <param name="operTypeId">Идентификатор типа операции.</param>
		[WebMethod(true, Description = "Выполнить операцию по документу.")]
		public void ExecuteDocumentOperation(long docId, long operTypeId)
		{
			log.InfoFormat("{0}. docId={1}, operTypeId={2}", "ExecuteDocumentOperation", docId, operTypeId);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// The operation is always looked up for the signed-in user. A caller can
					// therefore execute only an operation assigned to its own user ID.
					var userId = BMHelper.GetCurrentUserInfo(connection).UserId;
					var docOper = GetDocumentOperationInfo(connection, docId, operTypeId, userId, false);

					if (docOper == null)
					{
						throw new OperationDeniedFault(log, MsgExDocOperNotFound);
					}

					// State 2 and the current local time are written whatever state the operation
					// is in at the moment.
					var attribValues = new Dictionary<string, object>
					                   	{
					                   		{"State", 2},
											{"SignDate", DateTime.Now}
                                        };

					connection.Server.UpdateObject(
						connection.SessionID, null, (int)docOper.OperationID, VersionOption.None, attribValues);
				}
			}
			catch (Exception ex)
			{
				log.Error("ExecuteDocumentOperation", ex);
				throw;
			}
		}

		/// <summary>
		/// Получить информацию об операции по документу.
		/// </summary>
		/// <param name="docId">Идентификатор документа.</param>
		/// <param name="operTypeId">Идентификатор типа операции.</param>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <returns>Информация об операции по документу.</returns>
		[WebMethod(true, Description = "Получить информацию об операции по документу.")]
		public DocOperationInfo GetDocumentOperation(long docId, long operTypeId, long userId)
		{
			log.InfoFormat("{0}. docId={1}, operTypeId={2}, userId={3}", "GetDocumentOperation", docId, operTypeId, userId);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// withSign is true here, so the returned object also carries the signature.
					// Its Sign stays null when the operation was not signed.
					var docOper = GetDocumentOperationInfo(connection, docId, operTypeId, userId, true);

					if (docOper == null)
					{
						throw new OperationDeniedFault(log, MsgExDocOperNotFound);
					}

					return docOper;
				}
			}
			catch (Exception ex)
			{
				log.Error("GetDocumentOperation", ex);
				throw;
			}
		}

		/// <summary>
		/// Получить информацию об операциях по документу.
		/// </summary>
		/// <param name="docId">Идентификатор документа.</param>
		/// <param name="withSigns">Признак получения информации о подписях подписанных операций.</param>
		/// <returns>Информация об операциях по документу.</returns>
		[WebMethod(true, Description = "Получить информацию об операциях по документу.")]
		public DocOperationInfo[] GetDocumentOperations(long docId, bool withSigns)
		{
			log.InfoFormat("{0}. docId={1}, withSigns={2}", "GetDocumentOperations", docId, withSigns);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					var docOpers = GetDocumentOperationsInfo(connection, docId, withSigns);

					// An empty list becomes a fault, so this method never returns an empty array
					// to the client.
					if (docOpers.Length == 0)
					{
						throw new OperationDeniedFault(log, MsgExDocOpersAbsent);
					}

					return docOpers;
				}
			}
			catch (Exception ex)
			{
				log.Error("GetDocumentOperations", ex);
				throw;
			}
		}

		/// <summary>
		/// Переместить операцию на заданную позицию в списке.
		/// </summary>
		/// <param name="docId">Идентификатор документа.</param>
		/// <param name="operTypeId">Идентификатор типа операции.</param>
		/// <param name="userId">Идентификатор пользователя.</param>
		/// <param name="position">Позиция, на которую нужно переместить операцию в общем списке операций с учетом только операций данного типа.</param>
		[WebMethod(true, Description = "Переместить операцию на заданную позицию в списке.")]
		public void MoveDocumentOperation(long docId, long operTypeId, long userId, int position)
		{
			// Reorders the approval operations of one type on a document, then renumbers them.
			// Only operations whose OperationTypeID equals operTypeId take part, and position
			// counts from zero within that subset only.
			log.InfoFormat("{0}. docId={1}, operTypeId={2}, userId={3}, position={4}",
				"MoveDocumentOperation", docId, operTypeId, userId, position);
			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// Rights are checked before any operation is read. A caller without update
					// rights gets the access fault even when the document has no operations at
					// all.
					if (!IsDocumentUpdatable(connection, docId))
					{
						throw new DocAccessDeniedFault(log, MsgExDocAccessDenied);
					}

					// Every operation of the document is loaded without signatures. The filtering
					// by type happens in memory below.
					var docOpers = GetDocumentOperationsInfo(connection, docId, false);

					// A document without any operations is refused here, before the type filter. A
					// document that has operations, but none of this type, fails later in the
					// Single call instead.
					if (docOpers.Length == 0)
					{
						throw new OperationDeniedFault(log, MsgExDocOpersAbsent);
					}

					// Operations of other types are excluded from both the reordering and the
					// renumbering, so their OrdNum values never change in this method.
					var operList = docOpers.Where(docOper => docOper.OperationTypeID == operTypeId).ToList();
					// Sorting by the current Order makes the list index match the present sequence
					// before the move. Without it, the renumbering below would follow whatever
					// order the server returned the rows in.
					operList.Sort((oper1, oper2) => oper1.Order - oper2.Order);

					var operToMove = new DocOperationInfo();
					try
					{
						// Single throws both when the user has no operation of this type and when
						// the user has more than one. Both cases are reported to the client as the
						// same not-found fault.
						operToMove = operList.Single(docOper => docOper.UserID == userId);
					}
					catch
					{
						throw new OperationDeniedFault(log, MsgExDocOperNotFound);
					}
					
					// Out-of-range positions are clamped rather than rejected. With four
					// operations of the type, position 10 becomes 3 and position -2 becomes 0.
					int newPosition = position;
					if (position < 0)
					{
						newPosition = 0;
					}
					if (position >= operList.Count)
					{
						newPosition = operList.Count - 1;
					}

					// Remove followed by Insert shifts the other entries. With users A, B, C, D in
					// order, moving D to position 1 gives A, D, B, C.
					operList.Remove(operToMove);
					operList.Insert(newPosition, operToMove);

					// Every operation of the type is rewritten with a new OrdNum, one server call
					// each, including those whose place did not change. For A, D, B, C the values
					// written are 1, 2, 3, 4.
					for (int i = 0; i < operList.Count; i++)
					{
						var attribValues = new Dictionary<string, object>();
						// OrdNum is one-based, while the position argument is zero-based.
						attribValues.Add("OrdNum", (i + 1));

						connection.Server.UpdateObject(
							connection.SessionID, null, (int)operList[i].OperationID, VersionOption.None, attribValues);
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("MoveDocumentOperation", ex);
				throw;
			}
		}

		/// <summary>
		/// Подписать операцию.
		/// </summary>
		/// <param name="docID">Идентификатор документа.</param>
		/// <param name="operationTypeID">Идентификатор типа операции.</param>
		/// <param name="operationESign">Подпись операции.</param>
		/// <param name="filesIDs">Идентификаторы файлов документа, подлежащих подписанию.</param>
		/// <param name="filesESigns">Подписи файлов.</param>
		/// <returns>Идентификатор подписанной операции по документу.</returns>
		[WebMethod(true, Description = "Подписать операцию.")]
		public long SignDocumentOperation(long docID, long operationTypeID, byte[] operationESign,
									long[] filesIDs, byte[][] filesESigns)
		{
			log.InfoFormat("{0}. docID={1}, operationTypeID={2}, operationESign={3}, filesIDs={4}, filesESigns={5}", 
                "SignDocumentOperation", docID, operationTypeID, operationESign, filesIDs, filesESigns);

			try
			{
				using (IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session))
				{
					// These argument checks run inside the try, so their faults also pass through
					// the catch and its log entry.
					if (filesIDs == null || filesIDs.Length == 0)
					{
						throw new InvalidArgumentFault(log, "Не заданы идентификаторы файлов для подписи.");
					}
					if (filesESigns == null || filesESigns.Length == 0)
					{
						throw new InvalidArgumentFault(log, "Не заданы подписи файлов.");
					}
					// Files and signatures pair up by index: filesESigns[i] is the signature of
					// filesIDs[i].
					if (filesIDs.Length != filesESigns.Length)
					{
						throw new InvalidArgumentFault(log, "Количество заданных файлов и их подписей не соответствует.");
					}

            		// A repeated file ID makes Add throw ArgumentException before anything is sent
            		// to the server.
            		var filesIdsAndSigns = new Dictionary<long, byte[]>();
					for (int i = 0; i < filesIDs.Length; i++)
					{
						// Each file ID goes through an int cast before it is stored as the long
						// key.
						filesIdsAndSigns.Add((int)filesIDs[i], filesESigns[i]);
					}
					// The operation type ID and the document ID are narrowed to int on the way to
					// the server. The last three arguments are fixed.
					connection.Server.SaveDocumentSign(
						connection.SessionID, 
						BMHelper.GetOperTypeName(connection, (int)operationTypeID), (int)docID, 
						operationESign, filesIdsAndSigns, false, null, null);

					// The ID is read back after the signature is saved, for the signed-in user. If
					// no matching operation is found, the fault is raised even though
					// SaveDocumentSign has already completed.
					var docOper = GetDocumentOperationInfo(connection, docID, operationTypeID, 
						BMHelper.GetCurrentUserInfo(connection).UserId, false);
					if (docOper == null)
					{
						throw new OperationDeniedFault(log, "Ошибка при создании подписанной операции по документу.");
					}
					return docOper.OperationID;
				}
			}
			catch (Exception ex)
			{
				log.Error("SignDocumentOperation", ex);
				throw;
			}
		}

		/// <summary>
		/// Finds the single DOCOPERATION row matching the document, the operation type and the
		/// user, who is stored in the Visor attribute. Returns null when no row matches. Any
		/// failure, including a missing repository attribute, is wrapped in a plain Exception with
		/// the original as inner exception.
		/// </summary>
		private static DocOperationInfo GetDocumentOperationInfo(IDisposableTalbeViaConnection connection,
			long docId, long operTypeId, long userId, bool withSign)
		{
			try
			{
                // The repository must be available on this connection before WebRepositoryManager
                // is asked for attribute definitions below.
                BMHelper.EnsureRepository(connection);

				// All three conditions are joined with AND. Document and type alone can match one
				// operation per user, so the user condition is what narrows the result to a single
				// row.
				var constraint = new GroupConstraint(ConstraintGroups.And);
				constraint.AddSubConstraint(
					AttributeConstraint.Equal(WebRepositoryManager.GetAttribute("DOCOPERATION", "DocID"), docId));
				constraint.AddSubConstraint(
					AttributeConstraint.Equal(WebRepositoryManager.GetAttribute("DOCOPERATION", "OperTypeID"), operTypeId));
				constraint.AddSubConstraint(
					AttributeConstraint.Equal(WebRepositoryManager.GetAttribute("DOCOPERATION", "Visor"), userId));

				// формирование результата
				DataSet result = connection.Server.GetObjectsListData(
					connection.SessionID, "DOCOPERATION", 0, 1,
					ServerTypes.GroupAttributes.FULLATTRIBUTES, null,
					ConstraintSaver.ConstraintSave(constraint),
					null, 0);

				// The request above asks for at most one row (start 0, count 1). The adapter's
				// null result is the only "not found" signal that callers test.
				var docOper = Adapters.GetDocOperation().GetObjectFromXml(result, "DOCOPERATION");

				if (docOper == null)
				{
					return null;
				}

				// A signature costs two more queries, so it is fetched only on request. The
				// lookups used by create, delete, mark, execute, move and sign all pass false.
				if (withSign)
				{
					// The signature is looked up again by document, type and user, not by the
					// OperationID already read into docOper.
					docOper.Sign = GetOperationSign(connection, docId, operTypeId, userId);
				}

				return docOper;
			}
			catch (Exception ex)
			{
				throw new Exception("Ошибка при получении информации об операции по документу.", ex);
			}
		}

		/// <summary>
		/// Returns every DOCOPERATION of a document, of any type and any user. The count -1 in the
		/// request asks for all rows. With withSigns set, each operation adds its own signature
		/// lookup, so N operations cost up to 2N extra queries.
		/// </summary>
		private static DocOperationInfo[] GetDocumentOperationsInfo(IDisposableTalbeViaConnection connection, long docId, bool withSigns)
		{
			try
			{
                BMHelper.EnsureRepository(connection);

				// Only the document is constrained here. Type and user filtering, where needed, is
				// done by the caller.
				var constraint = AttributeConstraint.Equal(WebRepositoryManager.GetAttribute("DOCOPERATION", "DocID"), docId);

				// формирование результата
				DataSet result = connection.Server.GetObjectsListData(
					connection.SessionID, "DOCOPERATION", 0, -1,
					ServerTypes.GroupAttributes.FULLATTRIBUTES, null,
					ConstraintSaver.ConstraintSave(constraint),
					null, 0);

				var docOpers = Adapters.GetDocOperation().GetObjectArrayFromXml(result, "DOCOPERATION");

				if (withSigns)
				{
					foreach (var docOper in docOpers)
					{
						// Each signature is found from the document, type and user of that row.
						// Two operations sharing all three would get the same signature.
						docOper.Sign = GetOperationSign(connection, docOper.DocumentID, docOper.OperationTypeID, docOper.UserID);
					}
				}

				return docOpers;
			}
			catch (Exception ex)
			{
				throw new Exception("Ошибка при получении информации об операциях по документу.", ex);
			}
		}

		/// <summary>
		/// Reads the signature in two steps. The first query gets the OperationID of the matching
		/// DOCOPERATION, and the second reads the OPERATION row with that ID. Returns null when the
		/// document operation is missing or its operation carries no signature body.
		/// </summary>
		private static OperationSignInfo GetOperationSign(IDisposableTalbeViaConnection connection,
			long docId, long operTypeId, long userId)
		{
			try
			{
                // Needed before the attribute definitions used by both constraints below are read.
                BMHelper.EnsureRepository(connection);

				var docOperConstraint = new GroupConstraint(ConstraintGroups.And);
				docOperConstraint.AddSubConstraint(
					AttributeConstraint.Equal(WebRepositoryManager.GetAttribute("DOCOPERATION", "DocID"), docId));
				docOperConstraint.AddSubConstraint(
					AttributeConstraint.Equal(WebRepositoryManager.GetAttribute("DOCOPERATION", "OperTypeID"), operTypeId));
				docOperConstraint.AddSubConstraint(
					AttributeConstraint.Equal(WebRepositoryManager.GetAttribute("DOCOPERATION", "Visor"), userId));

				// формирование результата
				DataSet docOperResult = connection.Server.GetObjectsListData(
					connection.SessionID, "DOCOPERATION", 0, 1,
					ServerTypes.GroupAttributes.IDENTIFICATORS, new[] {"OperationID"},
					ConstraintSaver.ConstraintSave(docOperConstraint),
					null, 0);

				// An empty answer can come back either as no table or as a table without rows.
				// Both mean there is nothing to return.
				if (docOperResult.Tables.Count == 0 || docOperResult.Tables[0].Rows.Count == 0)
				{
					return null;
				}

				// OperationID is converted to Int32 here, and that value feeds the ID constraint
				// on OPERATION below.
				int opId = Convert.ToInt32(docOperResult.Tables[0].Rows[0]["OperationID"]);

				var opConstraint = AttributeConstraint.Equal(WebRepositoryManager.GetAttribute("OPERATION", "ID"), opId);
				DataSet operResult = connection.Server.GetObjectsListData(
					connection.SessionID, "OPERATION", 0, 1,
					default(ServerTypes.GroupAttributes), null,
					ConstraintSaver.ConstraintSave(opConstraint),
					null, 0);

				var operSign = Adapters.GetOperationSign().GetObjectFromXml(operResult, "OPERATION");

				// A missing SignBody means the operation exists but carries no signature. The
				// caller sees null rather than a signature object without a body.
				if (operSign.SignBody == null)
				{
					return null;
				}

				// File signatures are read from the OBJECTESIGNS table of the same result set, so
				// no third query is made.
				operSign.ChildObjectSign = Adapters.GetSign().GetObjectListFromXml(operResult, "OBJECTESIGNS").ToArray();

				return operSign;
			}
			catch (Exception ex)
			{
				throw new Exception("Ошибка при получении подписи операции.", ex);
			}
		}

		/// <summary>
		/// Reads the JournalID of a document. A missing document raises
		/// LoggedArgumentOutOfRangeException, which receives the logger itself. Any other error is
		/// logged here and rethrown unchanged.
		/// </summary>
		private static long GetJournalID(IDisposableTalbeViaConnection connection, long docId)
		{
			try
			{
                BMHelper.EnsureRepository(connection);

				var constraint = AttributeConstraint.Equal(WebRepositoryManager.GetAttribute("DOCUMENT", "ID"), docId);
				DataSet result = connection.Server.GetObjectsListData(
					connection.SessionID, "DOCUMENT", 0, 1,
					ServerTypes.GroupAttributes.FULLATTRIBUTES, null,
					ConstraintSaver.ConstraintSave(constraint),
					null, 0);
				// No table or no row means the document was not found. That case is turned into an
				// argument-out-of-range error naming the document ID.
				if (result.Tables.Count == 0 || result.Tables[0].Rows.Count == 0)
				{
					throw new LoggedArgumentOutOfRangeException(log,
						"Не получены данные о журнале для документа с id={0}", docId);
				}
				// Only JournalID of the first row is used from the full attribute set.
				return result.Tables[0].Rows[0].AsLong("JournalID");
			}
			catch (LoggedException)
			{
				// Exceptions derived from LoggedException pass through without a second log entry.
				// Only other exceptions reach the ErrorFormat call below.
				throw;
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Ошибка при получении идентификатора журнала для документа id={0}: {1}", docId, ex);
				throw;
			}
		}

		/// <summary>
		/// Checks the UPDATE/UPDATE right for the document, as a REGISTEREDDOCUMENT, inside its
		/// journal, using the DOCUMENTS child name. Any failure, including a document that does not
		/// exist, is wrapped in a plain Exception. Callers therefore get an error in that case
		/// rather than false.
		/// </summary>
		private static bool IsDocumentUpdatable(IDisposableTalbeViaConnection connection, long docId)
		{
			try
			{
				// The journal must be known first, because rights are checked on the pair of
				// journal and document.
				long journalID = GetJournalID(connection, docId);
				// Both IDs are passed through GuidHelper.GetGuid and cast to CompoundKey, the same
				// conversion that CheckAction applies to client input.
				return connection.Server.CheckActionRights(connection.SessionID, "UPDATE", "UPDATE",
						(CompoundKey)GuidHelper.GetGuid(journalID), "JOURNAL", (CompoundKey)GuidHelper.GetGuid(docId), "REGISTEREDDOCUMENT", "DOCUMENTS");
			}
			catch (Exception ex)
			{
				throw new Exception("Ошибка при определении прав на журнал.", ex);
			}
		}
		#endregion
		#endregion
	}
}
