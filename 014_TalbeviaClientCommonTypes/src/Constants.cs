using System;
using System.Collections.Generic;

namespace Talbevia.Client.CommonTypes
{
    /* Константы для приложения */
    public static class Constants
    {
        public const string FilesTableViewLarge = "barButtonFileViewBig"; // вид в клиенте для интерфейса окна работы с файлами
        // отображение файлов и версий в виде иконок большого размера
        public const string FilesTableViewSmall = "barButtonFileViewSmall"; // вид в клиенте для интерфейса окна работы с файлами
        // отображение файлов и версий в виде иконок малого размера
        public const string FilesTableViewList = "barButtonFileViewList"; // вид в клиенте для интерфейса окна работы с файлами
        // отображение файлов и версий в виде иконок малого размера, расположенных в столбик
        public const string FilesTableViewTable = "barButtonFileViewTable"; // вид в клиенте для интерфейса окна работы с файлами
        // отображение файлов и версий в виде таблицы
        public const string FilesTableNoElementsInstruction = "lblNoFilesInstruction";
        public const string AbstractJournal = "ABSTRACTJOURNAL";
        public const string AllSendingUsersGroupUsers = "ALLSENDINGUSERSGROUPUSERS";
        public const string AbstractTable = "TABLE";
        public const string AbstractSearchFolder = "ABSTRACTSEARCHFOLDER";
        public const string AbstractTableLink = "TABLELINK";
        public const string ArchiveConsolidatedJournal = "ARCHIVECONSOLIDATEDJOURNAL";
        public const string ArchiveDocumentSearchFolder = "ARCHIVEDOCUMENTSEARCHFOLDER";
        public const string ArchiveDocumentSearchFolders = "ARCHIVEDOCUMENTSEARCHFOLDERS";
        public const string ArchiveJournal = "ARCHIVEJOURNAL";
        public const string Article = "ARTICLE";

        //** Имя корневого объекта журнала документов, раскрытого в виде плоского списка */
        public const string Articles = "ARTICLES";
        public const string Action = "ACTION";
        public const string ActionOperType = "ACTIONOPERTYPE";
        public const string Bank = "BANK"; //Банк.
        /// <summary>
        /// Same string as Object ("OBJECT").
        /// </summary>
        public const string BusinessObject = "OBJECT";
        public const string CalendarDate = "CALENDARDATE"; //Календарная дата
        public const string Card = "CARD";
        public const string CardDescribed = "CARDDESCRIBED"; //Описание карточки
        public const string ConsolidatedJournal = "CONSOLIDATEDJOURNAL"; //Консолидированный журнал регистрации.
        public const string CurrentUser = "CURRENTUSER";
        public const string Citizens = "CITIZENS"; //Физические лица.
        public const string Citizen = "CITIZEN"; //Физическое лицо
        public const string Department = "DEPARTMENT"; //Подразделение
        public const string Deputy = "DEPUTY";
        public const string DataTypes = "DATATYPES"; //Типы данных.
        public const string Document = "DOCUMENT";
        public const string NotDeletedDocument = "NOTDELETEDDOCUMENT";
        //** Имя объекта документа 4.*
        public const string DocumentCopy = "DOCUMENTCOPY";
        public const string DocumentCopies = "DOCCOPIES";
        public const string DocumentTasks = "DOCTASKS";
        //** Массовое имя объекта документа */
        public const string DocumentFile = "DOCUMENTFILE"; //Объекты документа в ЭИД
        public const string FileType = "FILETYPE"; //Типы файлов объектов документа в ЭИД
        public const string DocumentProject = "DOCUMENTPROJECT"; //Составной объект документа (проект)
        public const string DocumentSheaf = "DOCUMENTSHEAF"; //Связи вхождения документом в проекты
        public const string DocumentSheafType = "DOCUMENTSHEAFTYPE"; //Тип вхождения документом в проект
        public const string DocumentShortcut = "DOCUMENTSHORTCUT";
        //** Папка ярлыков документов*
        public const string DocumentProjectFolder = "DOCUMENTPROJECTFOLDER"; //Папка, содержащая составные объекты документов (проекты)
        public const string DocumentSearchFolder = "DOCUMENTSEARCHFOLDER"; //Папка поиска документом
        public const string DocumentSearchFolders = "DOCUMENTSEARCHFOLDERS"; //Массовое имя папки поиска документов
        public const string DocumentType = "DOCUMENTTYPE"; //Типы документов.
        public const string DocumentTypes = "DOCUMENTTYPES"; //Список типов документов.
        public const string Filter = "FILTER";
        public const string FilterCondition = "FILTERCONDITION"; //Условие фильтра.

        public const string FilterCond = "FILTER_COND";
        public const string FilterParameter = "FILTERPARAMETER"; //Параметр фильтр.
        public const string FilterParameters = "FILTERPARAMETERS"; //Массовое имя параметра фильтра.
        public const string Filters = "FILTERS"; //Фильтры
        public const string Instruction = "INSTRUCTION"; //Объекты поручений.
        public const string InstructionHistory = "INSTRUCTIONHISTORY"; //История поручения.
        public const string InstructionType = "INSTRUCTIONTYPE"; //Объекты поручений истории задачи.
        public const string AbstractInstructionFolder = "ABSTRACTINSTRUCTIONFOLDER"; //Абстрактный тип папки поручений
        public const string ConsolidatedInstructionFolder = "CONSOLIDATEDINSTRUCTIONFOLDER"; //Консолидированная папка поручений
        public const string InstructionFolder = "INSTRUCTIONFOLDER"; //Папки поручений
        public const string InstructionLink = "INSTRUCTIONLINK";
        //** Ярлык поручения */
        public const string InstructionSheaf = "INSTRUCTIONSHEAF"; //Связи вхождения поручением в задачу.
        public const string InstructionSheafType = "INSTRUCTIONSHEAFTYPE"; //Типы связи вхождения поручением в задачу.
        /// <summary>
        /// Same string as DocumentCopy. Both names refer to one object.
        /// </summary>
        public const string LdDocCopy = "DOCUMENTCOPY"; //Объекты кумира 4.0
        public const string MailRule = "MAILRULE"; //Объекты правила обработки почты
        public const string MailRules = "MAILRULES";
        //** Правила обработки почты */
        public const string MailVersion = "LDMAILVERSION"; //Объектная версия почты
        public const string MetaObjectTypes = "OBJECTTYPES"; //Список типов объектов.
        public const string Member = "MEMBER";
        public const string NamesList = "NAMESLIST"; //Именительный падеж.
        public const string Nomenclature = "NOMENCLATURE";
        //** Дела номенклатуры.
        public const string Journal = "JOURNAL"; //Журнал.
        public const string Object = "OBJECT"; //Объекты.
        public const string ObjectList = "OBJECTLIST";
        public const string ObjectListContainer = "OBJECTLISTCONTAINER";
        public const string ObjectListSupplier = "OBJECTLISTSUPPLIER";
        public const string ObjectESign = "OBJECTESIGN"; //Объекты, к которым "присоединены" ЭП.
        public const string ObjectStruct = "OBJECTSTRUCT"; //Объекты в IDEF1X-модели данных (виртуальные).
        public const string ObjectType = "OBJECTTYPE"; //Типы объектов.
        public const string Operation = "OPERATION"; //Операция над объектом.
        public const string OperationType = "OPERTYPE"; //Виды операций.
        public const string OperationTypes = "OPERTYPES"; //Массовое имя вида операции.
        public const string Option = "OPTION"; //Опция
        public const string UserRoles = "USERROLES"; //Роли пользователя
        public const string Organizations = "ORGANIZATIONS"; //Массовое имя объекта организации.
        public const string OrganizationsGroups = "ORGANIZATIONSGROUPS"; //Массовое имя объекта группы организаций.
        public const string OrganizationForms = "ORGANIZATIONSFORMS"; //Массовое имя объекта форма организации.

        public const string Organization = "ORGANIZATION"; //Объекты Организации
        public const string OrganizationIDAttr = "OrganizationID";
        public const string Organization_OrgNameAttr = "OrgName";
        public const string Organization_LawCityAttr = "LawCityID";
        public const string Organization_OrgFormNameAttr = "OrgFormName";
        public const string PartnerPhone = "PARTNERPHONE"; //Телефон контрагента
        public const string PartnerPhones = "PARTNERPHONES"; //Массовое имя телефона контрагента.
        public const string Role = "ROLE"; //Должности.
        public const string OrganizationsGroup = "ORGANIZATIONSGROUP"; //Объект группы организаций.

        public const string OperationState = "OPERATIONSTATE"; //состояние операции над объектом
        public const string SearchFolderType = "SEARCHFOLDERTYPE"; //Тип папки поиска
        public const string SearchFolderTypes = "SEARCHFOLDERTYPES"; //Тип папки поиска
        public const string SendingOrganizationsGroupsCommon = "SENDINGORGANIZATIONSGROUPSCOMMON"; //Вспомогательный объект, содержащий общедоступные группы рассылки подразделений.
        public const string SendingOrganizationsGroup = "SENDINGORGANIZATIONSGROUP"; //Групповой состав рассылки.
        public const string SendingOrganizationsGroups = "SENDINGORGANIZATIONSGROUPS";
        //** Связанные групповые составы рассылки организациям.
        public const string SendingPartnerGroup = "SENDINGPARTNERGROUP"; //Групповой состав рассылки партнерам
        public const string SendingPartnerGroups = "SENDINGPARTNERGROUPS"; //Связанные групповые составы рассылки партнерам.
        public const string SendingPartnerGroupPartners = "SENDINGPARTNERGROUPPARTNERS"; //Группы рассылки партнерам.
        public const string SendingPartnerGroupPartnersCommon = "SENDINGPARTNERGROUPPARTNERSCOMMON"; //Бщедоступные партнеры в группе рассылки партнерам.
        public const string SendingPartnerGroupPartnerPrivate = "SENDINGPARTNERGROUPPARTNERPRIVATE"; //Партнеры в группе рассылки партнерам, недоступной пользователю.
        public const string SendingUsersGroup = "SENDINGUSERSGROUP"; //Групповой состав рассылки пользователям.
        public const string SendingPartnerGroupsCommon = "SENDINGPARTNERGROUPSCOMMON"; //Вспомогательный объект, содержащий общедоступные группы рассылки партнерам.
        public const string Replacers = "REPLACERS"; //Объекты заменителей.
        public const string SendingUsersGroups = "SENDINGUSERSGROUPS"; //Связанные групповые составы рассылки пользователям.
        public const string SendingUsersGroupsCommon = "SENDINGUSERSGROUPSCOMMON"; //Вспомогательный объект, содержащий общедоступные группы рассылки пользователям.
        public const string Specifications = "SPECIFICATIONS"; //Массовое имя Спецификации поиска и замены.

        public const string RegisteredDocument = "REGISTEREDDOCUMENT"; // Зарегистрированный работающий документ
        public const string DeletedLogicallyDocuments = "DELETEDDOCUMENTS"; //Массовое имя объекта логически удаленного документа
        public const string CurrentlyEditedFiles = "CURRENTLYEDITEDFILES"; //Массовое имя объекта редактируемого файла документа
        public const string CurrentlyEditedFile = "CURRENTLYEDITEDFILE"; //Редактируемый файл документа
        public const string RegisteredArchiveDocument = "REGISTEREDARCHIVEDOCUMENT"; // Зарегистрированный документ в архиве
        public const string TaskTypes = "TASKTYPES"; // Типы задач: проект, поручение
        public const string TaskPriorities = "TASKPRIORITIES"; //Массовое имя объекта приоритета задачи.
        public const string ProjectTasks = "PROJECTTASKS"; //Массовое имя объекта задачи типа "Проект"

        public const string UnderControlTasks = "UNDERCONTROLTASKS"; // Задачи под контролем
        public const string ExecutingTasks = "EXECUTINGTASKS"; // Исполняемые задачи
        public const string SuspendingTasks = "SUSPENDINGTASKS"; // Приостановленные задачи
        public const string ArchiveTasks = "ARCHIVETASKS"; // Задачи в архиве

        public const string RightObject = "RIGHTOBJECT"; //Объекты Права для объекта.
        public const string Right = "RIGHT"; //Право.
        public const string Rubric = "RUBRIC"; //Рубрика.
        public const string Report = "REPORT";

        public const string TableFilters = "TABLEFILTERS";
        public const string Version = "VERSION"; //Версии работающих документов.
        public const string ViewableObject = "VIEWABLEOBJECT"; //Просматриваемый объект.

        public const string VocabulariesLists = "VOCABULARIESLIST";
        public const string SpecialLists = "SPECIALLISTS"; //Специализированные списки
        public const string DocumentNameRecognition = "DOCUMENTNAMERECOGNITION"; //Шаблоны наименования документов (умный номер)
        public const string VocabularyNameRecognition = "VOCABULARYNAMERECOGNITION"; //Шаблоны наименования элементов справочников
        //Vocabulary
        public const string Vocabulary = "VOCABULARY"; //Пользовательский справочник.
        public const string SystemVocabulary = "SYSTEMVOCABULARY"; //Системный справочник.
        public const string OpenVocabulary = "OPENVOCABULARY"; //Открытый справочник.
        public const string SystemMemberList = "SYSTEMMEMBERLIST"; //Массовое системного именованного списка.

        public const string VocabularyTreeNode = "VOCABULARYTREENODE"; //Узел дерева справочника.

        public const string VocRubrics = "RUBRICS"; // cправочник "Рубрикатор"
        public const string VocFunds = "FUNDS"; // cправочник "Фонды"
        public const string Fund = "FUND"; // Объект "Фонд"
        public const string VocDeliveryTypes = "DELIVERYTYPES"; // cправочник "Типы доставки"
        public const string VocNomenclatures = "NOMENCLATURES"; // Справочник "Номенклатура дел
        public const string VocDocTypes = "DOCUMENTTYPES"; // справочник "Виды документов"
        public const string User = "USER"; //Пользователи.
        public const string Rightlist = "RIGHTLIST"; //Массовое имя прав для объекта.
        public const string MemberRights = "MEMBERRIGHTS"; //Массовое имя права члена системы.
        public const string MemberRightList = "MEMBERRIGHTLIST"; //Массовое имя списка прав члена системы.
        public const string Userforcoding = "USERFORCODING";
        public const string Notes = "NOTES"; //Массовое имя мемо.
        public const string Note = "NOTE"; //Мемо.
        public const string TaskStates = "TASKSTATES"; //Массовое имя объекта состояния задачи.

        /// <summary>
        /// 2100 appears twice: here and in MailRootId. Likewise, 2106 is both ArchiveId and
        /// ArchiveRootId. The duplicates are different names for the same folders, so changing one
        /// value without the other splits them apart.
        /// </summary>
        public const int InstructionFoldersId = 2100; //Основные папки поручений
        /// <summary>
        /// Inbox breaks the 21xx sequence with 1999. Initiated (2173) and its archive (2174) also
        /// sit outside the 2100–2111 range.
        /// </summary>
        public const int InboxId = 1999; //идентификатор объекта *Входящие*
        public const int DraftsId = 2102; //идентификатор объекта *Черновики*
        public const int SentItemsId = 2101; //идентификатор объекта *Исходящие*
        public const int UnderControlId = 2103; //идентификатор объекта *Поручения под контролем*
        public const int ExecutionControlId = 2104; //идентификатор объекта *Исполнительская дисциплина*
        public const int OtherId = 2105; //идентификатор объекта *Прочие поручения*
        public const int InitiatedId = 2173; //идентификатор объекта *Инициированные*
        public const int ArchiveId = 2106; //идентификатор объекта *Архив*
        public const int InboxArchiveId = 2107; //идентификатор объекта *Архив входящих*
        public const int SentItemsArchiveId = 2108; //идентификатор объекта *Архив исходящих*
        public const int ControlDisabledId = 2109; //идентификатор объекта *Снятые с контроля*
        // с версии 3.1
        public const int ExecutionControlArchiveId = 2110; //идентификатор объекта *Архив исполнительской дисциплины*
        public const int OtherArchiveId = 2111; //идентификатор объекта *Прочие поручения, переведенные в архив*
        public const int InitiatedArchiveId = 2174; //идентификатор объекта *Архив инициированных*
        /// <summary>
        /// Same value as InstructionFoldersId (2100).
        /// </summary>
        public const int MailRootId = 2100; //идентификатор корневого объекта почты *Почта*
        /// <summary>
        /// Same value as ArchiveId (2106).
        /// </summary>
        public const int ArchiveRootId = 2106; //идентификатор корневого объекта архива поручений

        public const string FlexibleCards = "FLEXIBLECARDS"; //Названия карточек объектов
        public const string Actions = "ACTIONS"; //Действующие лица
        public const string VocabularyTree = "VOCABULARYTREE"; //Дерево справочника
        public const string AccessLevels = "ACCESSLEVELS"; //Уровни доступа.
        public const string CalendarDates = "CALENDARDATES"; //Календарные даты.
        public const string Cards = "CARDS"; //Карточки объектов системы.
        public const string Column = "COLUMN"; //Колонка
        public const string Columns = "COLUMNS"; //Колонки.
        /// <summary>
        /// The value is "COMPARITIONOPERATIONS", which is not spelled like the name. The string
        /// value is what gets matched.
        /// </summary>
        public const string ComparationOperations = "COMPARITIONOPERATIONS"; //Операции сравнения.
        public const string ChildDocuments = "CHILDDOCUMENTS"; //Документы с прямым вхождением.
        public const string ConsolidatedJournals = "CONSOLIDATEDJOURNALS"; //Консолидированные журналы.
        public const string ControlDisabled = "CONTROLDISABLED"; //Снятые с контроля.
        public const string DefvlUseds = "DEFVLUSEDS"; //Массовое имя использованных значений по умолчанию.
        public const string Departments = "DEPARTMENTS"; //Подразделения.
        public const string Deputies = "DEPUTIES"; //Заместители.
        public const string DocOperations = "DOCOPERATIONS"; //Операции над документом.
        public const string DocOperation = "DOCOPERATION"; //Операция над документом.
        public const string DocOperationVocs = "DOCOPERATIONVOCS"; //Значения справочника в смысловой перечень операции над документом.
        public const string DocOperationVoc = "DOCOPERATIONVOC"; //Значения справочника в смысловой перечень операции над документом.
        public const string DocOperationUsers = "DOCOPERATIONUSERS"; //Пользователи в смысловом перечне операции над документом.
        public const string DocumentESigns = "DOCUMENTESIGNS"; //Массовое имя ЭП к документам.
        public const string DocumentFolders = "DOCUMENTFOLDERS"; //Папки документов.
        /// <summary>
        /// DocumentOperations and DocumentOperation have the same values as DocOperations and
        /// DocOperation. Keep each pair in step.
        /// </summary>
        public const string DocumentOperations = "DOCOPERATIONS"; //Операции над документом.
        public const string DocumentOperation = "DOCOPERATION"; //Операция над документом.
        public const string DocumentProjects = "DOCUMENTPROJECTS"; //Составные объекты документов
        public const string DocumentSheafs = "SHEAFS"; //Вхождения документов в составные объекты документов   
        public const string DocumentSheafsChain = "CHAINSHEAFS"; //Вхождения документов в составные объекты документов  для логико-семантической цепочки     
        public const string DocumentSheafTypes = "DOCUMENTSHEAFTYPES"; //Виды вхождений документов в составные объекты документов.
        public const string DocumentShortcuts = "DOCUMENTSHORTCUTS"; //Ярлыки документов.            
        public const string DocumentStatesList = "DOCUMENTSTATES"; //Состояния документов.
        public const string Documents = "DOCUMENTS"; //Документы.
        public const string Drafts = "DRAFTS"; //Черновики.
        public const string ESigns = "ESIGNS"; //ЭП в собственном формате клиента (комбинирование ЭП и документа)
        public const string ExtESigns = "EXTERNALSIGNATURES";
        public const string ExecutionControl = "EXECUTIONCONTROL"; //Исполнительская дисциплина.
        public const string ExecutionControlArchive = "EXECUTIONCONTROLARCHIVE"; //Архив исполнительской дисциплины.
        public const string ExecutorAttr = "EXECUTOR";
        /// <summary>
        /// Private constant with no use in this class. The public constant with the same stem is
        /// ExitPrompt.
        /// </summary>
        private const string ExitPrompts = "EXITPROMPTS";
        public const string Files = "FILES"; //Файлы документов.
        public const string FileVersions = "VERSIONS"; //Версии документов
        public const string FileTypes = "FILETYPES"; //Типы файлов документов.
        public const string FileStatuses = "FILESTATUSES"; //Статусы файлов документов.
        public const string Folders = "FOLDERS"; //Папки.
        public const string Inbox = "INBOX"; //Входящие. Идентификатор = 1999.
        public const string InboxArchive = "INBOXARCHIVE"; //Архив входящих.
        public const string Initiated = "INITIATED"; //Инициированные.
        public const string InitiatedArchive = "INITIATEDARCHIVE"; //Архив инициированных.
        public const string ConsolidatedInstructionFolders = "CONSOLIDATEDINSTRUCTIONFOLDERS"; //Консолидированные папки поручений
        public const string InstructionFolders = "INSTRUCTIONFOLDERS"; //Папки 
        public const string Instructions = "INSTRUCTIONS"; //Поручения
        public const string InstructionESigns = "INSTRUCTIONESIGNS"; //ЭП клиента к поручению (у подписантов).
        public const string InstructionTypes = "INSTRUCTIONTYPES"; //Типы поручений.
        public const string InstructionRightTypes = "INSTRUCTIONTYPERIGHTS"; //Типы поручений, доступных пользователю.
        public const string InstructionSendTypes = "SENDINSTRUCTIONTYPERIGHTS"; //Доступные пользователю для отправки типы поручений.
        public const string InstructionActiveTypes = "INSTRUCTIONTYPEACTIVE"; //Активные типы поручений, доступные пользователю.
        public const string InstructionReceiverTypes = "INSTRUCTIONRECEIVERTYPES"; //Типы адресатов поручений.
        public const string InstructionChildSheafs = "CHILDSHEAFS"; //Дочерние вхождения поручения
        public const string InstructionParentSheafs = "PARENTSHEAFS"; //Родительские вхождения поручения
        public const string Journals = "JOURNALS"; //Журналы.
        public const string Numbers = "NUMBERS"; //Номера документов
        public const string RegistrationJournals = "REGISTRATIONJOURNALS"; //Регистрационные журналы
        public const string ArchiveConsolidatedJournals = "ARCHIVECONSOLIDATEDJOURNALS"; //Архивированные консолидированные журналы.
        public const string ArchiveDocuments = "ARCHIVEDOCUMENTS"; //Архивированные документы.
        public const string ArchiveJournals = "ARCHIVEJOURNALS"; //Архивированные журналы.
        public const string LifeCyclesList = "LIFECYCLES";
        public const string Logs = "LOGS"; //Журналы регистрации.
        public const string AllLogs = "ALLLOGS"; // Все журналы регистрации
        public const string AllUsers = "_ALLUSERS"; //заменитель для использующих
        public const string LogOper = "LOGOPERS"; //Тлфицированные операции.
        public const string Markands = "MARKANDS"; //Массовое имя резолюции по поручению.
        public const string Names = "NAMES"; //Именованные тексты.
        public const string Members = "MEMBERS"; //Вложения для объекта.
        public const string NestedObjects = "NESTEDOBJECTS"; //Вложения для объекта.
        public const string Nomenclatures = "NOMENCLATURES"; //Дела номенклатуры.
        public const string ObjectSigns = "OBJECTESIGNS"; //ЭП клиента к объекту.
        /// <summary>
        /// Same value as OperationTypes ("OPERTYPES"). The comment says it is compared against a
        /// table name, so the string has to match that table.
        /// </summary>
        public const string Operations = "OPERTYPES"; //Виды операций. Этого константа сделана под IFTABLE - сравнение с именем таблицы
        public const string Options = "OPTIONS"; //Опции системы.
        public const string Outbox = "OUTBOX"; //Исходящие.
        public const string ParentDocuments = "PARENTDOCUMENTS"; //Документы с непрямым вхождением.
        public const string Reports = "REPORTS"; //Отчеты.
        public const string ReportGroups = "REPORTGROUPS"; //Группы отчетов.
        public const string RightLists = "RIGHTLISTS"; //Обязательные списки прав доступа объектам системы.
        public const string RightObjects = "RIGHTOBJECTS"; //Объекты Перечни прав доступа.
        public const string Rights = "RIGHTS"; //Перечни прав доступа.
        public const string RightsFull = "RIGHTSFULL"; // Все имеющиеся права
        /// <summary>
        /// Same value as VocRubrics. Likewise, Nomenclatures equals VocNomenclatures, and
        /// VocDocTypes equals DocumentTypes.
        /// </summary>
        public const string Rubrics = "RUBRICS"; //Рубрики.

        public const string SendingDepsGroups = "SENDINGDEPSGROUPS"; //Связанные групповые составы рассылки подразделениям.
        public const string SendingDepsGroupsCommon = "SENDINGDEPSGROUPSCOMMON"; //Вспомогательный объект, содержащий общедоступные группы рассылки подразделений.
        public const string SendingDepsGroupDepPrivate = "SENDINGDEPARTMENTSGROUPDEPARTMENTSPRIVATE"; //Недоступные подразделения в группе рассылки подразделений.
        public const string SendingDepsGroup = "SENDINGDEPARTMENTSGROUP"; //Группы рассылки подразделения.
        public const string SendingDepsGroupDep = "SENDINGDEPSGROUPSDEP"; //Подразделения в группе рассылки.
        public const string SendingDepsGroupDepCommon = "SENDINGDEPSGROUPSDEPCOMMON"; //Общедоступные подразделения в группе рассылки.
        public const string SendingOrgGroupPrivate = "SENDINGORGGROUPORGPRIVATE"; //Недоступные организации в группе рассылки организациям.
        public const string SendingOrgGroupOrgPrivate = "SENDINGORGANIZATIONSGROUPORGANIZATIONSPRIVATE"; //Недоступные организации в группе рассылки организациям.
        /// <summary>
        /// Same value as SendingOrganizationsGroup.
        /// </summary>
        public const string SendingOrgGroup = "SENDINGORGANIZATIONSGROUP";
        /// <summary>
        /// This carries the "...PRIVATE" string, the same value as SendingOrgGroupPrivate. It is
        /// therefore not a separate public name.
        /// </summary>
        public const string SendingOrgGroupOrg = "SENDINGORGGROUPORGPRIVATE"; //Организации в группе рассылки.
        public const string SendingOrgGroupOrgCommon = "SENDINGORGGROUPORGCOMMON"; //Общедоступные организации в группе рассылки.
        public const string SendingUserGroupUser = "SENDINGUSERSGROUPUSER"; //Пользователи в группе рассылки пользователям.
        public const string SendingUserGroupUserCommon = "SENDINGUSERSGROUPUSERCOMMON"; //Общедоступные пользователи в группе рассылки пользователям.
        public const string SendingUserGroupUsers = "SENDINGUSERSGROUPUSERS"; //Массовое имя объекта пользователей в группе рассылки пользователям

        public const string MessageResolutions = "MESSAGERESOLUTIONS"; //Резолюции к исходящим
        public const int MessageResolutionsKindID = 1; //Тип резолюции к исходящему поручению
        public const string ReportResolutions = "REPORTRESOLUTIONS"; //Резолюции к отчету
        public const int ReportResolutionsKindID = 2; //Тип резолюции к отчету
        public const string SentItems = "SENTITEMS"; //Исходящие.
        public const string SentItemsArchive = "SENTITEMSARCHIVE"; //Архив исходящих.
        public const string Shortcuts = "SHORTCUTS"; //Ярлыки.
        public const string Subfolders = "SUBFOLDERS"; //Подпапки.
        public const string TableColumns = "TABLECOLUMNS"; //Колонки виртуальной таблицы.
        public const string Tables = "TABLES"; //Виртуальные таблицы.
        public const string TableLinks = "TABLELINKS"; //Связи виртуальных таблиц.
        public const string UnderControl = "UNDERCONTROL"; //На контроле.
        public const string Users = "USERS"; //Массовое имя объекта пользователя, сегрегированного по правам доступа
        /// <summary>
        /// Same value as Users.
        /// </summary>
        public const string UsersVoc = "USERS"; //Массовое имя объекта пользователя, сегрегированного по правам доступа
        public const string Roles = "ROLES"; //Массовое имя объекта роли, сегрегированного по правам доступа
        public const string Versions = "VERSIONS";
        public const string VersionsSignatures = "VersionsSignatures";
        public const string VersionsExternalSignatures = "VersionsExternalSignatures";
        public const string VersionIDAttr = "VersionID";
        public const string VocabularyVersions = "VOCABULARYVERSIONS"; //Версии и подписи пользовательских справочников и архивных журналов, а также их подписи
        public const string ActionOperTypes = "ACTIONOPERTYPES"; //Зависимости действующих лиц от операций.
        public const string OperTypeRights = "OPERTYPERIGHTS"; //Зависимости видов операций от прав.
        public const string OperTypeRight = "OPERTYPERIGHT"; //Зависимости вида операций от прав.
        public const string DocCopies = "DOCCOPIES"; //Массовое имя объекта экземпляра документа.
        public const string DefvlUsed = "DEFVLUSED"; //Использованное значение по умолчанию.
        public const string Task = "TASK"; //Задачи.
        public const string Task_CreatorNameAttr = "CreatorName";
        public const string Task_ActivateDateAttr = "ActivateDate";
        public const string Task_ActivatorIDAttr = "ActivatorID";
        public const string Task_ActivatorNameAttr = "ActivatorName";
        public const string Task_ActivatorRef = "ACTIVATOR";
        public const string Task_CompletionPercentageAttr = "ExecPercent";
        public const string Task_CreateDateAttr = "CreateTaskDateTime";
        public const string Task_CreatorRef = "CreatorRef";
        public const string Task_DocumentSheafsList = "DOCUMENTSHEAFS";
        public const string Task_EditDateTimeAttr = "TaskEditDateTime";
        public const string Task_EditorIDAttr = "TASKEDITOR";
        public const string Task_EditorNameAttr = "TaskEditorName";
        public const string Task_ExecAuditorRef = "EXECAUDITOR";
        public const string Task_ExecutorRef = "EXECUTOR";
        public const string Task_InitiatorRef = "INITIATOR";
        public const string Task_MainDocumentRef = "ERCID";
        public const string Task_StartDateAttr = "StartDateTime";
        public const string Task_StateNameAttr = "TaskStateName";
        public const string Task_TakeOffDateTimeAttr = "TakeOffDateTime";
        public const string Task_TakeOffUserName = "TakeOffUserName";
        public const string TaskVersion = "TASKVERSION";
        public const string TaskExecutor = "TASKEXECUTOR";
        public const string TaskMainExecutor = "EXECUTOR";
        public const string TaskInitiator = "INITIATOR";
        public const string TaskExecAuditor = "EXECAUDITOR";
        public const string TaskCreator = "CreatorRef";
        public const string TaskTaskTextToMessageAttr = "TaskTextToMessage"; // признак автоматического текста по умолчанию
        public const string TaskAutoCloseAttr = "AutoClose"; // признак автоматического закрытия задачи
        public const string TaskAutoFinishAttr = "AutoFinish"; // признак автоматического перевод в финальное состояние в задаче
        public const string TaskAutoAddExecutorsAttr = "AutoAddExecutors"; // признак автоматического добваление адресатов в задачу
        public const string TaskAutoResponsibleAttr = "AutoResponsible"; // признак автоматического ответственного в задаче
        public const string TaskExecutorsOrdNumAttr = "OrdNum"; // порядковый номер исполнителя

        public const string TaskExecutorsDeletedAttr = "Deleted"; // исполнитель удален
        public const string TaskExecutorsNameAttr = "ExecutorName"; // наименование исполнителя
        public const string TaskExecutorsIDAttr = "ExecutorID"; // идентификатор исполнителя
        public const string TaskExecIntervalAttr = "ExecInterval"; // период, не включая выпоняющихся работ
        public const string TaskExecPercentAttr = "ExecPercent"; // процент выполнения задачи
        public const string TaskPriorityAttr = "TASKPRIORITY"; // приоритет
        public const string TaskNameAttr = "Name"; // наименование задачи
        public const string TaskTextAttr = "TaskText"; // текст
        public const string TaskEndDateTimeAttr = "ExecDateTime"; // дата/время окончания выполнения
        public const string TaskStartDateTimeAttr = "StartDateTime"; // дата/время начала выполнения
        public const string TaskStateIDAttr = "TaskStateId"; // состояние
        public const string TaskStateRef = "TASKSTATE";
        public const string TaskStateNameAttr = "TaskStateName"; // состояние
        public const string TaskTypeRef = "TASKTYPE";
        public const string TaskVersionCreateDateAttr = "CreateDateTime"; // дата создания версии задания
        public const string TaskCreateDateAttr = "CreateTaskDateTime"; // дата создания задачи
        public const string TaskVersionNumberAttr = "VersionNumber"; // номер версии задания
        public const string TaskVersionActualAttr = "Actual"; // признак актуальности версии задания
        public const string TaskVersionsChild = "VERSIONS";
        public const string TaskExecutorsChild = "EXECUTORS";
        public const string TaskInstructionsChild = "INSTRUCTIONS";
        public const string TaskType = "TASKTYPE";
        public const string TaskDocumentSheaf = "TASKDOCUMENTSHEAF"; //Вхождения документов в задачу.
        public const string TaskDocumentSheaf_CommentAttr = "Comment"; // коментарий документа
        public const string TaskDocumentSheaf_DocumentIDAttr = "DOCUMENT";
        public const string TaskDocumentSheaf_DocumentRef = "DOCUMENT";
        public const string TaskDocumentSheaf_TaskIDAttr = "TASK";
        public const string TaskDocumentSheaf_TaskRef = "TASK";
        public const string TaskDocumentSheaf_TypeIDAttr = "TYPE"; // идентификатор типа вхождения
        public const string TaskDocumentSheaf_TypeRef = "TYPE";
        public const string TaskDocumentSheafType = "TASKDOCUMENTSHEAFTYPE"; // справочник "Типы вхождений документов в задание"
        public const string TaskDocumentSheafType_CodeAttr = "Code"; // код типа
        public const string TaskDocumentSheafType_NameAttr = "Name"; // наименование типа

        public const string AgreeLeafAttr = "AgreeLeaf";
        public const string ActionIDAttr = "ActionID";
        public const string ActiveAttr = "Active";
        public const string AccessAttr = "Access";
        public const string AccessIDAttr = "AccessID";
        public const string ActualAttr = "Actual";
        public const string ATTACHEDDOCUMENTCreatorID = "ATTACHEDDOCUMENTCreatorID";
        public const string AllowVersionAttr = "VersionAllow";
        public const string AnnotationAttr = "Annotation";
        public const string ArticleIndexAttr = "ArticleIndex";
        public const string AttachedDocumentEntityAttr = "AttachedEntityName"; // Тип присоединенного документа
        public const string BankAttr = "Bank";
        public const string BeginDateAttr = "BeginDate";
        public const string BirthPlaceAttr = "BirthPlace";
        public const string CaptionAttr = "Caption";
        public const string CardIDAttr = "CardID";
        public const string CardTypeAttr = "CardType";
        public const string CheckSignAttr = "CheckSign";
        public const string SignerNameAttr = "SignerName";
        public const string SignerOrganisationAttr = "SignerOrganisation";
        public const string SignerDepartmentAttr = "SignerDepartment";
        public const string SignerPositionAttr = "SignerPosition";
        public const string CertificateAttr = "Certificate";
        public const string CertificateIssuerAttr = "CertificateIssuer";
        public const string CertificateNumberAttr = "CertificateNumber";
        public const string LegalizeDateAttr = "LegalizeDate";
        public const string SignatureAttr = "Signature";
        public const string CheckSignDetailsAttr = "CheckSignDetails";
        public const string ChildRoleNameAttr = "ChildRoleName";
        public const string ChildNameAttr = "ChildName";
        public const string CitizenIDAttr = "CitizenID";
        public const string ClassNameAttr = "ClassName";
        public const string CommentAttr = "Comment";
        public const string CommentsAttr = "Comments";
        public const string CompanyAttr = "Company";
        public const string CompositionAttr = "Composition";
        public const string ContainerIDAttr = "ContainerID";
        public const string ContainerNameAttr = "ContainerName";
        public const string ContentAttr = "Content";
        public const string ControlAttr = "Control";
        public const string ControlStateAttr = "ControlState";
        public const string ControlClassAttr = "ControlClass";
        public const string CopyNumberAttr = "CopyNumber";
        public const string CreationDateAttr = "CreateDateTime";
        public const string CreatorAttr = "Creator";
        public const string CreatorNameAttr = "CreatorName";
        public const string CreatorIDAttr = "CreatorID";
        public const string CreatorDepartmentID = "CreatorDepartmentID";
        public const string CurrentEditorAttr = "CurEditorName";
        public const string CurrentEditorIDAttr = "CurEditorID";
        public const string CurrentEditorRef = "CUREDITOR";
        public const string DatabaseIDAttr = "DatabaseID";
        public const string DataTypeIDAttr = "DataTypeID";
        public const string DayFlag = "DayFlag";
        public const string DefaultFieldsAttr = "DefaultFields"; //Признак использования
        public const string DeletedByUserAttr = "DeletedByUser"; //Идентификатор пользователя, удалившего документ
        public const string DeleteDateAttr = "DeleteDate"; //Дата логического удаления документа
        public const string DeliveryTypeAttr = "DeliveryType";
        public const string DeliveryTypeIDAttr = "DeliveryTypeID";
        public const string DenyAttr = "Deny";
        public const string DenyRightAttr = "DenyRight";
        public const string DepartmentAttr = "Department";
        public const string DepartmentNameAttr = "DepartmentName";
        public const string DepartmentIDAttr = "DepartmentID";
        public const string DepartmentKodAttr = "DepartmentKod";
        public const string DepartmentResponsibleID = "ResponsibleID";
        public const string DepartmentParentIDAttr = "ParentID";
        public const string DescriptionAttr = "Description";
        public const string DisplayLabelAttr = "DisplayLabel";
        public const string DisplayNameAttr = "DisplayName";
        public const string DestroyDateTime = "DestroyDateTime"; //Срок хранения для объектов хранения

        public const string DocIDAttr = "ID"; //Идентификатор документа в журнале

        public const string DocumentEntityAttr = "DocumentEntityName"; // Тип присоединенного документа
        public const string DocNameAttr = "DocName";
        public const string DocumentIDAttr = "DocumentID";
        public const string DocId = "DocID"; //Идентификатор документа
        public const string BaseDocumentIDAttr = "BaseDocumentID"; //Идентификатор базового документа
        public const string BaseDocumentNumberAttr = "BaseDocumentNumber"; //Номер базового документа
        public const string DocumentNumberAttr = "DocumentNumber"; //Номер документа с версией.
        public const string DocumentContainerAttr = "DocumentContainer";
        public const string DocumentStateIDAttr = "DocumentStateID";
        public const string DocumentStateNameAttr = "DocumentStateName";
        public const string DocumentTypeAttr = "DocumentType";
        public const string DocumentRegDateAttr = "DocumentRegDate";
        public const string DocumentRegistrationNumberAttr = "DocumentRegistrationNumber"; //базовый номер документа
        public const string DocumentStateAttr = "DocumentState"; //Состояние документа.

        //** Идентификатор типа вхождения  для доступа к DocumentSheafTypeKeyByName (частичный) */
        public const string DocSheafTypeKeyAttr = "ID2";
        public const string BaseDocumentStateAttr = "BaseDocumentState"; //Состояние базового документа.
        public const string BaseERCIDAttr = "ERCID"; //Ежедневный номер документа в журнале.
        public const string DocumTypeIDAttr = "DocumTypeID";
        public const string EmailAttr = "EMAddress";
        public const string EndDateAttr = "EndDate";
        public const string EndYearAttr = "YearEnd";
        public const string EntityNameAttr = "EntityName";
        public const string ESignOrdAttr = "ESignOrd";
        public const string ExclusiveDate = "ExclusiveDate";
        public const string ExtensionAttr = "Extension";
        public const string ExecIntervalAttr = "ExecInterval";
        public const string ExecIntervalTypeAttr = "ExecIntervalType";
        public const string ExecDateTimeAttr = "ExecutionDate";
        public const string ExecEndDateTimeAttr = "ExecutionEndDate";
        public const string FileCommentsAttr = "Comments";
        public const string FileCreatorAttr = "FileCreatorName";
        public const string FileCreateDateAttr = "CreateData";
        public const string FileExtensionAttr = "FileExtension";
        public const string FileIDAttr = "FileID";
        public const string FileIsViewedAttr = "FileIsViewed";
        public const string FileNameAttr = "FileName";
        public const string EditPathAttr = "EditPath"; //Маршрут версии в ЭИД в формате DFS
        public const string FileNumberAttr = "FileNumber";
        public const string FileStatusAttr = "NameStatus";
        public const string FileStatusIDAttr = "StatusID";
        public const string FileTypeAttr = "FileType";
        public const string FileTypeIDAttr = "FileTypeID";
        public const string FileDefaultFlagAttr = "DefaultFlag";
        public const string FileViewFlagAttr = "ViewFlag";
        public const string FileEditFlagAttr = "EditFlag";
        public const string FileDeleteFlagAttr = "DeleteFlag";
        public const string FileRollbackFlagAttr = "RollbackFlag";
        public const string FileReregFlagAttr = "ReregFlag";
        public const string FileVersionAttr = "FileVersion";
        public const string FilterIsSqlAttr = "IsSQL";
        public const string FilterConditionAttr = "ConditionText";
        public const string FilterNumberAttr = "FilterNumber";
        public const string FilterRefAttr = "FilterRef";
        public const string FilterTypeAttr = "FilterType";
        public const string FilterIDAttr = "FilterID";
        public const string ProcNameAttr = "ProcName";
        public const string RefreshIntervalAttr = "RefreshInterval";
        public const string FilterParamNameAttr = "Name";
        public const string FindInArchive = "FindInArchive";
        public const string LifeCycleIDAttr = "LifeCycleID";
        public const string FlagsAttr = "Flags";
        public const string FlatAttr = "Flat";
        public const string FolderAttr = "FOLDER"; //Папка.
        public const string FolderIDAttr = "FolderID";
        public const string FolderRef = "FolderRef";
        public const string FromTableNameAttr = "FromTableName";
        public const string FromTableIDAttr = "FromTableID";
        public const string FromTableDisplayLabelAttr = "FromTableDisplayLabel";
        public const string FullNameAttr = "FullName";
        public const string GlobalOnlyAttr = "GlobalOnly";
        public const string GuiFieldAttr = "GUIField";
        public const string ShowFullPathAttr = "ShowFullPath"; // при заполнении РКПД отображалять полный путь в дереве справочника или нет
        public const string FullFileNameAttr = "FullFileName";
        public const string HouseAttr = "House";
        public const string IconNameAttr = "IconName";
        public const string IDAttr = "ID";
        public const string IndexAttr = "Index";
        public const string INNAttr = "INN";
        public const string InfoFieldAttr = "InfoField";
        public const string InstructionCommentsAttr = "Copies";
        public const string InstructionPriority = "INSTRUCTIONPRIORITY"; //Приоритет поручения.
        public const string InstructionCreateDateTimeAttr = "CreateDateTime";
        public const string InstructionCreatorAttr = "CreatorName";
        public const string InstructionCreatorIDAttr = "CreatorID";
        public const string InstructionDeliveryDateAttr = "DeliveryDate";
        public const string InstructionExecAuditorAttr = "ExecAuditorName";
        public const string InstructionExecAuditorIDAttr = "ExecAuditorID";
        public const string InstructionExecutionDateAttr = "ExecutionDate";
        public const string InstructionInitiatorAttr = "InitiatorName";
        public const string InstructionInitiatorIDAttr = "InitiatorID";
        public const string InstructionTaskAttr = "TASK";
        public const string InstructionTaskNameAttr = "TaskName";
        public const string InstructionTaskIDAttr = "TaskID";
        public const string InstructionExecutorIDAttr = "ExecutorID";
        public const string InstructionInstructionTypeAttr = "InstructionTypeName";
        public const string InstructionKindAttr = "Kind";
        public const string InstructionNextChainIDAttr = "NextChainID";
        public const string InstructionOrder = "Order"; //Было uiSortType для выборки автотекстов
        public const string InstructionRepeatCountAttr = "InstructionRepeatCount";
        public const string PropertiesAttr = "Properties"; //Свойства настроек интерфейсов
        public const string InstructionReadDateAttr = "ReadDate";
        public const string InstructionReceiverAttr = "ReceiverName";
        public const string InstructionReceiverIDAttr = "ReceiverID";
        public const string InstructionReceiverNameAttr = "ReceiverName";
        public const string InstructionRedirectFlagAttr = "RedirectFlag";
        public const string InstructionReportReceiverAttr = "ReportReceiverName";
        public const string InstructionReportReceiverIDAttr = "ReportReceiverID";
        public const string InstructionStartDateAttr = "StartDate";
        public const string InstructionStateAttr = "State";
        public const string InstructionConfMessageAttr = "ConfMessage";
        public const string InstructionDeliveryNoticeAttr = "DeliveryNotice";
        public const string InstructionStateNameAttr = "StateName";
        public const string InstructionStateNameRawAttr = "StateNameRaw";
        public const string InstructionStateNameResAttr = "StateNameResName";
        public const string InstructionHasNoteResAttr = "HasNotesResName";
        public const string InstructionRespReceiver = "RespReceiver";
        public const string InstructionRespReceiverResAttr = "RespReceiverResName";
        public const string InstructionStateNameResRawAttr = "StateNameResRaw";
        public const string InstructionSheafTypeChildAttr = "SheafTypeChild";
        public const string InstructionSheafChildIDAttr = "SheafChildID";
        public const string InstructionSheafParentIDAttr = "SheafParentID";
        public const string InstructionSheafTypeParentAttr = "SheafTypeParent";
        public const string InstructionSubjectAttr = "Subject";
        public const string InstructionTextAttr = "Text";
        public const string InstructionTypeAttr = "InstructionTypeName";
        public const string InstructionTypeAttrId = "InstructionTypeID";
        public const string InstructionTypeIntervalAttr = "Interval";
        public const string InstructionTypeTemplateTextAttr = "TemplateText";
        public const string InstructionWorkerAttr = "WorkerName";
        public const string InstructionWorkerIDAttr = "WorkerID";
        public const string InTimeAttr = "InTime";
        public const string IsExecuteNewAndInbox = "IsExecuteNewAndInbox";
        public const string IsMainArticleAttr = "isMainArticle";
        public const string IsTransFolderAttr = "IsTransFolder";
        public const string JournalIDAttr = "JournalID";
        public const string JournalNameAttr = "JournalName";
        public const string JournalTypeAttr = "JournalType";
        public const string HintAttr = "Hint";
        public const string KeyIDAttr = "KeyID";
        public const string AutoSearchModeAttr = "KeyPressMode";
        public const string MultiSelectAttr = "MultiSelect";
        public const string LastEditDateAttr = "LastEditDate";
        public const string LastEditDateTimeAttr = "LastEditDateTime";
        public const string LastEditorAttr = "LastEditor";
        public const string LengthFlagAttr = "LengthFlag";
        public const string LevelAttr = "Level";
        public const string Link2InstructionRef = "MailIDRef";
        public const string ListStyleAttr = "ListStyle";
        public const string ListReceivers = "LISTRECEIVERS"; //Массовое имя списковых адресатов.
        public const string LogModeAttr = "LogMode";
        public const string LoginAttr = "Login";
        public const string LogicalUserIDAttr = "LogicalUserID";
        public const string LogicalUserAttr = "LogicalUser";
        public const string MailIDAttr = "MailID";
        public const string MailVersionIDAtr = "VersionID";
        public const string MailStateIDAttr = "MailStateID";
        public const string MajorVersionAttr = "MajorVersion"; //Мажорная версия документа (1-я цифра перед точкой).
        public const string MarkandAttr = "Markand";
        public const string MarkantAttr = "Markant";
        public const string MemberAttr = "Member";
        public const string MemberIDAttr = "MemberID";
        public const string MenuCaptionAttr = "MenuCaption";
        public const string MemberNameAttr = "MemberName";
        public const string MinorVersionAttr = "MinorVersion"; //Минорная версия документа (2-я, то что после точки).
        public const string MainArticleIDAttr = "MainArticleID"; //Основной раздел номенклатуры
        public const string NameAttr = "Name";
        public const string NotesAttr = "Notes";
        public const string NumberAttr = "Number";
        public const string NumberTemplateAttr = "NumberTemplate";
        public const string NumericTableIDAttr = "NumericTableID";
        public const string NumericIDAttr = "NumericID";
        public const string NumberForOrderAttr = "NumberForOrder"; // Добавлено для сортировок по номерам
        public const string NomenclatureIndexAttr = "NomenclatureIndex";
        public const string NomenclatureNameAttr = "NomenclatureName";
        public const string NomenclatureArticlesAttr = "NOMENCLATUREARTICLES";
        public const string ObjectAttr = "Object";
        public const string ObjectSignAttr = "Sign";
        public const string ObjectSignVersionAttr = "Version";
        public const string ObjectTypeAttr = "ObjectType";
        public const string ObjectTypeIDAttr = "ObjectTypeID";
        public const string ObjectTypeNameAttr = "ObjectTypeName";
        public const string OperationAttr = "Operation";
        public const string OperationDocumentIDAttr = "DocID";
        public const string OperationIDAttr = "OperationID";
        public const string OperationMenuCaptionAttr = "OperationMenuCaption";
        public const string OperationCommentsAttr = "Comments";
        public const string OperationNameAttr = "OperationName";
        public const string OperationTypeIDAttr = "OperationTypeID";
        public const string OperationTypesIDAttr = "OperTypes";

        public const string OperTypeDisplayNameAttr = "OperTypeDisplayName";
        public const string OperTypeNameAttr = "OperTypeName";
        public const string OperTypeIDAttr = "OperTypeID";
        public const string OverrideRightIDAttr = "OverrideRightID";
        public const string CheckRightAttr = "CheckRight";
        public const string OperationESignAttr = "OperationESign";
        public const string OrderAttr = "Order";
        public const string OrdNumAttr = "OrdNum";
        public const string OrdOperNumAttr = "OrdOperNum";
        public const string OrgIDAttr = "OrgID";
        public const string OrgGroupIDAttr = "OrgGroupID";
        public const string OwnerAttr = "OWNER";
        public const string OwnerIDAttr = "OwnerID";
        public const string InstructionLinkAttr = "MailIDRef";
        public const string InstructionFolderIDAttr = "FolderRef";
        public const string OwnerNameAttr = "OwnerName";
        public const string OwnerTypeAttr = "OwnerType";
        public const string ObjIDAttr = "ObjID";
        public const string ObjectIDAttr = "ObjectID";
        public const string ObjectNameAttr = "ObjectName";
        public const string PagesAttr = "Pages"; //Количество страниц документа.
        public const string ParentIDAttr = "ParentID";
        public const string ParentIDCommonAttr = "ParentIDCommon"; //Родительская категория, общедоступная для пользователя
        public const string ParentRoleNameAttr = "ParentRoleName";
        public const string ParentNameAttr = "ParentName";
        public const string PartnerIDAttr = "PartnerID";
        public const string PassportNumberAttr = "PassportNumber";
        public const string PassportGiverAttr = "PassportGiver";
        public const string CurStateIDAttr = "CurStateID";
        public const string DepartmentIdAttr = "DEPARTMENTID";
        public const string Period1Attr = "Period1";
        public const string PhysicalUserAttr = "PhysicalUser";
        public const string PhysicalUserNameAttr = "PhysicalUserName";
        public const string PhysicalUserIDAttr = "PhysicalUserID";
        public const string PhysicalUserSIDAttr = "PhysicalUserSID";
        public const string PhysicalValueAttr = "PhysicalValue";
        public const string PositionAttr = "Position";
        public const string PositionNameAttr = "PositionName";
        public const string PostAttr = "Post";
        public const string PrefixAttr = "Prefix"; //Номер картиночки в банке.
        public const string PriorityAttr = "Priority"; //Приоритет.
        public const string PriorityResNameAttr = "PriorityResName"; //Наименование приоритета
        public const string UIDAttr = "UID";
        public const string ReceiverIDAttr = "ReceiverID"; //ID получателя
        public const string WorkerIDAttr = "WorkerID"; //ID исполнителя
        public const string ReceiverType = "ReceiverType"; // код адресата
        public const string RedactorAttr = "CurEditorName";
        public const string RegistrationDateAttr = "RegistrationDate";
        public const string RegistrationNumberAttr = "RegistrationNumber";
        public const string ReportFlagAttr = "ReportFlag";
        public const string ReportGroupIDAttr = "ReportGroupID";
        public const string ReportGroupNameAttr = "ReportGroupName";
        public const string ReportGroupParentIDAttr = "ReportGroupParentID";
        public const string RedirectAsControlAttr = "RedirectAsControl"; // резолюция с признаком контроля
        public const string ReprotsToResponsExecAttr = "ReportsToResponsExec";
        public const string ReportDocumentAttr = "ReportDocument"; // документ, прикрепленный к отчету
        public const string ReportTextAttr = "ReportText"; // доп. текст к отчету
        public const string ReportVersionCount = "ReportVersionCount"; // количество версий отчета
        public const string ReportExecutionDateAttr = "ReportExecutionDate";
        public const string ResultAttr = "Result";
        public const string RightIDAttr = "RightID";
        public const string RightNameAttr = "RightName";
        public const string RightRefAttr = "Right";
        public const string RoleAttr = "Role";
        public const string RoleIDRef = "RoleID";
        public const string SaveToLogAttr = "SaveToLog";
        public const string SendTypeAttr = "SendType"; //Ассоциированное с типом поручения название типа рассылки.
        public const string SendTypeIDAttr = "SendTypeID";
        public const string SIDAttr = "SID";
        public const string ShortNameAttr = "ShortName";
        public const string SignAttr = "Sign";
        public const string SignDateAttr = "SignDate"; //Дата ЭП к документу.
        public const string SignDateTimeAttr = "SignDateTime";
        public const string SignObjectAttr = "Object";
        public const string CommonSignObject = "COMMONOBJECTESIGN"; //ЭП к объекту
        public const string SignObjectNameAttr = "ObjectName";
        public const string SignObjectTypeAttr = "ObjectTypeDisplayLabel";
        public const string SignStateAttr = "SignState";
        public const string SignVersionAttr = "VersionESign";
        /// <summary>
        /// The high word 0x0001 is shared by both values. The low word differs: 0x0001 signs the
        /// operation only, and 0x0003 adds bit 0x0002, which means the object is signed as well.
        /// </summary>
        public const int SignVersionOnlyOperation = 0x00010001; //Подписывается только операция
        /// <summary>
        /// Compared with SignVersionOnlyOperation, this value differs only in bit 0x0002.
        /// </summary>
        public const int SignVersionWithObject = 0x00010003; //Подписывается операция вместе с объектом.       
        public const string SizeAttr = "Size";
        public const string SizeKbAttr = "SizeKb"; //Размер в килобайтах.
        public const string SheafCountAttr = "SheafCount";
        public const string SourceNameAttr = "SourceName";
        public const string SourceRoleAttr = "SourceRole";
        public const string SpecificationNameAttr = "SpecificationName";
        public const string StartDateAttr = "StartDate";
        public const string StartDateTimeAttr = "StartDateTime";
        public const string StateAttr = "State";
        public const string StateIDAttr = "StateID";
        //Право на использование кодировки:
        //  = 1 - все права доступны;
        //  = 2 - только просмотр документов с этой кодировкой
        public const string LicTypeIDAttr = "LicTypeID";
        public const string StateNameAttr = "StateName";
        public const string StateNameResNameAttr = "StateNameResName";
        public const string StatusAttr = "NameStatus";
        public const string SurnameAttr = "Surname";
        public const string SubstOperationIDAttr = "SubstOperationID";
        public const string TableCaptionAttr = "TableCaption";
        public const string TableIDAttr = "TableID";
        public const string TargetNameAttr = "TargetName";
        public const string TargetRoleAttr = "TargetRole";
        public const string TextAttr = "Text";
        public const string ToTableIDAttr = "ToTableID";
        public const string ToTableDisplayLabelAttr = "ToTableDisplayLabel";
        public const string ToTableNameAttr = "ToTableName";
        public const string TypeAttr = "Type";
        public const string TypeIDAttr = "SearchFolderTypeID"; //Идентификатор типа поиска папки
        public const string TypeResolution = "TYPERESOLUTION"; // резолюция в формате доставленности письма
        public const string TypeSuffixAttr = "TypeSuffix";
        public const string UpdObjectAttr = "UpdObject";
        public const string UseControlAttr = "UseControl";
        public const string UserIDAttr = "UserID";
        public const string FUserIdAttr = "FUserId";
        public const string UserRolesAttr = "Roles";
        public const string UserSIDAttr = "UserSID";
        public const string UseUIDAttr = "UseUID"; //Признак использования УИД в инструкциях.
        public const string ValueAttr = "Value";
        public const string VisibleAttr = "Visible";
        public const string VisorAttr = "Visor";
        public const string VisorNameAttr = "VisorName";
        public const string VerNAttr = "VerN"; // номер версии
        public const string VersionCreatorAttr = "VersionCreatorName";
        public const string VersionCountAttr = "VersionCount"; //Количество версий.
        public const string VersionEditDateAttr = "EditData";
        public const string VersionEditorAttr = "EditorName";
        public const string VersionModeIDAttr = "VersionModeID"; //Признак текущей версии документа (1-я) и версии "Основная" (2-я, резервируется под будущие версии, в настоящее время не используется).
        public const string VersionNAttr = "VersionN"; //Номер версии
        public const string VersionNumberAttr = "VersionNumber"; //Строка, содержащая номер и версию документа (пример: "2,2").
        public const string ViewFlagAttr = "ViewFlag";
        public const string ViewersAttr = "Viewers";
        public const string ViewTableIDAttr = "ViewTableID";
        public const string Vocabulary2ObjectTypeAttr = "ObjectName";
        public const string VocabularyActualAttr = "VocabularyActual";
        public const string VocabularyObjIDAttr = "VocabularyObjID";
        public const string VolumeAttr = "Volume";
        public const string YearAttr = "Year";
        public const string WebAddressAttr = "WebAddress";
        public const string WriteOffDate = "FolderDateTime";
        public const string ZIPCodeAttr = "ZIPCode";
        public const string GroupTypeName = "ReceiverName2";
        public const string OwnerFlag = "OwnerFlag";
        public const string ExecDateAttr = "ExecDateTime";
        public const string DocumentNoteAttr = "Text";
        public const string InstrParentIDAttr = "ParentID"; //Родительская инструкция
        public const string UsePKCS7Attr = "UsePKCS7"; //PKCS7 подпись или TalbeVia
        public const string ServerLastUpdateTime = "ServerLastUpdateTime";
        public const string LocalStatusAttr = "LocalStatus"; // статус при синхронизации
        public const string SyncModeAttr = "SyncMode"; // Режим синхронизации объекта
        public const string LastAccessTimeAttr = "LastAccessTime"; // Дата/время последнего открытия
        public const string LastSyncTimeAttr = "LastSyncTime"; // Дата/время последней синхронизации

        public const string CoExecutor = "CoExecutor";
        public const string CommonFolder = "CommonFolder";
        /// <summary>
        /// The type identifier is a string here, while InstructionTypeID is an int. VersionTypeID
        /// ("21") and VersionTypeIntID (21) hold the same number in both forms.
        /// </summary>
        public const string FileTypeID = "53";
        public const string PrivateFolder = "PrivateFolder";
        /// <summary>
        /// Must stay equal to VersionTypeIntID.
        /// </summary>
        public const string VersionTypeID = "21";
        public const string DocFolder = "DocFolder";
        public const string InstrFolder = "InstrFolder";
        public const int InstructionTypeID = 23;
        /// <summary>
        /// Must stay equal to VersionTypeID, which holds the same number as a string.
        /// </summary>
        public const int VersionTypeIntID = 21;
        public const string JournalObjectTypeName = "Journal";
        public const string ConsolidatedJournalObjectTypeName = "ConsolidatedJournal";
        public const string Doc = "Document";
        //** Для синхронизации */
        public const string DocumentServerLastUpdateTime = "DocumentServerLastUpdateTime";
        public const string DocShortcut = "DocumentShortcut";
        public const string DocProject = "DocumentProject";
        public const string DocCopy = "DocumentCopy";
        public const string File = "File";
        public const string FileVersion = "Version";
        public const int LogAfter = 2;
        public const int LogBeforeAndAfter = 3;
        //Для ЭП
        public const string OperTypeESignature = "ESignature";
        public const string Root = "Root"; //Корневой элемент справочника.
        public const string Voc = "Vocabulary"; //Элемент справочника.
        public const string VocabularyElement = "VocabularyElement"; //Элемент пользовательского справочника.
        /// <summary>
        /// Object state codes. Value 4 is not defined in this list.
        /// </summary>
        public const int StateActive = 1; //Состояние объекта "Активный".
        public const int StateSystem = 2; //Состояние объекта "Системный".
        public const int StateLock = 3; //Состояние объекта "Блокировка".
        public const int StateArchived = 5; //Состояние объекта "Архивный" для документов
        public const int StateLogicalDeleted = 6; //Состояние объекта "Логически удален".
        public const int LicTypeFull = 1;
        public const string TextPlus = "+"; //Выбранная картиночка в TextSelectionForm либо справочнике, банке текстов резолюций.
        public const string TextMinus = "-";
        public const string Automated = "Automated"; //для задач
        //для доступа к адресатам
        public const string ReceiverDocumentAccessList = "ReceiverDocumentAccessList";
        public const string ObjectViewers = "OBJECTVIEWERS";
        public const string UserViewedObject = "USERVIEWEDOBJECT";
        public const int UserObjectTypeID = 6;
        public const int RoleObjectTypeID = 7;
        public const int DepartmentObjectTypeID = 8;
        //archive notification after send content object
        public const string ArchiveNotificationAfterSend = "ArchiveNotificationAfterSend";
        public const string RecursiveReceiverDepartment = "RecursiveReceiverDepartment";
        public const string ESignMailReportID = "ESignMailReportID";
        public const string ESignReportID = "ESignReportID";
        public const string ReportsTemplateDirectory = "TemplateDir";
        //RedirectReportWithBaseDocument
        public const string RedirectReportWithBaseDocument = "RedirectReportWithBaseDocument";
        //ExecFromCurrentDate
        public const string ExecFromCurrentDate = "ExecFromCurrentDate";
        //NotCountFreeDays
        public const string NotCountFreeDays = "NotCountFreeDays";
        public const string DefaultExecTime = "DefaultExecTime";
        //DocLogicalDeleting
        public const string DocLogicalDeleting = "DocLogicalDeleting";
        public const string AllowVocabularyVersions = "AllowVocabularyVersions";
        public const string AllowRecieversNotFromAccessList = "AllowRecieversNotFromAccessList";
        public const string ExitPrompt = "ExitPrompt";
        public const string NoShowSelectJournalWnd = "NoShowSelectJournalWnd";
        public const string ERCDocNReadOnly = "ERCDocNReadOnly";
        public const string AllowEditDocN = "AllowEditDocN";
        public const string MaxFileSize = "MaxFileSize";
        public const string TakeOffActive = "TakeOffActive"; //Запрос комментария при снятии с контроля 
        public const string NamesakeEnabled = "NamesakeEnabled";
        public const string NoCheckEmptyReport = "NoCheckEmptyReport";
        public const string ShowUnreadMailCount = "ShowUnreadMailCount";
        public const string TimerInterval = "TimerInterval";
        public const string RedirectSuffix = "RedirectSuffix";
        public const string RedirectMsgText = "RedirectMsgText";
        /// <summary>
        /// 256 and 2000 cap the resolution name and text when a message is prepared. 47 is the
        /// shorter cap for the recent-resolutions shortcut.
        /// </summary>
        public const string RedirectRptText = "RedirectRptText";
        /// <summary>
        /// maximum length of resolution name
        /// [for prepare message]
        /// </summary>
        public const int MaxResolutionNameLength = 256;
        /// <summary>
        /// maximum length of resolution name for displayed
        /// recent resolutions shortcut
        /// </summary>
        public const int MaxRecentResolutionNameLength = 47;
        /// <summary>
        /// maximum length of resolution text
        /// [for prepare message]
        /// </summary>
        public const int MaxResolutionTextLength = 2000;
        /// <summary>
        /// определяет формат текста, формируемого при перенаправлении 
        ///  (без учета групповой резолюции)
        /// </summary>
        public const string GroupRedirectTextMode = "GroupRedirectTextMode";
        /// <summary>
        /// Ключ основного события для обновления грида журналов
        /// </summary>
        public const string DoubleNeedsReloadEventKey = "DoubleNeedsReloadEvent";
        /// <summary>
        /// Mutable shared list: it is static readonly, so the reference cannot be replaced, but any
        /// caller can add or remove items and every other user of the class sees the change. Treat
        /// it as read-only.
        /// </summary>
        public static readonly List<int> CommonSendingGroupsObjectTypes = new List<int>() { 75, 42, 77, 40 };
        //** Параметры SignFormat */
        public const string SignFormatParameter = "SignFormat";
        /// <summary>
        /// Значение параметра SignFormat, если электронная подпись формируется собственными средствами встроена в документ 
        /// </summary>
        public const string TalbeViaSignFormat = "TalbeVia";
        /// <summary>
        /// Значение параметра SignFormat, если электронная подпись формируется с помощью стандарта PKCS#7
        /// </summary>
        public const string PKCS7SignFormat = "PKCS7";
        /// <summary>
        /// Parameter positions are 1-based, not 0-based.
        /// </summary>
        public enum ReportDocEDSParamIdx
        {
            DocumentName = 1,
            SignUser = 2,
            EdsTable = 3,
            ExtTable = 4,
            DocId = 5,
            DateFormat = 6,
            DateTimeFormat = 7
        }

        /// <summary>
        /// Table ids, where FullTextSearch uses -1 as a marker instead of a real table id.
        /// </summary>
        public enum Table
        {
            AllMail = 938,
            Inbox = 120,
            Drafts = 315,
            SentItems = 122,
            FullTextSearch = -1,
            /// <summary> Пользователи (таблица USER, как у FilterTableIdSelector). </summary>
            Usrs = 511,
            /// <summary> Документы: представление карточки документа по умолчанию (108, как у конвертера карточек). </summary>
            DOCUMENTS = 108,
            /// <summary> История (дерево); value not given by any source: a negative id, like FullTextSearch's marker, that no real table has. </summary>
            HISTORY_TREE = -2,
            /// <summary> Файлы RTF; value not given by any source: a negative id, like FullTextSearch's marker, that no real table has. </summary>
            RTF_FILE = -3
        }

        public const string AttachedDocumentRef = "ATTACHEDDOCUMENT";
        public const string BodyRef = "BODY";
        public const string CardRef = "CARD";
        public const string ChildDocumentRef = "ChildID";
        public const string ChildEntityRef = "ChildID";
        public const string ChildEntityName = "ChildEntityName";
        public const string ChildRole = "ChildRoleName";
        public const string ContainerRef = "ContainerID";
        public const string CreatorRef = "CreatorRef";
        public const string DocumentRef = "DocID";
        public const string DocumentCardRef = "DocumentCardID";
        public const string DefaultVersionRef = "DefaultVersionID";
        public const string ExecAuditorRef = "EXECAUDITOR";
        public const string FileRef = "FILE";
        public const string FileStatusRef = "StatusFile";
        public const string FilterRef = "FILTER";
        public const string InitiatorRef = "INITIATOR";
        public const string InstructionSheafChildRef = "ChildID";
        public const string InstructionSheafParentRef = "ParentID";
        public const string InstructionSheafTypeRef = "INSTRUCTIONSHEAFTYPE";
        public const string InstructionTypeRef = "INSTRUCTIONTYPE";
        public const string JournalRef = "JournalRef";
        public const string ReceiverRef = "RECEIVER";
        public const string ReportReceiverRef = "REPORTRECEIVER";
        public const string ResponsibleExecutorRef = "RESPONSIBLEEXECUTOR";
        public const string ParentDocumentRef = "ParentID";
        public const string ParentEntityRef = "ParentID";
        public const string ParentEntityName = "ParentEntityName";
        public const string SheafTypeRef = "SheafTypeID";
        public const string ParentRole = "ParentRoleName";
        public const string PartnerRef = "PARTNER";
        public const string SheafedDocumentRef = "DocID";
        public const string AllAttributesMode = "AllAttributes";
        public const string MinimalMode = "Minimal";
        public const string BodyMode = "Body";
        public const string DefaultAttributesMode = "DefaultAttributes";
        public const string DefaultAttributesClientMode = "DefaultAttributesClient";
        public const string DepartmentsMode = "Departments";
        public const string DocumentsListMode = "DocumentsList";
        public const string EDSMode = "EDS";
        public const string FullMode = "Full";
        public const string HistoryMode = "History";
        public const string InboxMode = "Inbox";
        public const string InstructionsMode = "Instructions";
        public const string InstructionsListMode = "InstructionsList";
        public const string ListItemMode = "ListItem";
        public const string ListItemClientMode = "ListItemClient";
        public const string ListMode = "List";
        public const string CopiesMode = "DOCCOPIES";
        public const string MainTreeDepartmentsMode = "MainTreeDepartments";
        public const string MainTreeMode = "MainTree";
        public const string NestedObjectsMode = "NestedObjects";
        public const string NoneMode = "None";
        public const string OperationsMode = "Operations";
        public const string OutboxMode = "Outbox";
        public const string PlainMode = "Plain";
        public const string RightsMode = "Rights";
        public const string RIGHTSMode = "RIGHTS";
        public const string SheafsMode = "Sheafs";
        public const string UserDataMode = "UserData";
        public const string UnusedMode = "Unused";
        /// <summary>
        /// The percent signs mark a placeholder token that is substituted into query text. The
        /// whole token, including the percent signs, must match exactly.
        /// </summary>
        public const string UserIdWithRoles = "%UserIdWithRoles%";
        /// <summary>
        /// The leading space lets these be appended directly after a column name in a sort
        /// expression. For example, "Name" + DESC gives "Name DESC".
        /// </summary>
        public const string ASC = " ASC";
        public const string DESC = " DESC";
        /// <summary>
        /// Filter expressions that test UseControl against a '+' or '-' flag. The quoting follows
        /// the expression syntax these strings are passed into.
        /// </summary>
        public const string taskFilter = "'+' = UseControl";
        public const string infoFilter = "'-' = UseControl";
        /// <summary>
        /// The trailing space lets further text be appended without gluing the tokens together.
        /// </summary>
        public const string ActualFilter = "Actual = '+' "; //Только актуальные
        public const string RowNum = "RowNum";
        public const string TableName = "TableName";
        public const string ColumnName = "ColumnName";
        public const string RelOperID = "RelOperID";
        public const string ValueType = "ValueType";
        public const string ValueData = "ValueData";
        public const string LogOperID = "LogOperID";
        public const string SqlText = "SqlText";
        public const string TLDLblEdit = "TLDLblEdit";
        public const string TLDLblEditDate = "TLDLblEditDate";
        public const string TLDLblEditComboBox = "TLDLblEditComboBox";
        public const string TLDLblEditBtn = "TLDLblEditBtn";
        /// <summary>
        /// Numeric codes kept as strings: "11" for a list and "12" for a multi-list. Compare them
        /// as strings.
        /// </summary>
        public const string List = "11"; //Список
        public const string MultiList = "12"; //Мультисписок
        public const int CommonFiltersRight = 2599;
        public const int CreateInstructionRight = 2626;
        public const int SendInstructionRight = 2625;
        public const int ViewEmployeePropertiesRight = 671;
        /// <summary>
        /// Holds column id numbers, the same as AllMailTableColumns.
        /// </summary>
        public enum AllFullTextSearchColumns
        {
            Text = 2656
        }
        public const string FullTextSearchTextColumnName = "Text";
        public const string FullTextSearchTableName = "FullText";
        public static class ListLoadOptionsExtras
        {
            public const string SkipFullTextSearch = "SkipFullTextSearch";
        }
        /// <summary>
        /// Column ids of the all-mail table (Table.AllMail).
        /// </summary>
        public enum AllMailTableColumns
        {
            DocCopyNumber = 3511,
            CopyDeliveryDate = 9475,
            TaskName = 9508
        }
        public const string ColNameColumn = "colName";
        public const string StateNameColumn = "StateName";
        public const string StreetColumn = "Street";
        public const string AddressColumn = "Address";
        public const string CityColumn = "City";
        public const string OblastColumn = "Oblast";
        public const string CountryColumn = "Country";
        public const string IndexColumn = "Index";
        public const string OrgFormNameColumn = "OrgFormName";

        public const string OrganizationsGroupsColumn = "OrganizationsGroups";
        public const string LocalNameColumn = "LocalName";
        public const string OrgNameColumn = "OrgName";
        public const string OrgShortNameColumn = "OrgShortName";
        public const string CitizenColumn = "CitizenColumn";
        public const string SignerIDColumn = "SignerID";
        public const string RoleNameColumn = "RoleColumn";
        public const string Partitioned = "Partitioned";

        public const string SelectedTreeObject = "SelectedTreeObject";
        public const string ShowClosed = "ShowClosed";
        public const string ActionYear = "ActionYear";
        public const string RecursiveTree = "RecursiveTree";

        public const string CreateAction = "CREATE"; //запрос на создание объекта
        public const string EditAction = "EDIT"; //редактирование объекта
        public const string DeleteAction = "DELETE"; //удаление объекта
        public const string ViewNodeAction = "VIEWNODE"; //просмотр объекта
        public const string ViewAction = "VIEW"; //просмотр УЗЛА объекта
        public const string WriteOffAction = "WRITEOFF"; //запрос на списание объекта
        public const string FixAction = "FIX"; //фиксация версии объекта
        public const string CloseAction = "CLOSE"; //закрытие версии объекта
        /// <summary>
        /// The action code contains the misspelling "CHECKDOBLE". The string must match exactly
        /// wherever it is compared, so do not correct the spelling.
        /// </summary>
        public const string CheckDoubleAction = "CHECKDOBLE"; //проверка на дубликаты объекта
        public const string MergeVersionsAction = "MERGEVERSIONS"; //слияние версий объекта
        public const string OpenAction = "OPEN";
        public const string UnfixAction = "UNFIX";
        public const string VersionListAction = "VERSIONLIST";
        public const string ViewWriteOffInfoAction = "VIEWWRITEOFFINFO";
        public const string ViewContactInfoAction = "VIEWCONTACTINFO";
        public const string XmlExportAction = "XMLEXPORT";
        public const string XmlVocExportAction = "XMLVOCEXPORT";
        /// <summary>
        /// Priority ids run from 1 (low) to 4 (under control).
        /// </summary>
        public const int InstructionPriorityLowId = 1;
        public const int InstructionPriorityNormalId = 2;
        public const int InstructionPriorityHighId = 3;
        public const int InstructionPriorityUnderControlId = 4;
        /// <summary>
        /// At most 10 mail rules are listed in the current-user menu.
        /// </summary>
        public const int MailRulesForCurrentUserMenuMaxCount = 10;
        public const string FlexibleCardRefreshTime = "FlexibleCardRefreshTime";
        public const string VipDocument = "VipDocument";
        public const string ReadOnlyDocument = "ReadOnly";
        public const string CreateObject = "CreateObject";
        public const string ServerSchema = "ServerSchema";
        public const string DefaultSchema = "tcp";
        public const string ServerObjectNameParameter = "ServerObjectName";
        public const string DefaultServerObjectName = "DorvaDor";
        public const string ServerTcpPortParameter = "ServerTcpPort";
        /// <summary>
        /// 5777 is used when ServerTcpPort is not set.
        /// </summary>
        public const int DefaultServerTcpPort = 5777;
        public const string ServerHostParameter = "ServerHost";
        public const string DefaultServerHost = "localhost";
        public const string WindowsAuthenticationParameter = "WindowsAuthentication";
        public const bool DefaultWindowsAuthentication = false;
        /// <summary>
        /// Default HTTP port and virtual directory, used when the server is reached over HTTP
        /// instead of tcp.
        /// </summary>
        public const int DefaultServerHttpPort = 80;
        public const string DefaultServerVirtualDir = "LDWebAccess";
        public const string ReportIconName = "statReportIconDefault_16";

        public const string ShowMsgNotes = "ShowMsgComments";
        public const string DeliveryType = "DELIVERYTYPE";
        public const int NewReport = 6;
        public const string ReceiverDocumentAccessMessage = "ReceiverDocumentAccessMessage";
        public const string ReceiverDocumentAccessQuestion = "ReceiverDocumentAccessQuestion";
        public const string ChildCount = "ChildCount";

        public const string NoElements = "lblNoElements";
        public const string ButtonSubItemExportGrid = "barSubItemPrintDocumentsGrid";
        public const string ButtonPrintDocumentsGrid = "barButtonPrintDocumentsGrid";
        public const string ButtonExportDocumentsGridToWord = "barButtonExportDocumentsGridToWord";
        public const string ButtonExportDocumentsGridToExcel = "barButtonExportDocumentsGridToExcel";
        public const string ButtonPrintDocumentsGridLandscape = "barButtonPrintDocumentsGridLandscape";
        public const string ButtonExportDocumentsGridToWordLandscape = "barButtonExportDocumentsGridToWordLandscape";
        public const string ButtonExportDocumentsGridToExcelLandscape = "barButtonExportDocumentsGridToExcelLandscape";

        public const int EditClosedItemsRight = 584;
        public const string TaskCommentsAttr = "Comment";

        /// <summary>
        /// Declared as long, unlike the other right ids, which are int.
        /// </summary>
        public const long ViewAllTaskProjectsByDocumentRight = 1331;
        public const long ViewAllTasksByDocumentRight = 1333;

        public const string lblCurrentUserDeputyModeText = "lblCurrentUserDeputyModeText";
        public const string lblCurrentUserText = "lblCurrentUserText";

        #region constant of document file extensions
        /// <summary>
        /// Extensions are stored without the leading dot and in lower case. Compare them after
        /// stripping the dot and normalising case.
        /// </summary>
        public const string ExtTxt = @"txt";
        public const string ExtDoc = @"doc";
        public const string ExtRtf = @"rtf";
        public const string ExtXls = @"xls";
        public const string ExtXlsX = @"xlsx";
        public const string ExtFRData = @"frd";
        public const string ExtXml = @"xml";
        public const string ExtOdt = @"odt";
        public const string ExtDocX = @"docx";
        public const string ExtMht = @"mht";
        public const string ExtHtm = @"htm";
        public const string ExtHtml = @"html";
        public const string ExtJpg = @"jpg";
        public const string ExtJpeg = @"jpeg";
        public const string ExtJfif = @"jfif";
        public const string ExtJpe = @"jpe";
        public const string ExtGif = @"gif";
        public const string ExtTif = @"tif";
        public const string ExtTiff = @"tiff";
        public const string ExtBmp = @"bmp";
        public const string ExtPng = @"png";
        public const string ExtPdf = @"pdf";
        #endregion

        #region Operation right
        public const int ArchiveDocumentRight = 531;
        public const int FileCreateRight = 838;
        public const int FileViewRight = 839;
        public const int FileChangeRights = 843;
        public const int DocFolderChangeRights = 1423;
        public const int CoExecutorsViewRight = 2114;
        public const int ReregistrationRight = 508;
        public const int MovementRight = 509;
        public const int RegistrationRight = 512;
        public const int DeleteDocumentsRight = 517;
        public const int DocumentSheafsRight = 2627;
        public const int DeleteDocumentsLogicalRight = 2146;
        public const int ViewDeletedDocumentsRight = 2145;
        public const int UndeleteDocumentsRight = 2147;
        public const int ViewAllInstructions = 698;
        public const int DocCopyWriteOff = 539;
        public const int DocCopyDelete = 541;
        public const int DocCopyDestroy = 540;
        public const int DeputiesManagementRight = 669;
        #endregion
        #region Operation
        public const int OperationShortcutList = 1422;
        public const int OperationArchiveDocumentList = 65;
        public const int OperationDeletedDocumentList = 2140;
        public const int OperationDocumentList = 24;
        public const int OperationViewDocument = 260;
        public const int OperationDocMessage = 146;
        public const int OperationViewMessage = 181;
        public const int OperationInboxView = 28;
        public const int OperationViewInboxArchive = 141;
        public const int OperationOutboxView = 29;
        public const int OperationViewOutboxArchive = 140;
        public const int OperationAllMailView = 2099;
        public const int OperationProjectBoxView = 1455;
        public const int OperationOnControlBoxView = 57;
        public const int OperationMyControlBoxView = 1823;
        public const int OperationAllArcMailView = 2113;
        public const int OperationControlBoxArcView = 176;
        public const int OperationMyControlBoxArcView = 2603;
        #endregion
        #region Access level
        /// <summary>
        /// Access levels: 1 is general, 999 is personal and 1000 is confidential. Any code that
        /// compares these values relies on this order.
        /// </summary>
        public const int GeneralAccessLevel = 1;
        public const int PersonalAccessLevel = 999;
        public const int ConfidentialAccessLevel = 1000;
        #endregion
        #region Role
        public const int AllUsersRole = 1010;
        #endregion
        #region Message right
        public const int NoticeTypeId = 130;
        public const int NoticeInformationTypeId = 353547;
        /// <summary>
        /// Document operation states: 1 on execution, 2 signed, 3 marked, 4 denied, 5 marked (old)
        /// and 6 signed (old).
        /// </summary>
        public const int DocOperationSignState = 2;
        public const int DocOperationSignOldState = 6;
        public const int DocOperationMarkState = 3;
        public const int DocOperationDeniedState = 4;
        public const int DocOperationMarkOldState = 5;
        public const int DocOperationOnExecuteState = 1;
        #endregion
        #region Message Parameters
        public const string MailTypeId = "MailTypeId";
        public const string ObjectTypeName = "ObjectTypeName";
        #endregion

        #region Categories of Document Card
        public const string DocCardCategoryFiles = "categoryFiles";
        public const string DocCardCategoryInstructions = "categoryInstructions";
        public const string DocCardCategorySheafs = "categorySheafs";
        public const string DocCardCategoryOperations = "categoryOperations";
        public const string DocCardCategoryCopies = "categoryCopies";
        public const string DocCardCategoryTasks = "categoryTasks";
        public const string DocCardCategoryDocument = "categoryDocument";
        #endregion

        #region Константы для синхронизации
        public const string AASAuthorizationServerEndpoint = "AASAuthorization";
        public const string AASServerEndpoint = "AsyncAccessServer";
        public const string AdvancedOfflineLoggerName = "AdvancedOfflineLogger";

        public const string SyncRepositoryKey = "SyncRepository";
        public const bool SyncRepositoryDefault = true;

        public const string SyncVocabularyKey = "SyncVocabulary";
        public const bool SyncVocabularyDefault = true;

        public const string SyncJournalsKey = "SyncJournals";
        public const bool SyncJournalsDefault = true;

        public const string SyncPrivateFoldersKey = "SyncPrivateFolders";
        public const bool SyncPrivateFoldersDefault = true;

        public const string SyncInboxMailFolderKey = "SyncInboxMailFolder";
        public const bool SyncInboxMailFolderDefault = true;

        public const string SyncSentItemsMailFolderKey = "SyncSentItemsMailFolder";
        public const bool SyncSentItemsMailFolderDefault = true;

        public const string SyncDraftMailFolderKey = "SyncDraftMailFolder";
        public const bool SyncDraftMailFolderDefault = true;

        public const string SyncOtherMailFolderKey = "SyncOtherMailFolder";
        public const bool SyncOtherMailFolderDefault = true;

        public const string SyncArchiveMailFolderKey = "SyncArchiveMailFolder";
        public const bool SyncArchiveMailFolderDefault = true;

        public const string DocumentSyncModeKey = "DocumentSyncMode";
        /// <summary>
        /// 0 is the default sync mode for documents and instructions.
        /// </summary>
        public const int DocumentSyncModeDefault = 0;

        public const string InstructionSyncModeKey = "InstructionSyncMode";
        public const int InstructionSyncModeDefault = 0;

        public const string DefaultDocInFolderLevelKey = "DefaultDocInFolderLevel";
        public const int DefaultDocInFolderLevelDefault = 3;

        public const string DefaultDocInJournalLevelKey = "DefaultDocInJournalLevel";
        public const int DefaultDocInJournalLevelDefault = 3;

        public const string DefaultDocInInstructionLevelKey = "DefaultDocInInstructionLevel";
        public const int DefaultDocInInstructionLevelDefault = 3;

        public const string DefaultDocumentLevelKey = "DefaultDocumentLevel";
        public const int DefaultDocumentLevelDefault = 3;

        public const string DefaultInstructionLevelKey = "DefaultInstructionLevel";
        /// <summary>
        /// Instructions default to level 0, while the document-related levels default to 3.
        /// </summary>
        public const int DefaultInstructionLevelDefault = 0;

        public const string NextRepositoryTimeKey = "NextRepositoryTime";
        /// <summary>
        /// 1400 is close to the 1440 used by the other Next*TimeDefault values but is not equal to
        /// it. Check before aligning the two.
        /// </summary>
        public const int NextRepositoryTimeDefault = 1400;

        public const string FirstVocabularyTimeKey = "FirstVocabularyTime";
        public const int FirstVocabularyTimeDefault = 10;

        public const string NextVocabularyTimeKey = "NextVocabularyTime";
        /// <summary>
        /// The value is 24 * 60 = 1440. If the unit is minutes, that is one day.
        /// NextRepositoryTimeDefault above is 1400, not 1440, so the two are not the same period.
        /// </summary>
        public const int NextVocabularyTimeDefault = 24 * 60;

        public const string NextJournalTimeKey = "NextJournalTime";
        public const int NextJournalTimeDefault = 5;

        public const string NextNonObjectVocabulryTimeKey = "NextNonObjectVocabulryTime";
        public const int NextNonObjectVocabulryTimeDefault = 1;

        public const string NextFolderTimeKey = "NextFolderTime";
        public const int NextFolderTimeDefault = 24 * 60;

        public const string NextDocumentTimeKey = "NextDocumentTime";
        public const int NextDocumentTimeDefault = 24 * 60;

        public const string NextInstructionTimeKey = "NextInstructionTime";
        public const int NextInstructionTimeDefault = 24 * 60;

        public const string NextFileTimeKey = "NextFileTime";
        public const int NextFileTimeDefault = 24 * 60;

        public const string NextSimpleObjectTimeKey = "NextSimpleObjectTime";
        public const int NextSimpleObjectTimeDefault = 24 * 60;

        public const string NextReloadTimeKey = "NextReloadTime";
        public const int NextReloadTimeDefault = 24 * 60;

        public const string ChunkSizeKey = "FileChunkSize";
        /// <summary>
        /// 16384 bytes is 16 KB if the unit is bytes. Both ends of a file transfer may depend on
        /// this size, so change it with care.
        /// </summary>
        public const int ChunkSizeDefault = 16384;

        public const string CheckHashOnFileSyncKey = "CheckHashOnFileSync";
        public const bool CheckHashOnFileSyncDefault = true;
        public const string VocabularyChunkSizeKey = "VocabularyChunkSize";
        public const int VocabularyChunkSizeDefault = 1000;

        public const string DocumentChunkSizeKey = "DocumentChunkSize";
        public const int DocumentChunkSizeDefault = 100;

        public const string InstructionChunkSizeKey = "InstructionChunkSize";
        public const int InstructionChunkSizeDefault = 100;

        public const string MaxDocumentsInJournalKey = "MaxDocumentsInJournal";
        public const int MaxDocumentsInJournalDefault = 1000;

        public const string MaxInstructionInArchiveFoldersKey = "MaxInstructionInArchiveFolders";
        public const int MaxInstructionInArchiveFoldersDefault = 1000;

        public const string NextRepeatTimeKey = "NextRepeatTime";
        public const int NextRepeatTimeDefault = 10;
        /// <summary>
        /// таймаут на выпонение одного запроса к АПК (в секундах)
        /// </summary>
        public const string TimeToExecuteRequestKey = "TimeToExecuteRequest";
        /// <summary>
        /// таймаут на выпонение одного запроса к АПК (в секундах)
        /// </summary>
        public const int DefaultTimeToExecuteRequest = 12000;
        /// <summary>
        /// максимально возможное время (в секундах), которое будет считаться, что запрос на сервере был обработан
        /// </summary>
        public const string TimeToCompleteRequestKey = "TimeToCompleteRequest";
        /// <summary>
        /// максимально возможное время (в секундах), которое будет считаться, что запрос на сервере был обработан
        /// </summary>
        public const int DefaultTimeToCompleteRequest = 60;
        /// <summary>
        /// период работы службы мониторинга запросов (в секундах), используемый по умолчанию;
        /// может быть переопределен настройкой ReceiptStatus.ExecutionPeriod
        /// </summary>
        public const string DefaultRequestMonitoringExecutionPeriodKey = "ExecutionPeriod";
        /// <summary>
        /// период работы службы мониторинга запросов (в секундах), используемый по умолчанию;
        /// может быть переопределен настройкой ReceiptStatus.ExecutionPeriod
        /// </summary>
        public const int DefaultRequestMonitoringExecutionPeriod = 3 * 60;
        /// <summary>
        /// задержка перед первым запуском задачи (в секундах)
        /// </summary>
        public const string StartPeriodKey = "StartPeriod";
        /// <summary>
        /// задержка перед первым запуском задачи (в секундах)
        /// </summary>
        public const int DefaultSchedulerPollPeriod = 10 * 60;
        /// <summary>
        /// нижняя граница для размера пакета запросов в случае динамического формирования
        /// </summary>
        public const string MinQueueBoundKey = "MinQueueBound";
        /// <summary>
        /// нижняя граница для размера пакета запросов в случае динамического формирования
        /// </summary>
        public const int MinQueueBound = 50;
        // ReSharper disable InconsistentNaming
        /// <summary>
        /// верхняя граница для размера пакета запросов в случае динамического формирования
        /// </summary>
        public const string MaxQueueBoundKey = "MaxQueueBound";
        /// <summary>
        /// верхняя граница для размера пакета запросов в случае динамического формирования
        /// </summary>
        public const int MaxQueueBound = 150;
        // ReSharper restore InconsistentNaming
        /// <summary>
        /// Максимальное колличество повторных запросов на один запрос
        /// </summary>
        public const string MaxAttemptRepeatSendRequestCountKey = "MaxAttemptRepeatSendRequestCount";
        /// <summary>
        /// Максимальное колличество повторных запросов на один запрос
        /// </summary>
        public const int MaxAttemptRepeatSendRequestCount = 2;
        public const string ReconnectPeriodKey = "ReconnectPeriod";
        public const int ReconnectPeriod = 60;
        public const string PingSessionPeriodKey = "PingSessionPeriod";
        /// <summary>
        /// PingSessionPeriodKey and its value.
        /// </summary>
        public const int PingSessionPeriod = 10;
        public const string ExecutePeriodKey = "ExecutePeriod";
        public const int ExecutePeriod = 60;
        public const string RequestTimeOutKey = "RequestTimeOut";
        /// <summary>
        /// 6000 is in a unit not stated here. It is not the same as DefaultTimeToExecuteRequest.
        /// </summary>
        public const int RequestTimeOut = 6000;
        /// <summary>
        /// период выполнения задачи ProcessRequestsTask (возможные задержки при обработке запросов)
        /// </summary>
        public const string ProcessTaskPeriodKey = "ProcessTaskPeriod";
        /// <summary>
        /// период выполнения задачи ProcessRequestsTask (возможные задержки при обработке запросов)
        /// </summary>
        public const int DefaultRequestPollPeriod = 20;
        /// <summary>
        /// период выполнения задачи CheckStatusTask (повторная проверка запросов)
        /// </summary>
        public const string CheckStatusTaskPeriodKey = "CheckStatusTaskPeriod";
        /// <summary>
        /// период выполнения задачи CheckStatusTask (повторная проверка запросов)
        /// </summary>
        public const int CheckStatusTaskPeriod = 10;
        /// <summary>
        /// нижняя граница для параметра "период работы службы" в первом запуске
        /// </summary>
        public const string MinBoundForFirstRunKey = "MinBoundForFirstRun";
        /// <summary>
        /// нижняя граница для параметра "период работы службы" в первом запуске
        /// </summary>
        public const double MinBoundForFirstRun = 0.3;
        /// <summary>
        /// верхняя граница для параметра "период работы службы" в первом запуске
        /// </summary>
        public const string MaxBoundForFirstRunKey = "MaxBoundForFirstRun";
        /// <summary>
        /// верхняя граница для параметра "период работы службы" в первом запуске
        /// </summary>
        public const double MaxBoundForFirstRun = 1.0;
        /// <summary>
        /// нижняя граница для параметра "период работы службы" в последующих запусках
        /// </summary>
        public const string MinBoundForNextRunKey = "MinBoundForNextRun";
        /// <summary>
        /// нижняя граница для параметра "период работы службы" в последующих запусках
        /// </summary>
        public const double MinBoundForNextRun = 0.7;
        /// <summary>
        /// верхняя граница для параметра "период работы службы" в последующих запусках
        /// </summary>
        public const string MaxBoundForNextRunKey = "MaxBoundForNextRun";
        /// <summary>
        /// верхняя граница для параметра "период работы службы" в последующих запусках
        /// </summary>
        public const double MaxBoundForNextRun = 1.3;
        /// <summary>
        /// таймаут ожидания значения из канала
        /// </summary>
        public const int WaitHanlderWaitTimeout = 5;

        public const string Repository = "Repository";
        public const string FileContent = "FileContent";

        #endregion

        public const string cardName = "cardName";
        public const string cardVersion = "version";
        public const string cardStatus = "status";
        public const string cardTag = "tag";
        public const string cardId = "ID";
        public const string cardImg = "errorImage";
        public const string cardError = "errorText";

        /* Константы для формирования кода по умному номеру */
        public const string openXmlDocumentTag = "<DOCUMENT_ELEMENT>";
        public const string closeXmlDocumentTag = "</DOCUMENT_ELEMENT>";
        /// <summary>
        /// The trailing space in "partial class " and "namespace " separates the keyword from the
        /// name appended after it.
        /// </summary>
        public const string partialClassDeclaration = "partial class ";
        public const string namespaceDeclaration = "namespace ";
        public const string namespaceName = "Namespace";
        public const string curlyBracesBegin = "{";
        public const string curlyBracesEnd = "}";
        public const string AutoSearchRecordCount = "AutoSearchRecordCount";
        public const string AutoSearchMode = "AutoSearchMode";
        public const string AutoSearchInterval = "AutoSearchInterval";
        public const string AutoSearchCacheFactor = "AutoSearchCacheFactor";
        public const string Enabled = "Enabled";
        public const string ReportTypeId = "ReportTypeID";

        /// <summary>
        /// The clipboard format name used when files are dragged in from Outlook.
        /// </summary>
        public const string DropFromOutlookFile = "FileGroupDescriptor";
        /// <summary>
        /// Names longer than 130 characters are shortened using CutNameSeparator.
        /// FileNameLastLength gives how many trailing characters are kept, 10 here, so the name
        /// ends with "..." followed by the final 10 characters.
        /// </summary>
        public const int FileNameMaxLenght = 130;
        public const int FileNameLastLength = 10;
        public const string CutNameSeparator = "...";
    }
}
