/*
 * Updates the members of one INSTRUCTION row. Execute holds a LockService lock on the ID for the
 * whole call: exclusive for positive IDs, shared otherwise. For external callers it first rejects
 * non-positive IDs and instructions in a completed state. Inside a transaction it takes the object
 * lock through LockIf, writes the members, refreshes the instruction's links, and releases the
 * object lock using the flag LockIf returned. Only then does it commit. LockIf and
 * UpdateInstructionLinks are static so other requests can reuse the same steps.
 */
using log4net;

using TalbeVia.CommonConstants;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Repository.Constraints;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Server.Repository.Interfaces;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing
{
    public class UpdateInstructionRequest : WriteRequest
    {
        private readonly long _instructionID; // ID обновляемого поручения
        private readonly IDictionary<string, object> _members; // Значения реквизитов, ключи элементов - наименования реквизитов
        // класс InstructionRequisiteNames
        private readonly bool _isExternal;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This constructor passes isExternal as false, so the ID and state checks in Execute are
        /// skipped.
        /// </summary>
        public UpdateInstructionRequest(IObjectContainer container, IUserData user, long instructionID,
                                        IDictionary<string, object> members)
            : this(container, user, instructionID, members, false)
        { }

        public UpdateInstructionRequest(IObjectContainer container, IUserData user, long instructionID,
                                        IDictionary<string, object> members, bool isExternal)
            : base(container, user, "EDITMESSAGE", instructionID)
        {
            _isExternal = isExternal;
            // Set for every instance, whichever constructor is used.
            TreatNullAsDbNull = true;
            _instructionID = instructionID;
            _members = members;
        }

        public long InstructionID
        {
            get { return _instructionID; }
        }

        public override void Execute()
        {
            var repo = Container.DataManager.RepositoryManager.CurrentRepository;
            // Positive IDs take a Write lock; zero or negative IDs take a Read lock.
            LockType lockType = _instructionID > 0 ? LockType.Exclusive : LockType.Shared;
            // The lock from LockIfFirst is disposed only after the transaction below has committed
            // or thrown.
            using (Container.DataManager.LockService.LockIfFirst(_instructionID, lockType))
            {
                if (_isExternal)
                {
                    // External calls reject zero or negative IDs, even though a shared lock was
                    // already taken for them above.
                    if (_instructionID <= 0)
                        throw new OperationDeniedException(log, "Недопустимый идентификатор поручения #{0}", _instructionID);
                    if (!AcceptOperation(_instructionID))
                        throw new OperationDeniedException(log, "Недопустимая операция обновления поручения #{0}", _instructionID);
                }
                using (ITransactionEntry t = Container.DataManager.CreateTransaction())
                {
                    var entityname = "INSTRUCTION";
                    var entity = repo.GetEntity(entityname);
                    // The flag from Request.ObjectLock is passed unchanged to
                    // Request.ObjectUnlock, which decides whether a lock must be released.
                    bool needToUnlockMail = LockIf(Container.DataManager, User, _instructionID, t);
                    var constraints = new Dictionary<string, object>() { { entity.SingleModelKey.Name, _instructionID } };

                    var wq = new WriteQuery(entity, null);
                    BuildUpdateQuery(wq, _members, constraints);
                    // When the base class's constraint is set, it replaces the key constraint
                    // built from _instructionID, and the update targets whatever rows that
                    // constraint selects.
                    if (constraint != null)
                    {
                        wq.ClearConstraint();
                        wq.AddConstraint(constraint);
                    }
                    wq.SetHints(Hints);
                    SimpleDataLoader.UpdateData(Container.DataManager, wq, t, User);
                    // The links are refreshed after the row is written and before the object lock
                    // is released and the transaction commits.
                    UpdateInstructionLinks(Container.DataManager, _instructionID, User);
                    Request.ObjectUnlock(Container.DataManager, needToUnlockMail, _instructionID, User, t);
                    Container.DataManager.CommitTransaction(t);
                }
            }
        }

        // Приём операции - указанное поручение в том состоянии,
        // которое разрешает обновления
        private bool AcceptOperation(long id)
        {
            // The state is read without passing the user to the loader.
            var repo = Container.DataManager.RepositoryManager.CurrentRepository;
            const string entityname = "INSTRUCTION";
            var entity = repo.GetEntity(entityname);
            var stateAttr = entity.GetAttribute("INSTRUCTIONSTATE");
            var idAttr = entity.GetAttribute("ID");
            var query = new ReadQuery(entity, AttributeConstraint.Equal(idAttr, id));
            query.AddAttribute(stateAttr);
            var data = SimpleDataLoader.GetData(Container.DataManager, query).DataTable;
            // A missing instruction is treated as a refused operation, not as an error.
            if (data.Rows.Count == 0)
            {
                log.WarnFormat("AcceptOperation. Поручение #{0} не найдено в БД", id);
                return false;
            }
            var state = (MailState)data.Rows[0].AsInt(stateAttr.Name);
            switch (state)
            {
                // The three completed states refuse updates; every other state, including values
                // not listed, is accepted.
                case MailState.CompletedBaDead:
                case MailState.CompletedBaNotDone:
                case MailState.CompletedBaDone:
                    log.WarnFormat("AcceptOperation. Состояние {0} поручения #{1} не разрешает обновления", state, id);
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Shared lock step used by Execute and by other requests. It always resolves the
        /// INSTRUCTION entity from the current repository before delegating to Request.ObjectLock.
        /// </summary>
        internal static bool LockIf(IDataManagerEx dataManager, IUserData userData, long instructionId, ITransactionEntry transaction)
        {
            const string entityname = "INSTRUCTION";
            var repo = dataManager.RepositoryManager.CurrentRepository;
            return Request.ObjectLock(dataManager, instructionId, repo.GetEntity(entityname), userData, transaction);
        }

        /// <summary>
        /// Public static wrapper, so callers outside this request can refresh an instruction's
        /// links with the same call Execute uses.
        /// </summary>
        public static void UpdateInstructionLinks(IDataManagerEx dataManager, long instructionID, IUserData userData)
        {
            InstructionUtils.UpdateInstructionLinks(instructionID, dataManager, userData);
        }
    }
}
