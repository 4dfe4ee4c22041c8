/*
 * Gathers the shared vocabulary of the instruction and correspondence code: string codes for
 * receiver kinds, messages, tooltips and attribute names, numeric IDs for system, rule and hidden
 * folders, and enums for mail, page, panel and result types. Beyond plain constants it adds
 * extension methods that classify a sending type as fan-style or as having a responsible executor.
 * Two lists are built lazily on first read and cached afterwards: SystemFolders from every Folder
 * value, and ViewOperationConstants.Operations from that class's public fields by reflection.
 * RootFolders repeats the Folder values as int constants, while RuleFolders and HiddenFolders use
 * IDs outside Folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.CommonConstants
{
    /// <summary>
    /// Must stay a non-generic static class, because C# allows extension methods such as IsFan and
    /// HasResponsibleExecutor only in such a class; the nested types are reached through it, e.g.
    /// InstructionConstants.Folder.Inbox.
    /// </summary>
    public static class InstructionConstants
    {
        #region CONSTANTS
        /// <summary>
        /// Every const here is copied into calling assemblies at compile time, so a changed value
        /// reaches another assembly only after that assembly is rebuilt.
        /// </summary>
        public const string RepeatPrefix = "Повтор";
        /// <summary>
        /// LevelTypes
        /// </summary>
        public const string RecieverUser = "User";
        /// <summary>
        /// Receiver level codes are plain strings and compare case-sensitively under default string
        /// equality, so "user" would not equal RecieverUser.
        /// </summary>
        public const string RecieverRole = "Role";
        public const string RecieverDepartment = "Department";
        public const string RecieverOrganizationGroup = "OrganizationGroup";
        public const string RecieverOrganization = "Organization";
        public const string RecieverCitizen = "Citizen";

        /// <summary>
        /// Типы рассылок
        /// </summary>
        public const string RecieverGroupUser = "GroupUser";
        /// <summary>
        /// The sending group codes come in shared and Private pairs for departments, org partners
        /// and partners, while the user group pair is GroupUser and PersonalGroupUser.
        /// </summary>
        public const string RecieverPersonalGroupUser = "PersonalGroupUser";
        public const string RecieverSendingGroupDepartment = "SendingGroupDepartment";
        public const string RecieverPrivateSendingGroupDepartment = "PrivateSendingGroupDepartment";
        public const string RecieverSendingGroupOrgPartner = "SendingGroupOrgPartner";
        public const string RecieverPrivateSendingGroupOrgPartner = "PrivateSendingGroupOrgPartner";
        public const string RecieverSendingGroupPartner = "SendingGroupPartner";
        public const string RecieverPrivateSendingGroupPartner = "PrivateSendingGroupPartner";

        /// <summary>
        /// Настройки форм
        /// </summary>
        public const int InstructionCommentFieldMaxLength = 1024;
        /// <summary>
        /// The two form limits are independent: the comment field allows 1024 and the instruction
        /// text 4000, so a length accepted for the text can exceed the comment limit.
        /// </summary>
        public const int InstructionTextFieldMaxLength = 4000;

        /// <summary>
        /// Ошибки/Предупреждения
        /// Здесь указываются только коды-константы. Подробное описание в таблице TERROR
        /// </summary>
        public const string MsgErrorComment = "InstractionMsgErrorCommentLengthIsTooMuch";
        public const string MsgErrorInitiator = "InstractionMsgErrorInitiator";
        public const string MsgErrorReciever = "InstractionMsgErrorReciever";
        /// <summary>
        /// Not every code shares the Instraction prefix: rights, empty-group and several warning
        /// codes use err, wrn or msg prefixes instead, so search by constant name rather than by
        /// value prefix.
        /// </summary>
        public const string MsgErrorSendRights = "errSendInstructionRights";
        public const string MsgErrorGroupSendRights = "errGroupSendInstructionRights";
        public const string MsgErrorRecieverNotUser = "InstractionMsgErrorRecieverNotUser";
        public const string MsgErrorEmtpyRole = "InstractionMsgErrorEmtyRole";
        public const string ErrEmptySendingGroup = "errEmptySendingGroup";
        public const string MsgErrorDateStart = "msgErrorExecutionDate";
        public const string MsgErrorDate = "InstractionMsgErrorDateStart";
        public const string MsgWaringAtribute = "InstractionMsgWaringAtribute";
        public const string MsgWaringFilesListEmpty = "wrnAttachedFilesListIsEmpty";
        public const string MsgWaringFilesVersionNotActual = "wrnOldVersionsAttachedFiles";
        public const string MsgWaringFilesVersionNotActualReport = "wrnOldVersionsAttachedFilesReport";
        public const string MsgWaringFilesNotActual = "wrnOldListAttachedFiles";
        public const string MsgWaringInstructionAlreadyExists = "wrnInstructionAlreadyExists";
        public const string MsgWaringNonActualUsers = "wrnNonActualUsers";
        public const string MsgWaringExecDateLessThenCurrentDate = "wrnExecDateLessThenCurrentDate";
        public const string MsgErrorUserNotAccessDocument = "InstractionMsgErrorUserNotAccessDocument";
        public const string ErrNoCodingCert = "errNoCodingCert";
        public const string MsgAddUsersToAccessListAndSend = "msgAddUsersToAccessListAndSend";
        public const string MsgWaringNoAttachFile = "InstractionMsgWaringNoAttachFile";
        public const string MsgErrorDataLoad = "InstractionMsgErrorDataLoad";
        public const string MsgWaringSendFilesChenge = "InstractionMsgWaringSendFilesChenge";
        public const string MsgErrorNotSave = "InstractionMsgErrorNotSave";
        /// <summary>
        /// The three save-failure codes for task, message and report share a str prefix and are
        /// separate from the general MsgErrorNotSave code.
        /// </summary>
        public const string MsgErrorNotSaveTask = "strSaveTask";
        public const string MsgErrorNotSaveMessage = "strSaveMessage";
        public const string MsgErrorNotSaveReport = "strSaveReport";
        public const string MsgError = "InstractionMsgError";
        public const string MsgWaringLock = "InstractionMsgLock";
        public const string MsgReportWaringLock = "ReportMsgLock";
        public const string MsgReportDocumentOrTextRequied = "msgReportDocumentOrTextRequied";
        public const string MsgReportTextRequied = "msgReportTextRequied";
        public const string MsgReportDocumentRequied = "msgReportDocumentRequied";
        public const string MsgReportDocumentAndTextRequied = "msgReportDocumentAndTextRequied";
        public const string MsgQuickReportEmptyCheckDocument = "msgQuickReportEmptyCheckDocument";
        public const string MsgQuickReportEmptyCheckText = "msgQuickReportEmptyCheckText";
        public const string MsgQuickReportEmptyCheckDocumentAndText = "msgQuickReportEmptyCheckDocumentAndText";
        public const string MsgQuickReportEmptyCheckDocumentOrText = "msgQuickReportEmptyCheckDocumentOrText";
        public const string MsgReportOnByRedirectedMail = "msgReportOnByRedirectedMail";
        public const string ErrSendReportByDeletedOperType = "errSendReportByDeletedOperType";
        public const string qstAutoAcceptReport = "InstractionMsgCancelControl";
        public const string qstRecallActiveCoexecuter = "InstractionMsgRecallActiveCoexecuter";

        /// <summary>
        /// Tooltip and notice values follow control-style names such as tabPage..., barInstr... and
        /// pic... rather than the constant names, so look them up by constant.
        /// </summary>
        public const string ToolTipPersonalPage = "tabPageInstructionPersonalToolTip";
        public const string ToolTipTitleInstructionPage = "tabPageInstructionToolTipTitle";
        public const string ToolTipTitlePersonalPage = "tabPageInstructionPersonalToolTipTitle";
        public const string ToolTipInstructionPage = "tabPageInstructionToolTip";
        public const string ToolTipBarInstrSend = "barInstrSendToolTip";
        public const string ToolTipBarInstrSendReplace = "barInstrSendToolTipReplace";
        public const string ToolTipTitleBarInstrSend = "barInstrSendToolTipTitle";
        public const string ToolTipBarInstrSendGroupRedirect = "barInstrSendToolTipGroupRedirect";
        public const string ToolTipTitleButtonViewModeOn = "barButtonItemViewModeOn";
        public const string ToolTipTitleButtonViewModeOff = "barButtonItemViewModeOff";
        public const string ToolTipTitleButtonToArchive = "barInstrToArchiveToolTipTitle";
        public const string ToolTipRecieversListNoLimited = "picRecieversListNoLimited";
        public const string ToolTipRecieversListLimited = "picRecieversListLimited";
        public const string ToolTipRecieversListLimitedNochoice = "picRecieversListLimitedNochoice";
        public const string NoticeText = "noticeText";//Отчет можно будет прикрепить после появления карточки поручения
        public const string NoticeTextWhenDocumentAttached = "noticeTextWhenDocumentAttached";
        public const string NoticeDocumentAnnotation = "noticeDocumentAnnotation";
        public const string NoticeControlText = "noticeControlText";
        public const string NoticeControlDocumentText = "noticeControlDocumentText";
        public const string NoticeControlSubjectText = "noticeControlSubjectText";

        /// <summary>
        /// Название вкладки Документ/поручения
        /// </summary>
        public const string DocumentInstructionTabSection = "DocumentInstructionTab";

        /// <summary>
        /// Values equal the constant names exactly, so the string and the identifier text can be
        /// used interchangeably when matching.
        /// </summary>
        public const string CheckReportTypePositive = "CheckReportTypePositive";
        public const string CheckReportTypeNegative = "CheckReportTypeNegative";

        /// <summary>
        /// Типы проверки отчета
        /// </summary>
        public const int DoNotCheckReport = 1;
        /// <summary>
        /// Check types run from 1 to 5 with no member at 0, so an int field left at its default
        /// value matches none of them.
        /// </summary>
        public const int CheckReportText = 2;
        public const int CheckReportDocument = 3;
        public const int CheckReportTextAndDocument = 4;
        public const int CheckReportTextOrDocument = 5;

        public const string WrnUnaccessiblereciverTypes = "wrnUnaccessiblereciverTypes";
        #endregion

        /// <summary>
        /// Returns true only for FanWithExecutive and Fan; ChainWithExecutive, Chain and any
        /// unnamed value such as (MailSendingTypeValues)0 fall to default and give false.
        /// </summary>
        public static bool IsFan(this MailSendingTypeValues sendType)
        {

            switch (sendType)
            {
                case MailSendingTypeValues.FanWithExecutive:                    
                case MailSendingTypeValues.Fan:
                    return true;
                default:
                    return false;
            }         
        }

        /// <summary>
        /// Returns true only for the two WithExecutive kinds, so it is independent of IsFan:
        /// FanWithExecutive gives true for both, Fan only for IsFan, ChainWithExecutive only here,
        /// and Chain for neither.
        /// </summary>
        public static bool HasResponsibleExecutor(this MailSendingTypeValues sendType)
        {
            switch (sendType)
            {
                case MailSendingTypeValues.FanWithExecutive:
                case MailSendingTypeValues.ChainWithExecutive:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Типы рассылки
        /// </summary>
        public enum MailSendingTypeValues { FanWithExecutive = 1, Fan = 2, ChainWithExecutive = 3, Chain = 4 }

        /// <summary>
        /// Same classification as the MailSendingTypeValues overload but for the imported
        /// MailSendingTypes; the match is by member, not by number, and the compiler picks the
        /// overload from the static type, so a value of one type must be converted before the other
        /// overload applies.
        /// </summary>
        public static bool IsFan(this MailSendingTypes sendType)
        {
            switch (sendType)
            {
                case MailSendingTypes.FanWithExecutive:
                case MailSendingTypes.Fan:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Mirrors the MailSendingTypeValues overload: only FanWithExecutive and ChainWithExecutive
        /// return true, and every other member or unnamed value returns false.
        /// </summary>
        public static bool HasResponsibleExecutor(this MailSendingTypes sendType)
        {
            switch (sendType)
            {
                case MailSendingTypes.FanWithExecutive:
                case MailSendingTypes.ChainWithExecutive:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Cache behind SystemFolders; stays null until the first read and then holds the built
        /// list for the rest of the process.
        /// </summary>
        private static List<long> _systemFolderIDs = null;

        /// <summary>
        /// Идентификаторы всех системных папок переписки
        /// </summary>
        public static IEnumerable<long> SystemFolders
        {
            // The getter both fills and returns the cache: the first caller pays for one pass over
            // Folder, and later callers get the stored list.
            get
            {
                // After the first read the same list instance is returned every time, so the Enum
                // scan runs once.
                if (_systemFolderIDs != null)
                {
                    return _systemFolderIDs;
                }

                _systemFolderIDs = new List<long>();
                // Enum.GetValues yields values sorted by their numeric value, so the list is 1999,
                // 2100 to 2111, 2173, 2174: fifteen IDs, including the MailRoot and ArchiveRoot
                // roots.
                foreach (var folder in Enum.GetValues(typeof(Folder)))
                {
                    // Each boxed enum value is converted with CommonUtils.ConvertToLong;
                    // RuleFolders and HiddenFolders IDs are not in Folder and so never appear
                    // here.
                    _systemFolderIDs.Add(CommonUtils.ConvertToLong(folder));
                }
                return _systemFolderIDs;
            }
        }

        /// <summary>
        /// Коды результатов объекта инструкция
        /// </summary>
        public enum MailResult
        {
            /// <summary>
            /// Result codes start at 1500, so default(MailResult), which is 0, is not a named
            /// member.
            /// </summary>
            Completed = 1500,
            Canceled = 1501,
            InWork = 1502
        }

        /// <summary>
        /// Режимы отбора поручений (номера переключателей rdbInstructions)
        /// </summary>
        public static class RadioButtonsMode
        {
            /// <summary>
            /// Modes are plain int constants from 0 to 44 with 16, 32 and 33 unused; nothing checks
            /// uniqueness, so a new mode must pick a number not already listed.
            /// </summary>
            public const int Main = 0;
            public const int Tasks = 1;
            public const int Notifications = 2;
            public const int All = 3;
            public const int IssuedJobsAcceptedControl = 4;
            public const int AcceptedReports = 5;
            public const int Sender = 6;
            public const int OutInstr = 7;
            public const int InWork = 8;
            public const int Incoming = 9;
            public const int Forwarded = 10;
            public const int AllTasks = 11;
            public const int AllReports = 12;
            public const int TreeListOnly = 13;
            public const int CheckReports = 14;
            public const int UserInstructions = 15;
            public const int LinkedInstruction = 17;
            public const int LinkedReport = 18;
            public const int EnclosedFiles = 19;
            public const int CheckInstructionFiles = 20;
            public const int LinkedInstructionInReport = 21;
            public const int CheckReportFiles = 22;
            public const int AllowedToReport = 23;
            public const int UserReportInstruction = 24;
            public const int ProjectAll = 25;
            public const int ActualAndCanBeResent = 26;
            public const int ProjectReport = 27;
            public const int CanRedirect = 28;
            public const int CanWork = 29;
            public const int CanAccept = 30;
            public const int CanReject = 31;
            public const int ApprovalIncoming = 34;
            public const int CanShowResolution = 35;
            public const int Bypass = 36;
            public const int ApprovalLinkedInstruction = 37;
            public const int ApprovalLinkedReport = 38;
            public const int ApprovalAllowedToExecute = 39;
            public const int CanShowProject = 40;
            /// <summary>Быстрый отчёт (кнопки согласования/отклонения InstructionPreview) доступен; value not given by any source; next free value.</summary>
            public const int QuickReportAvailable = 41;
            /// <summary>Режим, который спрашивает InstructionPreview (в GetInstructionState нет своей ветви: false); value not given by any source; next free value.</summary>
            public const int RequestCOExecByDate = 42;
            /// <summary>Режим, который спрашивает InstructionPreview (в GetInstructionState нет своей ветви: false); value not given by any source; next free value.</summary>
            public const int RequestCOReportByDate = 43;
            /// <summary>Режим, который спрашивает InstructionPreview (в GetInstructionState нет своей ветви: false); value not given by any source; next free value.</summary>
            public const int CancelRequestCOReportByDate = 44;
        }

        /// <summary>
        /// Типы папок переписки
        /// </summary>
        public enum FolderClass
        {
            /// <summary>
            /// Undefined is 0, so an uninitialized FolderClass field or default(FolderClass) reads
            /// as Undefined.
            /// </summary>
            Undefined = 0,
            Common = 1,
            Consolidated = 2,
            CommonUser = 3,
            ConsolidatedUser = 4,
            /// <summary>Папка документов; value not given by any source; next free value.</summary>
            DocumentFolder = 5
        }

        /// <summary>
        /// Системные папки переписки (ID папок категории FolderClass)
        /// </summary>
        public enum Folder
        {
            // Общие
            Inbox = 1999,
            /// <summary>
            /// SentItems to OtherArchive fill 2101 to 2111 together with the roots 2100 and 2106,
            /// while Inbox lies apart at 1999 and the Initiated pair at 2173 and 2174.
            /// </summary>
            SentItems = 2101,
            Drafts = 2102,
            UnderControl = 2103,
            ExecutionControl = 2104,
            Other = 2105,
            InboxArchive = 2107,
            SentItemsArchive = 2108,
            UnderControlArchive = 2109,
            ExecutionControlArchive = 2110,
            OtherArchive = 2111,
            Initiated = 2173,
            InitiatedArchive = 2174,

            // Подчиненные
            MailRoot = 2100,
            /// <summary>
            /// ArchiveRoot at 2106 sits between the active folders 2101 to 2105 and their archives
            /// 2107 to 2111; as a Folder member it is also part of SystemFolders.
            /// </summary>
            ArchiveRoot = 2106,
        }

        /// <summary>
        /// Eight entries with Folder.Initiated at the third and seventh positions, so Count is
        /// eight although only seven distinct folders are listed; Contains checks give the same
        /// answer either way.
        /// </summary>
        public static readonly List<long> MailDistributionTable = new List<long>
            {
                (long) Folder.Inbox,                        // Входящие
                (long) Folder.SentItems,                    // Исходящие
                (long) Folder.Initiated,                    // Инициированные
                (long) Folder.Drafts,                       // Черновики
                (long) Folder.UnderControl,                 // Мои на контроле
                (long) Folder.ExecutionControl,             // Контроль исполнения
                (long) Folder.Initiated,                    // Инициированные сообщения
                (long) Folder.Other                         // Другие
            };

        /// <summary>
        /// Seven entries with InitiatedArchive at the third and sixth positions; Drafts has no
        /// archive counterpart, so from the fourth position on the two tables are not
        /// index-aligned: MailDistributionTable[3] is Drafts while ArchiveDistributionTable[3] is
        /// UnderControlArchive.
        /// </summary>
        public static readonly List<long> ArchiveDistributionTable = new List<long>
            {
                (long) Folder.InboxArchive,             // Входящие - Архивные входящие сообщения
                (long) Folder.SentItemsArchive,         // Исходящие – Архивные исходящие сообщения
                (long) Folder.InitiatedArchive,         // Инициированные (Архив)
                (long) Folder.UnderControlArchive,      // Мои на контроле – Поставленные мною на контроль (Архив)
                (long) Folder.ExecutionControlArchive,  // Контроль исполнения – Контроль исполнения (Архив)
                (long) Folder.InitiatedArchive,         // Инициированные сообщения (Архив)
                (long) Folder.OtherArchive,             // Другие - Другие сообщения (Архивные)
            };

        /// <summary>
        /// Системные пользоваельские папки переписки (ID папок категории FolderClass)
        /// </summary>
        public static class RootFolders
        {
            // Общие
            public const int MailRoot = (int)Folder.MailRoot;
            /// <summary>
            /// All fifteen Folder members are mirrored here by casting, so the two stay equal by
            /// construction; as int constants they can be used where C# requires a constant
            /// expression, such as case labels.
            /// </summary>
            public const int ArchiveRoot = (int)Folder.ArchiveRoot;
            public const int Inbox = (int)Folder.Inbox;
            public const int SentItems = (int)Folder.SentItems;
            public const int Drafts = (int)Folder.Drafts;
            public const int UnderControl = (int)Folder.UnderControl;
            public const int ExecutionControl = (int)Folder.ExecutionControl;
            public const int Other = (int)Folder.Other;
            public const int InboxArchive = (int)Folder.InboxArchive;
            public const int SentItemsArchive = (int)Folder.SentItemsArchive;
            public const int UnderControlArchive = (int)Folder.UnderControlArchive;
            public const int ExecutionControlArchive = (int)Folder.ExecutionControlArchive;
            public const int OtherArchive = (int)Folder.OtherArchive;
            public const int Initiated = (int)Folder.Initiated;
            public const int InitiatedArchive = (int)Folder.InitiatedArchive;
        }


        /// <summary>
        /// Системные пользоваельские папки переписки (ID папок категории FolderClass)
        /// </summary>
        public static class RuleFolders
        {
            // Общие
            public const int Inbox = 2162;
            /// <summary>
            /// RuleFolders use their own IDs 2162 to 2178, unrelated to Folder values; 2170 is
            /// ControlDisabled, there is no UnderControlArchive, and Initiated and InitiatedArchive
            /// are 2175 and 2176, past the 2173 and 2174 used by Folder.
            /// </summary>
            public const int SentItems = 2163;
            public const int Drafts = 2164;
            public const int UnderControl = 2165;
            public const int ExecutionControl = 2166;
            public const int Other = 2167;
            public const int InboxArchive = 2168;
            public const int SentItemsArchive = 2169;
            public const int ControlDisabled = 2170;
            public const int ExecutionControlArchive = 2171;
            public const int OtherArchive = 2172;
            public const int Initiated = 2175;
            public const int InitiatedArchive = 2176;
            public const int RoleInbox = 2177;
            public const int RoleInboxArchive = 2178;

        }

        public static class HiddenFolders
        {
            /// <summary>
            /// 2179 follows the last RuleFolders ID and is outside Folder, so SystemFolders does
            /// not include it.
            /// </summary>
            public const int WorkerInbox = 2179;
        }

        /// <summary>
        /// Типы переписки
        /// </summary>
        public enum MailType
        {
            /// <summary>
            /// Codes run from 130 to 138 with 134 to 136 unused; Unknown is 138, not 0, so
            /// default(MailType) is not Unknown.
            /// </summary>
            Message = 130,
            Task = 131,
            Report = 132,
            ReportForm = 133,
            Memo = 137,
            Unknown = 138
        }

        /// <summary>
        /// Типы страниц переписки
        /// </summary>
        public enum MailPageType { MailActive, MailActiveReplace, MailComplete, MailInWork, MailInWorkReplace, MailProject, MailRepeat, MailChainRepeat, MessageActive, MessageActiveReplace, MessageProject, MessageProjectInfo, MessageApproved, ReportProject, ReportComplete, Unknown, Undefined, Control, Write, Coexec, Info, Report, Attachment, tasks, notifications, ReportDraft, ReportFinal, BlankFormPage, TaskItemControl, ReportItemControl, NotificationItemControl, ItemControlMultiFormat, ReceivedTaskItemControl, ReceivedMessageItemControl, ReceivedTaskLeadersPage, ReceivedMessageLeadersPage, RegistryDispatchedTasksItemControl, RewiewDispatchedTasksItemControl, RegistryDispatchedTasksReceiversListItemControl, RewiewDispatchedTasksReceiversListItemControl, DispatchedTaskListItemPage, DispatchedMessageListItemPage }
        /// <summary>
        /// Состояния поручения ЕИРС
        /// </summary>
        public enum EmsmState
        {
            /// <summary>
            /// Unknown is 0 in each of the three enums here, so default values read as Unknown; the
            /// other members carry fixed numbers that do not follow on from 0.
            /// </summary>
            Unknown = 0,
            InWork = 1
        }

        /// <summary>
        /// Команды для состояния переписки ЕИРС
        /// </summary>
        public enum EmsCommandType
        {
            Unknown = 0,
            New = 12
        }

        /// <summary>
        ///  Тип участника ЕИРС
        /// </summary>
        public enum EmsMemberType
        {
            Unknown = 0,
            Default = 2
        }

        /// <summary>
        /// Идентификаторы типов панелей на карточке поручения
        /// </summary>
        public enum TypePanelInstructionCard
        {
            /// <summary>
            /// Members have no explicit numbers: PanelComment is 0, PanelBasisDocument 5, None 6
            /// and ALL 7, so default(TypePanelInstructionCard) is PanelComment, not None, and
            /// inserting a member shifts the numbers of all that follow.
            /// </summary>
            PanelComment, //панель комментариев (для экзекьютора, ставшего получателем ответа после прочтения ответа соисполнителя),
            //         панель части карточки поручения, отвечающая за ответ получателя (комментарий, прочерк и т.д.)
            PanelDurationAdjustment,//панель изменения срока исполнения 
            PanelController,//панель контрольки
            PanelReceiverReport,//панель с ответом получателя над панелью PanelComment 
            PanelTaskIssued,//Панель для выданных поручений
            PanelBasisDocument,//Панель для документа основания
            // Панели и поля карточки, чья видимость настраивается пользователем и хранится по имени:
            None,
            ALL,
            TOP_PANEL,//верхняя панель карточки
            INSTRUCTION_TEXT,//текст поручения
            Text,//текст
            TemplateText,//текст шаблона
            PrepareComment,//подготовка комментария
            Comments,//комментарии
            PreviewComment,//просмотр комментария
            StatusComment,//комментарий к состоянию
            ActionControl,//панель действий
            ExectutorsControl,//исполнители
            DocumentBasisControl,//документ основание
            ExecControllerData,//данные контролера исполнения
            ExecutionDate,//срок исполнения
            ReportReceiver,//получатель отчета
            ReportResult,//результат отчета
            InstructionSysContent,//системное содержимое поручения
            LabelPanel,//панель даты отчета
            Sender,//отправитель
            Receiver//получатель
        }

        /// <summary>
        /// Besides the operation codes, the class turns its own public fields into a lookup list,
        /// so adding a public field here also adds its value to Operations.
        /// </summary>
        public class ViewOperationConstants
        {
            /// <summary>
            /// NullOperation is a public constant like the rest, so its value is also collected
            /// into Operations.
            /// </summary>
            public const string NullOperation = "";

            //операции на панель просмотра всех писем:
            public const string AllMail = "ALLMAILVIEW";
            //операции на панель просмотра писем типа Входящие:
            public const string InboxIdOperation = "INBOXVIEW";
            //операции на панель просмотра писем типа Исходящие:
            public const string SentItemsIdOperation = "OUTBOXVIEW";
            //операции на панель просмотра писем типа Инициированные:
            public const string InitiatedIdOperation = "INITIATORBOXVIEW";
            //операции на панель просмотра писем типа Черновики:
            public const string DraftsIdOperation = "PROJECTBOXVIEW";
            //операции на панель просмотра писем типа Мои на контроле (поставленные мною на контроль):
            public const string UnderControlIdOperation = "ONCONTROLBOXVIEW";
            //операции на панель просмотра писем типа Контроль исполнения:
            public const string ExecutionControlIdOperation = "MYCONTROLBOXVIEW";
            //операции на панель просмотра писем типа Другие:
            public const string OthersIdOperation = "ACCESSBOXVIEW";

            //операции на панель просмотра всех архивных писем:
            public const string AllArchive = "ALLARCMAILVIEW";
            //операции на панель просмотра архивных писем типа Входящие:
            public const string InboxArchiveIdOperation = "VIEWINBOXARCHIVE";
            //операции на панель просмотра архивных писем типа Исходящие:
            public const string SentItemsArchiveIdOperation = "VIEWOUTBOXARCHIVE";
            //операции на панель просмотра писем типа Поставленные мною на контроль (Архив):
            public const string ControlDisabledIdOperation = "CONTROLBOXARCVIEW";
            //операции на панель просмотра писем типа Контроль исполнения (Архив):
            public const string ExecutionControlArchiveIdOperation = "MYCONTROLBOXARCVIEW";
            //операции на панель просмотра писем типа Инициированные (Архив):
            public const string InitiatedArchiveIdOperation = "INITIATORBOXVIEWARCHIVE";
            //операции на панель просмотра писем типа Другие (Архив):
            public const string OthersArchiveIdOperation = "ACCESSBOXARCHIVEVIEW";

            private static List<string> _operations;
            public static List<string> Operations
            {
                get
                {
                    // After the first read the cached list is returned without rescanning the
                    // fields.
                    if (_operations != null)
                    {
                        return _operations;
                    }

                    _operations = new List<string>();
                    // GetFields without binding flags returns only public fields, static and
                    // instance, so the private _operations cache is skipped and the sixteen public
                    // constants, NullOperation included, are collected; their order is not relied
                    // on because the list is only searched.
                    var fields = typeof (ViewOperationConstants).GetFields();
                    foreach (var field in fields)
                    {                        
                        // GetRawConstantValue works only on constant fields; a public non-const
                        // field added to this class would make it throw InvalidOperationException
                        // on the first read of Operations.
                        _operations.Add(field.GetRawConstantValue().ToString());
                    }
                    return _operations;
                }
            }

            public static bool HasOperation(string operation)
            {
                // Null or empty input returns false without building or searching the list;
                // otherwise List.Contains uses ordinal string equality, so
                // HasOperation("INBOXVIEW") is true and HasOperation("inboxview") is false.
                return !string.IsNullOrEmpty(operation)
                       ? Operations.Contains(operation)
                       : false;
            }
        }

        public class ObjectOperType
        {
            /// <summary>
            /// Values differ from the constant names, e.g. NewMail is NEWMESSAGE and AcceptReport
            /// is REPORTMESSAGE, so refer to the constant rather than deriving the value from its
            /// name.
            /// </summary>
            public const string NewMail = "NEWMESSAGE";
            public const string EditMail = "EDITMESSAGE";
            public const string DeleteMail = "DELMESSAGE";
            public const string AcceptReport = "REPORTMESSAGE";
            public const string TakeInWork = "TAKEMESSAGE";
            public const string NewMailFolder = "NEWMAILFOLDER";
            public const string EditMailFolder = "EDITMAILFOLDER";
            public const string DeleteMailFolder = "DELMAILFOLDER";
            public const string EditReport = "EDITMESSAGEREPORT";
        }

        public static class DataSetShortFields
        {
            /// <summary>
            /// As in Attributes below, each value equals its constant name.
            /// </summary>
            public const string ReportID = "ReportID";
            public const string Redirected = "Redirected";
            public const string ClientID = "ClientID";
        }

        public static class Attributes
        {
            /// <summary>
            /// Each value is spelled exactly like its constant name, upper-case ones included, so
            /// the identifier text and the attribute string always match.
            /// </summary>
            public const string ID = "ID";
            public const string ParentID = "ParentID";
            public const string Order = "Order";
            public const string Copies = "Copies";
            public const string EXECAUDITOR = "EXECAUDITOR";
            public const string INITIATOR = "INITIATOR";
            public const string ChildCount = "ChildCount";
            public const string RECEIVER = "RECEIVER";
            public const string INSTRUCTIONPRIORITY = "INSTRUCTIONPRIORITY";
            public const string SendTypeID = "SendTypeID";
            public const string INSTRUCTIONTYPE = "INSTRUCTIONTYPE";
            public const string StartDate = "StartDate";
            public const string ExecutionDate = "ExecutionDate";
            public const string ExecInterval = "ExecInterval";
            public const string ExecIntervalType = "ExecIntervalType";
            public const string REPORTRECEIVER = "REPORTRECEIVER";
            public const string INSTRUCTIONSTATE = "INSTRUCTIONSTATE";
            public const string Text = "Text";
            public const string Subject = "Subject";
            public const string ATTACHEDDOCUMENT = "ATTACHEDDOCUMENT";
            public const string ObjectID = "ObjectID";
            public const string ERCID= "ERCID";
            public const string VersionCount = "VersionCount";
            public const string WORKER = "WORKER";
            public const string INSTRUCTIONRESULT = "INSTRUCTIONRESULT";
            public const string OperationID = "OperationID";
            public const string NextChainID = "NextChainID";
            public const string DeliveryNotice = "DeliveryNotice";
            public const string ConfMessage = "ConfMessage";
            public const string ReadDate = "ReadDate";
            public const string TASK = "TASK";
        }
    }
}
