using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Windows.Forms;

using Talbevia.Rbl.Document;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.AppInterfaces;
using TalbeVia.Common.Client.Interfaces.OperationInstructions;
using TalbeVia.Common.Client.Interfaces.SecurityInterface;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.ObjectProps;
using TalbeVia.Common.Interfaces.CommonTypes.OperationInstructions;
using TalbeVia.Common.Interfaces.CommonTypes.Security;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Shows an operation result to the user over the owner window.
    /// </summary>
    public delegate void ShowMessageDelegate(IWindowInfo owner, OperationResult operResult);

    /// <summary>
    /// Asks the user about an operation result and returns the choice.
    /// </summary>
    public delegate OperationResult.UserChoise AskUserDelegate(IWindowInfo owner, OperationResult operResult);
    /// <summary>
    /// Делегат, используемый для диалогового выбора папки.
    /// </summary>
    public delegate string ShowSelectFolderDialogDelegate();

    /// <summary>
    /// Делегат, используемый для диалогового выбора файла. Используется для выбора сохраняемого файла
    /// Параметр: сохраняемый файл
    /// </summary>
    public delegate string ShowSaveFileDialogDelegate(IFileSource file);

    /// <summary>
    /// Делегат, используемый для диалогового выбора файла. Используется для выбора файла во время вставки файла в систему
    /// </summary>
    public delegate string ShowOpenFileDialogDelegate();

    /// <summary>
    /// Like ShowSelectFolderDialogDelegate, but gets the owner window.
    /// </summary>
    public delegate string ShowSelectDirectoryDialogDelegate(IWindowInfo owner);

    public interface IRuntimeDocument : IDocument
    {
        bool CheckAccessLevel();
        bool CheckDisplayAllInstructionsRight();
        /// <summary>
        /// Gives the current copy of the file from this document for the one passed in.
        /// </summary>
        IDocumentFile GetActualDocumentFile(IDocumentFile documentFile);

        /// <summary>
        /// Сохраняет файлы в выбранной папке
        /// </summary>
        IOperationResult GroupSaveFilesInOS(IEnumerable<IFileSource> files, ShowSelectFolderDialogDelegate getPath, System.Action performStep, System.Threading.CancellationToken token);
        bool CheckAllowAddFile();
        bool CheckAddFileToJournalRight();
        /// <summary>
        /// Adds the file at fullName with the given status id under the name fileName.
        /// </summary>
        IOperationResult AddFile(string fullName, Int64 fileStatusID, string fileName);

        /// <summary>
        /// Finds a file by name and extension.
        /// </summary>
        IDocumentFile GetFileByFullName(string fileName, string extension);
    }

    public interface IFilterStructure
    {
        /// <summary>
        /// Включен или выкдючен фильтр
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Метод, осуществляющий преобразование условия выборки изходя из фильтра
        /// </summary>
        IConstraint TranslateToConstraint(IEntity entity);

        /// <summary>
        /// Метод, сохраняющий настойки фильтра
        /// </summary>
        void SaveSettings(string nodeName);

        /// <summary>
        /// Загрузить настройки
        /// </summary>
        void GetSettings(string nodeName, bool needToApplyDateFilterByDefault);
    }

    public interface IDocumentFile : IFileSource
    {
        /// <summary>
        /// Read access depends on the member asked for; write access is checked for the current
        /// user only.
        /// </summary>
        AccessState GetReadAccessState(Guid memberId);
        AccessState GetWriteAccessState();

        IDocument GetDocument();

        /// <summary>
        /// The version used when the file is opened without choosing one.
        /// </summary>
        IFileVersion DefaultVersion { get; }
    }

    public interface IFileVersion : IFileSource
    {
        IDocumentFile GetParentFile();

        /// <summary>
        /// Only the major number of the version is shown.
        /// </summary>
        int MajorVersion { get; }
    }
}
