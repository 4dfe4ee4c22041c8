/*
 * Extends the server data manager (IDataManager plus IDataSource's request and transaction calls)
 * with the subsystems it exposes, such as cache, filters, rights, locks, repository, monitors and
 * plugins, and with single-purpose operations on files, rights, documents, mail, reports and
 * sessions. Most writing operations take an ITransactionEntry so that several calls can share one
 * transaction, which the caller ends through IDataSource.CommitTransaction or RollbackTransaction.
 * Report preparation follows the Begin/End asynchronous pattern. Identifiers appear as decimal in
 * some members and long in others, so callers convert between them.
 */
using System;
using System.Collections.Generic;
using System.Data;

using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.ChangeTracking;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.DataLayer.Interfaces.Plugins;

namespace TalbeVia.Server.DataLayer
{
   public interface IDataManagerEx : IDataManager, IDataSource
   {
      IExternalDataService ExternalDataSubsystem { get; }
      ICacheManager Cache { get; }
      IFilterManager FilterManager { get; }
      IActionRightsProvider ActionRightsProvider { get; }
      IOperationRightProvider OperationRightProvider { get; }

      bool ChangeUserPassword(string login, string password,
         string newPassword);
      void Shutdown();
      bool CopyRightsOnFile(decimal versionID, decimal fileID,
         ITransactionEntry transaction);
      bool CreateRightsOnFile(decimal docID, decimal sessionID,
         decimal fileID, ITransactionEntry transaction);
      /// <summary>
      /// The overload keyed by a Guid object plus a document number returns the new file ID as a
      /// string. The next overload, keyed by a long object ID, returns it as a long. Both need the
      /// repository as well as the transaction.
      /// </summary>
      string GetNewFileID(Guid objID, long documentID, ITransactionEntry transaction, IServerRepository repository);
      long GetNewFileID(long objID, ITransactionEntry transaction, IServerRepository repository);
      bool AddViewer(decimal objID, decimal sessionID, ITransactionEntry transaction);
      bool RemoveViewer(decimal objID, decimal sessionID, ITransactionEntry transaction);
      IOperationTypeList OperationTypes { get; }
      /// <summary>
      /// The recipients in copies are one string. State and priority are int, while the other
      /// identifiers are long.
      /// </summary>
      long NeMailReport(long instructionID, long sessionID, DateTime deliveryDateTime, DateTime execDateTime,
                        string text,
                        int mailStateID, long mailTypeID, long receiverID, long objectID, long resultID,
                        int priorityID, string copies, ITransactionEntry transaction);
      ILockServiceClient LockService { get; }
      IServerRepositoryManager RepositoryManager { get; }
      bool IsMyLock(decimal objectID, decimal userID, IServerEntity entity, ITransactionEntry transaction);
      bool DeleteCascadeInstruction(decimal objectID, decimal sessionID, ITransactionEntry transaction);
      decimal CreateUpdateDocFolder(decimal id, decimal sessionID, decimal ownerID, decimal parentID, string comments, string name, decimal filterType, decimal filterID, string storedProcedure, decimal refreshInterval, ITransactionEntry transaction);
      Version GetDatabaseVersion();
      /// <summary>
      /// Takes a database function name and a variable argument list and returns an untyped object,
      /// which the caller must cast to the type it expects.
      /// </summary>
      object SqlRunFunction(string name, params object[] args);
      decimal MoveDocumentToArchive(decimal sessionID, decimal documentID, ITransactionEntry transaction);
      long RestoreDocumentFromArchive(long sessionID, long documentID, ITransactionEntry transaction);
      long MoveDocument(long documentID, long journalID, string regNumber, int seqNumber, ITransactionEntry transaction);
      /// <summary>
      /// operID, objectID and error are nullable, so a log entry can be written without them.
      /// </summary>
      long SaveOperToLog(long sessionID, long? operID, int stateID, string operTypeName, long? objectID, int? error, string text, ITransactionEntry transaction);
      void DeleteObsoleteHiddenLinks(long rootFolderID, decimal userID, long hiddenFolderID);
      void RemoveFilterFromCache(long filterID);
      bool VerifyFilter(long filterID, IReadQuery query, IEntity entity);
      string GetReports(decimal userID, int operTypeID);
      DataTable GetParameterValuesList(string userID, int reportID, int paramNum, string tableName, string infoField, string keyField, string parentField);
      string GetReportLanguages();
      ReportParameters GetReportParameters(int reportID, string languagePrefix);
      ReportParameters GetNewReportParameters(int reportId, string languagePrefix);

      /// <summary>
      /// Under the standard asynchronous pattern, callback receives the IAsyncResult. That result,
      /// or the one returned here, must be passed to EndPrepareReport to get the ReportResponse.
      /// </summary>
      IAsyncResult BeginPrepareReport(decimal userId, int reportId, Guid reportSessionId, ReportParameters parameters,
                                      AsyncCallback callback, object state);
      ReportResponse EndPrepareReport(IAsyncResult result);
      /// <summary>
      /// Cancellation, GetCompletedReports and CheckReportCompletion address report runs by user
      /// and Guid rather than by IAsyncResult. They can therefore be called without holding the
      /// result of BeginPrepareReport.
      /// </summary>
      void CancelPrepareReport(decimal userId, Guid reportId);
      List<Guid> GetCompletedReports(decimal userId);
      List<TalbeVia.Common.Interfaces.CommonTypes.Reports.ReportInfo> GetReportsState(long userId);
      ReportResponse CheckReportCompletion(long userId, Guid reportInstanceId);

      string CheckReportParameters(decimal userID, int reportID, ReportParameters parameters);
      /// <summary>
      /// Returns the report as a byte array and gives a file name through the out parameter.
      /// </summary>
      byte[] CreateReport(decimal userID, int reportID, ReportParameters parameters, out string fileName);

      int DeleteFileVersion(long documentID, long versionID, long dsVersionID, long userID, ITransactionEntry transaction);

      decimal NeVisaItem(decimal ID, decimal sessionID, decimal DocID, decimal UserID, decimal OperID, decimal SubOperID, string OperTypeName, decimal MailID, int StateID, string Notes, string Comments, int ordNum, ITransactionEntry transaction);
      decimal NewOperationEx(decimal ID, decimal sessionID, string OperTypeName, int StateID, int Error, string Text, decimal MemberID, decimal ObjectID, decimal MailID, ITransactionEntry transaction);

      bool DeleteDocument(decimal documentID, decimal userID, ITransactionEntry transaction);

      bool SendInstructionProjectToMailClient(decimal instructionID,
                                              ITransactionEntry transaction, int senderID);
      int CreateDocumentSheaf(decimal sessionID, decimal parentID, decimal childID,
                              decimal sheafTypeID, string comment, ITransactionEntry transaction);

      void ShrinkChangeLog();

      /// <summary>
      /// Object IDs map to change times, the same dictionary shape that
      /// IChangeTrackingService.InformAboutChange accepts.
      /// </summary>
      void UpdateObjectChangeTime(IDictionary<long, DateTime> list);
      void UpdateInstructionsTargets(
         long userID, long folderID, IDictionary<long, long> list);
      IEnumerable<MailRuleData> GetMailRules(long userID);

      long[] GetInstructionsTree(long[] instructionIds);

      bool CloseExpiredSession(long sessionID, DateTime lastValidTime);
      IPerformanceMonitor PerformanceMonitor { get; }
      IHealthMonitor HealthMonitor { get; }

      IPluginManager Plugins { get; }
   }
}
