using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.GuiBase;

namespace TalbeVia.BusinessObjects
{
    public sealed partial class DocumentFile
    {
        /// <summary>
        /// Возврат файла, выданного на редактирование: загружает выбранный пользователем локальный файл
        /// как версию (<see cref="FileHelper.CheckInFile"/>), затем снимает свою блокировку и путь редактирования.
        /// </summary>
        public void CheckIn(IWindowInfo owner, ShowOpenFileDialogDelegate selectFile, bool isLastVersion, bool isReplaceMode,
            Action<AsyncEventArgs> finished)
        {
            string fileName = selectFile();
            if (fileName == null)
                return;
            FileHelper.CheckInFile(owner, this, fileName, isLastVersion, isReplaceMode, (sender, e) => finished(e), null);
            ReleaseCheckOut();
        }

        /// <summary>
        /// Отмена редактирования: снимает свою блокировку и путь редактирования без загрузки версии;
        /// с <paramref name="ask"/> сначала спрашивает пользователя.
        /// </summary>
        public void UndoCheckOut(IWindowInfo owner, bool ask)
        {
            if (ask && !BusinessLayerContext.AskUser(owner, new OperationResult(MessageType.Question,
                    ResourcesConstants.textUndoCheckOut, OperationResult.MessageButtonsType.YesNo)))
                return;
            ReleaseCheckOut();
        }

        /// <summary>
        /// Конец редактирования: снимает свою блокировку, перечитывает список версий и путь редактирования.
        /// </summary>
        private void ReleaseCheckOut()
        {
            if (IsMyLock)
                UnlockObject();
            Load("List");
            ResetEditPath("REMEDITVERSION");
            UpdateLockStatus();
            CheckedOut = false;
        }
    }
}
