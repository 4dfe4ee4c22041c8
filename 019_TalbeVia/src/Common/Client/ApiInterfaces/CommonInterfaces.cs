using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;

namespace TalbeVia.Common.Client.ApiInterfaces
{
    /// <summary>
    /// Logging facade; the Format variants take composite format strings.
    /// </summary>
    public interface ILog
    {
        void Debug(object message);

        void DebugFormat(string format, params object[] args);

        void Error(object message);

        void ErrorFormat(string format, params object[] args);

        void Info(object message);

        void InfoFormat(string format, params object[] args);

        void Warn(object message);

        void WarnFormat(string format, params object[] args);
    }

    /// <summary>
    /// Kind of message shown to the user, which also picks the dialog shown by AskUser.
    /// </summary>
    public enum MessageType
    {
        Warning,
        Error,
        None,
        UnknownError,
        Question,
        Information,
        /// <summary>
        /// Сообщение об ошибке, только для чтения.
        /// </summary>
        MessageReadonly,
        /// <summary>
        /// Информационное сообщение, только для чтения.
        /// </summary>
        MessageReadOnlyInformation
    }

    /// <summary>
    /// Marked as flags, but Create is zero and so is never set as a bit; test for Edit and treat
    /// its absence as Create.
    /// </summary>
    [Flags]
    public enum EditSheafFlags
    {
        /// <summary>
        /// Creates a new file.
        /// </summary>
        Create = 0, //Режим создания файла
        /// <summary>
        /// Edits a document opened as a file.
        /// </summary>
        Edit = 1, //Режим редактирования документа, открытого в виде файла
    }

    public interface IDocumentOperation : IBusinessObject, ILoadable
    {
        int OperTypeId { get; }
        IBusinessObject Visor { get; }
        DocOperationState OperationStatus { get; }
    }

    public interface ICurrentDocumentOperation
    {
        DocumentMode CurrentOperation { set; get; }
    }

    /// <summary>
    /// Entry point for opening cards, files, attachment editors, user prompts and analytical
    /// reports.
    /// </summary>
    public interface IWindowManager
    {
        TalbeVia.Common.Client.Interfaces.FlexibleCardApi.IForm Show(IViewableObject viewObject, bool readOnly);
        /// <summary>
        /// customContext is passed through to the opened form.
        /// </summary>
        TalbeVia.Common.Client.Interfaces.FlexibleCardApi.IForm ShowEx(IViewableObject viewObject, bool readOnly, object customContext);
        void Show(ITempFile tempFile);
        IOperationResult AddSheaf(IDocument document, IDocumentSheaf documentSheaf, EditSheafFlags sheafMode);
        IOperationResult EditSheaf(IDocument document, IDocumentSheaf documentSheaf, IDocument childDoc, EditSheafFlags sheafMode);
        DialogResult AskUser(MessageType message, string text);
        IAnaliticalReport CreateReport(long reportId, long objectID);
        /// <summary>
        /// selectedObjects carries a multi-row selection in addition to objectId.
        /// </summary>
        IAnaliticalReport CreateReport(long reportId, long objectId, long[] selectedObjects);
    }

    /// <summary>
    /// Lifecycle status of a message.
    /// </summary>
    public enum MessageStatus { Progect, Archive, Active }

    public interface ISendingGroup
    {
        int ID { get; }
        string Name { get; }
        IObjectList Members { get; }
    }

    /// <summary>
    /// Places an instruction inside a folder of a given owner.
    /// </summary>
    public interface IInstructionLink
    {
        long FolderID { get; }
        long OwnerID { get; }
    }

    /// <summary>
    /// The user's standard message folders.
    /// </summary>
    public interface IMessageFolders
    {
        IMessageFolder Inbox { get; }
        IMessageFolder Sent { get; }
        IMessageFolder Drafts { get; }
        IMessageFolder UnderControl { get; }
        IMessageFolder ExecutionControl { get; }
    }

    /// <summary>
    /// Reads named options as strings; the second overload returns defaultValue when the option is
    /// not set.
    /// </summary>
    public interface IOptionManager
    {
        string GetValue(string name);
        string GetValue(string name, string defaultValue);
    }

    /// <summary>
    /// Root client object exposing managers and the top-level lists.
    /// </summary>
    public interface IApplication
    {
        IWindowManager WindowManager { get; }
        IObjectManager ObjectManager { get; }
        IVocabularyList Vocabularies { get; }
        IObjectList<IJournal> Journals { get; }
        IObjectList<IDocumentFolder> DocumentFolders { get; }
        IMessageFolders MessageFolders { get; }
        ISpecialLists SpecialLists { get; }
        ISendingGroup Groups { get; }
        /// <summary>
        /// Runs a named server method of an entity with named arguments.
        /// </summary>
        CallResult CallMethod(string entityName, string methodName, IDictionary<string, object> arguments);
    }    
}
