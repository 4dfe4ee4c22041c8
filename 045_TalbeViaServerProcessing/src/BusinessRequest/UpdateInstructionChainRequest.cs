/*
 * Applies one dictionary of member values to every instruction in a chain. The chain is the head,
 * the instructions linked to the head by INSTRUCTIONSHEAF rows of the Instruction sheaf type, and
 * the children linked to any of those by ParentChildInstruction rows. Execute first makes sure the
 * user holds the lock on the head. It then collects the IDs with two reads and runs a separate
 * UpdateInstructionRequest for each ID. Finally it releases the head lock only if this request
 * took it, and commits.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using StateName = TalbeVia.CommonTypes.ServerTypes.StateName;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public sealed class UpdateInstructionChainRequest : WriteRequest
    {
        private readonly long _chainHeadID;
        private readonly IDictionary<string, object> _updateMembers;
        /// <summary>
        /// Filled during Execute and exposed through UpdatedMailIds. Each ID is added before its
        /// update runs, so after a failure the list also contains the ID whose update threw.
        /// </summary>
        private readonly List<long> _updatedMailId = new List<long>();
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UpdateInstructionChainRequest(IObjectContainer container, IUserData user,
            long chainHeadID, IDictionary<string, object> updateMembers)
            : base(container, user, "EDITMESSAGE", chainHeadID)
        {
            _chainHeadID = chainHeadID;
            _updateMembers = updateMembers;
        }

        public List<long> UpdatedMailIds
        {
            get { return _updatedMailId; }
        }

        public override void Execute()
        {
            log.InfoFormat("Удаление цепочки {0}", _chainHeadID);
            var repo = Container.DataManager.RepositoryManager.CurrentRepository;
            using (var transaction = Container.DataManager.CreateTransaction())
            {
                var entityInstruction = "INSTRUCTION";
                var instructionEntity = repo.GetEntity(entityInstruction);
                // lockAsFinal is true only when this call acquired the lock. If the user already
                // held it, the lock is left in place after the chain is updated.
                bool lockAsFinal = LockInstruction(_chainHeadID, instructionEntity, transaction);

                // IDs are not de-duplicated. An ID returned by both reads is updated twice.
                var instructionChain = GetInstructionChain(_chainHeadID);
                foreach (long instructionID in instructionChain)
                {
                    // Every instruction gets a new request built with the same _updateMembers
                    // dictionary, so all of them receive identical values.
                    var updateInstructionRequest = new UpdateInstructionRequest(Container,
                        User, instructionID, _updateMembers);
                    _updatedMailId.Add(instructionID);
                    updateInstructionRequest.Execute(this);
                }

                // The unlock runs before the commit. An unlock failure throws, and the commit on
                // the next line is then skipped.
                if (lockAsFinal)
                    UnlockInstruction(_chainHeadID, transaction);

                Container.DataManager.CommitTransaction(transaction);
            }
        }

        /// <summary>
        /// Returns false when the user already owns the lock on the instruction, so the caller must
        /// not release it. Returns true after acquiring the lock here. Throws LockException when
        /// Lock reports failure.
        /// </summary>
        private bool LockInstruction(long instructionID,
            IServerEntity entity, ITransactionEntry transaction)
        {
            var isMyLock = Container.DataManager.IsMyLock(instructionID, User.ID, entity, transaction);
            if (isMyLock)
                return false;
            var isLocked = Container.DataManager.Lock(instructionID, User.ID, transaction);
            if (!isLocked)
                throw new LockException(log, "Пользователь с ID = {0} не смог заблокировать поручение с ID = {1}",
                    User.ID, instructionID);
            return true;
        }

        /// <summary>
        /// Throws LockException when Unlock reports that the lock was not released.
        /// </summary>
        private void UnlockInstruction(long instructionID, ITransactionEntry transaction)
        {
            var isUnlocked = Container.DataManager.Unlock(instructionID, User.ID, transaction);
            if (!isUnlocked)
            {
                throw new LockException(log, "Пользователь с ID = {0} не смог снять блокировку с поручения с ID = {1}",
                                   User.ID, instructionID);
            }
        }

        /// <summary>
        /// Follows the chain in two stages and only one level deep. For example, with head 10 and
        /// Instruction sheaf rows 10→11 and 10→12, headersLinks becomes [11, 12, 10]. If
        /// ParentChildInstruction rows then link 11→20 and 10→21, the result is [11, 12, 10, 20,
        /// 21]. Children of 20 or 21 are not followed.
        /// </summary>
        private IEnumerable<long> GetInstructionChain(long headID)
        {
            var dataManager = Container.DataManager;

            var sheafEntity = dataManager.RepositoryManager.GetEntity("INSTRUCTIONSHEAF");
            var sheafTypeRefAttr = sheafEntity.GetReference("INSTRUCTIONSHEAFTYPE");
            var parentRefAttr = sheafEntity.GetReference("ParentID");
            var childRef = sheafEntity.GetReference("ChildID");

            // выборка заместительных поручений
            var query = new ReadQuery(sheafEntity, new GroupConstraint(ConstraintGroups.And,
                AttributeConstraint.Equal(sheafTypeRefAttr, (int)SheafType.Instruction),
                AttributeConstraint.Equal(parentRefAttr, headID)));
            query.AddAttribute(childRef);
            var res = SimpleDataLoader.GetData(dataManager, query, User);
            var table = res.DataTable;
            var headersLinks = table.Rows.Cast<DataRow>().Select(r => r.AsLong(childRef.Name)).ToList();
            // The head is added after the first read, so the second read also finds the head's own
            // children. The head is also updated when no sheaf rows exist.
            headersLinks.Add(headID); // сама цепочка, вообще может отсутствовать

            // выборка поручения соисполнителям и продолжений
            query = new ReadQuery(sheafEntity, new GroupConstraint(ConstraintGroups.And,
                AttributeConstraint.Equal(sheafTypeRefAttr, (int)SheafType.ParentChildInstruction),
                new AttributeConstraint(ConstraintOperations.In, parentRefAttr, headersLinks, false, false)));
            query.AddAttribute(childRef);
            res = SimpleDataLoader.GetData(dataManager, query, User);
            table = res.DataTable;
            var childLinks = table.Rows.Cast<DataRow>().Select(r => r.AsLong(childRef.Name));

            return headersLinks.Concat(childLinks);
        }

        /// <summary>
        /// Calls are compiled only when DEBUG is defined. IDs 1 and 2 with head 5 produce "Chain:
        /// headID=5, idList: [1,2]". With an empty list the last character is '[', nothing is
        /// replaced, and the bracket stays unclosed.
        /// </summary>
        [Conditional("DEBUG")]
        private static void LogChainIDs(long chainHeadID, IEnumerable<long> idList)
        {
            var builder = new StringBuilder();
            builder.AppendFormat("Chain: headID={0}, idList: ", chainHeadID);
            builder.Append('[');
            foreach (long l in idList)
            {
                builder.Append(l).Append(',');
            }
            builder.Replace(',', ']', builder.Length - 1, 1);
            log.Debug(builder);
        }
    }
}
