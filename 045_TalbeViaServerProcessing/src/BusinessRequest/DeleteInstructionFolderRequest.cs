/*
 * Deletes an instruction folder under a lock, after first moving the instructions linked to its
 * subtree somewhere else. Execute picks the action from the folder and its root folder. A
 * predefined or consolidated folder is deleted without moving anything. A user folder under root
 * 2100 or 2106 has its instructions spread over a distribution table. A user folder under any
 * other predefined root sends them to its nearest non-consolidated ancestor. The move methods
 * relink each instruction row in its own transaction, and only then does a separate transaction
 * delete the folder row and its OBJECT row.
 */
using System;
using System.Collections.Generic;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using log4net;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// Удаляет папку с сообщениями.
    /// - предопределенные папки удаляются без перемещения сообщений
    /// - если у папки есть подпапки, то сообщения из них уходят в родительскую. В случае пользовательских папок почты и архива сообщения распределяются по предопределенным папкам. Если одна из родительских папок - консолидированная, сообщения уходят в первую некосолидированную часть
    /// - запрещено удаление неопределенных папок
    /// </summary>
    public class DeleteInstructionFolderRequest : WriteRequest
    {
        /// <summary>
        /// Result of Execute's classification; None skips both move methods and goes straight to
        /// the delete.
        /// </summary>
        private enum InstructionsAction
        {
            None,       // Не перемещать сообщения
            MoveToParent,   // Переместить сообщения в родительскую папку
            MoveToPredefined    // Распределить сообщения в предопределенные папки
        }

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ID of the folder to delete; it is also the base request's object ID and the key for both
        /// locks and both deletes.
        /// </summary>
        private long _folderID;

        /// <summary>
        /// The base request receives the action name DELMAILFOLDER and the same folder ID.
        /// </summary>
        public DeleteInstructionFolderRequest(IObjectContainer container, IUserData user, long folderID)
            : base(container, user, "DELMAILFOLDER", folderID)
        {
            _folderID = folderID;
        }

        public override void Execute()
        {
            var entityName = "INSTRUCTIONFOLDER";
            // The INSTRUCTIONFOLDER entity is passed to ObjectLock and used for the first delete;
            // the variable is later reused for the OBJECT entity.
            var entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);

            var lockService = Container.DataManager.LockService;
            // The lock service lock on the folder ID wraps the whole operation, including the
            // object lock taken next and the unlock in finally.
            using (lockService.LockIfFirst(_folderID))
            {
                // The value ObjectLock returns is kept so the finally block can hand it back to
                // ObjectUnlock, which runs even when classification, a move or a delete throws.
                bool hasChildren = ObjectLock(Container.DataManager, _folderID, entity, User);
                try
                {
                    var instructionsAction = InstructionsAction.None;

                    // Определяем тип удаляемой папки
                    if (!InstructionUtils.DetectFolderType(_folderID, out InstructionType folderType) &&
                        !InstructionUtils.IsConsolidated(_folderID, Container.DataManager))
                    {
                        // Only folders that are neither predefined nor consolidated reach here;
                        // the folder's root decides how its instructions are rehomed.
                        var baseRootFolderId = InstructionUtils.GetRootForFolder(_folderID,
                            Container.DataManager);

                        // These two roots are the only ones MoveInstructionsToPredefinedFolders
                        // accepts; there 2100 selects the mail distribution table and 2106 the
                        // archive one.
                        if (baseRootFolderId == 2100 ||
                            baseRootFolderId == 2106)
                        {
                            instructionsAction = InstructionsAction.MoveToPredefined;
                        }
                        else if (InstructionUtils.DetectFolderType(baseRootFolderId, out folderType))
                        {
                            // Any other root that is itself a predefined folder means the
                            // instructions go up the tree to the first non-consolidated parent.
                            instructionsAction = InstructionsAction.MoveToParent;
                        }
                        else
                        {
                            // A root that is neither 2100, 2106 nor predefined stops the request
                            // before anything is moved or deleted; the finally block still
                            // unlocks.
                            throw new ProcessingException(log,
                                "Не удалось определить тип базовой папки: folderID={0}, baseFolderID={1}",
                                _folderID, baseRootFolderId);
                        }
                    }

                    log.DebugFormat("DeleteInstructionFolderRequest. instructionsAction = {0}",
                        instructionsAction);

                    // Перемещаем сообщения в подходящие папки
                    if (instructionsAction == InstructionsAction.MoveToParent)
                    {
                        // Перемещаем в родительскую папку или консолидированную папку,
                        // которая ни один из включенных фильтров не проходит
                        MoveInstructionsToParentFolder(_folderID, Container.DataManager, User);
                    }
                    else if (instructionsAction == InstructionsAction.MoveToPredefined)
                    {
                        // Перемещаем в одну из предопределенных папок 
                        // (стандартные папки или папки приема архива), которые доступны пользователю.
                        // Если ни одна из папок не подходит, выполнение прерывается с ошибкой
                        MoveInstructionsToPredefinedFolders(_folderID, Container.DataManager, User);
                    }

                    // The delete runs in its own transaction after every move has finished;
                    // te.Complete is reached only if both deletes succeed.
                    using (var te = Container.DataManager.CreateTransaction())
                    {
                        // Теперь удаляем саму папку
                        var deleteSettings = new DeleteQuery(entity);
                        // Rows are selected by the entity's single model key equal to the folder
                        // ID.
                        deleteSettings.AddAttribute(entity.SingleModelKey, _folderID);
                        SimpleDataLoader.DeleteData(Container.DataManager, deleteSettings, User);

                        // The folder's OBJECT row is removed second, by the same ID, with the
                        // Trusted hint set on that query.
                        entity = RepositoryManager.GetEntity(Container.DataManager, "OBJECT");
                        deleteSettings = new DeleteQuery(entity);
                        deleteSettings.AddAttribute(entity.SingleModelKey, _folderID);
                        deleteSettings.Hints.Trusted();
                        SimpleDataLoader.DeleteData(Container.DataManager, deleteSettings, User);

                        te.Complete();
                    }
                }
                finally
                {
                    ObjectUnlock(Container.DataManager, hasChildren, _folderID, User);
                }
            }
        }

        /// <summary>
        /// Relinks every instruction found in the subtree of folderId to the first non-consolidated
        /// ancestor. It throws for a predefined folder, for a null subtree list, and when no
        /// ancestor qualifies. An empty subtree list returns with nothing moved.
        /// </summary>
        private void MoveInstructionsToParentFolder(long folderId, IDataManagerEx dataManager, IUserData user)
        {
            if (InstructionUtils.DetectFolderType(folderId, out _))
            {
                throw new ProcessingException(log, "Перемещение сообщений из предопределенных папок не предусмотрено: folderId={0}", folderId);
            }

            // The target is resolved before any row is read, so a folder without a usable parent
            // throws before a single link is changed.
            var parentFolderId = GetFirstNonConsolidatedParentFolder(folderId, dataManager);
            var childFolderIdList = InstructionUtils.GetFoldersSubtreeList(folderId, false, dataManager, user);

            if (childFolderIdList == null)
            {
                throw new ProcessingException(log, "Список поддерева папок пуст: folderId={0}", folderId);
            }

            if (childFolderIdList.Count == 0)
            {
                return;
            }

            // Each row gives the instruction (MailIDRef) and the folder it is linked to
            // (FolderRef), which is any folder from the subtree list, not necessarily folderId.
            var dataSet = InstructionUtils.GetInstructionsInFolders(childFolderIdList,
                new List<string> { "FolderRef", "MailIDRef", "OwnerID" }, dataManager, user);

            var dataTable = dataSet.Tables[0];

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                var row = dataTable.Rows[i];

                var instructionId = CommonUtils.ConvertTo<long>(row["MailIDRef"]);
                var folderIdRef = CommonUtils.ConvertTo<long>(row["FolderRef"]);

                log.DebugFormat("DeleteInstructionFolderRequest. Перемещаем. instrId={0}, childId={1}, parentId={2}",
                    instructionId, folderIdRef, parentFolderId);
                // The link to the parent is created before the old link is deleted, and both
                // happen inside one transaction per instruction.
                using (var te = dataManager.CreateTransaction())
                {
                    InstructionUtils.CreateInstructionLink(instructionId, parentFolderId, dataManager, user, te);
                    InstructionUtils.DeleteInstructionLink(instructionId, folderIdRef, dataManager, user, te);
                    te.Complete();
                }
            }
        }

        /// <summary>
        /// Spreads the instructions of a user folder's subtree over the destinations listed for its
        /// root, trying them in table order until CanMoveInstruction allows one. An instruction
        /// that no destination accepts ends the method with an exception. te.Complete has already
        /// been called for the rows handled before it.
        /// </summary>
        private static void MoveInstructionsToPredefinedFolders(long folderId, IDataManagerEx dataManager, IUserData user)
        {
            if (InstructionUtils.DetectFolderType(folderId, out _))
            {
                throw new ProcessingException(log, "Распределение сообщений из предопределенных папок не предусмотрено: folderId={0}", folderId);
            }

            // Execute has already made these root checks; they are repeated here before any row is
            // read.
            var baseFolderId = InstructionUtils.GetRootForFolder(folderId, dataManager);

            if (!InstructionUtils.DetectFolderType(baseFolderId, out _))
            {
                throw new ProcessingException(log, "Не удалось определить тип базовой папки: folderId={0}", baseFolderId);
            }

            // The flag is set before the root check below but used only after it passes, so it is
            // true for 2100 and false for 2106.
            var isMailFolder = baseFolderId == 2100;

            if (baseFolderId != 2100 && baseFolderId != 2106)
            {
                throw new ProcessingException(log, "Распределение сообщений предусмотрено только для пользовательских папок: folderId={0}", folderId);
            }

            var childFolderIdList = InstructionUtils.GetFoldersSubtreeList(folderId, false, dataManager, user);

            if (childFolderIdList == null)
            {
                throw new ProcessingException(log, "Список поддерева папок пуст: folderId={0}", folderId);
            }

            if (childFolderIdList.Count == 0)
            {
                return;
            }

            var dataSet = InstructionUtils.GetInstructionsInFolders(childFolderIdList,
                new List<string> { "FolderRef", "MailIDRef", "OwnerID" }, dataManager, user);

            // Destinations are tried in the order of the chosen table, so the first allowed entry
            // wins.
            var distributionFolderIdList = isMailFolder ?
                InstructionConstants.MailDistributionTable : InstructionConstants.ArchiveDistributionTable;

            var dataTable = dataSet.Tables[0];

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                var row = dataTable.Rows[i];

                var instructionId = CommonUtils.ConvertTo<long>(row["MailIDRef"]);
                var folderIdRef = CommonUtils.ConvertTo<long>(row["FolderRef"]);

                // Example: with destinations [A, B, C], if A is refused, checking B throws and C
                // is allowed, the instruction goes to C; if none is allowed, this stays false and
                // the method throws.
                var isInstructionMoved = false;

                foreach (var destinationFolderId in distributionFolderIdList)
                {
                    InstructionUtils.CheckResult canMove;

                    try
                    {
                        canMove = InstructionUtils.CanMoveInstruction(instructionId, folderIdRef, destinationFolderId,
                            user, dataManager);
                    }
                    catch (Exception ex)
                    {
                        // A failed check counts as a refusal for this destination only; the loop
                        // moves on to the next one.
                        log.Warn($"Не удалось проверить возможность перемещения поручения в папку: instructionID={instructionId}, folderID={folderId}", ex);
                        continue;
                    }

                    if (canMove == InstructionUtils.CheckResult.Allowed)
                    {
                        log.DebugFormat(
                            "DeleteInstructionFolderRequest. Перемещаем. instrId={0}, from={1}, to={2}",
                            instructionId, folderIdRef, destinationFolderId);

                        // Create-then-delete inside one transaction, and break leaves the
                        // destination loop, so each instruction is moved at most once.
                        using (var te = dataManager.CreateTransaction())
                        {
                            InstructionUtils.CreateInstructionLink(instructionId, destinationFolderId,
                                dataManager, user, te);
                            InstructionUtils.DeleteInstructionLink(instructionId, folderIdRef,
                                dataManager, user, te);

                            isInstructionMoved = true;
                            te.Complete();
                            break;
                        }
                    }

                    // Reached only for destinations that were not allowed, since the allowed
                    // branch breaks out first.
                    log.DebugFormat(
                        "DeleteInstructionFolderRequest. Перемещение запрещено. instrId={0}, from={1}, to={2}, reason={3}",
                        instructionId, folderIdRef, destinationFolderId, canMove);
                }

                if (!isInstructionMoved)
                {
                    throw new ProcessingException(log, "Не удалось распределить поручение в предопределенные папки: instructionId={0}", instructionId);
                }
            }
        }

        /// <summary>
        /// Walks up from folderId to find where its instructions go. Consolidated ancestors are
        /// skipped, and the first simple ancestor is returned, as is a predefined ancestor whose
        /// type is neither Mail nor Archive. Example: folder 50 with consolidated parent 40 and
        /// simple grandparent 30 yields 30. A missing parent, a Mail or Archive ancestor, or
        /// MaxIterCount consolidated levels leave res at 0, and the method throws.
        /// </summary>
        private long GetFirstNonConsolidatedParentFolder(long folderId, IDataManagerEx dataManager)
        {
            // Caps how many consolidated levels are climbed, so the walk ends even if the parent
            // chain never reaches a non-consolidated folder.
            const int MaxIterCount = 1000;

            log.DebugFormat("{0}. Вход.", System.Reflection.MethodBase.GetCurrentMethod().Name);

            var res = 0L;                              // Результат: папка, в которую перемещаем
            var tmpFolderID = folderId;                              // Переменная для работы с родительскими папками исходной
            var iterCounter = 0;                              // Счетчик: количество итераций

            while (iterCounter < MaxIterCount)
            {
                var parentFolderID = InstructionUtils.GetFolderParentId(tmpFolderID, dataManager);
                // A parent ID of zero or below is treated as having no parent, which leaves res at
                // 0.
                if (parentFolderID <= 0)
                {
                    // Родительская папка не найдена - выходим из цикла поиска папки
                    break;
                }

                if (InstructionUtils.DetectFolderType(parentFolderID, out var folderType))
                {
                    // Если родительская папка - предопределенная, то надо посмотреть, 
                    // является ли удаляемая папка - корневой папкой
                    // Надо запретить удаление корневых папок
                    if (folderType == InstructionType.Mail || folderType == InstructionType.Archive)
                    {
                        log.ErrorFormat("Достигнута корневая папка. Возможно, производится операция над пользовательской папкой и сообщения будут потеряны");
                        break;
                    }

                    // Иначе - ссылок на удаляемой папке быть не должно, можно удалять
                    res = parentFolderID;
                    break;
                }

                // Проверка: родительская папка - консолидированная?
                if (InstructionUtils.IsConsolidated(parentFolderID, dataManager))
                {
                    // Да - надо продолжить поиск родительской папки
                    tmpFolderID = parentFolderID;
                    // Only consolidated steps count toward MaxIterCount; every other branch breaks
                    // out of the loop.
                    iterCounter++;
                    continue;
                }

                // Найден родитель, в который можно переместить:
                // Простой фильтр - собственно, его и берем
                res = parentFolderID;

                break;
            }

            // True only when the loop ran out of iterations rather than breaking.
            if (iterCounter >= MaxIterCount)
            {
                log.ErrorFormat($"Превышено максимальное количество итераций: {MaxIterCount}");
            }

            // res stays 0 on every exit except the two that assign a parent, so all failure paths
            // end in this exception.
            if (res <= 0)
            {
                throw new ProcessingException(log, "Не удалось определить родительскую папку: folderId={0}", folderId);
            }

            log.DebugFormat("{0}. Выход.", System.Reflection.MethodBase.GetCurrentMethod().Name);
            return res;
        }
    }
}
