using System;
using System.Drawing;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects;
using DevExpress.XtraBars.Ribbon;
using System.Windows.Forms;
using DevExpress.XtraBars;
using static TalbeVia.BusinessObjects.DocumentNameRecognition;
using System.Data;
using static TalbeVia.CommonConstants.InstructionConstants;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Data and actions an instruction form gives to its parts: receivers, menus, files, attached
    /// document and settings.
    /// </summary>
    public interface IInstructionFormDataProvider
    {
        Instruction DisplayedInstructionObject { get; }
        /// <summary>
        /// The window manager exposed here is of type ILegacyWindowManager.
        /// </summary>
        ILegacyWindowManager WindowManagerRef { get; }
        ListReceiversManager ReceiversManager { get; }
        IInstructionSettingsProvider SettingsProvider { get; }
        Int32 IndexOfActiveTab { get; set; }

        Boolean IsQuickViewMode { get; }

        /// <summary>
        /// Получить контекстное меню на панели адресатов.
        /// </summary>
        PopupMenu GetShortcutMenuOfReceivers();

        /// <summary>
        /// Получить контекстное меню на панели свойств.
        /// </summary>
        PopupMenu GetShortCutMenuOfInfoPanel();
        /// <summary>
        /// Stores the receiver last clicked, for the receivers shortcut menu to act on.
        /// </summary>
        void SetLastRecieverShortcutMenuOfReceivers(Object reciever);
        MailPageType InstructionPageType { get; set;  }
        Control mainPageControl { get;  }
        
        /// <summary>
        /// Показать диалог выбора "Я-Вам-Мне" и обработать результат выбора
        /// </summary>
        /// <param name="button">Контрол, около которого отображается меню выбора</param>
        /// <returns>True - адресаты изменены, False - адресаты не изменены.</returns>
        bool UserSelectionDialog(Control button);

        String GetRecieversListAsText();
        void SetStateMenu();
        void SetDataChanged();
        /// <summary>
        /// There are two separate marks: data changed and data obsolete.
        /// </summary>
        void SetDataObsolete();
        PersonalInstructionsCollection GetListOfPersonalInstruction();
        ILDMultipleAdvancedInputBox RecieversControl { get; }
        void ClearDocument();
        Object AutoSearchExtender { get;  }
        void SaveSelectUserInfo(SubjectInfo userInfo, string attrName);
        ReceiverCollection SelectedUserRows { get; }
        Image GetSmallImageByKey(String key);
        Int32 SmallImageIndexOfKey(String key);
        void WinInstructionClose();

        Boolean DocumentSelectionDialog();
        /// <summary>
        /// regNumPattern is the pattern of a registration number used to find the document.
        /// </summary>
        DocNameRecognizeResult RecognizeDocumentName(String regNumPattern);
        Document AttachedDocument { get; }
        void RefreshAttachedDocument(Document document);


        RibbonControl RibbonPanel{ get;}

       

        void SetDisplayFilesType(string filesTableView);
       /// <summary>
       /// Выполнение удаления ассоциаций с файлами
       /// </summary>
        void DeleteFiles();

        /// <summary>
        /// Выполнение выбора и добавления файлов
        /// </summary>
        void SelectAddFiles();

        /// <summary>
        /// Добавление всех файлов
        /// </summary>
        void AddAllFiles();

        void OpenFiles(bool editMode);

        void CheckFileRights();
        void SetDocumentPageGroupHeader();
        void LoadCaption();

        /// <summary>
        /// Возвращает MailType на основе MailPageType
        /// </summary>
        MailType GetInstructionType();
        /// <summary>
        /// Same mapping as above, from the page type that is passed in instead of the current one.
        /// </summary>
        MailType GetInstructionType(MailPageType pageType);        
        System.Data.DataTable DataVocubularisUsers { get; }
        /// <summary>
        /// id and surname are the values stored for auto-search on the given control.
        /// </summary>
        void AutoSearchSave(Control control, Guid id, string surname);
    }
}
