/*
 * Keeps a web user's server session in ASP.NET session state under three keys: UserSession (the
 * server session Guid), PhysUserID (the physical user id) and Parameters. The three Create methods
 * obtain a server session in different ways and store the result: password or Windows credentials
 * checked by the STS, an already known Windows name looked up among USER objects, or a deputy
 * session opened on behalf of another user. GetServerConnection later turns the stored Guid back
 * into a connection for other code. Authentication failures surface as WSAuthenticationException;
 * any other error is logged and rethrown.
 */
using System;
using System.Reflection;
using System.Web.SessionState;
using log4net;
using Talbevia.Client.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.Common.Authentication;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Connection;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Exceptions;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using BraleMex.Utils;
using TalbeVia.Repository;
using ITalbeViaConnection = TalbeVia.Web.BusinessLogic.ITalbeViaConnection;
using ClientType = TalbeVia.CommonTypes.ClientType;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;
using STSClient = TalbeVia.Common.Authentication.STSClient;

namespace TalbeVia.WebService
{
    /// <summary>
    /// Предоставляет доступ к переменным сессии и дополнительным функциям, работающим в контексте сессии.
    /// </summary>
    public static class BMWebSession
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Открывает сессию пользователя на сервере.
        /// </summary>
        /// <param name="session">Объект сессии в Web.</param>
        /// <param name="login">Имя пользователя.</param>
        /// <param name="password">Пароль пользователя.</param>
        /// <param name="version">Версия клиента.</param>
        /// <param name="windowsAuthentification">Надо ли авторизоваться по windows-авторизации.</param>
        /// <exception cref="WSAuthenticationException">При проблемах с авторизацией</exception>
        public static void CreateSession(HttpSessionState session, string login, string password, string version, bool windowsAuthentification)
        {
            try
            {
                // The connection starts with an empty session id and gets its real id from the STS
                // login below, so EnsureRepository must run only after that assignment.
                using (var serviceConnection = ServiceContext.Instance.GetConnection(Guid.Empty))
                {
                    AuthenticationData aData = new AuthenticationData();
                    aData.Login = login;
                    aData.Password = password;
                    aData.IsWindowsAuthentication = windowsAuthentification;
                    // clientVersion is whatever ConvertVersion returns for the given text; it goes
                    // to the STS as is and is stored in the session parameters as text only when
                    // it is not null.
                    Version clientVersion = ConvertVersion(version);
                    AuthenticationResult aResult;
                    using (DiscoveryClient discovery = new DiscoveryClient(ServiceContext.Instance.DiscoveryServiceUri))
                    {
                        aResult = STSClient.Authenticate(discovery, aData, clientVersion, null, ClientType.Web);
                        // The online session id from the STS result is copied onto the connection
                        // so that later calls on it, including EnsureRepository, run inside the
                        // new session.
                        serviceConnection.SessionID = aResult.LoginResult.OnlineSessionId;
                    }
                    long physUserId = aResult.LoginResult.UserId;

                    var prms = session.GetSessionParameters();
                    // Session parameters are written back only when SetVersion reports a change.
                    if (prms.SetVersion(clientVersion != null ? clientVersion.ToString() : null))
                        session.SetSessionParameters(prms);
                    serviceConnection.EnsureRepository();
                    // UserSession and PhysUserID are written only after authentication and
                    // repository setup succeed, so a failure earlier leaves their previous values
                    // in place.
                    session["UserSession"] = serviceConnection.SessionID;
                    session["PhysUserID"] = physUserId;
                    log.InfoFormat("CreateSession: login {0}, session {1}, physical id={2}", login, serviceConnection.SessionID, physUserId);
                }
            }
            catch (AuthenticationException)
            {
                // Authentication failures are converted without logging and without keeping the
                // original exception; every other exception is logged and rethrown unchanged.
                throw new WSAuthenticationException();
            }
            catch (Exception ex)
            {
                log.Error("CreateSession:", ex);
                throw;
            }
        }

        /// <summary>
        /// Открывает сессию для делегированного пользователя на сервере.
        /// </summary>
        /// <param name="session">Объект сессии в Web.</param>
        /// <param name="delegatingUserID">Id пользователя, которого замещаем.</param>
        /// <param name="version">Версия клиента.</param>
        /// <exception cref="WSAuthenticationException">При проблемах с авторизацией</exception>
        public static void CreateDeputySession(HttpSessionState session, long delegatingUserID, string version)
        {
            try
            {
                // Открываем сессию
                long physicalUserID;
                // Requires an existing user session: GetServerConnection throws SessionException
                // when UserSession holds no Guid, and PingSession rejects an expired one before
                // anything in the session is replaced.
                using (IDisposableTalbeViaConnection serverConnection = GetServerConnection(session))
                {
                    if (!serverConnection.Server.PingSession(serverConnection.SessionID))
                        throw new InvalidSessionException("User session is expired", log);
                    // The physical user stays the one stored at the original login; only the
                    // logical user changes to delegatingUserID.
                    physicalUserID = CommonTools.ConvertToLong(session["PhysUserID"]);
                    using (var serviceConnection = ServiceContext.Instance.GetServiceConnection())
                    {
                        // The deputy session is opened through the service connection rather than
                        // the user's own, with the delegating user and the physical user passed
                        // separately.
                        LoginResult loginResult = serviceConnection.Server.OpenUserSession(
                                serviceConnection.SessionID, delegatingUserID,
                                physicalUserID, ConvertVersion(version), ClientType.Web);
                        // UserSession is overwritten with the deputy session while PhysUserID
                        // keeps its value, so later calls through GetServerConnection act as the
                        // delegating user.
                        session["UserSession"] = loginResult.OnlineSessionId;
                        log.InfoFormat("CreateDeputySession: user session={0}, delegatingUserID={1}, physicalUserID={2}", loginResult.OnlineSessionId, delegatingUserID, physicalUserID);
                    }
                    serverConnection.Close();
                }//используемый коннект закрываем сразу, чтобы не записывал лишнюю информацию в лог при разрыве.
            }
            catch (AuthenticationException)
            {
                throw new WSAuthenticationException();
            }
            catch (Exception ex)
            {
                log.Error("CreateDeputySession:", ex);
                throw;
            }
        }

        /// <summary>
        /// Открывает сессию пользователя на сервере.
        /// </summary>
        /// <param name="session">Объект сессии в Web.</param>
        /// <param name="externalUserName">Внешнее имя пользователя.</param>
        /// <param name="version">Версия клиента.</param>
        /// <exception cref="WSAuthenticationException">При проблемах с авторизацией</exception>
        public static void CreateWindowsSession(HttpSessionState session, string externalUserName, string version)
        {
            try
            {
                using (var serverConnection = ServiceContext.Instance.GetServiceConnection())
                {
                    // Получаем ID пользователя по его внешнему имени:
                    serverConnection.EnsureRepository();
                    // The external name is upper-cased before lookup, so 'alice' is searched as
                    // 'ALICE'; a null name throws here and ends in the general catch below.
                    long userId = GetUserID(serverConnection, externalUserName.ToUpper());
                    // Открываем сессию
                    LoginResult loginResult = serverConnection.Server.OpenUserSession(
                            serverConnection.SessionID, userId, userId, ConvertVersion(version), ClientType.Web);
                    // The looked-up id is passed as both the delegating and the physical user, yet
                    // PhysUserID is then taken from the server's answer rather than from the
                    // lookup.
                    long physUserId = loginResult.UserId;
                    log.InfoFormat("CreateWindowsSession. sessionID {0}, user {1} `{2}`, physicalId={3}", loginResult.OnlineSessionId, userId, externalUserName, physUserId);
                    session["UserSession"] = loginResult.OnlineSessionId;
                    session["PhysUserID"] = physUserId;
                }
            }
            catch (AuthenticationException)
            {
                throw new WSAuthenticationException();
            }
            catch (Exception ex)
            {
                log.Error("CreateWindowsSession:", ex);
                throw;
            }
        }

        /// <summary>
        /// Проверяет сессию пользователя на наличие открытой сессии на сервере.
        /// </summary>
        /// <returns>true, если сессия найдена.</returns>
        public static bool UserSessionExists(HttpSessionState session)
        {
            // False for a null session, a missing entry, or an entry of any type other than Guid.
            return session != null && session["UserSession"] is Guid;
        }

        /// <summary>
        /// Получить идентификатор сессии пользователя.
        /// </summary>
        public static Guid GetUserSessionID(HttpSessionState session)
        {
            // Unboxes without checking, so a missing entry or a non-Guid value throws here;
            // callers check UserSessionExists first, as GetServerConnection does.
            return (Guid)session["UserSession"];
        }

        /// <summary>
        /// Возвращает коннект с сервером.
        /// </summary>
        /// <exception cref="SessionException">если сессия не найдена.</exception>
        public static IDisposableTalbeViaConnection GetServerConnection(HttpSessionState session)
        {
            // The returned connection is disposable and must be disposed by the caller.
            if (UserSessionExists(session))
                return ServiceContext.Instance.GetConnection(GetUserSessionID(session));
			throw new SessionException();
        }
    
		/// <summary>
        /// Вернуть параметры сессии
        /// </summary>
        /// <returns>Параметры сессии</returns>
        public static SessionParameters GetSessionParameters(this HttpSessionState session)
        {
            // Creates and stores an empty SessionParameters on first access, so this method never
            // returns null.
            if (session["Parameters"] == null)
                session["Parameters"] = new SessionParameters();
            return (SessionParameters)session["Parameters"];
        }

        /// <summary>
        /// Записать параметры сессии
        /// </summary>
        public static void SetSessionParameters(this HttpSessionState session, SessionParameters prms)
        {
            session["Parameters"] = prms;
        }

        /// <summary>
        /// Преобразует версию клиента в Version.
        /// </summary>
        private static Version ConvertVersion(string version)
        {
            Version newVersion;
            // A failed parse is logged only for non-empty input; in every case the method returns
            // whatever TryParseVersion left in the out value.
            if (!CommonTools.TryParseVersion(version, out newVersion) && !String.IsNullOrEmpty(version))
                log.WarnFormat("ConvertVersion. Invalid version format [{0}]", version);
            return newVersion;
        }

        /// <summary>
        /// Определить идентификатор пользователя по его внешнему имени.
        /// </summary>
        private static long GetUserID(ITalbeViaConnection serverConnection, string externalUserName)
        {
            serverConnection.EnsureRepository();

            // Получаем ID пользователя по его внешнему имени:
            IAttribute attribute = WebRepositoryManager.GetAttribute("USER", "Login");
            // Matches USER objects whose Login attribute equals the given name, and the query asks
            // only for the ID column.
            AttributeConstraint userConstraint = AttributeConstraint.Equal(attribute, externalUserName);
            var dataSet = serverConnection.Server.GetObjectsListData(serverConnection.SessionID,
                                                                     "USER", -1, -1,
                                                                     GroupAttributes.None,
                                                                     new string[] { "ID" },
                                                                     ConstraintSaver.ConstraintSave(userConstraint), null,
                                                                     GetListOptions.None);

            // No dataset, no table or no row all mean the user is unknown; the
            // AuthenticationException thrown here becomes WSAuthenticationException in
            // CreateWindowsSession.
            if (dataSet == null || dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0)
                throw new AuthenticationException(log, "Пользователь [{0}] не зарегистрирован в системе", externalUserName);
            // If several users match, the first row's ID is used.
            return dataSet.Tables[0].Rows[0].AsLong("ID");
        }
    }
}
