/*
 * A disposable external component, initialised with the data manager through
 * IInitializableDataService. It reports licence state and date and handles report parameters and
 * report creation given login, password, SQL type and database. It exports objects, manuals and
 * documents as strings with descriptions through out, imports a document from XML into a journal,
 * and reads, verifies and certifies signature bytes.
 */
using System;
using TalbeVia.CommonTypes;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   /// <summary>
   /// Предоставляет механизмы взаимодействия с внешними источниками данных, 
   /// включая определение прав доступа пользователей к их данным.
   /// </summary>
   public interface IExternalDataService : IDisposable, IInitializableDataService
   {
      DateTime? LicenseDate { get; }
      bool IsLicencedUsersLimitExceeded { get; }
      bool IsServerLicenceValid { get; }

      string GetReportParameters(int id, string languagePrefix,
         string login, string password, string sqlType, string database);

      string CheckReportParameters(int id,
         string login, string password, string sqlType, string database,
         string parametersXml);

      string CreateReport(int id, string login, string password, string sqlType, string database,
         string parametersXml);

      string ExportObject(int exportOption, int objectID, out string description);

      string ExportManuals(int exportOption, string objectTypeID);

      string ExportObjects(int exportOption, string vocabularyObjectIDs);

      string ExportDocument(int exportOption, int docID, out string description, out string fieldNames);

      int ImportDocument(string xml, int journalId, ImportDocumentOptions options);

      SignInfo GetSignInfo(byte[] signature);

      /// <summary>
      /// Returns an int result rather than a bool.
      /// </summary>
      int VerifyFileSign(string filePath, byte[] signature);

      byte[] CertifySignature(byte[] clientSignature);
   }

}
