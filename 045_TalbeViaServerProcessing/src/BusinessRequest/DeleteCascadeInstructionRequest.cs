/*
 * Deletes an instruction and its cascade after a permission check, inside one data-manager
 * transaction. Execute asks the data manager for the DELMESSAGE operation right, then
 * CheckRoleRightsAllow turns that flag into a repository query that must find the instruction with
 * the current user as initiator, creator or report receiver, or matched through replacers, and the
 * instruction in an allowed state. Before deleting, it reads the parent instruction and counts the
 * parent's sheaf rows of type 4, then activates the next instruction in the chain and runs the
 * cascade delete. After a successful delete it recounts those rows and clears the parent's
 * SheafTypeId when the count has dropped to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Processing.Instructions;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using System.Data;
using log4net;
using TalbeVia.CommonTypes.Utils;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// A write request keyed by one instruction ID; the base constructor receives the DELMESSAGE
    /// operation code together with that same ID.
    /// </summary>
    public sealed class DeleteCascadeInstructionRequest : WriteRequest
    {
        /// <summary>
        /// ID of the instruction to remove. Every helper query is built around it, and it is the ID
        /// reported in their error messages, even when the query actually targets the parent.
        /// </summary>
        private readonly long _instructionID;

        public DeleteCascadeInstructionRequest(IObjectContainer container, IUserData user, long instructionID)
            : base(container, user, "DELMESSAGE", instructionID)
        {
            _instructionID = instructionID;
        }
        public override void Execute()
        {
            using (var traCtx = Container.DataManager.CreateTransaction())
            {
                // The operation right is checked with object ID 0, so it is not tied to this
                // instruction. It does not grant access by itself; it only widens the set of
                // states CheckRoleRightsAllow accepts.
                var hasRights = Container.DataManager.CheckOper("DELMESSAGE",
                                                                User.SessionID,
                                                                0, traCtx);
                // When the role check finds no matching row, the else branch throws
                // AccessDeniedException and nothing below runs.
                if (CheckRoleRightsAllow(hasRights))
                {
                    // Parent ID and the sheaf count are read before anything changes, so the count
                    // after deletion can be compared with the original.
                    long parentInstruction = GetParentInstruction(_instructionID);
                    int coExecSheafCount = GetCoExecSheafCount(parentInstruction);

                    // Runs before the cascade delete, while the instruction being removed is still
                    // stored; any state change goes through a nested request executed with this
                    // request as caller.
                    ActivateNextInstructionInChain();

                    var isDeleted = Container.DataManager.DeleteCascadeInstruction(_instructionID,
                                                                                   User.SessionID, traCtx);
                    // A failed delete is only logged, not thrown. On success the parent is
                    // recounted, and SheafTypeId is cleared only on a drop to zero. For example, 1
                    // row before and 0 after clears it, while 2 before and 1 after, or 0 before
                    // and 0 after, leave it alone.
                    if (!isDeleted)
                        log.ErrorFormat("Поручение {0} не удалось удалить", _instructionID);
                    else
                        if (GetCoExecSheafCount(parentInstruction) == 0 && coExecSheafCount != 0)
                            UpdateInstrSheafTypeID(parentInstruction);

                    // Response reports the delete result to the caller, and the early return below
                    // keeps a failed delete from reaching Complete.
                    Response = isDeleted;
                    if (!isDeleted)
                        return;
                }
                else
                {
                    throw new AccessDeniedException(log,
                                                    "Пользователь не имеет права удалять данное поручение: instructionID = {0}",
                                                    _instructionID);
                }
                // Complete is skipped when the cascade reported no deletion, so the chain activation
                // is not committed. The access-denied throw above skips it too.
                traCtx.Complete();
            }
        }

        /// <summary>
        /// Sends a one-entry change set, SheafTypeId set to null, through a nested
        /// UpdateInstructionRequest executed with this request as caller. The ID is passed through
        /// ConvertTo&lt;int&gt; before being widened back to long.
        /// </summary>
        private void UpdateInstrSheafTypeID(long instrID)
        {

            var param = new Dictionary<string, object>();
            param.Add("SheafTypeId", null);

            UpdateInstructionRequest gtUpdateRequest = new UpdateInstructionRequest(Container, User, (long)instrID.ConvertTo<int>(), param);
            gtUpdateRequest.Hints.Trusted();         
            gtUpdateRequest.Execute(this);          
        }

        /// <summary>
        /// Counts INSTRUCTIONSHEAF rows whose ParentID equals the given instruction and whose
        /// INSTRUCTIONSHEAFTYPE is 4. A null result table counts as 0, and a failed query is
        /// wrapped in ProcessingException.
        /// </summary>
        private int GetCoExecSheafCount(long parentInstrID)
        {
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;

            //Общая сущность
            const string instructionSheafEntity = "INSTRUCTIONSHEAF";
            var instructionSheafModel = repository.GetEntity(instructionSheafEntity);
            var readQ = new ReadQuery(instructionSheafModel, null);
            //Выбор атрибутов (поручения из стека исполнения)
            readQ.AddAttribute("ChildID");

            var parrentID = RepositoryManager.GetAttribute(Container.DataManager, "INSTRUCTIONSHEAF", "ParentID");
            IConstraint constrParr = new AttributeConstraint(ConstraintOperations.Equal, parrentID, parentInstrID, true, true);

            var type = RepositoryManager.GetAttribute(Container.DataManager, "INSTRUCTIONSHEAF", "INSTRUCTIONSHEAFTYPE");
            IConstraint constrType = new AttributeConstraint(ConstraintOperations.Equal, type, 4, true, true);

            // Both conditions are joined with And, so a row counts only when it belongs to this
            // parent and has type 4.
            readQ.AddConstraint(new GroupConstraint(ConstraintGroups.And, constrParr, constrType));

            DataTable result = null;
            try
            {
                result = Container.DataManager.GetData(readQ).DataTable;
            }
            catch (Exception ex)
            {
                const string exceptionMessage = "Возникли ошибки при определении прав поручения {0}";
                throw new ProcessingException(log, ex, exceptionMessage, _instructionID);
            }

            return result != null ? result.Rows.Count : 0;
        }

        /// <summary>
        /// Reads the ID and ParentID of a single instruction and returns the ParentID, or 0 when
        /// there is nothing to return.
        /// </summary>
        private long GetParentInstruction(long instrId)
        {
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;

            //Общая сущность
            const string instructionEntity = "INSTRUCTION";
            var repositoryInstructionEntity = repository.GetEntity(instructionEntity);
            var readQ = new ReadQuery(repositoryInstructionEntity, null);

            readQ.AddAttribute("ID");
            readQ.AddAttribute("ParentID");

            var constrInstriD = new AttributeConstraint(ConstraintOperations.Equal,
                                                       repositoryInstructionEntity.GetAttribute("ID"),
                                                       instrId, false, false);

            readQ.AddConstraint(constrInstriD);

            DataTable parentInstrcutionData = null;
            try
            {
                parentInstrcutionData = Container.DataManager.GetData(readQ).DataTable;
            }
            catch (Exception ex)
            {
                const string exceptionMessage = "Возникли ошибки при определении прав поручения {0}";
                throw new ProcessingException(log, ex, exceptionMessage, _instructionID);
            }

            // Examples: no row found gives 0; a row whose ParentID is a null value gives 0; a row
            // with ParentID 57 gives 57, read through ConvertTo<int>. Only the first row is used.
            return parentInstrcutionData != null && parentInstrcutionData.Rows.Count > 0
                       ? parentInstrcutionData.Rows[0]["ParentID"].IsNullValue()
                             ? 0
                             : parentInstrcutionData.Rows[0]["ParentID"].ConvertTo<int>()
                       : 0;
        }

        /// <summary>
        /// If ConfirmDraftStateOfTaskInChain reports false, the next instruction ID to activate is
        /// looked up and that instruction's INSTRUCTIONSTATE is set to 2.
        /// </summary>
        private void ActivateNextInstructionInChain()
        {
            var hasCashedNextInstruction = OperInstructionRequest.ConfirmDraftStateOfTaskInChain(Container.DataManager,
                                                                                                 _instructionID, User);

            if (!hasCashedNextInstruction)
            {
                var instructionID = OperInstructionRequest.GetNextInstructionIDToActivate(Container.DataManager,
                                                                                          _instructionID, User);
                // Only a positive ID triggers the update; 0 or a negative value leaves the chain
                // unchanged.
                if (instructionID > 0)
                {
                    var updateRequest = new UpdateInstructionRequest(Container, User, (int) instructionID,
                                                                     new Dictionary<string, object>
                                                                         {
                                                                             {
                                                                                 "INSTRUCTIONSTATE",
                                                                                 2
                                                                             }
                                                                         });
                    updateRequest.Execute(this);
                }
            }
        }

        /// <summary>
        /// Returns true only when a single query finds the instruction with all three conditions
        /// holding: the ID matches, the user group matches, and the State group matches.
        /// hasSystemRights decides which states are accepted.
        /// </summary>
        public bool CheckRoleRightsAllow(bool hasSystemRights)
        {
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;

            //Общая сущность
            const string instructionEntity = "INSTRUCTION";
            var repositoryInstructionEntity = repository.GetEntity(instructionEntity);
            var readQ = new ReadQuery(repositoryInstructionEntity, null);

            readQ.AddAttribute("ID");

            var constrGroup = new GroupConstraint(ConstraintGroups.And);

            var constrInstriD = new AttributeConstraint(ConstraintOperations.Equal,
                                                        repositoryInstructionEntity.SingleModelKey,
                                                        _instructionID, false, false);

            var constrIniciator = new AttributeConstraint(ConstraintOperations.Equal,
                                                          repositoryInstructionEntity.GetAttribute(
                                                              "InitiatorID"), User.ID, false, false);
            var constrReceiver = new AttributeConstraint(ConstraintOperations.Equal,
                                                         repositoryInstructionEntity.GetAttribute(
                                                             "ReportReceiverID"), User.ID, false, false);
            var constrCreator = new AttributeConstraint(ConstraintOperations.Equal,
                                                        repositoryInstructionEntity.GetAttribute("CreatorID"),
                                                        User.ID, false, false);

            // Or-group of user conditions: the current user is initiator, creator or report
            // receiver, or the replacer constraint added below matches.
            var readOnlyUsers = new GroupConstraint(ConstraintGroups.Or);
            readOnlyUsers.AddSubConstraint(constrIniciator);
            readOnlyUsers.AddSubConstraint(constrCreator);
            readOnlyUsers.AddSubConstraint(constrReceiver);

            var constrStateDraft =
                new AttributeConstraint(ConstraintOperations.Equal,
                                        repositoryInstructionEntity.GetAttribute("State"), 1, false, false);

            var constrReplacer = CreateReplacerConstraint();
            readOnlyUsers.AddSubConstraint(constrReplacer);

            IConstraint constrStates;

            // With the system right, State 1, 2, 3 or 4 is accepted.
            if (hasSystemRights)
            {
                var constrStateIs = new AttributeConstraint(ConstraintOperations.Equal,
                                                        repositoryInstructionEntity.GetAttribute("State"), 4, false, false);
                var constrStateOp = new AttributeConstraint(ConstraintOperations.Equal,
                                                        repositoryInstructionEntity.GetAttribute("State"), 3, false, false);
                var constrStateHo = new AttributeConstraint(ConstraintOperations.Equal,
                                                        repositoryInstructionEntity.GetAttribute("State"), 2, false, false);
                constrStates = new GroupConstraint(ConstraintGroups.Or);
                ((GroupConstraint)constrStates).AddSubConstraint(constrStateHo);
                ((GroupConstraint)constrStates).AddSubConstraint(constrStateDraft);
                ((GroupConstraint)constrStates).AddSubConstraint(constrStateIs);
                ((GroupConstraint)constrStates).AddSubConstraint(constrStateOp);

            }
            else
            {
                // Without it, only State 1 is accepted, or State 3 combined with INSTRUCTIONTYPE
                // 132.
                const int hop = 132;               
                var constrPersonalInstruction = new GroupConstraint(ConstraintGroups.And);
                var constrHop = new AttributeConstraint(ConstraintOperations.Equal,
                                                       repositoryInstructionEntity.GetAttribute(
                                                           "INSTRUCTIONTYPE"), hop, false, false);
                var constrStateIs = new AttributeConstraint(ConstraintOperations.Equal,
                                                        repositoryInstructionEntity.GetAttribute("State"), 3, false, false);

                constrPersonalInstruction.AddSubConstraint(constrStateIs);
                constrPersonalInstruction.AddSubConstraint(constrHop);
              
                constrStates = new GroupConstraint(ConstraintGroups.Or, constrPersonalInstruction, constrStateDraft);
            }
            constrGroup.AddSubConstraint(readOnlyUsers);
            constrGroup.AddSubConstraint(constrStates);

            // The ID condition is added last, but the group is an And, so every condition must
            // hold for the same row.
            constrGroup.AddSubConstraint(constrInstriD);

            readQ.AddConstraint(constrGroup);

            // A query failure becomes ProcessingException, not a false result, so Execute sees an
            // exception rather than an access denial.
            DataTable userRightsData = null;
            try
            {
                userRightsData = Container.DataManager.GetData(readQ).DataTable;
            }
            catch (Exception ex)
            {
                const string exceptionMessage = "Возникли ошибки при определении прав поручения {0}";
                throw new ProcessingException(log, ex, exceptionMessage, _instructionID);
            }

            // A null table or zero rows means no right to delete.
            return userRightsData != null && userRightsData.Rows.Count > 0;
        }

        /// <summary>
        /// Or-group matching an instruction whose InitiatorID, ReportReceiverID or CreatorID is one
        /// of the ParentID values from GetReplacers, using an In comparison.
        /// </summary>
        private IConstraint CreateReplacerConstraint()
        {
            var replacers = GetReplacers();

            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
            //Общая сущность
            const string instructionEntity = "INSTRUCTION";
            var repositoryInstructionEntity = repository.GetEntity(instructionEntity);
            var replacerConstraint = new GroupConstraint(ConstraintGroups.Or,
                                                         new AttributeConstraint(ConstraintOperations.In,
                                                                                 repositoryInstructionEntity.GetAttribute
                                                                                     ("InitiatorID"),
                                                                                 replacers, true, false),
                                                         new AttributeConstraint(ConstraintOperations.In,
                                                                                 repositoryInstructionEntity.GetAttribute
                                                                                     ("ReportReceiverID"),
                                                                                 replacers, true, false),
                                                         new AttributeConstraint(ConstraintOperations.In,
                                                                                 repositoryInstructionEntity.GetAttribute
                                                                                     ("CreatorID"),
                                                                                 replacers, true, false)
                );

            return replacerConstraint;
        }

        /// <summary>
        /// Reads every ParentID from the Replacer entity through the user-aware GetData overload
        /// and copies the values into an ArrayList for the In constraints.
        /// </summary>
        private ArrayList GetReplacers()
        {
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
            var replacerEntity = repository.GetEntity("Replacer");
            var readQ = new ReadQuery(replacerEntity, null);
            readQ.AddAttribute("ParentID");

            try
            {
                var replicaters = Container.DataManager.GetData(readQ, User).DataTable;

                // Values are kept as raw objects from the rows, so their type is whatever the data
                // layer returns for ParentID.
                return new ArrayList(replicaters.AsEnumerable().Select<DataRow, object>(item => item["ParentID"]).ToArray());
            }
            catch (Exception ex)
            {
                const string exceptionMessage = "Возникли ошибки при определении заместителей";
                throw new ProcessingException(log, ex, exceptionMessage);
            }

        }

        #region
        /// <summary>
        /// Logger for this class, resolved through reflection from the declaring type of the
        /// running static initializer. It is passed into the exception constructors and used for
        /// the failed-delete message.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        #endregion

    }
}
