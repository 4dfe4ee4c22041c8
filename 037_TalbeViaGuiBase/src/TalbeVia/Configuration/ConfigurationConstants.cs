using System;
using System.Configuration;
using System.IO;
using DevExpress.LookAndFeel;

namespace TalbeVia.Configuration
{
    /// <summary>
    /// Имена параметров конфигурации
    /// </summary>
    public static class ConfigurationConstants
    {
        /// <summary>
        /// Имя параметра с расположением пользовательского конфигурационного файла
        /// </summary>
        public const string UserConfigFileParameter = "UserConfigFile";
        /// <summary>
        /// Имя параметра с расположением конфигурационного файла приложения
        /// </summary>
        public const string AppConfigFileParameter = "AppConfigFile";
        /// <summary>
        /// Конфигурационный файл приложения по умолчанию
        /// </summary>
        public const string DefaultAppConfigFile = "ClientAppSettings.xml";
        /// <summary>
        /// Пользовательский конфигурационный файл по умолчанию
        /// </summary>
        public const string DefaultUserConfigFile = "ClientUserSettings.xml";


        #region Configuration File Root Element
        /// <summary>
        /// Корневой элемент конфигурационного файла
        /// </summary>
        public const string ConfigFileRoot = "CONFIGURATION";
        #endregion

        #region Node Names and Attribute keys
        /// <summary>
        /// Ключ папки по умолчанию
        /// </summary>
        public const string UnsortedFolder = "UnsortedFolder";
        /// <summary>
        /// Ключ папки с шаблонами отчетов и документов по умолчанию
        /// </summary>
        public const string TemplatesFolder = "TemplatesFolder";
        /// <summary>
        /// Ключ корневой ноды файла конфигурации с параметрами
        /// </summary>
        public const string ParametersRoot = "Parameters";

        /// <summary>
        /// Открывать файл документа на двойном клике в режиме просмотра
        /// </summary>
        public const string EditFileOnDoubleClick = "EditFileOnDoubleClick";	
        /// <summary>
        /// Ключ папки с временными файлами документов для редактирования
        /// </summary>
        public const string DocTemplateDir = "DocTemplateDir";
        /// <summary>
        /// Сколько дней хранятся объекты в <see cref="TalbeVia.GuiBase.DocumentContentCache"/> в случае, если нет ссылки на объект.
        /// </summary>
        public const string ShortLifeTime = "ShortLifeTime";
        /// <summary>
        /// Сколько дней хранятся объекты в <see cref="TalbeVia.GuiBase.DocumentContentCache"/> в случае, если есть ссылки на объект.
        /// </summary>
        public const string LongLifeTime = "LongLifeTime";
        /// <summary>
        /// Ключ имени внещней сборки
        /// </summary>
        public const string ExternalAssemblyName = "ExtBusinessObjectsAssembly";
        
        /// <summary>
        /// Ширина окна\элемента
        /// </summary>
        public const string Width = "Width";
        /// <summary>
        /// Высота окна\элемента
        /// </summary>
        public const string Height = "Height";
        /// <summary>
        /// Максимизация окна
        /// </summary>
        public const string IsMaximized = "IsMaximized";
        /// <summary>
        /// Набор закрепленных, т.е. закрывающих работу в программе, панелей
        /// </summary>
        public const string Toolbars = "TOOLBARS";
        /// <summary>
        /// Левый край окна/элемента
        /// </summary>
        public const string Left = "Left";
        /// <summary>
        /// Верхний край окна/элемента
        /// </summary>
        public const string Top = "Top";
        /// <summary>
        /// Значение логина пользователя
        /// </summary>
        public const string Login = "Login";
        /// <summary>
        /// Адрес сервера приложений
        /// </summary>
        public const string Server = "Server";
        /// <summary>
        /// Список доступных серверов приложений
        /// </summary>
        public const string Servers = "Servers";
        /// <summary>
        /// Возможность автономной работы
        /// </summary>
        public const string OfflineEnabled = "OfflineEnabled";
        /// <summary>
        /// Возможность автономной работы
        /// </summary>
        public const string OfflineSupported = "OfflineSupported";

        /// <summary>
        /// Включает использование подтверждения перехода к автономному режиму
        /// </summary>
        public const string AskOfflineConfirmationParameter = "AskOfflineConfirmation";

        /// <summary>
        /// Значение по умолчанию подтверждения перехода к автономному режиму
        /// </summary>
        public const bool DefaultAskOfflineConfirmation = true;

        /// <summary>
        /// Видимость панели с полями подключения к серверу на форме подключения
        /// </summary>
        public const string ConnectionParametersVisible = "ConnectionParametersVisible";
        /// <summary>
        /// Версия файла настроек пользователя
        /// </summary>
        public const string SettingsVersionMark = "VersionMark";
        /// <summary>
        /// Версия файла настроек пользователя по умолчанию
        /// Применим для файлов настроек старше 4.0
        /// </summary>
        public const string NullVersionMark = "0.0.0.0";
        /// <summary>
        /// Признак применения фильтра по дате в фильтрах
        /// </summary>
        public const string IsAppliedDateFilter = "IsAppliedDateFilter";
        /// <summary>
        /// Выбранность галочки "По дате"
        /// </summary>
        public const string DatePeriod = "DatePeriod";
        /// <summary>
        /// Параметры фильтра по дате
        /// </summary>
        public const string StartDate = "StartDate";
        /// <summary>
        /// Параметры фильтра по дате
        /// </summary>
        public const string EndDate = "EndDate";
        /// <summary>
        ///  Параметры фильтра по дате
        /// </summary>
        public const string DaysCount = "DaysCount";
        /// <summary>
        /// Признак применения фильтра "Только непрочитанные" в фильтрах
        /// </summary>
        public const string IsAppliedReadFilter = "IsAppliedReadFilter";
        /// <summary>
        /// Выбранность радиокнопки "при инициализации программы применяется фильтр (Только непрочитанные)"
        /// </summary>
        public const string AreReadItems = "AreReadItems";
        /// <summary>
        /// Признак применения фильтра по критериям в фильтрах
        /// </summary>
        public const string IsAppliedUserFilter = "IsAppliedUserFilter";
        /// <summary>
        /// Выбранность радиокнопки "при инициализации программы применяется фильтр (Список имеющихся фильтров)"
        /// </summary>
        public const string UserFilterID = "UserFilterID";
        /// <summary>
        /// Выбранность радиокнопки "при инициализации программы применяется фильтр (Список имеющихся фильтров)"
        /// </summary>
        public const string UserFilterName = "UserFilterName";
        /// <summary>
        /// Признак того, что данный фильтр имеет параметры
        /// </summary>
        public const string IsUserFilterParametrized = "IsUserFilterParametrized";
        /// <summary>
        /// Значения параметров фильтра
        /// </summary>
        public const string UserFilterParameters = "UserFilterParameters";
        /// <summary>
        /// Признак применения фильтра по умолчанию
        /// </summary>
        public const string IsAppliedFilterByDefault = "IsAppliedFilterByDefault";
        /// <summary>
        /// Выбранность радиокнопки "при инициализации программы применяется фильтр по умолчанию"
        /// </summary>
        public const string FilterByDefaultID = "FilterByDefaultID";
        /// <summary>
        /// Выбранность радиокнопки "при инициализации программы применяется фильтр по умолчанию"
        /// </summary>
        public const string FilterByDefaultName = "FilterByDefaultName";
        /// <summary>
        /// Признак того, что данный фильтр имеет параметры
        /// </summary>
        public const string IsFilterByDefaultParametrized = "IsFilterByDefaultParametrized";
        /// <summary>
        /// Значения параметров фильтра
        /// </summary>
        public const string FilterByDefaultParameters = "FilterByDefaultParameters";
        /// <summary>
        /// Признак применения фильтра из папки поиска в фильтрах
        /// </summary>
        public const string IsAppliedSearchFolderFilter = "IsAppliedSearchFolderFilter";
        /// <summary>
        /// Выбранность радиокнопки "при инициализации программы применяется фильтр по умолчанию"
        /// </summary>
        public const string SearchFolderFilterID = "FilterByDefaultID";
        /// <summary>
        /// Выбранность радиокнопки "при инициализации программы применяется фильтр по умолчанию"
        /// </summary>
        public const string SearchFolderFilterName = "FilterByDefaultName";
        /// <summary>
        /// Признак того, что данный фильтр имеет параметры
        /// </summary>
        public const string IsSearchFolderFilterParametrized = "IsFilterByDefaultParametrized";
        /// <summary>
        /// Значения параметров фильтра
        /// </summary>
        public const string SearchFolderFilterParameters = "FilterByDefaultParameters";
        /// <summary>
        /// Необходимость показа блока полнотекстового поиска на панели фильтров
        /// </summary>
        public const string IsFilterPanelCollapsed = "IsFilterPanelCollapsed";
        /// <summary>
        /// Строка с идентификаторами недавно использованных фильтров
        /// </summary>
        public const string RecentUsedFilterList = "RecentUsedFilterList";
        
        /// <summary>
        /// Видимость диалога
        /// </summary>
        public const string IsVisible = "IsVisible";
        /// <summary>
        /// Выбранный режим
        /// </summary>
        public const string UserMode = "CurUserMode";
        /// <summary>
        /// Списки пользовательских режимов.
        /// </summary>
        public const string Modes = "MODES";
        /// <summary>
        ///  Фильтр по датам на панели пользовательских режимов
        /// </summary>
        public const string DateFilter = "DATEFILTER";
        /// <summary>
        ///  Начальная дата в фильтре
        /// </summary>
        public const string StartDateFilter = "STARTDATEFILTER";
        /// <summary>
        ///  Конечная дата в фильтре
        /// </summary>
        public const string EndDateFilter = "ENDDATEFILTER";
        /// <summary>
        /// Cтатус фильтра - активного/неактивного
        /// </summary>
        public const string SelectedDateMode = "SELECTEDDATEMODE";
        /// <summary>
        /// Параметры
        /// </summary>
        public const string Parameters = "FilterParameters";
        /// <summary>
        /// Видимость поиска
        /// </summary>
        public const string IsFilterShow = "IsFilterShow";
        /// <summary>
        /// Видимость деталей в фильтре
        /// </summary>
        public const string IsFilterDetailsShow = "IsFilterDetailsShow";
        /// <summary>
        /// Период
        /// </summary>
        public const string FilterPeriod = "FilterPeriod";
        /// <summary>
        /// Ид фильтра
        /// </summary>
        public const string SelectedFilterID = "FilterID";
        /// <summary>
        /// Настройки дерева отчетов
        /// </summary>
        public const string JournalTree = "JOURNALTREE";
        /// <summary>
        /// Параметры группировки
        /// </summary>
        public const string GroupingStyle = "groupingStyle";
        /// <summary>
        /// Параметры сортировки
        /// </summary>
        public const string SortingStyle = "sortingStyle";
        /// <summary>
        /// Параметры главного окна
        /// </summary>
        public const string MainForm = "MAINFORM";
        /// <summary>
        /// Минимальный размер нижней панели
        /// </summary>
        public const string MinimalBottomHolderSize = "MinimalBottomHolderSize";
        /// <summary>
        /// Признак отображения заставки
        /// </summary>
        public const string SplashOn = "ShowSplash";
        /// <summary>
        /// Параметры формы ввода логина-пароля
        /// </summary>
        public const string LoginForm = "LoginForm";
        /// <summary>
        /// Сортировка при просмотре дерева
        /// </summary>
        public const string TreeNodeSortView = "TreeNodeSortView";
        /// <summary>
        /// Параметры панели переходов
        /// </summary>
        public const string QuickAccessToolBar = "QuickAccessToolBar";
        /// <summary>
        /// Команды
        /// </summary>
        public const string Commands = "Commands";
        /// <summary>
        /// Позиция
        /// </summary>
        public const string Position = "Position";
        /// <summary>
        /// Оказывающаяся на виду группа
        /// </summary>
        public const string ActiveGroup = "ActiveGroup";
        /// <summary>
        /// Настройки дерева
        /// </summary>
        public const string TreeSettings = "TREESETTINGS";
        /// <summary>
        /// Фокус выбранного элемента
        /// </summary>
        public const string FocusedNode = "FocusedNode";
        /// <summary>
        /// Значения раскрытых узлов дерева
        /// </summary>
        public const string ExpandedNodes = "ExpandedNodes";
        /// <summary>
        /// Разделитель узлов
        /// </summary>
        public const char NodeSeparator = '\\';
        /// <summary>
        /// Разделитель списков
        /// </summary>
        public const char NodeListSeparator = ';';
        /// <summary>
        /// Разделитель полей информации об узле "Ид, Тип"
        /// </summary>
        public const char InfoSeparator = ',';
        /// <summary>
        /// Настройки формы выбора документа
        /// </summary>
        public const string SelectDocumentFormTreeSetttings = "SELECTDOCUMENTFORMTREE_{0}";
        /// <summary>
        /// Настройки окна результатов распознавания имен документов.
        /// </summary>
        public const string DocNamesRecognForm = "DocNamesRecognForm";

        /// <summary>
        /// Плагины
        /// </summary>
        public const string Plugin = "Plugin";
        #endregion

        /// <summary>
        /// Параметры впешнего API
        /// </summary>
        public const string ExternalAPI = "ExternalAPI";
        #region Параметры карточки поручения
        /// <summary>
        /// Карточка поручения
        /// </summary>
        public const string TaskDocument = "TaskDocument";
        /// <summary>
        /// Родитель закладок
        /// </summary>
        public const string Sheafs = "Sheafs";
        #endregion

        #region Параметры карточки ссылки
        /// <summary>
        /// Карточка ссылки
        /// </summary>
        public const string DocumentShortcut = "DocumentShortcut";
        #endregion

        #region Параметры карточки отчета
        /// <summary>
        /// Карточка отчета
        /// </summary>
        public const string ReportDocument = "ReportDocument";
        #endregion

        #region Параметры карточки документа
        /// <summary>
        /// Карточка документа
        /// </summary>
        public const string BaseDocument = "BaseDocument";
        #endregion

        #region Параметры отображения гридов
        /// <summary>
        /// Настройки гридов журналов
        /// </summary>
        public const string GridSettings = "GRIDSETTINGS";
        /// <summary>
        /// Объекты
        /// </summary>
        public const string Object = "OBJECT";
        /// <summary>
        /// Разрешение использовать фильтры в гриде
        /// </summary>
        public const string GridAllowFilteringKey = "GridAllowFiltering";
        /// <summary>
        /// Разрешение использовать фильтры в гриде по умолчанию
        /// </summary>
        public const bool GridAllowFilteringDefault = true;
        #endregion


        #region Параметры карточки номенклатуры дел
        /// <summary>
        /// Параметры карточки номенклатуры дел
        /// </summary>
        public const string NomenclaturePanel = "NOMENCLATUREPANEL";
        /// <summary>
        /// Выбранный год в номенклатуре дел
        /// </summary>
        public const string NomenclatureYear = "NomenclatureYear";
        #endregion

        #region
        /// <summary>
        /// Параметры диалога с карточкой документа
        /// </summary>
        public const string DocumentCard = "DOCUMENTCARD";
        /// <summary>
        /// Параметры карточки документа, сводки архива, отчета
        /// </summary>
        public const string FilesDisplayType = "FilesDisplayType";
        /// <summary>
        /// Параметры отображения списка файлов в карточке документа, сводки архива, отчета
        /// </summary>
        public const string FilesGridDisplay = "FILESGRIDDISPLAY";
        /// <summary>
        /// Параметры отображения истории файла файлов в карточке документа, сводки архива, отчета
        /// </summary>
        public const string FileVersionsGridDisplay = "FILEVERSIONSGRIDDISPLAY";


        /// <summary>
        /// Параметры отображения списка подписей и паролей файла
        /// </summary>
        public const string FileGridDisplay = "FILEGRIDDISPLAY";
        #endregion
        #region Параметры формы поручений
        /// <summary>
        /// Параметры формы поручений
        /// </summary>
        public const string InstructionsList = "INSTRUCTIONSLIST";
        #endregion

        #region Параметры карточки фильтра
        /// <summary>
        /// Параметры карточки фильтра
        /// </summary>
        public const string FilterCard = "FILTERCARD";
        /// <summary>
        /// Параметры в www формы списка фильтров (с фиксированной шириной первой колоноки "Название фильтра")
        /// </summary>
        public const string FilterList = "FILTERLIST";
        #endregion

        #region Параметры карточки Задачи/Поручения(Поручения до 3.0)/Уведомления
        /// <summary>
        /// Параметры карточки задачи
        /// </summary>
        public const string TaskCard = "TASKCARD";
        /// <summary>
        /// Параметры карточки поручения
        /// </summary>
        public const string InstructionCard = "INSTRUCTIONCARD";
        /// <summary>
        /// Показывать комментарий для поручения
        /// </summary>
        public const string ShowInstructionComment = "ShowComment";
        /// <summary>
        /// Список участников
        /// </summary>
        public const string CoWorkerList = "CoWorkerList";
        #region Параметры отображения полей поручения
        /// <summary>
        /// Параметры отображения полей документа
        /// </summary>
        public const string InstructionCardFields = "InstructionCardFields";
        /// <summary>
        /// Видимые поля поручения
        /// </summary>
        public const string InstructionCardVisibileFieldListAttr = "VisibileFieldList";
        /// <summary>
        /// Все поля скрыты
        /// </summary>
        public const string InstructionCardAllFieldHidden = "AllFieldHidden";
        #endregion

        #region Параметры отображения файлов в поручении и выборе документа
        /// <summary>
        /// Параметры отображения истории файла поручения
        /// </summary>
        public const string InstructionFileGridDisplay = "INSTRUCTIONFILEGRIDDISPLAY";
        /// <summary>
        /// Параметры отображения истории файла в выборе документа
        /// </summary>
        public const string SelectDocumentFileGridDisplay = "SELECTDOCUMENTFILEGRIDDISPLAY";
        #endregion
        /// <summary>
        /// Разделитель для элементов хранения в конфиге списков видимых полей карточки поручения
        /// </summary>
        public const char InstructionCardFieldListSeparator = ';';
        #endregion


        /// <summary>
        /// Тип рассылки по умолчанию контролируемая
        /// </summary>
        public const string DefaultSendTypeControlled = "SendTypeControlled";
        /// <summary>
        /// Тип рассылки по умолчанию неконтролируемая
        /// </summary>
        public const string DefaultSendTypeUncontrolled = "SendTypeUnControlled";

        /// <summary>
        /// Отклонять поручение при отправке на соисполнителя.
        /// </summary>
        public const string RejectTaskOnCoExecutive = "RejectTaskOnCoExecutive";

        /// <summary>
        /// Проверять права при подмене почты.
        /// </summary>
        public const string CheckReplacementMailRights = "CheckReplacementMailRights";

        /// <summary>
        /// Параметры формы создания ярлыка.
        /// </summary>
        public const string NewShortcutForm = "NEWSHORTCUTFORM";

        #region Параметры для последовательностей загрузки документов для асинхронности
        /// <summary>
        /// Время задержки перед загрузкой документа. (Публикативная коллекция)
        /// </summary>
        public const string DelayedLoad = "DelayedLoad";
        /// <summary>
        /// Время задержки перед отображением превью. (Публикативная коллекция)
        /// </summary>
        public const string DelayedShowPreview = "DelayedShowPreview";
        /// <summary>
        /// Время ожидания ответа с сервера. (Публикативная коллекция)
        /// </summary>
        public const string ServerWaitingTime = "ServerWaitingTime";
        #endregion
        /// <summary>
        /// Тип выгрузки из менеджера шаблонов отчетов (*.frx, *.zip).
        /// </summary>
        public const string FastReportExportType = "FastReportExportType";

        /// <summary>
        /// Параметр для настройки доверенного лица
        /// </summary>
        public const string PersistentDeputy = "PersistentDeputy";
        /// <summary>
        /// Идентификатор доверенного лица
        /// </summary>
        public const string PersistentDeputyId = "Id";

        /// <summary>
        /// Режим работы ЭЦП
        /// </summary>
        public const string SecurityConfigurationProviderType = "SecurityConfigurationProviderType";

        /// <summary>
        /// Время проверки команды на форсированный импорт из предыдущей версии (час:мин)
        /// </summary>
        public const string ForceLD2ImportCommandTime = "ForceLD2ImportCommandTime";

        /// <summary>
        /// название секции конфигурации ЭЦП
        /// </summary>
        public const string SecuritySection = "SecurityConfiguration";
        /// <summary>
        /// Префикс контейнера ЭЦП
        /// </summary>
        public const string ContainerPrefix = "ContainerPrefix";
        /// <summary>
        /// Имя контейнера ЭЦП (без Prefix)
        /// </summary>
        public const string ContainerName = "ContainerName";

        /// <summary>
        /// Key for the template of the electronic-signature security configuration, read together
        /// with the other Security* keys below.
        /// </summary>
        public const string SecurityConfigurationTemplate = "SecurityConfigurationTemplate";
        /// <summary>
        /// Key for the signature container prefix. Its value differs from ContainerPrefix above, so
        /// the two names address different stored entries.
        /// </summary>
        public const string SecurityPrefix = "SecurityPrefix";
        /// <summary>
        /// Key for the signature container. Its value differs from ContainerName above, so the two
        /// are not interchangeable.
        /// </summary>
        public const string SecurityContainer = "SecurityContainer";
        /// <summary>
        /// Key for the flag that turns the electronic-signature security settings on or off.
        /// </summary>
        public const string SecurityEnabled = "SecurityEnabled";
        /// <summary>
        /// Key for the system directory used by the electronic-signature settings.
        /// </summary>
        public const string SecuritySystemDirectory = "SecuritySystemDirectory";
        /// <summary>
        /// Разделитель имени узлов
        /// </summary>
        public const char NodeNameSeparator = '_';
        /// <summary>
        /// Settings node name for the window that shows signature information. The related EDS*
        /// keys follow it.
        /// </summary>
        public const string EDSSignInfoForm = "EDSSignInfoForm";

        /// <summary>
        /// Видимость панели с информацией об ЭЦП
        /// </summary>
        public const string EDSDetailsVisible = "EDSDetailsVisible";

        /// <summary>
        /// Настройки грида с инф. об ЭЦП файла
        /// </summary>
        public const string EDSFileGrid = "EDSFileGrid";

        /// <summary>
        /// Видимость кнопки отображения/скрытия всех версий документов в карточке документа
        /// </summary>
        public const string EDSAllVersion = "EDSAllVersion";

        /// <summary>
        /// Настройки грида с инф. об ЭЦП документа
        /// </summary>
        public const string EDSDocGrid = "EDSDocGrid";

        #region Параметры сборщика мусора
        /// <summary>
        /// Таймер сборщика мусора
        /// </summary>
        public const string GCCheckTimer = "GCTimer";
        /// <summary>
        /// Максимально допустимый тайм-аут на очистку кэша
        /// </summary>
        public const string GCMaxTimeout = "GCMaxTimeout";
        /// <summary>
        /// Максимальный допустимый размер кучи управляемой памяти в байтах
        /// </summary>
        public const string GCMaxMemory = "GCMaxMemory";
        /// <summary>
        /// минимальный размер кучи управляемой памяти в байтах
        /// </summary>
        public const string GCMinMemory = "GCMinMemory";
        /// <summary>
        /// Допустимое изменение размера кучи управляемой памяти в байтах
        /// </summary>
        public const string GCAllowedMemoryDelta = "GCAllowedMemoryDelta";
        #endregion

        #region Параметры гидов

        /// <summary>
        /// Строка с именем узла
        /// </summary>
        public const string NodeName = "nodeName";
        /// <summary>
        /// Строка с именем элемента
        /// </summary>
        public const string KeyName = "keyName";
        /// <summary>
        /// Строка с названием атрибута имени
        /// </summary>
        public const string NameAttr = "Name";
        /// <summary>
        /// Строка с названиями атрибута размера колонок
        /// </summary>
        public const string WidthsColumnsAttr = "WidthsColumns";
        /// <summary>
        /// Строка с названиями атрибутов видимости колонок
        /// </summary>
        public const string VisibleColumnsAttr = "VisibleColumns";
        /// <summary>
        /// Строка с названиями атрибутов уровня доступа к группировке
        /// </summary>
        public const string GroupingColumnsAttr = "GroupingColumns";
        /// <summary>
        /// Строка с названиями атрибутов уровня доступа к фиксации
        /// </summary>
        public const string LockingColumnsAttr = "LockingColumns";
        /// <summary>
        /// Строка с названиями атрибутов сортировки колонок
        /// </summary>
        public const string SortingColumnsAttr = "SortingColumns";
        /// <summary>
        /// Строка с названиями атрибутов видимости кнопок  
        /// </summary>
        public const string AutoFilterRowColumnsAttr = "AutoFilterRowColumns";
        /// <summary>
        /// Строка с названиями атрибутов кнопки отобразить в поиск
        /// </summary>
        public const string SubItemPreviewAttr = "barSubItemPreview";
        /// <summary>
        /// Строка с названиями атрибутов кнопки отобразить в поиск
        /// </summary>
        public const string ShowPreviewMenuAttr = "ShowPreviewMenu";
        /// <summary>
        /// Строка с названиями атрибутов сортировки при работе с деревом
        /// </summary>
        public const string TreeNodeSortViewAttr = "TreeNodeSortView";


        #endregion

        #region Параметры окна повторной регистрации

        /// <summary>
        /// Строка с названиями параметров окна с повтоной регистрацией
        /// </summary>
        public const string ReRegistration = "RE-REGISTRATION";
        /// <summary>
        /// Строка с названиями параметра для вывода из какого журнала был сформирвоана ссылка
        /// </summary>
        public const string ReRegistrationLastJournal = "LastJournal";
        #endregion

        /// <summary>
        /// Строка с названием имени параметра отобажения поиска по вводу
        /// </summary>
        public const string AutoSearchModeInt = "AutoSearchMode";


        /// <summary>
        /// Последние удачные резолюции
        /// </summary>
        public const string RecentResolutions = "RecentResolutions";
        /// <summary>
        /// Отложенный запуск модуля просмотра изображений
        /// </summary>
        public const string FenreMexWarmUp = "FenreMexWarmUp";
        /// <summary>
        /// Режим отображения модуля просмотра изображений
        /// </summary>
        public const string FenreMexMode = "FenreMexMode";
        /// <summary>
        /// Модуль просмотра изображений выводится как COM
        /// </summary>
        public const string FenreMexModeCom = "COM";
        /// <summary>
        /// Модуль просмотра изображений выводится как внешняя DLL
        /// </summary>
        public const string FenreMexModeExternal = "External";

        #region Параметры пользовательских режимов

        /// <summary>
        /// Node name for user-mode table settings. It is upper case like the other node names
        /// (MODES, DATEFILTER), and the stored XML matches it exactly.
        /// </summary>
        public const string TableSpace = "TABLESPACE";
        /// <summary>
        /// Attribute key for the style of a user mode. It is a different string from StyleName
        /// below, which belongs to the GUI look and feel.
        /// </summary>
        public const string Style = "Style";

        #endregion

        #region Параметры представления GUI

        /// <summary>
        /// Key for the look-and-feel style. Its default is DefaultStyleName.
        /// </summary>
        public const string StyleName = "StyleName";
        /// <summary>
        /// Key for the skin name. The skin is used only under a skin-based style, which is the
        /// default one.
        /// </summary>
        public const string SkinName = "SkinName";
        /// <summary>
        /// This is static readonly rather than const because an enum's ToString() is not a
        /// compile-time constant. It yields "Skin", so it cannot appear where C# requires a
        /// constant, such as a case label or an attribute argument.
        /// </summary>
        public static readonly string DefaultStyleName = LookAndFeelStyle.Skin.ToString();
        /// <summary>
        /// Default skin name. It has to match a skin name known to DevExpress letter for letter,
        /// spaces included.
        /// </summary>
        public const string DefaultSkinName = "Office 2010 Silver";
        /// <summary>
        /// File-name search pattern with a wildcard, not a literal file name. It matches any
        /// assembly whose name starts with DevExpress.BonusSkins and ends with .dll.
        /// </summary>
        public const string BonusSkinsAssemblyName = "DevExpress.BonusSkins*.dll";

        #endregion

        #region Параметры имен директорий логов

        /// <summary>
        /// Folder name used for logs when the LogsFolder parameter gives none. Its value differs in
        /// letter case from LogsPropertyName.
        /// </summary>
        public const string DefaultLogsFolder = "Logs";
        /// <summary>
        /// Parameter key whose value overrides DefaultLogsFolder.
        /// </summary>
        public const string LogsFolderParameter = "LogsFolder";
        /// <summary>
        /// Property name "logs", in lower case. It is a separate string from DefaultLogsFolder
        /// ("Logs"), and code that compares them case-sensitively treats them as different.
        /// </summary>
        public const string LogsPropertyName = "logs";

        /// <summary>
        /// Key for the flag that switches the byte order of UIDs. It sits in the logs region but is
        /// an ordinary settings key.
        /// </summary>
        public const string ChangeUIDEndianness = "ChangeUIDEndianness";
        /// <summary>
        /// Key for the list of folders cleaned up by log cleanup.
        /// </summary>
        public const string LogsCleanupFolders = "LogsCleanupFolders";
        /// <summary>
        /// Key for the number of days log files are kept during cleanup.
        /// </summary>
        public const string LogsCleanupKeepDays = "LogsCleanupKeepDays";

        #endregion

        #region Действия

        /// <summary>
        /// Action names. Each value is identical to its field name, including the lower-case
        /// leading letter, so renaming a field does not change the stored string unless the literal
        /// changes too.
        /// </summary>
        public const string newInstruction = "newInstruction";
        /// <summary>
        /// Action that creates an instruction as a copy.
        /// </summary>
        public const string newInstructionCopy = "newInstructionCopy";
        /// <summary>
        /// Action that creates an instruction by forwarding.
        /// </summary>
        public const string newInstructionForward = "newInstructionForward";
        /// <summary>
        /// Action that creates a new notification.
        /// </summary>
        public const string newNotification = "newNotification";
        /// <summary>
        /// Action that creates a notification as a copy.
        /// </summary>
        public const string newNotificationCopy = "newNotificationCopy";
        /// <summary>
        /// Action that creates a notification by forwarding.
        /// </summary>
        public const string newNotificationForward = "newNotificationForward";
        /// <summary>
        /// Action that shows a message.
        /// </summary>
        public const string ShowMessage = "ShowMessage";
        
        /// <summary>
        /// Action that moves documents to the archive.
        /// </summary>
        public const string MoveToArchiveDocuments = "MoveToArchiveDocuments";
        
        /// <summary>
        /// Action that restores documents.
        /// </summary>
        public const string RestoreDocuments = "RestoreDocuments";
        
        /// <summary>
        /// Action name for read-only access to a vocabulary.
        /// </summary>
        public const string ReadOnlyVocabulary = "ReadOnlyVocabulary";
        #endregion

        #region Параметры импорта справочников
        /// <summary>
        /// Откуда импортировать
        /// </summary>
        public const string ImportSettingsStartingFrom = "ImportSettingsStartingFrom";
        /// <summary>
        /// Key for the default path used when importing vocabularies.
        /// </summary>
        public const string ImportSettingsDefaultPath = "ImportSettingsDefaultPath";
        /// <summary>
        /// Key for the minimum lifetime of imported vocabulary data.
        /// </summary>
        public const string VocabularyMinLifeTime = "VocabularyMinLifeTime";

        /// <summary>
        /// Параметр обновления данных
        /// </summary>
        public const string ImportSettingsUpdate = "ImportSettingsUpdate";
        #endregion

        #region Параметры для spellChecker

        /// <summary>
        /// Имя основного файла словаря
        /// </summary>
        public const string SpellCheckerDictionaryFileName = "SpellCheckerDictionaryFileName";
        /// <summary>
        /// Имя файла грамматики
        /// </summary>
        public const string SpellCheckerGrammarFileName = "SpellCheckerGrammarFileName";
        /// <summary>
        /// Имя файла пользовательского словаря
        /// </summary>
        public const string SpellCheckerCustomDictionaryFileName = "SpellCheckerCustomDictionaryFileName";
        /// <summary>
        /// Имя файла алфавита
        /// </summary>
        public const string SpellCheckerAlphabetFileName = "SpellCheckerAlphabetFileName";
        /// <summary>
        /// Культура
        /// </summary>
        public const string SpellCheckerCulture = "SpellCheckerCulture";
        /// <summary>
        /// Максимальное расстояние Левенштайна до предлагаемых вариантов адекватных слов
        /// </summary>
        public const string SpellCheckerOptionsLimit = "SpellCheckerOptionsLimit";

        /// <summary>
        /// Имя файла словаря по умолчанию
        /// </summary>
        public const string SpellCheckerDictionaryDefaultFileName = @"Dictionaries\Dictionary.dic";
        /// <summary>
        /// Имя файла грамматики по умолчанию
        /// </summary>
        public const string SpellCheckerGrammarDefaultFileName = @"Dictionaries\Dictionary.aff";
        /// <summary>
        /// Имя файла пользовательского словаря по умолчанию
        /// </summary>
        public const string SpellCheckerCustomDictionaryDefaultFileName = @"Dictionaries\CustomDictionary.dic";
        /// <summary>
        /// Имя файла алфавита по умолчанию
        /// </summary>
        public const string SpellCheckerAlphabetDefaultFileName = @"Dictionaries\Alphabet.aff";
        /// <summary>
        /// Культура по умолчанию
        /// </summary>
        public const string SpellCheckerDefaultCulture = "ru-RU";
        /// <summary>
        /// Максимальное расстояние Левенштайна по умолчанию
        /// </summary>
        public const string SpellCheckerOptionsDefaultLimit = "5";
        /// <summary>
        /// Тег основной ноды в user.config.xml для проверки орфографии
        /// </summary>
        public const string SpellCheckerUserSettingsConfigNode = "SpellCheckerOptions";
        /// <summary> 
        /// Признак включенной проверки орфографии
        /// </summary>
        public const string SpellCheckerEnabledUserSettingsConfigName = "SpellCheckerEnabled";

        #endregion

        /// <summary>
        /// Параметр xml-файла локализации.
        /// Ключ для записи/чтения UICulture.
        /// </summary>
        public const string UICultureKey = "UICulture";
        
        #region Параметры генерации отчетов для контроля исполнения

        /// <summary>
        /// Секция с настройками генерации отчетов для контроля исполнения.
        /// </summary>
        public const string QuickReportsSection = "QuickReports";
        
        /// <summary>
        /// Параметры для генерации имени файла.
        /// </summary>
        public const string ReportSettings = "ReportSettings";
        /// <summary>
        /// Формировать один отчет для поручений/задач/документов, иначе формировать
        /// отчет для каждой строки.
        /// </summary>
        public const string TasksEnabled = "TasksEnabled";
        
        #endregion

        #region Пользовательская сортировка

        /// <summary>
        /// Текущая сортировка
        /// </summary>
        public const string DefaultSorting = "DefaultSorting";
        #endregion
        #region Параметры справочников

        /// <summary>
        /// Секция с настройками справочников
        /// </summary>
        public const string VocabularySection = "VOCABULARY";
        #endregion

        #region Параметры поручений

        /// <summary>
        /// Настройки поручений
        /// </summary>
        public const string InstructionSection = "INSTRUCTION";
        #endregion

        #region Параметры регистрируемых документов

        /// <summary>
        /// Настройки регистрируемых документов
        /// </summary>
        public const string RegisteredDocumentSection = "REGISTEREDDOCUMENT";
        #endregion

        /// <summary>
        /// Параметры
        /// </summary>
        public static string Parameter = Parameters;

        // Также используются для XML узлов в других конфигурационных файлах
        public static string DefaultTemplatesFolder = "Templates";
        /// <summary>
        /// From here on the fields are public static strings, neither const nor readonly. They
        /// cannot be used where a compile-time constant is required, and any code can reassign them
        /// at run time.
        /// </summary>
        public static string HelpFile = "HelpFile";
        /// <summary>
        /// Default help file name, used when HelpFile gives none.
        /// </summary>
        public static string DefaultHelpFile = "TalbeVia3.chm";

        /// <summary>
        /// Key for the height of the navigation groups.
        /// </summary>
        public static string GroupsHeight = "GroupsHeight";
        /// <summary>
        /// Key for how many navigation bar groups are visible.
        /// </summary>
        public static string NavBarGroupsCountVisible = "NavBarGroupsCountVisible";
        /// <summary>
        /// The NavBarGroupVisible* keys each hold the visibility flag of one navigation bar group:
        /// tasks, instructions, vocabularies, documents, and all.
        /// </summary>
        public static string NavBarGroupVisibleTask = "NavBarGroupVisibleTask";
        public static string NavBarGroupVisibleInstructions = "NavBarGroupVisibleInstructions";
        public static string NavBarGroupVisibleVocabularies = "NavBarGroupVisibleVocabularies";
        public static string NavBarGroupVisibleDocuments = "NavBarGroupVisibleDocuments";
        public static string NavBarGroupVisibleAll = "NavBarGroupVisibleAll";
        /// <summary>
        /// Generic attribute name "Value", used for storing a single value in an XML node.
        /// </summary>
        public static string Value = "Value";
    }
}
