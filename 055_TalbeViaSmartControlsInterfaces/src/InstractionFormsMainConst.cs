/*
 * Holds string constants and one size enum for the instruction forms, nested by area: style names,
 * editing buttons, state images, ribbon, instruction actions and report actions. There are no
 * methods, only values read directly by callers. Because every value is a const, the compiler
 * copies it into each calling assembly, so changing a value needs those assemblies rebuilt before
 * they see it. Many 16 and 32 pairs, and several entries in different nested classes, hold the
 * same string, so editing one entry leaves its twins unchanged.
 */
namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Static container only, so it cannot be instantiated and members are reached by their full
    /// path, such as InstractionFormsMainConst.InstructionImage.Send16.
    /// </summary>
    public static class InstractionFormsMainConst
    {
        public enum TypeImage
        {
            /// <summary>
            /// NoImage takes the implicit value 0, so it is also default(TypeImage). The other two
            /// carry the numbers used as the 16/32 name suffixes below, so (int)TypeImage.Image32
            /// is 32 and (int)TypeImage.Image16 is 16.
            /// </summary>
            NoImage, Image16=16, Image32=32
        }

        /// <summary>
        /// Every entry here is for the 16 variant and writes the size as "(16)" inside the value.
        /// Member names mix Style_ and style_ prefixes, and C# identifiers are case sensitive, so
        /// each reference must match its spelling exactly.
        /// </summary>
        public static class StyleImage
        {
            public const string Style_O2000_16 = "style (16) O2000";
            public const string Style_O2003_16 = "style (16) O2003";
            public const string style_OXP16 = "style (16) OXP";
            public const string style_WinXP16 = "style (16) WinXP";
        }

        public static class EditingImage
        {
            /// <summary>
            /// Most values here repeat their member name, but btnDelete and btnClose hold different
            /// text. To find uses of a value, search for the string as well as the member.
            /// </summary>
            public const string btnDelete = "btnDeleteeInstr";
            public const string btnCopy = "btnCopy";
            public const string btnPaste = "btnPaste";
            public const string btnUndo = "btnUndo";
            public const string btnRedo = "btnRedo";
            public const string btnCut = "btnCut";
            public const string btnSearch = "btnSearch";
            public const string btnCancel = "btnCancel";
            public const string btnHelp = "btnHelp";
            public const string btnDesign = "btnDesign";
            /// <summary>
            /// This is the only value in this group with the "(32) name" form, the same form
            /// RibbonImage and the co-author keys use with 16.
            /// </summary>
            public const string btnClose = "(32) close1";
        }
        /// <summary>
        /// Значения для работы с Состояниями 
        /// </summary>

        public static class StateImage
        {
            //Основное состояние поручения
            public const string MS_ACTIVE16 = "MS_ACTIVE";
            /// <summary>
            /// Members ending in 16 hold the bare state code with no size in the value; for
            /// example, MS_ACTIVE_FAILED16 holds MS_ACTIVE_FAILED.
            /// </summary>
            public const string MS_ACTIVE_FAILED16 = "MS_ACTIVE_FAILED";
            public const string MS_ACTIVE_OVERTIME16 = "MS_ACTIVE_OVERTIME";
            public const string MS_READED16 = "MS_READED";
            public const string MS_DELETED16 = "MS_DELETED";
            /// <summary>
            /// CANCELED16 has no MS_ prefix in either its name or its value, unlike the entries
            /// around it.
            /// </summary>
            public const string CANCELED16 = "CANCELED";
            public const string MS_DONE16 = "MS_DONE";
            public const string MS_DONE_ERROR16 = "MS_DONE_ERROR";
            public const string MS_DONE_FAILED16 = "MS_DONE_FAILED";
            public const string MS_INWORK16 = "MS_INWORK";
            //Не рассмотрено
            public const string MS_NOTACTIVE16 = "MS_NOTACTIVE";
            //Отрицательный результат
            public const string MS_RESULT_MINUS16 = "MS_RESULT_MINUS";
            //Положительный результат
            public const string MS_RESULT_PLUS16 = "MS_RESULT_PLUS";
            /// <summary>
            /// Approved appears in this group only in its redirected form; there is no plain
            /// MS_APPROVED constant.
            /// </summary>
            public const string MS_APPROVED_REDIRECTED16 = "MS_APPROVED_REDIRECTED";
            //Поручение перенаправлено
            public const string MS_ACTIVE_REDIRECTED16 = "MS_ACTIVE_REDIRECTED";
            /// <summary>
            /// Each redirected constant appends _REDIRECTED to the matching base value, so MS_DONE
            /// becomes MS_DONE_REDIRECTED. MS_ACTIVE_FAILED, MS_READED, MS_DONE_FAILED and
            /// MS_NOTACTIVE have no redirected entry here.
            /// </summary>
            public const string MS_ACTIVE_OVERTIME_REDIRECTED16 = "MS_ACTIVE_OVERTIME_REDIRECTED";//Поручение перенаправлено
            public const string MS_DELETED_REDIRECTED16 = "MS_DELETED_REDIRECTED";//Поручение перенаправлено
            public const string CANCELED_REDIRECTED16 = "CANCELED_REDIRECTED";//Поручение перенаправлено
            public const string MS_DONE_REDIRECTED16 = "MS_DONE_REDIRECTED";//Поручение перенаправлено
            public const string MS_DONE_ERROR_REDIRECTED16 = "MS_DONE_ERROR_REDIRECTED";//Поручение перенаправлено
            public const string MS_INWORK_REDIRECTED16 = "MS_INWORK_REDIRECTED";//Поручение перенаправлено
            public const string MS_RESULT_MINUS_REDIRECTED16 = "MS_RESULT_MINUS_REDIRECTED";//Поручение перенаправлено
            public const string MS_RESULT_PLUS_REDIRECTED16 = "MS_RESULT_PLUS_REDIRECTED";//Поручение перенаправлено

            /// <summary>
            /// From here on, NAME_ constants hold values built as "tool", then the state code, then
            /// a kind suffix (_TASK, _MESSAGE or _REPORT). NAME_MS_UNKNOWN is the one entry with no
            /// kind suffix.
            /// </summary>
            public const string NAME_MS_UNKNOWN = "toolMS_UNKNOWN";
            //Не рассмотрено-задачи
            public const string NAME_MS_NOTACTIVE_TASK = "toolMS_NOTACTIVE_TASK";
            //нет-ответа - задачи
            public const string NAME_MS_ACTIVE_TASK = "toolMS_ACTIVE_TASK";
            /// <summary>
            /// Follows the same pattern as the other task names, producing
            /// toolMS_ACTIVE_OVERTIME_TASK.
            /// </summary>
            public const string NAME_MS_ACTIVE_OVERTIME_TASK = "toolMS_ACTIVE_OVERTIME_TASK";
            //Истек срок задачи
            public const string NAME_MS_ACTIVE_FAILED_TASK = "toolMS_ACTIVE_FAILED_TASK";
            //В работе-задачи
            public const string NAME_MS_INWORK_TASK = "toolMS_INWORK_TASK";
            //Выполнено-задачи
            public const string NAME_MS_DONE_TASK = "toolMS_DONE_TASK";
            //Выполнено - задачи - ошибка
            public const string NAME_MS_DONE_ERROR_TASK = "toolMS_DONE_ERROR_TASK";
            //Положительный-результат
            public const string NAME_MS_RESULT_PLUS_TASK = "toolMS_RESULT_PLUS_TASK";
            //Отрицательный-результат
            public const string NAME_MS_RESULT_MINUS_TASK = "toolMS_RESULT_MINUS_TASK";
            //Отменено
            public const string NAME_MS_DELETED_TASK = "toolMS_DELETED_TASK";
            //Задача-перенаправлена
            public const string NAME_ACTIVE_REDIRECTED_TASK = "toolMS_ACTIVE_REDIRECTED_TASK";
            /// <summary>
            /// The redirected task names drop MS_ from the member name but keep it in the value.
            /// For example, NAME_DONE_REDIRECTED_TASK holds toolMS_DONE_REDIRECTED_TASK.
            /// </summary>
            public const string NAME_DELETED_REDIRECTED_TASK = "toolMS_DELETED_REDIRECTED_TASK";
            public const string NAME_DONE_ERROR_REDIRECTED_TASK = "toolMS_DONE_ERROR_REDIRECTED_TASK";
            public const string NAME_DONE_REDIRECTED_TASK = "toolMS_DONE_REDIRECTED_TASK";
            public const string NAME_INWORK_REDIRECTED_TASK = "toolMS_INWORK_REDIRECTED_TASK";
            public const string NAME_RESULT_MINUS_REDIRECTED_TASK = "toolMS_RESULT_MINUS_REDIRECTED_TASK";
            public const string NAME_RESULT_PLUS_REDIRECTED_TASK = "toolMS_RESULT_PLUS_REDIRECTED_TASK";
            /// <summary>
            /// For tasks too, approved exists only in its redirected form; there is no
            /// NAME_MS_APPROVED_TASK.
            /// </summary>
            public const string NAME_APPROVED_REDIRECTED_TASK = "toolMS_APPROVED_REDIRECTED_TASK";
            /// <summary>
            /// Задача-Отменено
            /// </summary>
            public const string NAME_CANCELED_TASK = "toolCANCELED_TASK";
            /// <summary>
            /// Задача- Отменено - перенаправлено
            /// </summary>
            public const string NAME_CANCELED_REDIRECTED_TASK = "toolCANCELED_REDIRECTED_TASK";
            //Не рассмотрено-сообщения
            public const string NAME_MS_NOTACTIVE_MESSAGE = "toolMS_NOTACTIVE_MESSAGE";
            //Новое сообщение
            public const string NAME_MS_ACTIVE_MESSAGE = "toolMS_ACTIVE_MESSAGE";
            //Сообщение прочитано
            public const string NAME_MS_READED_MESSAGE = "toolMS_READED_MESSAGE";
            //Поручениие отменено
            public const string NAME_MS_DELETED_MESSAGE = "toolMS_DELETED_MESSAGE";
            //Поручение перенаправлено
            public const string NAME_MS_ACTIVE_REDIRECTED_MESSAGE = "toolMS_ACTIVE_REDIRECTED_MESSAGE";

            /// <summary>
            /// отменена на уровне сообщения. ошибка выполнения
            /// </summary>
            public const string NAME_CANCELED_MESSAGE = "toolCANCELED_MESSAGE";
            //Не рассмотрено-результат
            public const string NAME_MS_NOTACTIVE_REPORT = "toolMS_NOTACTIVE_REPORT";
            //Выполнено - Ответ
            public const string NAME_MS_DONE_REPORT = "toolMS_DONE_REPORT";
            //Выполнено - Ответ-Ошибка
            public const string NAME_MS_DONE_ERROR_REPORT = "toolMS_DONE_ERROR_REPORT";
            /// <summary>
            /// Report names cover fewer states than task names: there are no active, in-work,
            /// overtime or redirected report entries.
            /// </summary>
            public const string NAME_MS_RESULT_PLUS_REPORT = "toolMS_RESULT_PLUS_REPORT";//Положительный-результат
            public const string NAME_MS_RESULT_MINUS_REPORT = "toolMS_RESULT_MINUS_REPORT";//Отрицательный-результат
            public const string NAME_MS_DELETED_REPORT = "toolMS_DELETED_REPORT";//Отменено
            /// <summary>
            /// The canceled values for tasks, messages and reports all use toolCANCELED without
            /// MS_, in line with CANCELED16 above.
            /// </summary>
            public const string NAME_CANCELED_REPORT = "toolCANCELED_REPORT";


            /// <summary>
            /// This entry follows neither the tool prefix nor the state-code pattern; its value is
            /// the same as its member name.
            /// </summary>
            public const string DefaultValues16 = "DefaultValues16";
        }

        /// <summary>
        /// Ribbon keys use the "(16) name" form, with the size in parentheses at the start of the
        /// value.
        /// </summary>
        public static class RibbonImage
        {
            /// <summary>
            /// Свернуть ленту
            /// </summary>
            public const string ribbonCollapse16 = "(16) ribbonCollapse";
            /// <summary>
            /// Pairs with ribbonCollapse16 and shares its "(16) " prefix.
            /// </summary>
            public const string ribbonExpand16 = "(16) ribbonExpand";

            /// <summary>
            /// Sits in the ribbon group but names a grid view customization key.
            /// </summary>
            public const string gridViewCustomize16 = "(16) gridViewCustomize";
        }

        /// <summary>
        /// Most actions here come as a 32/16 pair holding one identical value, so both sizes
        /// resolve to the same string. Entries with one size only, such as SendToMailClient,
        /// StatReports and the DocBasis keys, have no twin.
        /// </summary>
        public static class InstructionImage
        {
            public const string Send32 = "InstructionSend";
            public const string Send16 = "InstructionSend";

            /// <summary>
            /// Has no size suffix, and its value is a bar-button name rather than an
            /// Instruction-prefixed key.
            /// </summary>
            public const string SendToMailClient = "barButtonInstructionSendProjectToMail";
            
            public const string SaveProject32 = "InstructionSave";
            public const string SaveProject16 = "InstructionSave";
            public const string Report32 = "InstructionCreateReport";
            public const string Report16 = "InstructionCreateReport";
            //Экспресс-Утвердить
            public const string QuickApprove32 = "InstructionQuickApprove";
            public const string QuickApprove16 = "InstructionQuickApprove";
            //Экспресс-Отклонить
            public const string QuickDecline32 = "InstructionQuickDecline";
            public const string QuickDecline16 = "InstructionQuickDecline";

            public const string Redirect32 = "InstructionRedirect";
            public const string Redirect16 = "InstructionRedirect";
            public const string Note32 = "InstructionNote";
            public const string Note16 = "InstructionNote";
            public const string MoveToArchive32 = "InstructionMoveToArchive";
            public const string MoveToArchive16 = "InstructionMoveToArchive";

            //действие с заданием - задача в работу
            public const string ToTakeInHand32 = "notepad";
            /// <summary>
            /// Unlike the other pairs, the two sizes of ToTakeInHand hold different values: notepad
            /// for 32 and reportHistory for 16.
            /// </summary>
            public const string ToTakeInHand16 = "reportHistory";
            
            //отзвать поручение
            public const string ToWithdraw32 = "InstructionWithdraw";
            /// <summary>
            /// The withdraw pair shares the value InstructionWithdraw.
            /// </summary>
            public const string ToWithdraw16 = "InstructionWithdraw";

            //Сохранить в папку
            public const string SaveToFolder16 = "InstructionSaveToFolder";
            /// <summary>
            /// Here the 16 member comes before the 32 one, the reverse of the order used earlier in
            /// this class. The value is the same either way.
            /// </summary>
            public const string SaveToFolder32 = "InstructionSaveToFolder";

            //Переместить в папку
            public const string MoveToFolder16 = "InstructionMoveToFolder";
            public const string MoveToFolder32 = "InstructionMoveToFolder";

            //Удалить
            public const string Delete16 = "InstructionDelete";
            public const string Delete32 = "InstructionDelete";
            //Заменить Дата Исполнения
            public const string Replace16 = "InstructionReplace";
            public const string Replace32 = "InstructionReplace";

            /// <summary>
            /// Has no size suffix; the value is a bar-style name.
            /// </summary>
            public const string StatReports = "barInstrReports";

            //Выдачи
            public const string DispatchTypeByFan16 = "InstructionDispatchTypeByFan";
            /// <summary>
            /// The dispatch pairs share one value per pair.
            /// </summary>
            public const string DispatchTypeByFan32 = "InstructionDispatchTypeByFan";

            /// <summary>
            /// The Exect members exist only in size 16, and their values end in Resp rather than
            /// Exect. For example, DispatchTypeByFanExect16 holds InstructionDispatchTypeByFanResp.
            /// </summary>
            public const string DispatchTypeByFanExect16 = "InstructionDispatchTypeByFanResp";

            public const string DispatchTypeOnChain16 = "InstructionDispatchTypeOnChain";
            public const string DispatchTypeOnChain32 = "InstructionDispatchTypeOnChain";

            public const string DispatchTypeOnChainExect16 = "InstructionDispatchTypeOnChainResp";

            /// <summary>
            /// The check and uncheck keys exist only in size 16.
            /// </summary>
            public const string ExecutiveCheck16 = "chkdBox";
            public const string ExecutiveUnCheck16 = "unChkdBox";
            /// <summary>
            /// Select and open document-basis keys come in 32/16 pairs with identical values.
            /// </summary>
            public const string SelectDocumentBasis32 = "InstructionSelectBasisDocument";
            public const string SelectDocumentBasis16 = "InstructionSelectBasisDocument";
            public const string OpenDocumentBasis32 = "InstructionBasisDocument";
            public const string OpenDocumentBasis16 = "InstructionBasisDocument";
            /// <summary>
            /// The file-selection pairs hold the same values as ReportImage.DocumentFilesAll16 and
            /// DocumentFilesSelect16.
            /// </summary>
            public const string SelectAllFiles16 = "InstructionSelectAllFiles";
            public const string SelectAllFiles32 = "InstructionSelectAllFiles";
            public const string SelectFiles16 = "InstructionSelectFiles";
            public const string SelectFiles32 = "InstructionSelectFiles";

            //Навигация по карточке документа
            public const string DocBasisOpen16 = "barButtonInstructionBaseDocumentOpen";
            /// <summary>
            /// DocBasisTask and DocBasisAccess have no size suffix. DocBasisProperty16 shares
            /// barButtonProperties with ReportImage.BaseDocProperties16 and
            /// ReportImage.DocumentProperties16.
            /// </summary>
            public const string DocBasisFiles16 = "barButtonInstructionBaseDocumentFiles";
            public const string DocBasisTask = "barButtonInstructionBaseDocumentTask";
            public const string DocBasisMail16 = "barButtonInstructionBaseDocumentMail";
            public const string DocBasisLinkDocument16 = "barButtonInstructionBaseDocumentLinkedDocs";
            public const string DocBasisCoordinationSheet16 = "barButtonInstructionBaseDocumentLists";
            public const string DocBasisProperty16 = "barButtonProperties";
            public const string DocBasisEDS16 = "barButtonInstructionBaseDocumentEDS";
            public const string DocBasisAccess = "barButtonInstructionBaseDocumentAccess";
            public const string DocBasisHistory16 = "barButtonInstructionBaseDocumentHistory";

            /// <summary>
            /// The properties and EDS pairs hold the same values as ReportImage.ReportProperties
            /// and ReportImage.ReportSignature.
            /// </summary>
            public const string Property16 = "InstructionProp";
            public const string Property32 = "InstructionProp";
            public const string EDS16 = "InstructionEDS";
            public const string EDS32 = "InstructionEDS";
            /// <summary>
            /// History exists only in size 16 here.
            /// </summary>
            public const string History16 = "InstructionHistory";

            //Работа с соисполнителями
            public const string GotPersonal = "(16) gotPersonal";
            /// <summary>
            /// The co-author keys all use the "(16) name" form in their values.
            /// </summary>
            public const string AddCoAuthor16 = "(16) agreeListExecutorAdd";
            public const string DelCoAuthor16 = "(16) humanRemove";
            public const string UpCoAuthor16 = "(16) agreeListmoveup";
            public const string DownCoAuthor16 = "(16) agreeListmovedown";
            public const string ChangeCoAuthor16 = "(16) editPersonal";

            /// <summary>
            /// Another key in the "(16) name" form, separate from the co-author entries.
            /// </summary>
            public const string ReturnSourceText16 = "(16) useCommon";

            //Быстрые списки
            public const string QuickList16 = "app";
            /// <summary>
            /// Holds the same value as GotPersonal, "(16) gotPersonal".
            /// </summary>
            public const string QuickGroupList16 = "(16) gotPersonal";
            public const string QuickCard16 = "cascade";

            //Значения для нового поручения
            public const string DefValuesNewInstruction16 = "barButtonNewInstruction";
            /// <summary>
            /// The new-instruction default keys are all bar-button names ending in 16.
            /// </summary>
            public const string DefValuesNewInstructionCopy16 = "barButtonNewInstructionCopy";
            public const string DefValuesNewInstructionForward16 = "barButtonInstructionForwardDef";
            public const string DefValuesSetSystemSettings16 = "barButtonSetSystemSettings";
            public const string DefValuesCancelEdit16 = "barButtonCancelEdit";
            public const string DefValuesSaveSettings16 = "barButtonSaveSettings";
            public const string DefValuesCancel16 = "barButtonCancelSettings";

            /// <summary>
            /// These four entries carry no size suffix, and each value is the same as its member
            /// name.
            /// </summary>
            public const string InstructionCreateWithCleaning = "InstructionCreateWithCleaning";
            public const string InstructionSaveAndCreate = "InstructionSaveAndCreate";
            public const string InstructionSendAndCreate = "InstructionSendAndCreate";
            public const string barButtonInstructionTakeForWork = "barButtonInstructionTakeForWork";
            /// <summary>
            /// Responsible-executor and notify pairs each share one value across both sizes.
            /// </summary>
            public const string ResponsibleExecutor16 = "InstructionResponsibleExecutor";
            public const string ResponsibleExecutor32 = "InstructionResponsibleExecutor";
            public const string ReportsToResponsibleExecutor16 = "InstructionReportsToResponsibleExecutor";
            public const string ReportsToResponsibleExecutor32 = "InstructionReportsToResponsibleExecutor";
            public const string NotifyOnPerusal16 = "InstructionNotifyOnPerusal";
            public const string NotifyOnPerusal32 = "InstructionNotifyOnPerusal";
            //Снятие документа-основания при создании нового поручения
            public const string CleanDocBasis16 = "InstructionCleanDocBasis";
            /// <summary>
            /// Pairs with CleanDocBasis16 and holds the same value.
            /// </summary>
            public const string CleanDocBasis32 = "InstructionCleanDocBasis";
            /// <summary>
            /// SendAndCreateClean and SaveAndCreateClean differ from InstructionSendAndCreate and
            /// InstructionSaveAndCreate only by the Clean suffix in their values. Keep the two sets
            /// distinct when renaming.
            /// </summary>
            public const string SendAndCreateClean = "InstructionSendAndCreateClean";
            public const string SaveAndCreateClean = "InstructionSaveAndCreateClean";
            /// <summary>
            /// Its value is a bar-button key with no "Archive" in its text.
            /// </summary>
            public const string RestoreFromArchive = "barButtonInstructionMakeActive";
        }

        /// <summary>
        /// Many values here repeat InstructionImage ones. For example, ReportActionForward32 equals
        /// InstructionImage.Redirect32 (InstructionRedirect), and ReportSave32 equals SaveProject32
        /// (InstructionSave).
        /// </summary>
        public static class ReportImage
        {
            //Отчеты по поручению 
            public const string ReportActionAccept32 = "InstructionAccept";
            /// <summary>
            /// Each report action is a 32/16 pair with one shared value.
            /// </summary>
            public const string ReportActionAccept16 = "InstructionAccept";
            public const string ReportActionApprove32 = "InstructionApprove";
            public const string ReportActionApprove16 = "InstructionApprove";
            public const string ReportActionDecline32 = "InstructionDecline";
            public const string ReportActionDecline16 = "InstructionDecline";
            public const string ReportActionRepeat32 = "InstructionRepeat";
            public const string ReportActionRepeat16 = "InstructionRepeat";
            public const string ReportActionForward32 = "InstructionRedirect";
            public const string ReportActionForward16 = "InstructionRedirect";

            public const string ReportSelectReplyDoc32 = "InstructionSelectReplyDocument";
            public const string ReportSelectReplyDoc16 = "InstructionSelectReplyDocument";
            public const string ReportOpenReplyDoc32 = "InstructionReplyDocument";
            public const string ReportOpenReplyDoc16 = "InstructionReplyDocument";
            /// <summary>
            /// Holds the same value as InstructionImage.OpenDocumentBasis,
            /// InstructionBasisDocument.
            /// </summary>
            public const string ReportOpenDocumentBasis32 = "InstructionBasisDocument";
            public const string ReportOpenDocumentBasis16 = "InstructionBasisDocument";
            public const string ReportBaseInstruction32 = "InstructionBaseInstruction";
            public const string ReportBaseInstruction16 = "InstructionBaseInstruction";
            public const string ReportSave32 = "InstructionSave";
            public const string ReportSave16 = "InstructionSave";
            /// <summary>
            /// Most BaseDoc keys reuse the InstructionBaseDocument bar buttons, but BaseDocLinked16
            /// uses the ReportResponse variant.
            /// </summary>
            public const string BaseDocHistory16 = "barButtonInstructionBaseDocumentHistory";
            public const string BaseDocLinked16 = "barButtonReportResponseDocumentLinkedDocs";
            public const string BaseDocOpen16 = "barButtonInstructionBaseDocumentOpen";
            public const string BaseDocProperties16 = "barButtonProperties";
            public const string BaseDocSignature16 = "barButtonInstructionBaseDocumentEDS";
            public const string DocumentFilesAll16 = "InstructionSelectAllFiles";
            public const string DocumentFilesSelect16 = "InstructionSelectFiles";
            public const string DocumentHistory16 = "barButtonReportResponseDocumentHistory";
            public const string DocumentAccess = "barButtonReportResponseDocumentAccess";
            /// <summary>
            /// Has no size suffix, and its value is the same as its member name. This differs from
            /// InstructionImage.CleanDocBasis16, which holds InstructionCleanDocBasis.
            /// </summary>
            public const string ClearDocBasis = "ClearDocBasis";

            //Основные закладки карточки документа.
            public const string DocumentOpen16 = "barButtonReportResponseDocumentOpen";
            /// <summary>
            /// DocumentFiles and DocumentTask have no size suffix, unlike the 16-suffixed tab keys
            /// next to them.
            /// </summary>
            public const string DocumentFiles = "barButtonReportResponseDocumentFiles";
            public const string DocumentTask = "barButtonReportResponseDocumentTask";
            public const string DocumentMail16 = "barButtonReportResponseDocumentMail";
            public const string DocumentCoordinationSheet16 = "barButtonReportResponseDocumentLists";
            public const string DocumentProperties16 = "barButtonProperties";
            public const string DocumentSignature16 = "barButtonReportResponseDocumentEDS";

            //Переместить в папку
            public const string MoveToFolder16 = "InstructionMoveToFolder";
            /// <summary>
            /// Holds the same value as InstructionImage.MoveToFolder32.
            /// </summary>
            public const string MoveToFolder32 = "InstructionMoveToFolder";

            /// <summary>
            /// Uses the "(16) name" form. The properties and signature pairs after it reuse
            /// InstructionProp and InstructionEDS.
            /// </summary>
            public const string ReportHistory16 = "(16) propertiesHistory";
            public const string ReportProperties16 = "InstructionProp";
            public const string ReportProperties32 = "InstructionProp";
            public const string ReportSignature16 = "InstructionEDS";
            public const string ReportSignature32 = "InstructionEDS";
            
            public const string SaveToFolder16 = "InstructionSaveToFolder";
            /// <summary>
            /// Holds the same value as InstructionImage.SaveToFolder32.
            /// </summary>
            public const string SaveToFolder32 = "InstructionSaveToFolder";

            /// <summary>
            /// A single entry with no size suffix, kept apart from the ReportActionRepeat pair.
            /// </summary>
            public const string RepeatChain = "InstructionRepeatChain";
        }
    }
}
