/*
 * Adds a document operation for a given document, operation type and visor user, unless such an
 * operation already exists. Execute resolves the operation type ID from its name and, when no
 * operation ID was supplied, creates one through NewOperationEx. It then counts DOCOPERATION rows
 * that match the document, type and visor. Only when none exist and the visor user can be loaded
 * does it call the entity method newDocumentOperation with parameters built from the constructor
 * values; its return value becomes the Response, and in every other case Response is left unset.
 */
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class NewDocumentOperationRequest : WriteRequest
        {
            private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            /// <summary>
            /// Holds memberID from the constructor, not the request's own user; it is the visor in
            /// the existence filter and is passed as pUserID to both calls.
            /// </summary>
            private long pUserID;
            private long pDocID;
            private long pOperationID;
            private long pSubstOperID;
            private string pOperTypeName;
            private long pMailID;
            private int pStateID;
            private string pNotes;
            private string pComments;
            private int pOrdNum;

            /// <summary>
            /// The base request gets no action name; objectID becomes ObjectID, which Execute reads
            /// as the document operation ID.
            /// </summary>
            public NewDocumentOperationRequest(IObjectContainer container, IUserData user, long objectID, long docID, long operationID, long substOperID, string docOperTypeName, 
                long mailID, int stateID, string notes, string comments, int ordNum, long memberID) 
                : base(container, user, null, objectID)
            {
                this.pDocID = docID;
                this.pOperationID = operationID;
                this.pSubstOperID = substOperID;
                this.pOperTypeName = docOperTypeName;
                this.pMailID = mailID;
                this.pStateID = stateID;
                this.pNotes = notes;
                this.pComments = comments;
                this.pOrdNum = ordNum;
                this.pUserID = memberID;
            }

            /// <summary>
            /// NewOperationEx runs before the existence check, so a new operation is created
            /// whenever pOperationID is zero or below, whether or not a matching DOCOPERATION row
            /// turns out to exist; the returned ID replaces pOperationID.
            /// </summary>
            public override void Execute()
            {
                // определяем ID операции документа
                long operationId = CommonUtils.ConvertToLong(ObjectID);
                // определяем тип операции
                long operationType = Container.DataManager.OperationTypes.GetOperTypeID(pOperTypeName);
                // если операция на создание не была передана
                if (pOperationID <= 0)
                {
                    // создадим новую операцию
                    pOperationID =
                        (long)Container.DataManager.NewOperationEx((decimal) (-1), User.SessionID,
                            pOperTypeName, pStateID, -1, string.Empty, pUserID,
                            pDocID, pMailID, null);
                }

                // формируем условие проверки на существование операции создания
                var entity = RepositoryManager.GetEntity(Container.DataManager, "DOCOPERATION");

                // All three conditions must hold: the same document, the same operation type, and
                // the same visor (pUserID).
                IConstraint fltr = new GroupConstraint(
                    ConstraintGroups.And,
                    new AttributeConstraint(
                        ConstraintOperations.Equal,
                        entity.GetAttribute("DocID"), pDocID),
                    new AttributeConstraint(
                        ConstraintOperations.Equal,
                        entity.GetAttribute("OperTypeID"), operationType),
                    new AttributeConstraint(
                        ConstraintOperations.Equal,
                        entity.GetAttribute("Visor"), pUserID));

                var rquery = new ReadQuery(entity, fltr);
                // Only the count matters here; one or more matching rows means nothing more is
                // done.
                int count = SimpleDataLoader.GetCount(Container.DataManager, rquery);
                
                // проверяем - такая операция уже есть или ее надо создавать
                if (count == 0)
                {
                    // If the visor user cannot be loaded, the request ends without an error and
                    // Response stays unset.
                    IUserData visorUser = Container.UserDataProvider.GetUser(CommonUtils.ConvertToLong(pUserID));

                    if (visorUser != null)
                    {
                        // These four parameters are always sent, even when zero or empty.
                        var parmList = new Dictionary<string, object>
                                           {
                                               {"pUserID", pUserID},
                                               {"pStateID", pStateID},
                                               {"pNotes", pNotes},
                                               {"pComments", pComments}
                                           };

                        // Each optional value is added only when positive, so -1, 0 or an unset
                        // value leaves that parameter out of the call; for example, ordNum 0 omits
                        // pOrdNum.
                        if (operationId > 0)
                        {
                            parmList.Add("pID", operationId);
                        }

                        if (pDocID > 0)
                        {
                            parmList.Add("pDocID", pDocID);
                        }

                        if (pMailID > 0)
                        {
                            parmList.Add("pMailID", pMailID);
                        }

                        if (pOrdNum > 0)
                        {
                            parmList.Add("pOrdNum", pOrdNum);
                        }

                        // After the creation step above, this is positive whenever NewOperationEx
                        // returned a positive ID, so a newly created operation is passed on as
                        // well.
                        if (pOperationID > 0)
                        {
                            parmList.Add("pOperationID", pOperationID);
                        }

                        if (pSubstOperID > 0)
                        {
                            parmList.Add("pSubstOperID", pSubstOperID);
                        }

                        if (operationType > 0)
                        {
                            parmList.Add("pOperTypeID", operationType);
                        }

                        var callMethodSettings = new CallQuery(
                            entity.Methods["newDocumentOperation"],
                            parmList);

                        // The ReturnValue of the newDocumentOperation call becomes the request's
                        // result.
                        Response = SimpleDataLoader.CallMethod(
                            Container.DataManager, callMethodSettings, User).ReturnValue;
                    }
                }
            }
        }
}
