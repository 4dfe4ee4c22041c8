/*
 * Sends an instruction project to the mail client while holding a lock on its object. Only the
 * first row of the supplied instruction set is used: its F_ID is the base request's object ID and
 * the object that is locked and sent. Execute takes the lock service lock, opens a transaction,
 * locks the object for the user, calls SendInstructionProjectToMailClient, and commits only if
 * both steps report success.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Members;
using log4net;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class SendInstructionProjectToMailClientRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly InstructionDataSet _instruction;
        /// <summary>
        /// User ID captured at construction; Execute converts it to int for the send call, while
        /// the lock call uses User.ID directly.
        /// </summary>
        private readonly decimal _currentUserID;

        public SendInstructionProjectToMailClientRequest(IObjectContainer container, IUserData user, InstructionDataSet instruction)
            : base(container, user, "SendProjectMail", CommonUtils.ConvertTo<int>(instruction.Instructions.Rows[0]["F_ID"]))
        {
            _instruction = instruction;
            _currentUserID = user.ID;
        }

        public override void Execute()
        {
            var instruction = _instruction;

            // An empty instruction table is rejected before any lock is taken.
            if (instruction.Instructions.Rows.Count == 0) throw new Exception("поручения не переданы!");

            var instructionParentObjectId = CommonUtils.ConvertTo<int>(instruction.Instructions.Rows[0]["F_ID"]);
            var lockUserId = CommonUtils.ConvertTo<int>(_currentUserID);

            var lockService = Container.DataManager.LockService;
            using (lockService.LockIfFirst(instructionParentObjectId))
            {
                using (var te = Container.DataManager.CreateTransaction())
                {
                    // The lock and the send share transaction te, and a false result from either
                    // one throws before CommitTransaction is reached.
                    var isLocked = Container.DataManager.Lock(instructionParentObjectId, User.ID, te);

                    if (!isLocked)
                    {
                        throw new LockException("Пользователь с ID = " + User.ID + " не смог заблокировать сообщение с ID = " + instructionParentObjectId, log);
                    }

                    var isSent = Container.DataManager.SendInstructionProjectToMailClient(instructionParentObjectId, te, lockUserId);

                    if (!isSent)
                    {
                        throw new ProcessingException("Пользователь с ID = " + User.ID + " не смог отправить проект сообщения с ID = " + instructionParentObjectId + " в почтовый клиент.", log);
                    }

                    Container.DataManager.CommitTransaction(te);
                }
            }
        }
    }
}
