/*
 * Moves an instruction from one folder to another for the current user by replacing its folder
 * link. Under a lock on the instruction ID and inside one transaction, Execute confirms that the
 * user's link to the source folder exists. It then asks InstructionUtils.CanMoveInstruction
 * whether the destination folder accepts the instruction. Each refusal becomes an
 * OperationDeniedException whose Reason names the cause. Only an Allowed result goes on to create
 * the destination link, delete the source link and commit.
 */
using System.Reflection;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using log4net;
using TalbeVia.CommonTypes.Exceptions;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Запрос на перемещение поручения в папку
    /// </summary>
    public sealed class MoveInstructionToFolderRequest : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly long _instructionID;
        private readonly long _sourceFolderID;
        /// <summary>
        /// Folder IDs are used only as given; nothing here rejects equal source and destination
        /// values before CanMoveInstruction is called.
        /// </summary>
        private readonly long _destinationFolderID;

        /// <summary>
        /// Конструктор для запроса
        /// </summary>
        /// <param name="container">Контейнер для данного запроса</param>
        /// <param name="user">Пользователь, запрашивающий перемещение</param>
        /// <param name="instructionID">Идентификатор поручения</param>
        /// <param name="sourceFolderID">Идентификатор исходной папки</param>
        /// <param name="destinationFolderID">Идентификатор папки назначения</param>
        public MoveInstructionToFolderRequest(IObjectContainer container, IUserData user, long instructionID, 
            long sourceFolderID, long destinationFolderID)
            : base(container, user, "MOVEMESSAGETOFOLDER", instructionID)
        {
            _instructionID = instructionID;
            _sourceFolderID = sourceFolderID;
            _destinationFolderID = destinationFolderID;
        }

        public override void Execute()
        {
            var client = Container.DataManager.LockService;
            // The lock is taken before the transaction opens. Both are disposed when the block
            // ends, committed or not.
            using (client.LockIfFirst(_instructionID))
            using (var transaction = Container.DataManager.CreateTransaction())
            {
                // The move is refused unless the current user owns a link between this instruction
                // and the source folder.
                if (!CheckInstructionExistsInFolder(_sourceFolderID))
                {
                    throw new ProcessingException(log, 
                        "Поручение не найдено в папке: instructionID={1}, folderID={0}, userID={2}", 
                        _instructionID, _sourceFolderID, User.ID);
                }

                InstructionUtils.CheckResult checkResult = InstructionUtils.CanMoveInstruction(
                    _instructionID, _sourceFolderID, _destinationFolderID, User, Container.DataManager);

                // Перебираем все допустимые проверки и в случае запрета даем соответствующее сообщение
                switch (checkResult)
                {
                    // Each refusal case calls a helper that always throws, so the link changes
                    // below are never reached.
                    case InstructionUtils.CheckResult.TypesNotMatch:
                        ThrowMoveOperationDeniedException(
                            string.Format("Папка не позволяет хранить сообщения данного типа: instructionID={1}, folderID={0}",
                            _destinationFolderID, _instructionID),
                            OperationDeniedReason.TypesNotMatch);
                        // C# still requires the break, because the helper's declared return type
                        // is void.
                        break;

                    case InstructionUtils.CheckResult.ExistsInFolder:
                        ThrowMoveOperationDeniedException(
                            string.Format("Папка уже содержит данное поручение: instructionID={1}, folderID={0}",
                            _destinationFolderID, _instructionID),
                            OperationDeniedReason.MessageExistsInDestinationForlder);
                        break;

                    case InstructionUtils.CheckResult.ExistsInBranch:
                        ThrowMoveOperationDeniedException(
                            string.Format("Ветка в которой находится папка уже содержит данное поручение: instructionID={1}, folderID={0}",
                            _destinationFolderID, _instructionID),
                            OperationDeniedReason.MessageExistsInDestinationBranch);
                        break;

                    // Allowed is the only result that continues to the link changes.
                    case InstructionUtils.CheckResult.Allowed:
                        log.DebugFormat("Поручение может быть перемещено в папку: instructionID={1}, folderID={0}",
                            _destinationFolderID, _instructionID);
                        break;

                    // Any other result, including an enum member added later, stops the move.
                    default:
                        throw new ProcessingException(log,
                            "Неизвестный код проверки перемещения поручения в папку: instructionID={1}, folderID={0}",
                            _destinationFolderID, _instructionID);
                }

                // Both link changes run in the same transaction. If either throws, the commit is
                // skipped and neither change is kept.
                InstructionUtils.CreateInstructionLink(_instructionID, _destinationFolderID, Container.DataManager, User, transaction);
                InstructionUtils.DeleteInstructionLink(_instructionID, _sourceFolderID, Container.DataManager, User, transaction);

                Container.DataManager.CommitTransaction(transaction);
            }
        }

        /// <summary>
        /// Производит проверку присутствует ли поручений в папке
        /// </summary>
        /// <param name="folderID">идентификатор папки</param>
        /// <returns><b>true</b> - документ сссужествует в папке, иначе <b>false</b></returns>
        private bool CheckInstructionExistsInFolder(long folderID)
        {
            var linkEntity = Container.DataManager.RepositoryManager.CurrentRepository
                                                               .GetEntity("INSTRUCTIONLINK");

            // The instruction, folder and owner conditions are combined with AND, so only the
            // current user's own link counts.
            var instructionRefConstraint = new AttributeConstraint(ConstraintOperations.Equal, linkEntity.GetAttribute("MailIDRef"), _instructionID, true, false);
            var folderRefConstraint = new AttributeConstraint(ConstraintOperations.Equal, linkEntity.GetAttribute("FolderRef"), folderID, true, false);
            var ownerConstraint = new AttributeConstraint(ConstraintOperations.Equal, linkEntity.GetAttribute("OwnerID"), User.ID, true, false);
            var constraint = new GroupConstraint(ConstraintGroups.And, instructionRefConstraint, folderRefConstraint, ownerConstraint);

            var query = new ReadQuery(linkEntity, constraint);

            // Any positive count means present, so duplicate links also return true.
            return SimpleDataLoader.GetCount(Container.DataManager, query) > 0;
        }

        /// <summary>
        /// Метод формирует и выкидывает исключение с соответствующим кодом ошибки
        /// </summary>
        /// <param name="message">сообщение об ошибке</param>
        /// <param name="reason">причина ошибки</param>
        private void ThrowMoveOperationDeniedException(string message, OperationDeniedReason reason)
        {
            // Reason carries the enum member's name; for example,
            // OperationDeniedReason.TypesNotMatch becomes "TypesNotMatch".
            throw new OperationDeniedException(message, log)
            {
                Reason = reason.ToString()
            };
        }
    }
}
