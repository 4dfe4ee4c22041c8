/*
 * Registers a document from a card in a journal as one batch step. When the document is
 * re-registered from an earlier one, it also copies that document's signatures and document
 * operations onto the new document. Parse checks that the card entity exists, expands macros in
 * the members, requests a shared lock on the journal and registers the step's future result under
 * NEWDOCUMENT. Prepare reads the base document's data only when re-registering. Execute creates
 * the document. Postprocess then writes the copies, reading the new document ID through
 * FutureResult.Get().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.Batches
{
	internal class RegisterDocumentProcessor : BatchProcessor
	{
	  private readonly RegisterDocumentOperation _createOp;

	  public RegisterDocumentProcessor(RegisterDocumentOperation createOp, IBatchContext context)
	    : base(createOp, context)
	  {
	    _createOp = createOp;
	  }

	  #region Execute
	  public override CompoundKey Execute()
	  {
	    // Members may refer to results of earlier batch steps. Those results exist only once those
	    // steps have executed, so they are resolved here and not in Parse.
	    ReplaceFutures(_createOp.Members);
	    var request = new RegisterDocumentRequest(Container, User, _createOp.CardID, _createOp.JournalID, _createOp.Members);
	    request.Execute(Container, NoLogging);
	    return (CompoundKey)request.Response.ConvertToLong();
	  }
	  #endregion Execute

	  #region Parse
	  private IServerEntity _entity;

	  public override IBatchProcessor Parse(ICollection<LockItem> lockItems)
	  {
	    // The card entity name is built from the CardID: CardID 12 gives REGISTEREDDOCUMENT_12. A
	    // card with no such entity is rejected.
	    string cardName = "REGISTEREDDOCUMENT_" + _createOp.CardID;

	    _entity = Context.Container.DataManager.RepositoryManager.GetEntity(cardName);

	    if (_entity == null)
	    {
	      throw new LoggedArgumentNullException(log, "Invalid CardID={0}", _createOp.CardID);
	    }

	    ReplaceMacros(_createOp.Members);
	    lockItems.Add(new LockItem(LockType.Shared, _createOp.JournalID));
	    
	    Context.RegisterFutureOperation("NEWDOCUMENT", FutureResult);
	    return null;
	  }
	  #endregion Parse

	  #region Reregister
	  #region Prepare
	  /// <summary>
	  /// These fields are filled by Prepare and read by Postprocess. _docOpers holds the base
	  /// document's DOCOPERATION rows, _fileSigns holds the OBJECTESIGN rows of copied files, and
	  /// _baseOperations holds the OPERATION rows both of them point to.
	  /// </summary>
	  private DataTable _docOpers;
	  private DataTable _fileSigns;
	  private DataTable _baseOperations;
	  /// <summary>
	  /// Maps a base file or version ID to the future result of the later batch step that adds its
	  /// copy.
	  /// </summary>
	  private SortedList<long, IFutureValue<CompoundKey>> _fmap;

	  public override void Prepare()
	  {
	    log.Debug("Prepare");
	    var ops = Context.Request.Operations;
	    var currIndex = Context.CurrentIndex;
	    var baseDocId = _createOp.ReregisteredFrom;
	    // ReregisteredFrom 0 means a plain registration. Nothing is read, and NeedsPostprocessing
	    // is not set here.
	    if (baseDocId == 0)
	    {
	      return;
	    }
	    log.InfoFormat("Prepare: baseDocID {0}", baseDocId);
    	NeedsPostprocessing = true;
	    var dm = Container.DataManager;
	    var entity = dm.RepositoryManager.GetEntity("DOCOPERATION");
	    _docOpers = GetData(entity, AttributeConstraint.Equal(entity.GetAttribute("DocID"), baseDocId), 
	                        "ID", "OperTypeID", "State", "OrdNum", "Visor", "Notes", "SignDate", "OperationID");
	    var localId = _createOp.LocalID;
      _fmap = new SortedList<long, IFutureValue<CompoundKey>>();
	    var localIds = new SortedSet<long>();
      // Scans only the operations after this one, in order. It collects AddFileOperations whose
      // DocumentLocalIdRef is this document's LocalID, and AddVersionOperations whose
      // FileLocalIdRef is any LocalID already gathered. For example, a file with LocalID 5
      // qualifies a later version with FileLocalIdRef 5 and LocalID 6, which in turn qualifies a
      // version with FileLocalIdRef 6.
      for (var i = currIndex + 1; i < ops.Count; i++)
	    {
	      var op = ops[i];
	      var fileOp = op as AddFileOperation;
	      if (fileOp != null)
	      {
          if (fileOp.DocumentLocalIdRef == localId)
	        {
	          if (fileOp.LocalID != 0)
	          {
              localIds.Add(fileOp.LocalID);
	          }
	          if (fileOp.SourceFileID != 0)
	          {
	            // SortedList.Add throws on a duplicate key, so two steps with the same
	            // SourceFileID make Prepare throw.
	            _fmap.Add(fileOp.SourceFileID, Context.TryReferByIndex(i));
	          }
	        }
	        // Every AddFileOperation, matching or not, skips the version check.
	        continue;
	      }
        var versOp = op as AddVersionOperation;
        if ((versOp != null) && localIds.Contains(versOp.FileLocalIdRef))
	      {
	        if (versOp.LocalID != 0)
	        {
            localIds.Add(versOp.LocalID);
	        }
	        if (versOp.SourceFileID != 0)
	        {
	          _fmap.Add(versOp.SourceFileID, Context.TryReferByIndex(i));
	        }
	      }
	    }
	    entity = dm.RepositoryManager.GetEntity("OBJECTESIGN");
      // With no source files there are no file signatures to read. An empty table lets Postprocess
      // loop over nothing.
      if (_fmap.Count == 0)
      {
        _fileSigns = new DataTable();
      }
      else
      {
        // Only signatures in state "+" on the source files are loaded.
        _fileSigns = GetData(entity, new GroupConstraint(ConstraintGroups.And, 
                      new AttributeConstraint(ConstraintOperations.In, entity.GetAttribute("Object"), _fmap.Keys),
                      AttributeConstraint.Equal(entity.GetAttribute("SignState"), "+")),
                      "Sign", "Operation", "PhysicalUserID", "Object");
      }
      // Gathers operation IDs from document operations and file signatures. OperationID 0 is
      // excluded because it marks a document operation with no linked operation.
      var opNums = new SortedSet<long>();
	    if (_docOpers.Rows.Count != 0)
	    {
        opNums.UnionWith(_docOpers.AsEnumerable().Select(r => r.AsLong("OperationID")).Where(id => id != 0));
	    }
	    if (_fileSigns.Rows.Count != 0)
      {
        opNums.UnionWith(_fileSigns.AsEnumerable().Select(r => r.AsLong("Operation")));
	    }
      entity = dm.RepositoryManager.GetEntity("OPERATION");
      // When no IDs are found, _baseOperations stays null. Postprocess only calls Rows.Find for
      // IDs that went into opNums, so in that case the table is loaded. Operations whose OBJECT is
      // not the base document are not loaded.
      if (opNums.Count != 0)
      {
        _baseOperations = GetData(entity, new GroupConstraint(ConstraintGroups.And, 
                      new AttributeConstraint(ConstraintOperations.In, entity.SingleModelKey, opNums),
                      AttributeConstraint.Equal(entity.GetAttribute("OBJECT"), baseDocId)),
                      "ID", "OPERATIONTYPE", "StartDateTime", "ExecDateTime", "MEMBER", "USER", "SessionID",
                      "OBJECT", "OPERATIONSTATE", "VersionESign", "Sign", "SignState");
      }
	  }
	  #endregion Prepare

	  #region Postprocess
	  public override void Postprocess()
	  {
	    log.Debug("Postprocess");
	    var baseDocId = _createOp.ReregisteredFrom;
	    if (baseDocId == 0)
	    {
	      return;
	    }
      log.InfoFormat("Postprocess: baseDocID {0}", baseDocId);
	    var dm = Container.DataManager;
	    // Maps a base operation ID to its copy, so each base operation is copied once. Two file
	    // signatures that share operation 100 produce one new OPERATION row.
	    var baseOpsMap = new SortedList<long, long>();
      IWriteQuery q;
      foreach (var row in _fileSigns.AsEnumerable())
      {
        var opNum = row.AsLong("Operation");
        long fsopNum;
        if (! baseOpsMap.TryGetValue(opNum, out fsopNum))
        {
          var r = _baseOperations.Rows.Find(opNum);
          // A signature whose operation was not loaded is skipped entirely.
          if (r == null)
          {
            continue;
          }
          log.DebugFormat("копируем операцию {0}", opNum);
          var entity = dm.RepositoryManager.GetEntity("OPERATION");
          q = new WriteQuery(entity, null);
          // The key is produced by its creation expression rather than by a given value.
          q.AddTrustedAttribute(entity.SingleDatabaseKey, entity.SingleDatabaseKey.ExprForCreation);
          q.AddAttribute("OPERATIONTYPE", r["OPERATIONTYPE"]);
          q.AddAttribute("StartDateTime", r["StartDateTime"]);
          q.AddAttribute("ExecDateTime", r["ExecDateTime"]);
          q.AddAttribute("MEMBER", r["MEMBER"]);
          q.AddAttribute("USER", r["USER"]);
          q.AddAttribute("SessionID", r["SessionID"]);
          q.AddAttribute("OPERATIONSTATE", r["OPERATIONSTATE"]);
          q.AddAttribute("VersionESign", r["VersionESign"]);
          // The copied operation belongs to the new document, not the base one.
          q.AddAttribute("OBJECT", FutureResult.Get());
          fsopNum = (long)dm.CreateData(q, null, User);
          baseOpsMap.Add(opNum, fsopNum);
          log.DebugFormat("копируем подпись операции {0}", opNum);
          // The operation's own signature is copied onto the new operation.
          q = new WriteQuery(dm.RepositoryManager.GetEntity("OPERATIONESIGN"), null);
          q.AddAttribute("Sign", r["Sign"]);
          q.AddAttribute("SignState", r["SignState"]);
          q.AddAttribute("Operation", fsopNum);
          dm.CreateData(q);
        }
        var fileId = row.AsLong("Object");
        log.DebugFormat("копируем подпись файла {0}", fileId);
        q = new WriteQuery(dm.RepositoryManager.GetEntity("OBJECTESIGN"), null);
        q.AddAttribute("Sign", row["Sign"]);
        q.AddAttribute("SignState", "+");
        q.AddAttribute("PhysicalUserID", row["PhysicalUserID"]);
        q.AddAttribute("Operation", fsopNum);
        // Attaches the signature to the copied file or version. That ID comes from the future of
        // the step that adds it. The key always exists because the signatures were selected by
        // _fmap.Keys.
        q.AddAttribute("Object", _fmap[fileId].Get());
        dm.CreateData(q);
      }
      var docOpEntity = dm.RepositoryManager.GetEntity("DOCOPERATION");
      // Each base document operation is recreated through the repository method
      // newDocumentOperation, using parameters taken from the base row.
      var newDocOpMethod = docOpEntity.Methods["newDocumentOperation"];
      IWriteQuery q1;
      foreach (var row in _docOpers.AsEnumerable())
      {
        log.DebugFormat("копируем операцию ЛС {0}", row["ID"]);
        var docOpNames = new Dictionary<string, object>
        {
          {"pUserID", row["Visor"]},
          {"pStateID", row["State"]},
          {"pOrdNum", row["OrdNum"]},
          {"pNotes", row["Notes"]},
          {"pOperTypeID", row["OperTypeID"]},
          {"pDocID", FutureResult.Get()},
        };
        
        var baseOpId = row.AsLong("OperationID");
        if (baseOpId != 0)
        {
          long fsOpId;
          // Reuses a copy already made for file signatures, or copies the operation now. A row
          // whose operation was not loaded is skipped.
          if (! baseOpsMap.TryGetValue(baseOpId, out fsOpId))
          {
            var r = _baseOperations.Rows.Find(baseOpId);
            if (r == null)
            {
              continue;
            }
            log.DebugFormat("копируем операцию {0}", baseOpId);
            var entity = dm.RepositoryManager.GetEntity("OPERATION");
            q = new WriteQuery(entity, null);
            q.AddTrustedAttribute(entity.SingleDatabaseKey, entity.SingleDatabaseKey.ExprForCreation);
            q.AddAttribute("OPERATIONTYPE", r["OPERATIONTYPE"]);
            q.AddAttribute("StartDateTime", r["StartDateTime"]);
            q.AddAttribute("ExecDateTime", r["ExecDateTime"]);
            q.AddAttribute("MEMBER", r["MEMBER"]);
            q.AddAttribute("USER", r["USER"]);
            q.AddAttribute("SessionID", r["SessionID"]);
            q.AddAttribute("OPERATIONSTATE", r["OPERATIONSTATE"]);
            q.AddAttribute("VersionESign", r["VersionESign"]);
            q.AddAttribute("OBJECT", FutureResult.Get());
            fsOpId = (long)dm.CreateData(q, null, User);
            baseOpsMap.Add(baseOpId, fsOpId);
          }
          docOpNames.Add("pOperationID", fsOpId);
        }
        else
        {
          // Without a linked operation, a new one is created for the new document. It uses the
          // operation type name looked up from OperTypeID, plus the row's State and Visor.
          var opID = (long)dm.NewOperationEx(new Decimal(-1),
                                											 (Decimal)User.SessionID,
                                											 dm.OperationTypes.GetOperTypeName(row.AsLong("OperTypeID")),
                                											 row.AsInt("State"),
                                											 -1,
                                											 "",
                                											 (Decimal)row.AsLong("Visor"),
                                											 (Decimal)(long)FutureResult.Get(),
                                											 new Decimal(-1.0),
                                											 (ITransactionEntry)null);
          docOpNames.Add("pOperationID", opID);
        }
        var callQuery = new CallQuery(newDocOpMethod, docOpNames);
        var callResult = dm.CallMethod(callQuery, this.User);
        log.DebugFormat("операция ЛС {0}", callResult.ReturnValue);
	      // SignDate is not a method parameter, so it is written afterwards onto the row whose key
	      // the method returned.
	      q1 = new WriteQuery(docOpEntity, AttributeConstraint.Equal(docOpEntity.SingleModelKey, callResult.ReturnValue));
	      q1.AddAttribute("SignDate", row["SignDate"]);
	      dm.UpdateData(q1, User);
      }
	  }
	  #endregion Postprocess
	  #endregion Reregister

	  private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
