/*
 * Exposes SOAP helpers for chunked content upload and for reading the server clock, each working
 * through a server connection taken from the caller's ASP.NET session. An upload starts with
 * StartUpload, which returns an upload id, continues with Upload calls carrying chunks and
 * offsets, and ends with CompleteNewVersion for an existing file or CompleteNewFile for a
 * document, both given the expected length and hash. Every upload method first calls
 * RefreshSession to ping the server session. Every method turns a ValidationException into an
 * InvalidArgumentFault and logs and rethrows anything else.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ComponentModel;


using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Authentication;

using TalbeVia.CommonTypes.Core;
using TalbeVia.CommonTypes.ServiceLoaders;
using TalbeVia.CommonTypes.Types;
using TalbeVia.Client.Core.Helpers;

using TalbeVia.Common.Authentication.Converts;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.Monitoring.Types;
using TalbeVia.Common.Interfaces.Versions.Types;
using TalbeVia.CommonTypes.Authentication.Login;
using TalbeVia.CommonTypes.Filtering;
using TalbeVia.Core.Authentication;
using TalbeVia.Core.Security;
using TalbeVia.CommonTypes.Attributes.Types;
using TalbeVia.CommonTypes.Types.Config;
using TalbeVia.Common.Interfaces.Files.Types;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Helpers;
using TalbeVia.Web.BusinessLogic.Security;
using TalbeVia.Web.BusinessLogic.Settings;
using TalbeVia.Web.BusinessLogic.Session;
using TalbeVia.Web.BusinessLogic.Utils;
using TalbeVia.Core.Security.Certificate;
using TalbeVia.Web.BusinessLogic.Exceptions.Authentication;
using TalbeVia.Web.BusinessLogic.Exceptions.Diagnostics;
using TalbeVia.Web.BusinessLogic.Exceptions.Utils;
using TalbeVia.Common.Interfaces.Security.Types;
using TalbeVia.Common.Interfaces.Security;
using TalbeVia.Common.Interfaces.Security.Exceptions;
using TalbeVia.CommonTypes.Types.Security;
using TalbeVia.WebServices.Server.Interfaces;
using SCore = TalbeVia.Common.Interfaces.ICoreService;

namespace TalbeVia.WebService
{
   /// <summary>
   /// Сервис предоставляет вспомогательные методы для работы с TalbeVia
   /// </summary>
   [WebService(Description = "Сервис предоставляет вспомогательные методы для работы с TalbeVia",
      Namespace = "http://schemas.contentserver.example/ContentServer/Utils/ws/201101")]
   [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
   [WebServiceBinding(Name = "UtilsSoap12", Namespace = "http://schemas.contentserver.example/ContentServer/Utils/ws/201101")]
   [WebServiceBinding(Name = "UtilsSoap", Namespace = "http://schemas.contentserver.example/ContentServer/Utils/ws/201101")]
   [ToolboxItem(false)]
   public class Utils : System.Web.Services.WebService, IUtilsSoap12
   {
      static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Reached only through the explicit IUtilsSoap12 member below. It returns the server's local
      /// clock reading and gives its UTC offset in hours, so +03:00 yields 3.0 and +05:30 yields
      /// 5.5.
      /// </summary>
      private DateTime GetServerTime(out double utcOffset)
      {
         log.Info("GetServerTime");
         try
         {
            using (var connection = BMWebSession.GetServerConnection(Session))
            {
               // The core server returns a DateTimeOffset; its DateTime property drops the offset,
               // which is why the offset goes back through the out parameter.
               var dateTimeOffset = ((SCore)connection.Server).GetServerTime();
               utcOffset = dateTimeOffset.Offset.TotalHours;
               return dateTimeOffset.DateTime;
            }
         }
         catch (ValidationException ex)
         {
            // The validation message becomes the fault message, with the original exception passed
            // along. This catch must come before the general Exception catch, since C# rejects a
            // catch for a derived type after one for its base.
            throw new InvalidArgumentFault(log, ex, ex.Message);
         }
         catch (Exception e)
         {
            // Unexpected errors are logged with the build version and rethrown with their original
            // stack trace.
            log.ErrorFormat("GetServerTime. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, e);
            throw;
         }
      }

      #region Upload / Download

      /// <summary>
      /// Начало загрузки контента на сервер
      /// </summary>
      /// <param name="firstChunk">Первый чанк контента</param>
      /// <returns>Идентификатор загрузки</returns>
      [WebMethod(EnableSession = true)]
      public string StartUpload(byte[] firstChunk)
      {
         // A null chunk is logged with length -1, which tells it apart from an empty chunk logged
         // as 0.
         log.InfoFormat("StartUpload. content=[{0}]", firstChunk == null ? -1 : firstChunk.Length);

         try
         {
            using (var connection = BMWebSession.GetServerConnection(Session))
            {
               // The ping runs before the upload work on the same connection; a false result only
               // logs a warning and does not stop the call.
               RefreshSession(connection);
               return FileHelper.StartUpload(connection, firstChunk);
            }
         }
         catch (ValidationException ex)
         {
            throw new InvalidArgumentFault(log, ex, ex.Message);
         }
         catch (Exception e)
         {
            log.ErrorFormat("StartUpload. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, e);
            throw;
         }
      }

      /// <summary>
      /// Загрузка (#кусочка файла на сервер по ранее полученному идентификатору загрузки)
      /// </summary>
      /// <param name="uploadID">Идентификатор загрузки на сервере, получается из метода StartUpload</param>
      /// <param name="content">#кусочек файла</param>
      /// <param name="offset">Смещение</param>
      [WebMethod(EnableSession = true)]
      public void Upload(string uploadID, byte[] content, long offset)
      {
         log.InfoFormat("Upload. uploadID=[{0}], len={1}, offset={2}", uploadID, content == null ? -1 : content.Length, offset);

         try
         {
            using (var connection = BMWebSession.GetServerConnection(Session))
            {
               RefreshSession(connection);

               // Where the chunk is placed is left to FileHelper; this method only forwards the
               // id, bytes and offset after the session ping.
               FileHelper.Upload(connection, uploadID, content, offset);
            }
         }
         catch (ValidationException ex)
         {
            throw new InvalidArgumentFault(log, ex, ex.Message);
         }
         catch (Exception e)
         {
            log.ErrorFormat("Upload. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, e);
            throw;
         }
      }
#pragma warning disable 612,618
      /// <summary>
      /// Завершить загрузку новой версии файла
      /// </summary>
      /// <param name="uploadID">Идентификатор загрузки</param>
      /// <param name="fileID">Идентификатор файла</param>
      /// <param name="length">Длина (для проверки)</param>
      /// <returns>Идентификатор версии</returns>
      /// <param name="hashAlgorithm">хэш алгоритм</param>
      /// <param name="hash">Хэш загруженного файла на сервере</param>
      [WebMethod(EnableSession = true)]
      public long CompleteNewVersion(string uploadID, long fileID, long length, HashAlgorithm hashAlgorithm, byte[] hash)
      {
         // Logs the ids, length and algorithm, but not the hash bytes.
         log.InfoFormat("CompleteNewVersion. uploadID=[{0}], fileID={1}, length={2}, alg={3}", uploadID, fileID, length, hashAlgorithm);
         try
         {
            using (var connection = BMWebSession.GetServerConnection(Session))
            {
               RefreshSession(connection);
               // Returns the version id that FileHelper.CompleteNewVersion produces; the
               // connection is disposed once it returns.
               return FileHelper.CompleteNewVersion(connection, uploadID, fileID, length, hashAlgorithm, hash);
            }
         }
         catch (ValidationException ex)
         {
            throw new InvalidArgumentFault(log, ex, ex.Message);
         }
         catch (Exception e)
         {
            log.ErrorFormat("Upload. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, e);
            throw;
         }
      }

      /// <summary>
      /// Изменить информацию о файле документа
      /// </summary>
      /// <param name="uploadID">Идентификатор загрузки</param>
      /// <param name="documentID">Идентификатор документа</param>
      /// <param name="fileTypeID">Тип файла - Примечание, основной файл</param>
      /// <param name="fileName">Имя файла</param>
      /// <param name="length">Длина (для проверки)</param>
      /// <param name="hashAlgorithm">хэш алгоритм</param>
      /// <param name="hash">Хэш загруженного файла на сервере</param>
      /// <returns>Идентификатор версии</returns>
      [WebMethod(EnableSession = true)]
      public long CompleteNewFile(string uploadID, long documentID, long fileTypeID, string fileName, long length, HashAlgorithm hashAlgorithm, byte[] hash)
      {
         log.InfoFormat("CompleteNewFile. uploadID=[{0}], docID={1}, length={2}, name=[{3}] alg={4}", uploadID, documentID, length, fileName, hashAlgorithm);

         try
         {
            using (var connection = BMWebSession.GetServerConnection(Session))
            {
               RefreshSession(connection);
               // Same completion step as CompleteNewVersion, but the upload is attached to a
               // document as a new file with the given type and name.
               return FileHelper.CompleteNewFile(connection, uploadID, documentID, fileTypeID, fileName, length, hashAlgorithm, hash);
            }
         }
         catch (ValidationException ex)
         {
            throw new InvalidArgumentFault(log, ex, ex.Message);
         }
         catch (Exception e)
         {
            log.ErrorFormat("Upload. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, e);
            throw;
         }
      }
#pragma warning restore 612,618
      #endregion Upload / Download

      #region IUtilsSoap12 Members
      /// <summary>
      /// Explicit interface member that forwards to the private GetServerTime, which holds the
      /// logging and error translation.
      /// </summary>
      [WebMethod(EnableSession = true)]
      DateTime IUtilsSoap12.GetServerTime(out double utcOffset)
      {
         return GetServerTime(out utcOffset);
      }

      #endregion

      /// <summary>
      /// Public static so each upload method can call it on a connection it already has open. A
      /// false result from PingSession is logged as a warning and nothing is thrown.
      /// </summary>
      public static void RefreshSession(ITalbeViaConnection connection)
      {
         var retVal = ((SCore)connection.Server).PingSession(connection.SessionID);
         if (!retVal)
         {
            log.WarnFormat("PingSession вернул результат {0}", retVal);
         }
      }
   }
}
