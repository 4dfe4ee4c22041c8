/*
 * Serves one stored file as an HTTP download. ProcessRequest first has BMService ensure a user
 * session, then takes the file number from the ID query value or from a guid value and loads the
 * file's attributes to build a download name. It fetches the content through the connection kept
 * in the session and writes it to the response in 8 KB chunks, with a content type chosen from the
 * extension. Bad or missing input yields 400, missing attributes 404, access and licence errors
 * 403, and any other failure the generic error status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.CommonTypes.ServerTypes;
using log4net;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.CommonTypes.Streaming;
using LendingService;
using TalbeVia.Web.BusinessLogic.Exceptions;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using BraleMex.Utils;
using TalbeviaAuthenticationProvider;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Repository;

namespace TalbeVia.WebService
{
    /// <summary>
    /// Summary description for File
    /// </summary>
    public class File : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Определяет, может ли данный экземпляр HTTP-обработчика могут быть использован повторно. 
        /// </summary>
        /// <returns>
        /// Значение true, если данный экземпляр HTTP-обработчика пригоден для повторного использования в других запросах; в противном случае — значение false.
        /// </returns>
        public bool IsReusable
        {
            get
            {
                // Reuse across requests is possible because the handler keeps no instance fields,
                // only the static logger.
                return true;
            }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Загружает в выходной поток указанный файл.
        /// </summary>
        /// <param name="context">
        /// Объект <see cref="HttpContext"/>, обеспечивающий ссылку на используемые при обработке HTTP-запроса внутренние серверные объекты 
        /// (<see cref="HttpRequest"/>, <see cref="HttpResponse"/>, и <see cref="HttpSessionState"/>).
        /// </param>
        public void ProcessRequest(HttpContext context)
        {
            log.DebugFormat("Загрузка файла, вход.");
            try
            {
                string fileName;
                int fileId;
                using (BMService bmService = new BMService())
                {
                    // Without a session the request stops with an error status before any query
                    // value is read.
                    if (!bmService.EnsureUserSession(context))
                    {
                        log.WarnFormat("Не удалось открыть сессию");
                        context.Response.SetErrorStatus("Не открыта сессия");
                        return;
                    }


                    string fileIdStr = context.Request.GetQueryStringByKey("ID");
                    string guidStr = context.Request.GetQueryStringByKey("guid");
                    log.InfoFormat("Загрузка файла, id=`{0}`, guid=`{1}`", fileIdStr, guidStr);
                    // At most one of ID or guid may be given; a request carrying both is rejected
                    // with 400.
                    if (guidStr != null)
                    {
                        if (fileIdStr != null)
                        {
                            log.WarnFormat("Указаны оба атрибута: id=`{0}`, guid=`{1}`", fileIdStr, guidStr);
                            context.Response.SetStatus(HttpStatusCode.BadRequest, Messages.MsgNotFileContent);
                            return;
                        }

                        if (!GuidHelper.IsGuid(guidStr))
                        {
                            log.WarnFormat("Формат Guid не опознан: `{0}`", guidStr);
                            context.Response.SetStatus(HttpStatusCode.BadRequest, Messages.MsgNotFileContent);
                            return;
                        }
                        // From here the number the guid holds goes through the same conversion and
                        // zero check as a numeric ID.
                        fileIdStr = GuidHelper.GetStringValueFromGuid(guidStr);
                    }
                    // An id of 0 is rejected with 400, and input that does not parse is judged by
                    // whatever TryConvertTo leaves in fileId.
                    CommonUtils.TryConvertTo(fileIdStr, out fileId);
                    if (fileId == 0)
                    {
                        log.WarnFormat(@"Не передан корректный идентификатор файла [{0}]", fileIdStr);
                        context.Response.SetStatus(HttpStatusCode.BadRequest, Messages.MsgNotFileContent);
                        return;
                    }

                    var fileDs = context.GetFileAttributesById(fileId);

                    fileName = GetFileName(fileDs);
                    // Null means no attribute row was found and gives 404, while an empty name
                    // still lets the download proceed under file.dat.
                    if (fileName == null)
                    {
                        log.WarnFormat(@"Не найдены данные на файл id={0}", fileId);
                        context.Response.SetStatus(HttpStatusCode.NotFound, Messages.MsgNotFileContent);
                        return;
                    }
                    if (string.IsNullOrEmpty(fileName))
                    {
                        log.WarnFormat(@"Не найдено имя файла. Будет подставлено имя по-умолчанию");
                        fileName = "file.dat";
                    }
                }

                log.DebugFormat(@"метод ProcessRequest идентификатор {0} для файла {1}", fileId, fileName);
                // Content is fetched after BMService is disposed, through
                // BMWebSession.GetServerConnection, which rebuilds the connection from the
                // session's UserSession Guid and throws SessionException if none is stored.
                using (var fileStream = GetFileContent(context.Session, fileId))
                {
                    // The name is URL-path-encoded before it goes into the header, and
                    // Content-Length relies on the returned stream reporting its full length.
                    context.Response.AddHeader("Content-Disposition", String.Format("attachment; filename=\"{0}\";", HttpUtility.UrlPathEncode(fileName)));
                    context.Response.AddHeader("Content-Length", fileStream.Length.ToString());
                    string type = Path.GetExtension(fileName);
                    context.Response.ContentType = GetContentType(type);
                    byte[] buffer = new byte[8192];
                    int cnt;
                    // Each 8 KB chunk is flushed at once, so the client receives data while the
                    // rest of the stream is still being read.
                    while ((cnt = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        context.Response.OutputStream.Write(buffer, 0, cnt);
                        context.Response.Flush();
                    }
                }
                context.Response.Flush();
                log.Debug(@"метод ProcessRequest, выход");
            }
            catch (AccessDeniedException dex)
            {
                log.Error(@"метод ProcessRequest", dex);
                // Access denial gets 403 with the fixed no-view-right message, while a licence
                // error passes its own exception message to the client.
                context.Response.SetStatus(HttpStatusCode.Forbidden, Messages.ErrNotViewFileRight);
            }
            catch (LicenceException lex)
            {
                log.Error(@"Метод ProcessRequest", lex);
                context.Response.SetStatus(HttpStatusCode.Forbidden, lex.Message);
            }
            catch (Exception ex)
            {
                log.Error(@"метод ProcessRequest", ex);
                // Any other exception, including SessionException from the connection lookup, is
                // reported through SetErrorStatus with its message.
                context.Response.SetErrorStatus(ex.Message);
            }//try
        }

        /// <summary>
        /// Builds the download name from the first attribute row: FileName when present, otherwise
        /// the version Name, with FileExtension forced on, so FileName 'report.old' with extension
        /// 'pdf' gives 'report.pdf'. Path.ChangeExtension returns a null or empty name unchanged,
        /// so an empty FileName with a null Name yields null (404 in the caller) and with an empty
        /// Name yields an empty string (file.dat).
        /// </summary>
        private static string GetFileName(DataSet fileDs)
        {
            if (fileDs == null || fileDs.Tables.Count == 0 || fileDs.Tables[0].Rows.Count == 0)
            {
                log.Warn(@"Нельзя определить имя файла");
                return null;
            }
            //extension, имя файла и имя версии должны быть определены.
            DataRow dr = fileDs.Tables[0].Rows[0];
            string extension = dr.AsString("FileExtension");
            string filename = dr.AsString("FileName");
            string versionName = dr.AsString("Name");
            if (string.IsNullOrEmpty(filename))
            {
                log.DebugFormat(@"Вместо имени файла будет использовано имя версии {0}", versionName);
                return Path.ChangeExtension(versionName, extension);
            }
            return Path.ChangeExtension(filename, extension);
        }

        /// <summary>
        /// Copies the whole transport stream into a HybridDoubleStream and returns its read side,
        /// so the server connection is disposed before the caller starts writing the response.
        /// </summary>
        private static Stream GetFileContent(HttpSessionState session, int fileId)
        {
            log.DebugFormat(@"Метод GetFileContent, вход. идентификатор документа {0}", fileId);
            using (IDisposableTalbeViaConnection serverConnection = BMWebSession.GetServerConnection(session))
            {
                using (var hybridStream = new HybridDoubleStream())
                {
                    // Используем хитрый трюк, далее транспортный поток (в котором лежит искомое) тупо копируется, 
                    // а потом возвращаем с него читающий дубль.
                    using (var tempr = hybridStream.GetWriteStream())
                    using (var realStream = serverConnection.Server.GetFileStream(serverConnection.SessionID, fileId))
                        realStream.CopyTo(tempr);
                    // By this point the write stream and the server stream are both closed, so the
                    // read side sees the complete copy.
                    return hybridStream.GetReadStream();
                }
            }
        }
        private static string GetContentType(string type)
        {
            // Matching ignores case and includes the dot; an empty extension or any unlisted one,
            // such as '.jpeg' or '.tif', gets application/octet-stream.
            switch (type.ToUpper())
            {
                case ".DOCX":
                    return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case ".DOC":
                    return "application/msword";
                case ".XLS":
                    return "application/vnd.ms-excel";
                case ".XLSX":
                    return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case ".PDF":
                    return "application/pdf";
                case ".JPG":
                    return "image/jpeg";
                case ".TIFF":
                    return "image/tiff";
                case ".GIF":
                    return "image/gif";
                case ".PNG":
                    return "image/png";
                case ".TXT":
                    return "text/plain";
                default:
                    return "application/octet-stream";
            }
        }

    }
}
