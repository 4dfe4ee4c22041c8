/*
 * Static helpers for the web service's HTTP handlers. They set response status codes, open a
 * server session for the current HTTP session, and load document and file data as DataSets.
 * Sessions open either with credentials from app settings or with the Windows identity, depending
 * on the SingleUserAccount setting. Each server query takes a connection from BMWebSession for the
 * current HTTP session and disposes it when its using block ends. Lookups that filter by attribute
 * call EnsureRepository first so that WebRepositoryManager can resolve the DOCUMENT and VERSION
 * attributes. A lookup by GUID first finds the numeric ID and then reuses GetDocumentById.
 */
using System;
using System.Data;
using System.Net;
using System.Reflection;
using System.Web;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Components;
using BraleMex.Utils;
using log4net;
using System.Collections.Generic;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.WebService
{
    internal static class PortalUtils
    {

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Computed once during type initialization from this assembly and exposed through
        /// BuildVersion.
        /// </summary>
        private static readonly string _build = TalbeVia.CommonTypes.Utils.CommonUtils.GetAssemblyBuildVersion(typeof(PortalUtils).Assembly);

        /// <summary>
        /// Used when the SingleUserAccount app setting is missing, so Windows-identity sessions are
        /// the default.
        /// </summary>
        private const bool SingleUserAccountDefault = false;

        internal static void SetStatus(this HttpResponse response, HttpStatusCode statusCode, string message)
        {
            // Drops any buffered body output so the response carries only the status set below.
            response.ClearContent();
            response.StatusCode = (int)statusCode;
            response.StatusDescription = message;
        }


        /// <summary>
        /// Always reports HTTP 500 with the given text as the status description.
        /// </summary>
        internal static void SetErrorStatus(this HttpResponse response, string message)
        {
            SetStatus(response, HttpStatusCode.InternalServerError, message);
        }


        /// <summary>
        /// Returns the server's result from opening the session. In single-account mode the
        /// password may be empty, but an empty user name fails at once without contacting the
        /// server.
        /// </summary>
        internal static bool OpenSession(BMService bmService)
        {
            log.Debug("Метод OpenSession, вход");
            Boolean result;
            Boolean singleUserAccount = AppSettingsHelper.GetAppSettingsBool("SingleUserAccount", SingleUserAccountDefault);

            if (singleUserAccount)
            {
                String serverUserName = AppSettingsHelper.GetAppSettingsString("ServerUserName", String.Empty);
                String serverPassword = AppSettingsHelper.GetAppSettingsString("ServerPassword", String.Empty);

                // An empty string is also the fallback when the setting is absent, so a missing
                // ServerUserName ends here with false.
                if (serverUserName == String.Empty)
                {
                    log.Debug("Метод OpenSession, Имя пользователя не определено");
                    return false;
                }

                log.InfoFormat("Открытие сессии пользователем {0} в режиме singleUserAccount {1}", "ServerUserName",
                        singleUserAccount);
                result = bmService.OpenServerSession(serverUserName, serverPassword);
                log.DebugFormat("Метод OpenSession, выход. {0}", result);
                return result;
            }

            log.InfoFormat("Открытие сессии пользователем {0} в режиме singleUserAccount {1}",
                    "ServerUserName", singleUserAccount);
            result = bmService.OpenWindowsServerSession();
            log.DebugFormat("Метод CreateSession, выход. {0}", result);
            return result;
        }



        /// <summary>
        /// Returns null for ID 0 or a null context; negative IDs still go to the server. Only the
        /// FILES attribute group is requested, with all attributes, for a Document-type object.
        /// </summary>
        public static DataSet GetDocumentById(HttpContext context, int documentId)
        {
            log.DebugFormat("Метод GetDocumentByID, вход. идентификатор документа {0}", documentId);
            if (documentId == 0 || context == null)
            {
                return null;
            }
            string[] documentGroups = { "FILES" };


            DataSet documentData;
            using (var cnx = BMWebSession.GetServerConnection(context.Session))
            {
                // documentId is widened to long for the server call; 0L is passed as the leading
                // numeric argument.
                documentData = cnx.Server.GetDocumentData(cnx.SessionID, 0L, (long)documentId, ServerTypes.DocumentType.Document, ServerTypes.GroupAttributes.All, documentGroups
                    , false);
            }
            BMHelper.DumpDataset("GetDocumentById" , documentId , documentData);
            return documentData;
        }



        /// <summary>
        /// Looks up the DOCUMENT whose UID attribute equals the GUID, then reloads that document by
        /// numeric ID so both lookups return the same shape of data.
        /// </summary>
        public static DataSet GetDocumentByGuid(HttpContext context, Guid docGuid)
        {
            log.DebugFormat("Метод GetDocumentByGuid, вход. GUID документа {0}", docGuid);
            if (docGuid == Guid.Empty || context == null)
            {
                return null;
            }

            PortalUtils.EnsureRepository(context);

            IAttribute uidAttribute = WebRepositoryManager.GetAttribute("DOCUMENT", "UID");

            int docId;
            using (var cnx = BMWebSession.GetServerConnection(context.Session))
            {
                AttributeConstraint ac = AttributeConstraint.Equal(uidAttribute, docGuid);
                DataSet documentBaseData = cnx.Server.GetObjectsListData(
                    cnx.SessionID, "DOCUMENT",
                    -1, -1, ServerTypes.GroupAttributes.None, null,
                    ConstraintSaver.ConstraintSave(ac),
                        null,
                        GetListOptions.None);

                // When nothing matches, the list result itself is returned, so the caller may get
                // null or an empty table rather than document data.
                if (documentBaseData == null || documentBaseData.Tables.Count == 0 || documentBaseData.Tables[0].Rows.Count == 0)
                {
                    log.WarnFormat("GetDocumentByGuid. Document ID is not defined. uid={0}", docGuid);
                    return documentBaseData;
                }

                // Only the first matching row is used; any further rows with the same UID are
                // ignored.
                docId = documentBaseData.Tables[0].Rows[0].AsInt("ID");
                log.InfoFormat("GetDocumentByGuid. ID={0} detected for uid={1}", docId, docGuid);
            }

            // Called after the using block has disposed the first connection; GetDocumentById
            // opens its own.
            return GetDocumentById(context, docId);
        }

        /// <summary>
        /// Files are stored as VERSION objects, so the query filters VERSION by its ID attribute
        /// and returns all attribute groups. Any ID below 1 returns null.
        /// </summary>
        public static DataSet GetFileAttributesById(this HttpContext context, int fileId)
        {
            log.InfoFormat("GetFileAttributesById, вход. ID= {0}", fileId);
            if (fileId < 1)
            {
                return null;
            }

            PortalUtils.EnsureRepository(context);

            IAttribute idAttribute = WebRepositoryManager.GetAttribute("VERSION", "ID");

            using (var cnx = BMWebSession.GetServerConnection(context.Session))
            {
                AttributeConstraint ac = AttributeConstraint.Equal(idAttribute, fileId);
                DataSet fileAttributesData = cnx.Server.GetObjectsListData(cnx.SessionID, "VERSION",
                   -1,
                   -1,
                   ServerTypes.GroupAttributes.All,
                   null,
                   ConstraintSaver.ConstraintSave(ac),
                   null,
                    GetListOptions.None);

                BMHelper.DumpDataset("GetFileAttributesById", fileId, fileAttributesData);
                return fileAttributesData;
            }
        }



        /// <summary>
        /// Returns an empty string for a null request, but null when the key is absent from the
        /// query string, as the NameValueCollection indexer does.
        /// </summary>
        public static string GetQueryStringByKey(this HttpRequest httpRequest, string key)
        {
            if (httpRequest == null)
            {
                return string.Empty;
            }
            return httpRequest.QueryString[key];
        }


        /// <summary>
        /// Opens a server session only when BMWebSession has none for this HTTP session; it returns
        /// false only when that attempt fails.
        /// </summary>
        public static bool EnsureUserSession(this BMService bmService, HttpContext context)
        {
            if (!BMWebSession.UserSessionExists(context.Session))
            {
                if (!OpenSession(bmService))
                {
                    return false;
                }
            }

            return true;
        }


        public static string BuildVersion => _build;

        /// <summary>
        /// Connection is scoped to the single repository check and disposed right after.
        /// </summary>
        public static void EnsureRepository(HttpContext context)
        {
            using (var cnx = BMWebSession.GetServerConnection(context.Session))
            {
                BMHelper.EnsureRepository(cnx);
            }
        }
    }
}
