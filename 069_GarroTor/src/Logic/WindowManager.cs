/*
 * Maps numeric message identifiers to a text, a button set and an icon, and shows them with
 * MessageBox. It also has thin helpers for questions, errors, warnings and the save-format dialog.
 * The OCR.Message constants name three of the identifiers. The static table is built once from
 * StringConsts; GetMessage looks up an entry, fills placeholders from its two parameters, picks a
 * caption from the icon and returns the user's choice. The instance method GetDialogMessage
 * forwards to the static one, so callers through IWindowManager reach the same table.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GarroTor.Logic.Interface;

namespace GarroTor.Logic.OCR
{
    /// <summary>
    /// Номера сообщений, которые вызываются по имени.
    /// </summary>
    public static class Message
    {
        /// <summary>
        /// These values are also keys in the WindowManager table and must stay distinct from its
        /// literal keys; a duplicate key would make the static initializer throw.
        /// </summary>
        public const int msgid_FREngineNotInstalled = 38;
        public const int ConfirmSaveChanges = 39;
        public const int NotSavedSuccessfully = 40;
    }
}

namespace GarroTor.Logic
{
    /// <summary>
    /// Менеджер для отображения диалоговых окон: сообщения по номеру и выбор формата файла.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        /// <summary>
        /// One table entry: the template text and how MessageBox should present it.
        /// </summary>
        private class MessageInfo
        {
            public string Text;
            public MessageBoxButtons Buttons;
            public MessageBoxIcon Icon;

            public MessageInfo(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                Text = text;
                Buttons = buttons;
                Icon = icon;
            }
        }

        /// <summary>
        /// Текст сообщения по номеру. В тексте заменяются метки FileName, FilePath, N
        /// (первый параметр) и MessageTest (второй параметр).
        /// </summary>
        private static readonly Dictionary<int, MessageInfo> Messages = new Dictionary<int, MessageInfo>
        {
            { 6, new MessageInfo(StringConsts.cNotAnyTwainDriver, MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { 7, new MessageInfo(StringConsts.cNotFoundHelpFile, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 9, new MessageInfo(StringConsts.cNotFoundTwainScanner, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 10, new MessageInfo(StringConsts.cRescanAllPage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) },
            { 11, new MessageInfo(StringConsts.cDelOnePage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) },
            { 18, new MessageInfo(StringConsts.cCantOpenDocBecauseFileDelete, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 19, new MessageInfo(StringConsts.cNoConnectedToBase, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 22, new MessageInfo(StringConsts.сExportYet, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 23, new MessageInfo(StringConsts.cConfirmDeletingDocument, MessageBoxButtons.YesNo, MessageBoxIcon.Question) },
            { 24, new MessageInfo(StringConsts.cConfirmDeletingOperation, MessageBoxButtons.YesNo, MessageBoxIcon.Question) },
            { 25, new MessageInfo(StringConsts.cErrorCreateWorkDirectory, MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { 26, new MessageInfo(StringConsts.cErrorCreateFile, MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { 28, new MessageInfo(StringConsts.cNoFoundScanDocument, MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { 29, new MessageInfo(StringConsts.cCancelExportDel, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 30, new MessageInfo(StringConsts.cNoDocRoExport, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 31, new MessageInfo(StringConsts.cNoFile, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 32, new MessageInfo(StringConsts.cFileOccuped, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 33, new MessageInfo(StringConsts.cCancelExportFileOccuped, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 35, new MessageInfo(StringConsts.cScanerNoFound, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 36, new MessageInfo(StringConsts.cScanerNotReady, MessageBoxButtons.OK, MessageBoxIcon.Warning) },
            { 37, new MessageInfo(StringConsts.cDelNPage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) },
            { OCR.Message.msgid_FREngineNotInstalled, new MessageInfo(StringConsts.cNotFoundFineReader, MessageBoxButtons.OK, MessageBoxIcon.Error) },
            { OCR.Message.ConfirmSaveChanges, new MessageInfo(StringConsts.cConfirmSaveChangesInDocument, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) },
            { OCR.Message.NotSavedSuccessfully, new MessageInfo(StringConsts.cConfirmBeforeRecognize, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) }
        };

        /// <summary>
        /// Показывает сообщение с номером MesID и возвращает выбор пользователя.
        /// </summary>
        public static DialogResult GetMessage(int MesID, string MessParam1, string MessParam2)
        {
            // An unknown identifier throws instead of showing an empty box.
            MessageInfo info;
            if (!Messages.TryGetValue(MesID, out info))
                throw new ArgumentOutOfRangeException("MesID", MesID, "Нет сообщения с таким номером");
            // A null first parameter becomes empty, so its placeholders are removed.
            string param1 = MessParam1 ?? string.Empty;
            // "<FileName>" is replaced first so its angle brackets go with it, and "FileName" is
            // replaced before "N" so the N inside the token is not replaced on its own. Every
            // remaining capital N then receives the first parameter.
            string text = info.Text.Replace("<FileName>", param1).Replace("FileName", param1).Replace("FilePath", param1)
                .Replace("N", param1).Replace("MessageTest", MessParam2 ?? string.Empty);
            // The caption follows the icon: Error gets the error caption, Question gets the
            // confirmation caption, and the rest get the attention caption.
            string caption = info.Icon == MessageBoxIcon.Error ? StringConsts.cError
                : info.Icon == MessageBoxIcon.Question ? StringConsts.cConfirm : StringConsts.cAttention;
            // Shown without an owner window, unlike ShowQuestion and the owner overloads below.
            return MessageBox.Show(text, caption, info.Buttons, info.Icon);
        }

        public static DialogResult GetMessage(int MesID, string MessParam1)
        {
            // The second parameter is empty, so any "MessageTest" token is removed.
            return GetMessage(MesID, MessParam1, string.Empty);
        }

        public IFenreMexDialogForm GetChooseFileFormatForm(SavingParameters saveParams, int pageCount)
        {
            // Returned without being shown; on OK the form writes the name, format and hide flag
            // back into saveParams.
            return new ChooseFileFormatForm(saveParams, pageCount);
        }

        public DialogResult GetDialogMessage(int MesID, string MessParam1, string MessParam2)
        {
            return GetMessage(MesID, MessParam1, MessParam2);
        }

        public DialogResult ShowQuestion(IWin32Window owner, String message)
        {
            return MessageBox.Show(owner, message, StringConsts.cConfirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        public void ShowError(String message)
        {
            MessageBox.Show(message, StringConsts.cError, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowError(IWin32Window owner, String message)
        {
            MessageBox.Show(owner, message, StringConsts.cError, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowWarning(IWin32Window owner, String message)
        {
            MessageBox.Show(owner, message, StringConsts.cAttention, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
