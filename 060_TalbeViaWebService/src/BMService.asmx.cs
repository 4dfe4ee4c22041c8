/*
 * Exposes document-workflow operations as an ASP.NET SOAP web service, with each call running
 * against a per-user session kept in ASP.NET session state. A client first calls an Open* method,
 * which closes any earlier session and stores a new one through BMWebSession. Session-enabled
 * methods then take a disposable server connection from that session, call one server operation
 * with the connection's SessionID and release the connection when their using block ends. Queries
 * return DataSets, passed through BMHelper.PreprocessDataSet, as serialized strings. Failures are
 * logged with the build version and rethrown, and lock and access errors become dedicated faults.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.WebService.Properties;
using BraleMex.Folders;
using log4net;

using TalbeVia.Web.BusinessLogic.Exceptions;
using TalbeVia.Web.BusinessLogic.Exceptions.Documents;
using TalbeVia.Web.BusinessLogic.Exceptions.Instructions;
using BraleMex.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using DocOperationState = TalbeVia.Web.BusinessLogic.Instructions.DocOperationSaveState;

namespace TalbeVia.WebService
{
    /// <summary>
    /// Веб-сервис предоставляет методы, для выполнения базовых функций в системе документооборота TalbeVia. 
    /// Данный сервис совместим с версией 3.0.2. Веб-методы сервиса вызывают бизнес-методы сервера приложений TalbeVia. 
    /// Используйте, пожалуйста, данный сервис вместо LDService.
    /// </summary>
    [WebService(Namespace = "http://docflow.example/webservice", Description = "Веб-сервис предоставляет методы, для выполнения базовых функций в системе документооборота TalbeVia. \r\nДанный сервис совместим с версией 3.0.2. Веб-методы сервиса вызывают бизнес-методы сервера приложений TalbeVia. \r\nИспользуйте, пожалуйста, данный сервис вместо LDService.")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
    [System.ComponentModel.ToolboxItem(false)]
    public class BMService : System.Web.Services.WebService
    {
        /// <summary>
        /// One logger is shared by every request and named after the declaring type found through
        /// reflection, so all web methods write to the same log category.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Авторизоваться и открыть сессию на сервере приложений. 
        /// </summary>
        [WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений.")]
        public bool OpenServerSession(string login, string password)
        {
            // Closing first keeps at most one server session per ASP.NET session. A true result
            // from CloseSession means a previous session existed and has just been closed, so this
            // call returns false and the client must open again. A false result means there was
            // nothing to close, and the open continues below.
            try
            {
                if (CloseSession())
                {
                    log.Warn("OpenServerSession. Предыдущая сессия была открыта. Повторите операцию");
                    return false;
                }
            }
            catch(Exception ex)
            {
                // A failure while closing the old session is only logged as a warning, and
                // execution falls through to create a new session anyway.
                log.WarnFormat("OpenServerSession. Ошибка закрытия предыдущей сессии ({0}): {1}", PortalUtils.BuildVersion,  ex);
            }

            try
            {
                // Only the login is logged; the password never reaches the log.
                log.InfoFormat("OpenServerSession. Открытие сессии для: [{0}]", login);

                // Creates the server session from the credentials and stores it in the ASP.NET
                // Session, where every later call finds it. The null argument sits in the slot
                // that OpenVersionedServerSession fills with the client version.
                BMWebSession.CreateSession(Session, login, password, null, false);
                return true;
            }
            catch(WSAuthenticationException ex)
            {
                // Bad credentials are reported as a false result rather than a SOAP fault. Any
                // other failure reaches the general catch, which logs it as an error and rethrows.
                log.WarnFormat("OpenServerSession. Ошибка аутентификации: {0}", ex);
                return false;
            }
            catch(Exception ex)
            {
                log.ErrorFormat("OpenServerSession. Ошибка отрытия сессии ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Авторизоваться и открыть сессию на сервере приложений для определенной версии клиента. 
        /// </summary>
        [WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений для определенной версии клиента.")]
        public bool OpenVersionedServerSession(string login, string password, string version)
        {
            // Uses the same close-then-retry rule as OpenServerSession: if a session was already
            // open, it is closed and false is returned so that the client repeats the call.
            try
            {
                if (CloseSession())
                {
                    log.Warn("OpenVersionedServerSession. Предыдущая сессия была открыта. Повторите операцию");
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("OpenVersionedServerSession. Ошибка закрытия предыдущей сессии ({0}): {1}", PortalUtils.BuildVersion, ex);
            }

            try
            {
                log.InfoFormat("OpenVersionedServerSession. Открытие сессии для: [{0}], version=[{1}]", login, version);

                // The version is passed both into session creation and, just below, into the
                // stored session parameters.
                BMWebSession.CreateSession(Session, login, password, version, false);
                // The session parameters are read from the session, changed with SetVersion and
                // stored back with SetSessionParameters. SetVersion and SetSessionParameter use
                // the same read, change and store sequence.
                var prms = BMWebSession.GetSessionParameters(Session);
                // The result reports whether the login worked, whatever SetVersion reports. When
                // the version is refused, the session parameters are not written back.
                var res = prms.SetVersion(version);
                if (res)
                {
                    BMWebSession.SetSessionParameters(Session, prms);
                }
                
                return true;
            }
            catch (WSAuthenticationException ex)
            {
                log.WarnFormat("OpenVersionedServerSession. Ошибка аутентификации: {0}", ex);
                return false;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("OpenVersionedServerSession. Ошибка отрытия сессии ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Авторизоваться и открыть сессию на сервере приложений (Single Sign On)
        /// </summary>
        [WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений, при включенной windows аутентификации на web-service.")]
        public bool OpenSSOSession()
        {
            // Delegates entirely to OpenWindowsServerSession, so both web methods behave the same
            // way, including the close-then-retry rule and the false result on authentication
            // failure.
            return OpenWindowsServerSession();
        }

        /// <summary>
        /// Авторизоваться и открыть сессию на сервере приложений (Single Sign On)
        /// </summary>
        [WebMethod(true, Description = "Авторизоваться и открыть сессию на сервере приложений, при включенной windows аутентификации на web-service.")]
        public bool OpenWindowsServerSession()
        {
            try
            {
                // The same close-then-retry rule as the password-based open methods applies before
                // a Windows session is created.
                if (CloseSession())
                {
                    log.Warn("OpenWindowsServerSession. Предыдущая сессия была открыта. Повторите операцию");
                    return false;
                }
            }
            catch(Exception e)
            {
                log.WarnFormat("OpenWindowsServerSession. Ошибка закрытия предыдущей сессии ({0}): {1}", PortalUtils.BuildVersion,  e);
            }

            try
            {
                // The identity comes from the authenticated user of the current request; the log
                // call checks for a null identity before it reads the name.
                log.InfoFormat("OpenWindowsServerSession. Открытие сессии для: [{0}]", User.Identity == null ? "null" : User.Identity.Name);

                // A missing identity or empty name, and an identity that is not authenticated,
                // each throw a fault inside this try, so the catch clauses below also handle these
                // faults.
                if (User.Identity == null || string.IsNullOrEmpty(User.Identity.Name))
                {
                    throw new InvalidArgumentFault(log, "Не удалось определить имя пользователя");
                }

                if (!User.Identity.IsAuthenticated)
                {
                    throw new InvalidOperationFault("Пользователь не аутентифицирован: [{0}]", User.Identity.Name);
                }

                // No password is sent: the server session is built from the Windows account name
                // alone, and the trailing argument stays null.
                BMWebSession.CreateWindowsSession(Session, User.Identity.Name, null);
                return true;
            }
            catch (WSAuthenticationException ex)
            {
                log.WarnFormat("OpenWindowsServerSession. Ошибка аутентификации: {0}", ex);
                return false;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("OpenWindowsServerSession. Ошибка отрытия сессии ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Закрыть сессию.
        /// </summary>
        [WebMethod(true, Description="Закрыть сессию.")]
        public bool CloseSession()
        {
            // Starts as Guid.Empty, so the error log below shows an empty ID if the failure
            // happens before the connection's session ID has been read.
            var sessionID = Guid.Empty;
            try
            {
                // Without a user session there is nothing to close. This false result is what lets
                // the Open* methods go straight on to create a session.
                if (!BMWebSession.UserSessionExists(Session))
                {
                    log.Info("CloseSession. Сессия пользователя неактивна.");
                    return false;
                }

                log.Debug("CloseSession. Закрытие активной сессии.");

                using (var connection = BMWebSession.GetServerConnection(Session))
                {
                    // The ID is captured before anything is closed, so the info log and the error
                    // log can both report it.
                    sessionID = connection.SessionID;
                    log.InfoFormat("CloseSession: {0}", sessionID);

                    // The ASP.NET session is abandoned before the server connection is closed, and
                    // the using block then disposes the connection as well. After this, requests
                    // from the same client need an Open* call before any session-bound method.
                    Session.Abandon();
                    connection.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Close failures are rethrown here. When CloseSession is called from an Open*
                // method, that caller catches the failure, logs it as a warning and continues.
                log.ErrorFormat("CloseSession. Ошибка закрытия сессии {0} ({1}): {2}", sessionID,  PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Проверить активна ли сессия и уведомить ее о своем существовании. 
        /// </summary>
        [WebMethod(true, Description = "Проверить активна ли сессия и уведомить ее о своем существовании.")]
        public bool Ping()
        {
            // Ping reports every outcome as a boolean. Exceptions inside the try are turned into
            // false instead of SOAP faults.
            log.InfoFormat("Ping");
            
            try
            {
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The server checks liveness for this SessionID. A false answer is logged as a
                    // warning and returned unchanged, and a true answer is returned as is.
                    var res = c.Server.PingSession(c.SessionID);
                    if (!res)
                    {
                        log.Warn("Ping. Сессия неактивна на сервере приложений");
                    }

                    return res;
                }
            }
            catch (SessionException)
            {
                // A SessionException is taken to mean the ASP.NET session is inactive. It is
                // logged at info level only and reported as false.
                log.InfoFormat("Ping. ASP.NET сессия неактивна");
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception is logged as a warning with its details and is also reported
                // as false.
                log.Warn("Ping. Ошибка выполнения команды", ex);
                return false;
            }
        }

        /// <summary>
        /// Установить номер версии, на которое рассчитывает приложение. 
        /// </summary>
        [WebMethod(true, Description = "Установить номер версии, на которое рассчитывает приложение.")]
        public void SetVersion(string version)
        {
            // The version is sent to the server first and then stored in the local session
            // parameters. If the local SetVersion refuses the value, the server-side value stays
            // set, and only a warning is logged with no error returned.
            log.InfoFormat("SetVersion. version={0}", version);
            
            try
            {
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The server-side PortalVersion session parameter is updated through this
                    // connection's SessionID before the local copy is touched.
                    c.Server.SetSessionParams(c.SessionID, TalbeVia.CommonTypes.SessionParameters.PortalVersion, version);

                    var prms = BMWebSession.GetSessionParameters(Session);
                    var res = prms.SetVersion(version);
                    if (res)
                    {
                        BMWebSession.SetSessionParameters(Session, prms);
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
        [WebMethod(true, Description = "Установить значение параметра для активной сессии")]
        public bool SetSessionParameter(string name, string value)
        {
            // The result is true only when the connection refresh succeeds, SetValue accepts the
            // pair and the parameters are stored. Every exception becomes false with a warning.
            log.InfoFormat("SetSessionParameter. name=[{0}], value=[{1}]", name, value);
            try
            {
                using (var connection = BMWebSession.GetServerConnection(Session))
                {
                    // RefreshSession runs before the parameters are read. If it throws, no change
                    // is made and the catch returns false.
                    Utils.RefreshSession(connection);
                    var prms = BMWebSession.GetSessionParameters(Session);
                    // SetValue decides whether the name and value are accepted. Only an accepted
                    // change is written back with SetSessionParameters; a refused one is logged at
                    // info level and returned as false.
                    var res = prms.SetValue(name, value);
                    if (res)
                    {
                        BMWebSession.SetSessionParameters(Session, prms);
                    }
                    else
                    {
                        log.InfoFormat("Не удалось установить значение параметра: name=[{0}], value=[{1}]", name, value);
                    }
                    return res;
                }
            }
            catch (Exception)
            {
                // Any exception is swallowed: the client receives false, and the warning records
                // only the parameter name, not the exception.
                log.Warn("Не удалось обновить соединение: " + name);
                return false;
            }
        }

        /// <summary>
        /// Получить значение параметра для активной сессии 
        /// </summary>
        [WebMethod(true, Description = "Получить значение параметра для активной сессии")]
        public string GetSessionParameter(string name)
        {
            // Uses the same steps as SetSessionParameter: the connection is refreshed, then the
            // value is read from the stored session parameters through GetValue.
            log.InfoFormat("GetSessionParameter. name=[{0}]", name);
            try
            {
                using (var connection = BMWebSession.GetServerConnection(Session))
                {
                    Utils.RefreshSession(connection);
                    var prms = BMWebSession.GetSessionParameters(Session);
                    return prms.GetValue(name);
                }
            }
            catch (Exception)
            {
                log.Warn("Не удалось обновить соединение: " + name);
                // Every failure becomes null, so a null result can come from an exception here as
                // well as from GetValue itself.
                return null;
            }
        }

        /// <summary>
        /// Получить список журналов. 
        /// </summary>
        [WebMethod(true, Description = "Получить список журналов.")]
        public string GetJournalsList(JournalType journalType, GroupAttributes groupAttributes, string[] members, string constraint)
        {
            // Lists journals for the given journal type, attribute group, member list and XML
            // constraint. The DataSet is passed to PreprocessDataSet with the JOURNAL name and
            // returned as a string.
            log.InfoFormat("GetJournalsList. members={0}, constraint={1}, journalType={2}", members.GetText(), constraint, journalType);

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    ds = c.Server.GetJournalsListData(c.SessionID, journalType, groupAttributes, members, constraint);
                    // Preprocessing runs while the connection is still open. The debug dump and
                    // the serialization below work only on the DataSet.
                    BMHelper.PreprocessDataSet(ds, "JOURNAL");
                }

                // save xml for debugging
                BMHelper.DumpDataset("GetJournalsList", -1, ds);

                // The debug dump above used -1 as its ID, as the list calls with no single owning
                // object do. The DataSet is returned as serialized text, not as a typed SOAP
                // value.
                return DataSerializer.AsString(ds);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetJournalsList. Ошибка получения списка журналов ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить список фильтров для журнала.
        /// </summary>
        [WebMethod(true, Description = "Получить список фильтров для журнала.")]
        public string GetFiltersList(int journalID, int userID, GroupAttributes groupAttributes, string[] members)
        {
            // Lists the filters of one journal for a given user. Unlike GetJournalsList, no
            // constraint is accepted and no debug dump is written.
            log.InfoFormat("GetFiltersList. journalID={0}, userID={1}, members={2}, groupAttributes={3}", journalID, userID, members.GetText(), groupAttributes);

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    ds = c.Server.GetFiltersListData(c.SessionID, journalID, userID, groupAttributes, members);
                    BMHelper.PreprocessDataSet(ds, "FILTER");
                }

                return DataSerializer.AsString(ds);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFiltersList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получение списка документов. 
        /// </summary>
        [WebMethod(true, Description = "Получение списка документов.")]
        public string GetDocumentsList(int journalID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
        {
            // Logging happens before AdjustPagingSettings, so the log shows the paging values
            // exactly as the client sent them.
            log.InfoFormat(
                "GetDocumentsList. journalID={0}, startPosition={1}, itemCount={2}, members={3}, groupAttributes={4}, constraint=[{5}]", 
                journalID, startPosition, itemCount, members.GetText(), groupAttributes, constraint);

            // Start position and item count are passed by reference and may be rewritten here. The
            // server receives the adjusted pair, not the raw one.
            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The two boolean flags, DocumentType.DocsTakeType and GetListOptions.None are
                    // the same on every call. Only the journal, paging, attribute group, members
                    // and constraint come from the client.
                    ds = c.Server.GetDocumentsListData(c.SessionID, journalID, startPosition, itemCount, false, true, groupAttributes, members, constraint, DocumentType.DocsTakeType, GetListOptions.None);
                    BMHelper.PreprocessDataSet(ds, "DOCUMENT");
                }

                // save xml for debugging
                BMHelper.DumpDataset("GetDocumentsList", journalID, ds);

                // Unlike the other list dumps, the dump above is keyed by the journal ID rather
                // than -1.
                return DataSerializer.AsString(ds);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetDocumentsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить реквизиты документа. 
        /// </summary>
        [WebMethod(true, Description = "Получить реквизиты документа.")]
        public string GetDocument(int documentTypeID, int documentID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
        {
            // Reads one document as DocumentType.Full. The disableLogging flag is only forwarded
            // to the server; the info log line above is still written on every call.
            log.InfoFormat(
                "GetDocument. documentTypeID={0}, documentID={1}, members={2}, groupAttributes={3}, disableLogging={4}",
                documentTypeID, documentID, members.GetText(), groupAttributes, disableLogging);

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The document type ID and document ID together select the record; the
                    // attribute group and member list limit which fields come back.
                    ds = c.Server.GetDocumentData(c.SessionID, documentTypeID, documentID, DocumentType.Full,
                                                  groupAttributes, members, disableLogging);
                    BMHelper.PreprocessDataSet(ds, "DOCUMENT");
                }

                // save xml for debugging
                BMHelper.DumpDataset("GetDocument", documentID, ds);

                return DataSerializer.AsString(ds);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetDocument. Ошибка получения реквизита документа ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить тело файла или версии в формате base64. 
        /// </summary>
        [WebMethod(true, Description = "Получить тело файла или версии в формате base64.")]
        public byte[] GetFile(int fileID)
        {
            // The returned byte array is encoded as base64 by the SOAP XML serializer.
            // GetFileBytes does the reading while the connection is open.
            log.InfoFormat("GetFile. fileID={0}", fileID);

            try
            {
                byte[] result;

                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The int fileID widens to the long parameter of GetFileBytes without loss.
                    result = GetFileBytes(fileID, c);   
                }

                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFile. Ошибка получения тела файла или версии в формате base64. ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the server's file stream fully into memory. The using block disposes the server
        /// stream, and a null stream yields an empty array because nothing is copied. The buffer
        /// starts with a capacity of 0x10000 bytes and grows as CopyTo writes. ToArray returns only
        /// the bytes written, so a 100-byte file gives a 100-byte array. Being static and internal,
        /// the method needs only a connection, not this service's session.
        /// </summary>
        internal static byte[] GetFileBytes(long fileID, IDisposableTalbeViaConnection connection)
        {
            // This empty array is always replaced inside the using block; it only gives result a
            // value before that block runs.
            var result = new byte[] {};

            using (var fileStream = connection.Server.GetFileStream(connection.SessionID, fileID))
            {
                var resultStream = new MemoryStream(0x10000);
                if (fileStream != null)
                    fileStream.CopyTo(resultStream);
                result = resultStream.ToArray();
            }

            return result;
        }
        /// <summary>
        /// Добавить файл к документу. 
        /// </summary>
        [WebMethod(true, Description = "Добавить файл к документу.")]
        public int AddFileToDocument(int documentID, int fileTypeID, string name, byte[] content)
        {
            // Adds a file through AddFile on a session connection and returns the new file ID as
            // an int.
            log.InfoFormat("AddFileToDocument. documentID={0}, fileTypeID={1}, name={2}, content={3}", documentID, fileTypeID, name, content.GetText());

            try
            {
                using(var connection = BMWebSession.GetServerConnection(Session))
                {
                    // Returning from inside the using block still disposes the connection before
                    // the value reaches the client.
                    return AddFile(documentID, fileTypeID, name, content, connection);    
                }    
            }
            catch (LockException locEx)
            {
                // A lock conflict and an access denial become dedicated faults instead of the
                // generic rethrow. These catch clauses must stay above the general Exception
                // clause, which would otherwise receive them.
                throw new LockedObjectFault(log, locEx, "AddFileToDocument. Object locked by another user");
            }
            catch (AccessDeniedException accessEx)
            {
                throw new DocAccessDeniedFault(log, accessEx, "AddFileToDocument. Access denied");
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
        [WebMethod(true, Description = "Добавить версию файла.")]
        public int AddVersionToFile(int fileID, byte[] content)
        {
            // Adds a new version to an existing file through AddVersion. It uses the same
            // connection handling and the same lock and access-denied fault mapping as
            // AddFileToDocument.
            log.InfoFormat("AddVersionToFile. fileID={0}, content={1}", fileID, content.GetText());

            try
            {
                using (var connection = BMWebSession.GetServerConnection(Session))
                {
                    return AddVersion(fileID, content, connection);         
                }
            }
            catch (LockException locEx)
            {
                throw new LockedObjectFault(log, locEx, "AddVersionToFile. Object locked by another user");
            }
            catch (AccessDeniedException accessEx)
            {
                throw new DocAccessDeniedFault(log, accessEx, "AddVersionToFile. Access denied");
            }
            catch (Exception ex)
            {
                log.ErrorFormat("AddVersionToFile. Ошибка добавления версии файла ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Зарегистрировать документ в журнале. 
        /// </summary>
        [WebMethod(true, Description = "Зарегистрировать документ в журнале.")]
        public int RegisterDocument(int documentTypeID, int journalID, string[] memberNames, string[] memberValues)
        {
            // memberNames and memberValues are parallel arrays: memberNames[i] is stored with
            // memberValues[i] as one field of the new document.
            log.InfoFormat("RegisterDocument. documentTypeID={0}, journalID={1}, memberNames={2}, memberValues={3}", documentTypeID, journalID, memberNames.GetText(), memberValues.GetText());

            // Validation runs before the try block, so its faults never reach the error logging in
            // the catch below.
            ValidateKeyValues("RegisterDocument", memberNames, memberValues);

            try
            {
                long result;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    var membersDictionary = new Dictionary<string, object>(memberNames.Length);

                    // Each value is brought to CRLF line ends in two passes. CRLF first collapses
                    // to LF, then every LF becomes CRLF, so existing pairs are not doubled. For
                    // "a\nb\r\nc" the first pass gives "a\nb\nc" and the second "a\r\nb\r\nc"; a
                    // lone CR stays unchanged. The memberValues array itself is rewritten, and a
                    // null value throws inside the try.
                    for (var i = 0; i < memberNames.Length; i++)
                    {
                        // convert all newlines to windows-style
                        memberValues[i] = memberValues[i].Replace("\r\n", "\n").Replace("\n", "\r\n");

                        // Dictionary.Add throws ArgumentException on a repeated member name, so a
                        // duplicate name stops the registration before the server is called.
                        membersDictionary.Add(memberNames[i], memberValues[i]);
                    }

                    result = c.Server.RegisterDocument(c.SessionID, documentTypeID, journalID, membersDictionary);    
                }
                
                // The server returns a long. This plain cast to int has no checked keyword, so a
                // value outside the int range follows the project's overflow-checking setting; the
                // same holds for the other long-to-int casts here.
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
        [WebMethod(true, Description = "Получить число документов в журнале.")]
        public int GetDocumentsCount(int journalID, string constraint)
        {
            // Counts the documents of one journal that match the constraint. The long count is
            // narrowed to int in the same way as RegisterDocument's result.
            log.InfoFormat("GetDocumentsCount. journalID={0}, constraint={1}", journalID, constraint);

            try
            {
                long count;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    count = c.Server.GetDocumentsCount(c.SessionID, journalID, constraint);
                }

                return (int)count;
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
        [WebMethod(true, Description = "Изменить документ.")]
        public void UpdateDocument(int documentID, string[] names, string[] values)
        {
            // Unlike RegisterDocument, this method checks only that the two arrays have equal
            // length. Empty arrays pass and send an empty change set to the server.
            log.InfoFormat("UpdateDocument. documentID={0}, names={1}, values={2}", documentID, names.GetText(), values.GetText());

            if (names.Length != values.Length)
            {
                throw new InvalidArgumentFault(log, "Не совпадает длина параметров-массивов");
            }

            try
            {
                // The dictionary is built before a connection is taken, so a bad value or a
                // duplicate name fails without contacting the server.
                var membersDictionary = new Dictionary<string, object>(names.Length);

                // Values get the same two-pass CRLF normalization as in RegisterDocument, and the
                // values array is rewritten in place.
                for (var i = 0; i < names.Length; i++)
                {
                    // convert all newlines to windows-style
                    values[i] = values[i].Replace("\r\n", "\n").Replace("\n", "\r\n");

                    membersDictionary.Add(names[i], values[i]);
                }

                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The update uses DocumentType.Full, the same document type GetDocument reads
                    // with.
                    c.Server.UpdateDocument(c.SessionID, documentID, DocumentType.Full, membersDictionary);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("UpdateDocument. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Универсальный метод получения списка объектов. 
        /// </summary>
        [WebMethod(true, Description = "Универсальный метод получения списка объектов.")]
        public string GetObjectsList(string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
        {
            // Generic list for any object type given by name. Paging is adjusted as in
            // GetDocumentsList, and the result is dumped with -1 as its ID.
            log.InfoFormat("GetObjectsList. objectType={0}, startPosition={1}, itemCount={2}, groupAttributes={3},  members={4}, constraint={5}", objectType, startPosition, itemCount, groupAttributes, members.GetText(), constraint);

            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The null argument after the constraint and GetListOptions.None are fixed.
                    // Only the member, user and file-type lists pass DisableRestrictions.
                    ds = c.Server.GetObjectsListData(c.SessionID, objectType, startPosition, itemCount, groupAttributes, members, constraint, null, GetListOptions.None);
                    BMHelper.PreprocessDataSet(ds, "INSTRUCTION");
                }

                // save xml for debugging
                BMHelper.DumpDataset("GetObjectsList", -1, ds);

                return DataSerializer.AsString(ds);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetObjectsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Универсальный метод получения числа объектов определенного типа. 
        /// </summary>
        [WebMethod(true, Description = "Универсальный метод получения числа объектов определенного типа.")]
        public int GetObjectsCount(string objectType, string constraint)
        {
            // Counts objects of a named type that match the constraint. The long count is narrowed
            // to int like the other counts.
            log.InfoFormat("GetObjectsCount. objectType={0}, constraint={1}", objectType, constraint);

            try
            {
                long count;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    count = c.Server.GetObjectsCount(c.SessionID, objectType, constraint);
                }

                return (int)count;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetObjectsCount. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить список подписей файла. 
        /// </summary>
        [WebMethod(true, Description = "Получить список подписей файла.")]
        public string GetFileSignsList(int fileID, GroupAttributes groupAttributes, string[] members, string constraint)
        {
            // Lists the signatures of one file, filtered by attribute group, members and
            // constraint. No debug dump is written for this list.
            log.InfoFormat("GetFileSignsList. fileID={0}, groupAttributes={1}, members={2}, constraint={3}", fileID, groupAttributes, members.GetText(), constraint);

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    ds = c.Server.GetFileSignsListData(c.SessionID, fileID, groupAttributes, members, constraint);
                    BMHelper.PreprocessDataSet(ds, "File");
                }

                return DataSerializer.AsString(ds);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFileSignsList. Ошибка получения списка подписей файла ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить коллекцию с именами и идентификаторами версий модулей репозитория 
        /// </summary>
        [WebMethod(true, Description = "Получить коллекцию с именами и идентификаторами версий модулей репозитория")]
        public bool GetRepositoryModuleVersions(out string[] moduleNames, out string[] moduleVersionIDs)
        {
            // The server's dictionary is flattened into two parallel out arrays: moduleNames[i]
            // and moduleVersionIDs[i] come from the same entry, in the dictionary's enumeration
            // order.
            log.InfoFormat("GetRepositoryModuleVersions");
            try
            {
                IDictionary<string, Guid> dict;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    var sessionID = c.SessionID;

                    dict = c.Server.GetRepositoryVersion(sessionID);
                }
                // The arrays are sized after the connection has been released; only dict is needed
                // from here on.
                moduleNames = new string[dict.Count];
                moduleVersionIDs = new string[dict.Count];

                var i = 0;
                foreach (var item in dict)
                {
                    moduleNames[i] = item.Key;
                    // Each Guid version ID is turned into text through ConvertTo<string>, and i
                    // advances once per entry to keep both arrays aligned.
                    moduleVersionIDs[i] = item.Value.ConvertTo<string>();
                    i++;
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetRepositoryModuleVersions. Ошибка получения коллекции с именами и идентификаторами версий модулей репозитория ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
            // True is the only value this method returns. Failures leave through the rethrow
            // instead of a false result.
            return true;
        }

        /// <summary>
        /// Метод, используемый для получения текста модуля репозитория с заданным именем.  
        /// </summary>
        [WebMethod(true, Description="Метод, используемый для получения текста модуля репозитория с заданным именем.")]
        public string GetRepositoryModule(string name)
        {
            // The server call below takes the module name before the session ID, the reverse of
            // the argument order used by every other server call in this class.
            log.InfoFormat("GetRepositoryModule. name={0}", name);
            string moduleString;
            try
            {
                using (var connection = BMWebSession.GetServerConnection(Session))
                {
                    moduleString = connection.Server.GetRepositoryModule(name, connection.SessionID);    
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetRepositoryModule. Ошибка получения текста модуля репозитория с заданным именем ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
            return moduleString;
        }

        /// <summary>
        /// Получить список версий файла. 
        /// </summary>
        [WebMethod(true, Description = "Получить список версий файла.")]
        public string GetFileVersionsList(int fileId, GroupAttributes groupAttributes, string[] members)
        {
            // Here preprocessing and serialization both happen inside the using block, so the
            // connection stays open until the string has been built.
            log.InfoFormat("GetFileVersionList. fileId={0}, groupAttributes={1}, members={2}", fileId, groupAttributes, members.GetText());

            try
            {
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    var ds = c.Server.GetFileVersionsListData(c.SessionID, fileId, groupAttributes, members);
                    BMHelper.PreprocessDataSet(ds, "VERSION");
                    return DataSerializer.AsString(ds);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFileVersionsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить список параметров фильтра. 
        /// </summary>
        [WebMethod(true, Description = "Получить список параметров фильтра.")]
        public string GetFilterParametersList(int IDFilter)
        {
            // Builds an XML constraint that sets the ID field equal to IDFilter; for IDFilter 7
            // the string is <CONSTRAINTS><EQUAL field="ID" value="7"/></CONSTRAINTS>. Because
            // IDFilter is an int, the formatted value holds only digits and an optional minus
            // sign.
            log.InfoFormat("GetFilterParametersList. IDFilter={0}", IDFilter);
            try
            {
                DataSet res;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    string constraint = String.Format(@"<CONSTRAINTS><EQUAL field=""ID"" value=""{0}""/></CONSTRAINTS>", IDFilter);
                    // Passing -1 for both start and count skips AdjustPagingSettings, which the
                    // client-paged lists run. The attribute group is fixed to Members, and no
                    // member list is sent.
                    res = c.Server.GetObjectsListData(c.SessionID, "FILTERPARAMETER", -1, -1, GroupAttributes.Members,null, constraint, null, GetListOptions.None);
                    BMHelper.PreprocessDataSet(res, "FILTERPARAMETER");
                }
                return DataSerializer.AsString(res);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFilterParametersList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить список участников делопроизводственного процесса. 
        /// </summary>
        [WebMethod(true, Description = "Получить список участников делопроизводственного процесса.")]
        public string GetMembersList()
        {
            // The member, user and file-type lists share one pattern: a fixed object-type name, -1
            // paging, the Members attribute group, no constraint and
            // GetListOptions.DisableRestrictions.
            log.InfoFormat("GetMembersList.");
            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    ds = c.Server.GetObjectsListData(c.SessionID, "MEMBER", -1, -1, GroupAttributes.Members, null, null, null, GetListOptions.DisableRestrictions);
                    BMHelper.PreprocessDataSet(ds, "MEMBER");
                }

                return DataSerializer.AsString(ds);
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
        [WebMethod(true, Description = "Получить список сотрудников.")]
        public string GetUsersList()
        {
            // Follows the same fixed-argument pattern as GetMembersList, with USER as both the
            // object type and the preprocessing name.
            log.InfoFormat("GetUsersList.");

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    ds = c.Server.GetObjectsListData(c.SessionID, "USER", -1, -1, GroupAttributes.Members, null, null, null, GetListOptions.DisableRestrictions);
                    BMHelper.PreprocessDataSet(ds, "USER");
                }

                return DataSerializer.AsString(ds);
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
        [WebMethod(true, Description = "Получить список типов файлов")]
        public string GetFileTypes()
        {
            // Follows the same fixed-argument pattern as GetMembersList, with FILETYPE as both the
            // object type and the preprocessing name.
            log.InfoFormat("GetFileTypes.");

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {                
                    ds = c.Server.GetObjectsListData(c.SessionID, "FILETYPE", -1, -1, GroupAttributes.Members, null, null, null, GetListOptions.DisableRestrictions);
                    BMHelper.PreprocessDataSet(ds, "FILETYPE");        
                }

                return DataSerializer.AsString(ds); 
            }            
            catch (Exception ex)
            {
                log.ErrorFormat("GetFileTypes. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        
        /// <summary>
        /// Проверить право на действие 
        /// </summary>
        [WebMethod (true, Description = "Проверить право на действие")]
        public bool CheckAction(string mainAction, string subAction, object parentID, object objectID, string parentEntityName, string chilEntityName, string childName)
        {
            // parentID and objectID arrive as untyped SOAP objects. GuidHelper.GetGuid turns them
            // into Guids before the rights check.
            log.InfoFormat ("CheckAction. mainAction={0}, subAction={1}, parentID={2}, objectID={3}, parentEntityName={4}, chilEntityName={5}, childName={6}",
                            mainAction, subAction, parentID, objectID, parentEntityName, chilEntityName, childName);

            try
            {     
                bool result;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The server takes the parent entity name right after the parent Guid, so its
                    // argument order differs from this method's parameter order. The pairing must
                    // be kept when either signature changes.
                    result = c.Server.CheckActionRights (c.SessionID, mainAction, subAction, GuidHelper.GetGuid (parentID),
                                                          parentEntityName, GuidHelper.GetGuid(objectID), chilEntityName, childName);
                }
                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat ("CheckAction. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Создать объект. 
        /// </summary>
        [WebMethod(true, Description = "Создать объект.")]
        public int CreateObject(int operationTypeID, string objectType, string parentID, string[] memberNames, string[] memberValues)
        {
            // Values are not normalized for line ends here, unlike RegisterDocument and
            // UpdateDocument; members go to the server exactly as received.
            log.InfoFormat("CreateObject. operationTypeID={0}, objectType={1}, parentID={2}, memberNames={3}, memberValues={4}", operationTypeID, objectType, parentID, memberNames.GetText(), memberValues.GetText());

            ValidateKeyValues("CreateObject", memberNames, memberValues);

            try
            {
                // A repeated member name makes Dictionary.Add throw ArgumentException, which is
                // logged and rethrown before any connection is taken.
                var members = new Dictionary<string, object>(memberNames.Length);
                int i;
                for (i = 0; i < memberNames.Length; i++)
                {
                    members.Add(memberNames[i], memberValues[i]);
                }

                int result;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // An operationTypeID of zero or less means no operation type and is sent as
                    // null. A positive ID is resolved to its name over the open connection. Every
                    // method that takes operationTypeID repeats this rule.
                    var operType = operationTypeID > 0 ? BMHelper.GetOperTypeName(c, operationTypeID) : null;
                    // parentID is text in the SOAP contract and is converted to int by
                    // ConvertTo<int> before the call. The long result is then cast to int.
                    result = (int)c.Server.CreateObject(c.SessionID, operType, objectType, parentID.ConvertTo<int>(), members);
                }
                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CreateObject. Ошибка создания объекта ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Удалить объект по составному ключу
        /// </summary>
        [WebMethod(true, Description = "Удалить объект по составному ключу.")]
        public bool DeleteObjectByKey(int operationTypeID, string objectType, string[] keyNames, int[] keyValues)
        {
            // keyValues holds ints, so ValidateKeyValues is called with string names and int
            // values; its generic parameters accept both arrays.
            log.InfoFormat("DeleteObjectByKey. operationTypeID={0}, objectType={1}, objectID={2}", operationTypeID, objectType, keyNames.GetText(), keyValues.GetText());
            
            ValidateKeyValues("DeleteObjectByKey", keyNames, keyValues);

            try
            {
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The repository is prepared on this connection before BuildCompoundKey runs.
                    // GetDocumentOperationsList follows the same order before its entity lookup.
                    BMHelper.EnsureRepository(c);
                    // Names and values are joined into one compound key for objectType, with
                    // keyNames[i] paired with keyValues[i].
                    var compoundKey = BMHelper.BuildCompoundKey(objectType, keyNames, keyValues);
                    var operType = operationTypeID > 0 ? BMHelper.GetOperTypeName(c, operationTypeID) : null;
                    c.Server.DeleteObject(c.SessionID, operType, objectType, compoundKey);
                }
            }
            catch (SoapException ex)
            {
                // A SoapException is logged only as a warning before being rethrown, while other
                // errors are logged as errors. This method has no lock or access-denied fault
                // mapping, unlike DeleteObject.
                log.WarnFormat("DeleteObjectByKey. Известная ошибка при удалении объекта: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("DeleteObjectByKey. Ошибка удаления объекта ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }

            // Reaching this line means the deletion did not throw, so the result is always true.
            return true;
        }

        /// <summary>
        /// Удалить объект. 
        /// </summary>
        [WebMethod(true, Description = "Удалить объект.")]
        public bool DeleteObject(int operationTypeID, string objectType, int objectID)
        {
            // Deletes by a single integer ID. It uses the same operation-type rule as CreateObject
            // and the same lock and access-denied faults as the file methods.
            log.InfoFormat("DeleteObject. operationTypeID={0}, objectType={1}, objectID={2}", operationTypeID, objectType, objectID);

            try
            {
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    var operType = operationTypeID > 0 ? BMHelper.GetOperTypeName(c, operationTypeID) : null;
                    c.Server.DeleteObject(c.SessionID, operType, objectType, objectID);
                }
            }
            catch (LockException locEx)
            {
                throw new LockedObjectFault(log, locEx, "DeleteObject. Object locked by another user");
            }
            catch (AccessDeniedException accessEx)
            {
                throw new DocAccessDeniedFault(log, accessEx, "DeleteObject. Access denied");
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
        [WebMethod(true, Description = "Удалить файл.")]
        public bool DeleteFile(int fileID, int documentID)
        {
            log.InfoFormat("DeleteFile. fileID={0}, documentID={1}", fileID, documentID);

            // result starts as false, but every path that skips the assignment below ends in a
            // throw, so a normal return is always true.
            var result = false;
            try
            {
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // Both the file ID and its document's ID are sent to the server.
                    c.Server.DeleteFile(c.SessionID, fileID, documentID);    
                }
                result = true;
            }
            catch (LockException locEx)
            {
                throw new LockedObjectFault(log, locEx, "DeleteFile. Object locked by another user");
            }
            catch (AccessDeniedException accessEx)
            {
                throw new DocAccessDeniedFault(log, accessEx, "DeleteFile. Access denied");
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
        [WebMethod(true, Description = "Удалить версию файла.")]
        public bool DeleteVersion(int versionID, int documentID)
        {
            log.InfoFormat ("DeleteVersion. versionID={0}, documentID={1}", versionID, documentID);

            // As in DeleteFile, a normal return is always true; failures reach the client only as
            // faults or rethrown exceptions.
            var result = false;
            
            try
            {
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    c.Server.DeleteVersion(c.SessionID, versionID, documentID);
                }
                
                result = true;
            }
            catch (LockException locEx)
            {
                throw new LockedObjectFault(log, locEx, "DeleteVersion. Object locked by another user");
            }
            catch (AccessDeniedException accessEx)
            {
                throw new DocAccessDeniedFault(log, accessEx, "DeleteVersion. Access denied");
            }
            catch (Exception ex)
            {
                log.ErrorFormat("DeleteVersion. Ошибка удаления версии файла: {0}", ex);
                throw;
            }
            return result;
        }
        
        /// <summary>
        /// Обновить объект. 
        /// </summary>
        [WebMethod(true, Description = "Обновить объект.")]
        public void UpdateObject(int operationTypeID, int objectID, string[] memberNames, string[] memberValues)
        {
            // Updates one object by objectID with VersionOption.Default. UpdateObjectWithType
            // differs only in naming the object type in place of an ID.
            log.InfoFormat("UpdateObject. operationTypeID={0}, objectID={1}, memberNames={2}, memberValues={3}", operationTypeID, objectID, memberNames.GetText(), memberValues.GetText());

            ValidateKeyValues("UpdateObject", memberNames, memberValues);

            try
            {
                // The member dictionary is built before the connection is opened, so a duplicate
                // name fails without any server call.
                var members = new Dictionary<string, object>(memberNames.Length);
                int i;
                for (i = 0; i < memberNames.Length; i++)
                {
                    members.Add(memberNames[i], memberValues[i]);
                }

                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    var operType = operationTypeID > 0 ? BMHelper.GetOperTypeName(c, operationTypeID) : null;
                    c.Server.UpdateObject(c.SessionID, operType, objectID, VersionOption.Default, members);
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
        [WebMethod(true, Description = "Обновить объект.")]
        public void UpdateObjectWithType(int operationTypeID, string objectType, string[] memberNames, string[] memberValues)
        {
            // The object is identified only by objectType and the members; no ID argument reaches
            // the server.
            log.InfoFormat("UpdateObjectWithType. operationTypeID={0}, objectType=`{1}`, memberNames={2}, memberValues={3}", operationTypeID, objectType, memberNames.GetText(), memberValues.GetText());

            ValidateKeyValues("UpdateObjectWithType", memberNames, memberValues);

            try
            {
                var members = new Dictionary<string, object>(memberNames.Length);
                int i;
                for (i = 0; i < memberNames.Length; i++)
                {
                    members.Add(memberNames[i], memberValues[i]);
                }

                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    var operType = operationTypeID > 0 ? BMHelper.GetOperTypeName(c, operationTypeID) : null;
                    c.Server.UpdateObjectWithType(c.SessionID, operType, objectType, VersionOption.Default, members);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("UpdateObjectWithType. Ошибка обновления объекта ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить список папок. 
        /// </summary>
        [WebMethod(true, Description = "Получить список папок.")]
        public string GetFoldersList()
        {
            // Lists folders as DOCUMENTPROJECTFOLDER objects with GetListOptions.None, so the
            // restrictions that the member, user and file-type lists turn off stay in effect here.
            log.InfoFormat("GetFoldersList.");

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    ds = c.Server.GetObjectsListData(c.SessionID, "DOCUMENTPROJECTFOLDER", -1, -1, GroupAttributes.Members, null, null, null, GetListOptions.None);
                    BMHelper.PreprocessDataSet(ds, "DOCUMENTPROJECTFOLDER");
                }
                
                // save xml for debugging
                BMHelper.DumpDataset("GetFoldersList", -1, ds);

                return DataSerializer.AsString(ds);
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
        [WebMethod(true, Description = "Создать ярлык документа.")]
        public string CreateDocumentShortcut(int folderID, int docID)
        {
            // Creates a shortcut of a document in a folder.
            log.InfoFormat("CreateDocumentShortcut. folderID={0}, docID={1}", folderID, docID);
            try
            {
                string res;
                using (var c = BMWebSession.GetServerConnection(Session))
                {                   
                    c.Server.CreateDocumentShortcut(c.SessionID, folderID, docID);
                    // The returned key is built here from folderID and docID after the server call
                    // succeeds; nothing from the server's response is used. Its text comes from
                    // CompoundKey.ToString.
                    res = new CompoundKey(folderID, docID).ToString();
                }
                return res;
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
        [WebMethod(true, Description = "Получение списка документов для папки.")]
        public string GetFolderDocumentsList(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
        {
            // Pages through the documents of one folder; paging is adjusted first, as in the other
            // client-paged lists.
            log.InfoFormat("GetFolderDocumentsList. folderID={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}", folderID, startPosition, itemCount, groupAttributes, members.GetText(), constraint);
            
            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {                    
                    ds = c.Server.GetFolderDocumentsListData(c.SessionID, folderID, startPosition, itemCount, groupAttributes, members, constraint);
                    BMHelper.PreprocessDataSet(ds, "DOCUMENT");
                }
                return DataSerializer.AsString(ds);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFolderDocumentsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Создать связку документов. 
        /// </summary>
        [WebMethod(true, Description = "Создать связку документов.")]
        public int CreateDocumentSheaf(int parentID, int childID, int sheafTypeID, string comment)
        {
            // A sheaf is created as a DOCUMENTSHEAF object under the fixed operation name
            // NEWSHEAF.
            log.InfoFormat ("CreateDocumentSheaf. parentID={0}, childID={1}, sheafTypeID={2}, comment={3}", parentID, childID, sheafTypeID, comment);

            try
            {
                int result;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The four members carry the sheaf type, the comment and both document IDs.
                    var members = new Dictionary<string, object>(4)
                                  {
                                      {"SheafTypeID", sheafTypeID},
                                      {"Comments", comment},
                                      {"ParentID", parentID},
                                      {"ChildID", childID}
                                  };

                    // parentID is also passed as the parent of the new object, besides appearing
                    // among the members.
                    result = (int) c.Server.CreateObject(c.SessionID, "NEWSHEAF", "DOCUMENTSHEAF", parentID, members);
                }
                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat ("CreateDocumentSheaf. Ошибка создания связки документов: {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Удалить связку документов. 
        /// </summary>
        [WebMethod(true, Description = "Удалить связку документов.")]
        public void DeleteDocumentSheaf(int ID)
        {
            // Deletes by ID with the fixed operation name DELSHEAF, the counterpart of NEWSHEAF in
            // CreateDocumentSheaf.
            log.InfoFormat("DeleteDocumentSheaf. ID={0}", ID);
            try
            {
                using (var c = BMWebSession.GetServerConnection(Session))
                {                   
                    c.Server.DeleteObject(c.SessionID, "DELSHEAF", "DOCUMENTSHEAF", ID);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("DeleteDocumentSheaf. Ошибка удаления связки документов ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить лист согласования. 
        /// </summary>
        [WebMethod(true, Description = "Получить лист согласования.")]
        public string GetDocumentOperationsList(int documentID, int startPosition, int itemCount, string constraint)
        {
            // Builds its constraint as objects instead of XML text: a DocID equality on the
            // DOCOPERATION entity, optionally combined with the client's XML constraint, then
            // saved back to XML for the server.
            log.InfoFormat("GetDocumentOperationsList. docId={0}, startPosition={1}, itemCount={2}, constraint=[{3}],", documentID, startPosition, itemCount, constraint);

            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            try
            {
                DataSet result;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    BMHelper.EnsureRepository(c);
                    
                    // The entity and its DocID attribute are taken from the repository prepared
                    // just above.
                    var entity = WebRepositoryManager.GetEntity("DOCOPERATION");
                    
                    var attribute = entity.GetAttribute("DocID");
                    
                    // The DocID equality is always part of the final constraint, whether or not
                    // the client sends one.
                    IConstraint resConst = AttributeConstraint.Equal(attribute, documentID);

                    // A null or empty client constraint leaves the DocID equality alone. Otherwise
                    // the XML is parsed and combined with it through GroupConstraint.Combine, and
                    // a parse failure ends in the catch below.
                    if (!string.IsNullOrEmpty(constraint))
                    {
                        var parsedConstraint = ConstraintLoader.LoadXmlConstraints(constraint);

                        resConst = GroupConstraint.Combine(new IConstraint[] { resConst, parsedConstraint });
                    }

                    // entity.Name serves as both the object type and the preprocessing name.
                    // ConstraintSaver turns the combined constraint back into the text the server
                    // takes.
                    result = c.Server.GetObjectsListData(c.SessionID, entity.Name, startPosition, itemCount, GroupAttributes.Members, null, ConstraintSaver.ConstraintSave(resConst), null, GetListOptions.None);
                    
                    BMHelper.PreprocessDataSet(result, entity.Name);
                }

                // save xml for debugging
                BMHelper.DumpDataset("GetDocumentOperationsList", documentID, result);

                return DataSerializer.AsString(result);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetDocumentOperationsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Перезагрузить файл. 
        /// </summary>
        [WebMethod(true, Description="Перезагрузить файл.")]
        public int ReloadVersion(int fileID, int versionID, byte[] content)
        {
            // Replaces the content of one version of a file with the uploaded bytes.
            log.InfoFormat("ReloadVersion. fileID={0}, versionID={1}, content={2},", fileID, versionID, content.GetText());

            try
            {
                long result;

                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // Null content becomes an empty stream, so the server always receives a
                    // stream. The long result is then cast to int like the other IDs.
                    var stream = new MemoryStream(content ?? new byte[] {});

                    result = c.Server.ReloadFileVersion(c.SessionID, fileID, versionID, stream);    
                }
                
                return (int)result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ReloadVersion. Ошибка перезагрузки файла ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        
        /// <summary>
        /// Проверить подпись файла. 
        /// </summary>
        [WebMethod(true, Description="Проверить подпись файла.")]
        public int CheckFileSign(int FileID, int OperID, int UserID)
        {
            // The server's int result is passed back unchanged; no other value is derived here.
            log.InfoFormat("CheckFileSign. FileID={0}, OperID={1}, UserID={2},", FileID, OperID, UserID);
            try
            {
                int res;

                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    res = c.Server.CheckFileSign(c.SessionID, FileID, OperID, UserID);
                }

                return res;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CheckFileSign. Ошибка проверки подписи файла ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        
        /// <summary>
        /// Сохранить ЭЦП операции над документом.
        /// </summary>
        [WebMethod(true, Description = "Сохранить ЭЦП операции над документом.")]
        public string SaveDocumentSign(int operationTypeID, int objectID, string operationESign, int[] filesIDs, string[] filesSigns)
        {
            // The argument checks run before the try, so their faults skip the catch-all logging.
            // Equal lengths are required because filesIDs[i] is paired with filesSigns[i].
            log.InfoFormat("SaveDocumentSign. operationTypeID={0}, objectID={1}, operationESign={2}, filesIDs={3}, filesSigns={4}", operationTypeID, objectID, operationESign, filesIDs.GetText(), filesSigns.GetText());
            if (filesIDs == null)
            {
                throw new InvalidArgumentFault(log, "SaveDocumentSign. fileIDs не задан");
            }
            if (filesSigns == null)
            {
                throw new InvalidArgumentFault(log, "SaveDocumentSign. filesSigns не задан");
            }
            if (filesIDs.Length != filesSigns.Length)
            {
                throw new InvalidArgumentFault(log, "SaveDocumentSign. Не совпадает количество идентификаторов файлов и количество подписей");
            }
            try
            {
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // Each signature arrives as base64 text and is decoded with
                    // Convert.FromBase64String, which throws FormatException on malformed text. A
                    // repeated file ID makes Dictionary.Add throw ArgumentException, and each int
                    // ID widens to the long key.
                    var essFiles = new Dictionary<long, byte[]>();
                    for (var i = 0; i < filesIDs.Length; i++)
                    {
                        essFiles.Add(filesIDs[i], Convert.FromBase64String(filesSigns[i]));
                    }
                    var operType = operationTypeID > 0 ? BMHelper.GetOperTypeName(c, operationTypeID) : null;
                    // The operation signature is decoded the same way, and a null operationESign
                    // makes FromBase64String throw ArgumentNullException inside the try. The
                    // trailing false and the two nulls are the same on every call.
                    c.Server.SaveDocumentSign(c.SessionID, operType, objectID, Convert.FromBase64String(operationESign), essFiles, false, null, null);
                }
                // Success is a plain text result. Failures come back as rethrown exceptions, never
                // as a different string.
                return "Success";
            }
            catch (Exception ex)
            {
                log.ErrorFormat("SaveDocumentSign. Ошибка сохранения ЭЦП ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Сохранить операцию над документом без подписи
        /// </summary>
        [WebMethod(true, Description = "Сохранить операцию над документом без подписи.")]
        public string SaveDocumentOperation(int operationTypeID, int objectID, bool rejected, string message)
        {
            // Writes an operation log entry with no signature. When objectID is positive, it also
            // updates the current user's document-operation record. The text result reflects only
            // the log write.
            log.InfoFormat("SaveDocumentOperation. operationTypeID={0}, objectID={1}, rejected={2}", operationTypeID, objectID, rejected);

            try
            {
                using(var c = BMWebSession.GetServerConnection(Session))
                {
                    var operType = operationTypeID > 0 ? BMHelper.GetOperTypeName(c, operationTypeID) : null;
                    // State code 3 is written when rejected is true and 2 otherwise; the same flag
                    // later picks the new document-operation status.
                    var state = rejected ? 3 : 2;
 
                    // The returned logID links the log entry to the document operation updated
                    // below and decides the final result.
                    var logID = c.Server.SaveOperToLog(c.SessionID, null, state, operType, objectID, null, message);

                    // A zero or negative objectID skips the document-operation update entirely.
                    if (objectID > 0)
                    {
                        var userID = BMHelper.GetCurrentUser(c);
                        // The record is looked up for this document, the current user and the
                        // resolved operation name. If none is found, only the log entry remains.
                        var doc = BMHelper.GetDocOperationData(c, objectID, userID, operType);
                        if (doc != null)
                        {
                            // Rejected maps to Executed, and accepted maps to Discussing. With
                            // rejected true and objectID 42, state 3 is logged and the record
                            // moves to Executed.
                            var newStatus = rejected ? DocOperationState.Executed : DocOperationState.Discussing;
                            // SubOperID and MailID values of zero or less are sent as -1; positive
                            // values pass unchanged.
                            var result = c.Server.SaveDocumentOperation(c.SessionID, doc.DocOperID, objectID, logID, doc.SubOperID > 0 ? doc.SubOperID : -1, operType, doc.MailID > 0 ? doc.MailID : -1, (int) newStatus, message, null, -1);
                            // A result below 1 is only logged as an error, and the method still
                            // answers from logID.
                            if (result < 1)
                            {
                                log.ErrorFormat("не обновилась ДПО {0} по документу {1} для пользователя {2}", doc.DocOperID, objectID, userID);
                            }
                        }
                    }

                    // logID 15 gives Success and 0 gives Failed, whatever the document-operation
                    // update did.
                    return logID > 0 ? "Success" : "Failed";                                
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
        [WebMethod(true, Description = "Сохранить ЭЦП операции над файлам.")]
        public string SaveFileVersionSign(int operationTypeID, byte[] operationESign, int fileID, byte[] fileSign)
        {
            // Unlike SaveDocumentSign, the signatures arrive as raw byte arrays, so no base64
            // decoding happens here. Both must be non-null, and that is checked before the try.
            log.InfoFormat("SaveFileVersionSign. operationTypeID={0}, operationESign={1}, fileID={2}, fileSign={3}", operationTypeID, operationESign.GetText(), fileID, fileSign.GetText());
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
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    var operType = operationTypeID > 0 ? BMHelper.GetOperTypeName(c, operationTypeID) : null;
                    c.Server.SaveFileVersionSign(c.SessionID, operType, operationESign, fileID, fileSign);
                }
                return "Success";
            }
            catch (Exception ex)
            {
                log.ErrorFormat("SaveFileVersionSign. Ошибка сохранения ЭЦП ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить список входящих поручений в папке конкретного пользователя. 
        /// </summary>
        [WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
        public string GetInstructionsFolderList(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging)
        {
            // The folder's archive status is looked up first, and Folder.AdjustConstraint rewrites
            // the client's constraint to match it. GetInstructionsFolderListCount does the same,
            // so a page and its count use the same adjusted constraint.
            log.InfoFormat("GetInstructionsFolderList. folderID={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}", folderID, startPosition, itemCount, groupAttributes, members.GetText(), constraint);

            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            try
            {
                DataSet result;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    var isArchive = FolderHelper.IsArchive(c, folderID);
                    constraint = Folder.AdjustConstraint(constraint, isArchive);
                    // InstructionType.Common together with the folder ID selects the folder's
                    // instructions. GetInstructionsList instead passes the client's type with -1
                    // in this slot.
                    result = c.Server.GetInstructionsListData(c.SessionID, InstructionType.Common, folderID, startPosition, itemCount, groupAttributes, members, constraint, default(GetListOptions), disableLogging);                    
                    BMHelper.PreprocessDataSet(result, "INSTRUCTION");
                }

                return DataSerializer.AsString(result);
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
        [WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
        public int GetInstructionsFolderListCount(int folderID, string constraint)
        {
            // The archive adjustment must stay identical to GetInstructionsFolderList. Changing it
            // in only one of the two methods would make the count differ from the listed pages.
            log.InfoFormat("GetInstructionsFolderListCount. folderID={0}, constraint={1}", folderID, constraint);

            try
            {
                int result;
                
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    var isArchive = FolderHelper.IsArchive(c, folderID);
                    constraint = Folder.AdjustConstraint(constraint, isArchive);
                    
                    // The server returns an int count here, so no narrowing cast is needed.
                    var count = c.Server.GetFolderInstructionsCount(c.SessionID, folderID, constraint);

                    result = count;    
                }
                
                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetInstructionsFolderListCount. Ошибка получения списка входящих поручений в папке конкретного пользователя ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        
        /// <summary>
        /// Получить список поручений конкретного пользователя по типу поручений. 
        /// </summary>
        [WebMethod(true, Description = "Получить список поручений конкретного пользователя по типу поручений.")]
        public string GetInstructionsList(InstructionType instructionType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging)
        {
            // Here the archive status comes from the instruction type itself, through the other
            // IsArchive overload, and not from a folder.
            log.InfoFormat("GetInstructionsList. instructionType={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}, disableLogging={6}", instructionType, startPosition, itemCount, groupAttributes, members.GetText(), constraint, disableLogging);

            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    // The adjusted constraint replaces the client's one before both the server
                    // call and any later use in this method.
                    var isArchive = FolderHelper.IsArchive(instructionType);
                    constraint = Folder.AdjustConstraint(constraint, isArchive);
                    ds = c.Server.GetInstructionsListData(c.SessionID, instructionType, -1, startPosition,
                                                            itemCount, groupAttributes, members, constraint,
                                                            default(GetListOptions),
                                                            disableLogging);
                    BMHelper.PreprocessDataSet(ds, "INSTRUCTION");
                }

                // save xml for debugging
                BMHelper.DumpDataset("GetInstructionsList", -1, ds);

                return DataSerializer.AsString(ds);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetInstructionsList. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить список входящих поручений в папке конкретного пользователя. 
        /// </summary>
        [WebMethod(true, Description = "Получить список входящих поручений в папке конкретного пользователя.")]
        public int GetInstructionsListCount(InstructionType instructionType, string constraint)
        {
            // Uses the same type-based archive adjustment as GetInstructionsList, so the count
            // matches the list for the same type and constraint.
            log.InfoFormat("GetInstructionsListCount. instructionType={0}, constraint={1}", instructionType, constraint);

            try
            {
                int result;
                
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    var isArchive = FolderHelper.IsArchive(instructionType);
                    constraint = Folder.AdjustConstraint(constraint, isArchive);
                    var count = c.Server.GetInstructionsCount(c.SessionID, instructionType, -1, constraint);

                    result = count;    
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
        [WebMethod(true, Description = "Получить реквизиты поручения.")]
        public string GetInstruction(int instructionID, GroupAttributes groupAttributes, string[] members, bool disableLogging)
        {
            // Reads one instruction's fields. disableLogging is forwarded to the server, while the
            // service's own info line is still written.
            log.InfoFormat("GetInstruction. instructionID={0}, groupAttributes={1}, members={2}, disableLogging={3}", instructionID, groupAttributes, members.GetText(), disableLogging);

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    ds = c.Server.GetInstructionData(c.SessionID, instructionID, groupAttributes, members, disableLogging);
                    BMHelper.PreprocessDataSet(ds, "INSTRUCTION");
                }

                return DataSerializer.AsString(ds);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetInstruction. Ошибка получения реквизитов поручения ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получение списка документов при полнотекстовом поиске.
        /// </summary>
        [WebMethod(true, Description = "Получение списка документов при полнотекстовом поиске.")]
        [Obsolete("Использовать IFileContentConstraint")]
        public string GetDocmentsFullTextSearch(string text, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint)
        {
            // Paging is adjusted before the text check. Null or empty text throws an
            // InvalidArgumentFault before the try, so the catch below never logs it. The Obsolete
            // attribute only warns C# callers at compile time; the web method itself stays
            // callable.
            log.InfoFormat("GetDocmentsFullTextSearch [obsolete]. text={0}, startPosition={1}, itemCount={2}, groupAttributes={3}, members={4}, constraint={5}", text, startPosition, itemCount, groupAttributes, members.GetText(), constraint);

            PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);
            if (String.IsNullOrEmpty(text))
            {
                throw new InvalidArgumentFault(log, "Обязательно введите текст поиска!");
            }

            try
            {
                DataSet ds;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    ds = c.Server.GetDocumentsFullTextSearchData(c.SessionID, text, startPosition, itemCount, groupAttributes, members, constraint);
                    BMHelper.PreprocessDataSet(ds, "DOCUMENT");
                }

                return DataSerializer.AsString(ds);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetDocmentsFullTextSearch [obsolete]. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Выставляет флаг «прочитан/непрочитан» для объекта.
        /// </summary>
        [WebMethod(true, Description = "Выставляет флаг «прочитан/непрочитан» для объекта.")]
        public void SetReadFlag(int objectId, bool read)
        {
            // The existence check throws inside the try, so a missing object is logged as an error
            // by the catch and rethrown like any other failure.
            log.InfoFormat("SetReadFlag. objectId={0}, read={1}", objectId, read);

            try
            {
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    if (!BMHelper.Exist(c, objectId))
                    {
                        throw new ObjectNotFoundFault("Объект с идентификатором {0} не существует в БД", objectId);
                    }
                    
                    // A true read flag adds a viewer for this session's ID, and a false one
                    // removes it; no user ID is passed.
                    if (read)
                    {
                        c.Server.AddViewer(c.SessionID, objectId);
                    }
                    else
                    {
                        c.Server.RemoveViewer(c.SessionID, objectId);        
                    }
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("SetReadFlag. Ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <returns>Номер версии.</returns>
        [WebMethod(Description = "Возвращает текущую версию сервиса")]
        public string GetServiceVersion()
        {
            // This is the only web method whose attribute omits the session flag, so it works
            // without session state and returns the build version directly.
            log.InfoFormat("GetServiceVersion.");

            return PortalUtils.BuildVersion;            
        }
        
        /// <summary>
        /// Лочит файлы для версий и возвращает актуальные файлы 
        /// </summary>
        [WebMethod(true, Description ="Лочит файлы для версий и возвращает актуальные файлы")]
        public int[] LockFilesForVersions(int[] versions)
        {
            // The ints are widened one by one into a long array for the server, with the shared
            // index i keeping the copy aligned with the input.
            log.InfoFormat("LockFilesForVersions. versions={0}", versions.GetText());

            try
            {
                var versionsX = new long[versions.Length];
                int i = 0;
                foreach (var v in versions)
                {
                    versionsX[i] = v;
                    ++i;
                }

                long[] actualFilesX;
                using(var c = BMWebSession.GetServerConnection(Session))
                {
                    actualFilesX = c.Server.LockFilesForVersions(c.SessionID, versionsX, false);
                }
                // One file ID must come back for each requested version. Any other count throws
                // InvalidOperationFault, which the catch logs and rethrows.
                if (actualFilesX.Length != versions.Length)
                {
                    throw new InvalidOperationFault("Полученное число файлов не совпадает с числом версий");
                }

                var actualFiles = new int[actualFilesX.Length];
                i = 0;
                foreach (var v in actualFilesX)
                {
                    // Each long is narrowed with checked, so an ID outside the int range throws
                    // OverflowException instead of wrapping; for 3000000000 the conversion fails.
                    actualFiles[i] = checked((int) v);
                    ++i;
                }

                // Input and output are logged together at info level, so each version can be
                // matched to the file ID returned for it.
                log.InfoFormat("LockFilesForVersions. input={0}, output={1}", versions.GetText(), actualFiles.GetText());
                return actualFiles;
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
        [WebMethod(true, Description = "Блокировка объекта")]
        public bool LockObject(int objectID)
        {
            // A false answer from the server becomes InvalidOperationFault, so a normal return is
            // always true.
            log.InfoFormat("LockObject. id={0}", objectID);

            try
            {
                bool result;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    result = c.Server.LockObject(c.SessionID, objectID);
                    if (!result)
                    {
                        throw new InvalidOperationFault("Не удалось заблокировать объект, id={0}", objectID);
                    }
                }
                return result;
            }
            catch (SoapException ex)
            {
                // A SoapException gets a warning with its message only, while other exceptions are
                // logged as errors with the full exception.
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
        [WebMethod(true, Description = "Разблокировка объекта")]
        public bool UnlockObject(int objectID)
        {
            // Mirrors LockObject: a false answer from the server becomes a fault, and a normal
            // return is always true.
            log.InfoFormat("UnlockObject. id={0}", objectID);

            try
            {
                bool result;
                using (var c = BMWebSession.GetServerConnection(Session))
                {
                    result = c.Server.UnlockObject(c.SessionID, objectID);
                    if (!result)
                    {
                        throw new InvalidOperationFault("Не удалось разблокировать объект, id={0}", objectID);
                    }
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
        /// Wraps content in a MemoryStream, using an empty array for null so the server always gets
        /// a stream, and adds it to the document with the given file type and name. Being static
        /// and internal, it needs only a connection, not this service's session. The long ID is
        /// cast to int without checked.
        /// </summary>
        internal static int AddFile(int documentID, int fileTypeID, string name, byte[] content, ITalbeViaConnection connection)
        {
            var stream = new MemoryStream(content ?? new byte[] { });
            var result = connection.Server.AddFileToDocument(connection.SessionID, documentID, fileTypeID, name, stream);
            
            return (int)result;
        }

        /// <summary>
        /// Works like AddFile: null content becomes an empty stream, the server adds it as a new
        /// version of fileID, and the long version ID is cast to int.
        /// </summary>
        internal static int AddVersion(int fileID, byte[] content, ITalbeViaConnection connection)
        {
            var stream = new MemoryStream(content ?? new byte[] { });
            var result = connection.Server.AddVersionToFile(connection.SessionID, fileID, stream);
            
            return (int)result;
        }

        /// <summary>
        /// Generic over ICollection, so string-name arrays can pair with string or int value
        /// arrays. Null or empty names fail first, then null or empty values, then unequal counts;
        /// with 3 names and 2 values, the third check throws. Each fault carries the calling
        /// method's name.
        /// </summary>
        private void ValidateKeyValues<Tn, Tv>(string methodName, ICollection<Tn> keyNames, ICollection<Tv> keyValues)
        {
            if (keyNames == null || keyNames.Count == 0)
            {
                throw new InvalidArgumentFault(log, "{0}. Имена ключей не заданы", methodName);
            }

            if (keyValues == null || keyValues.Count == 0)
            {
                throw new InvalidArgumentFault(log, "{0}. Значения ключей не заданы", methodName);
            }
            if (keyNames.Count != keyValues.Count)
            {
                throw new InvalidArgumentFault(log, "{0}. Число переданных ключей и значений на совпадает", methodName);
            }
        }
    }
}
