 namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Класс, описывающий тексты операций над объектами.
    /// </summary>
    public static class OperationConstants
    {
        #region Текст операций
        // Логируемые операции
        /// <summary>"NEWTASK" - Создание поручения. </summary>
        public const string NewTask = "NEWTASK";
        /// <summary>"DELTASK" - Удаление поручения.</summary>
        public const string DeleteTask = "DELTASK";
        /// <summary>"MARKOPERSIGNED" - Отметка об исполнении. </summary>
        public const string MarkOperationSigned = "MARKOPERSIGNED";
        /// <summary>"NEWDOCUMENT" - Создание документа. </summary>
        public const string NewDocument = "NEWDOCUMENT";
        /// <summary>"REREGDOCUMENT" - Перерегистрация документа. </summary>
        public const string ReregisterDocument = "REREGDOCUMENT";
        /// <summary>"VIEWDOCUMENT" - Просмотр документа. </summary>
        public const string ViewDocumentOperation = "VIEWDOCUMENT";
        /// <summary>"DOCFILES" - Просмотр файлов документа. </summary>
        public const string ViewDocumentFiles = "DOCFILES";
        /// <summary>"DOCMESSAGE" - Просмотр указаний документа. </summary>
        public const string ViewDocumentInstructions = "DOCMESSAGE";
        /// <summary>"VIEWEXTOBJDOCS" - просмотр экземпляров документа.</summary>
        public const string ViewDocumentSheafs = "VIEWEXTOBJDOCS";
        /// <summary>"DOCOPERLIST" - Просмотр листов согласования документа.</summary>
        public const string ViewDocumentAgreementLists = "DOCOPERLIST";
        /// <summary>"FILEPROPERTIES" - Просмотр свойств файла.</summary>
        public const string FileProperties = "FILEPROPERTIES";
        /// <summary>"CHECKESIGNRESULT" - проверка ЭЦП файла. </summary>
        public const string CheckDocumentSignature = "CHECKESIGNRESULT";
        /// <summary>"VIEWCOPY" - Просмотр свойств экземпляра. </summary>
        public const string ViewDocumentCopy = "VIEWCOPY";
        /// <summary>"COPY" - Просмотр оригиналов. </summary>
        public const string ViewDocumentCopies = "COPY";
        /// <summary>"NEWCOPY" - Создание экземпляра. </summary>
        public const string CreateDocumentCopy = "NEWCOPY";
        /// <summary>"EDITCOPY" - Редактирование свойств экземпляра. </summary>
        public const string EditDocumentCopy = "EDITCOPY";
        /// <summary>"ERASECOPYREC" - Удаление записи об экземпляре. </summary>
        public const string DeleteDocumentCopy = "ERASECOPYREC";
        /// <summary>"WRITEOFF" - Регистрация факта списания экземпляра. </summary>
        public const string WriteOffDocumentCopy = "WRITEOFF";
        /// <summary>"DELCOPY" - Регистрация факта уничтожения экземпляра.   </summary>
        public const string DestroyDocumentCopy = "DELCOPY";
        /// <summary>"NEWFILE" - Создание файла. </summary>
        public const string NewFile = "NEWFILE";
        /// <summary>"NEWVERSION" - Создание версии файла. </summary>
        public const string NewFileVersion = "NEWVERSION";
        /// <summary>"PUTVERSION" - Замена файла. </summary>
        public const string ReplaceFileVersion = "PUTVERSION";
        /// <summary>"GETVERSION" - Получение файла. </summary>
        public const string GetFileVersion = "GETVERSION";
        /// <summary>Получение файла для редактирования.</summary>
        public const int GetFileVersionForEdit = 483;
        /// <summary>Отмена редактирования версии файла.</summary>
        public const int UndoCheckoutFileVersion = 68;
        /// <summary>"OPENMESSAGE" - Открытие указания.</summary>
        public const string OpenMessage = "OPENMESSAGE";
        /// <summary>"NEWMESSAGE" - Создание указания.</summary>
        public const string CreateMessage = "NEWMESSAGE";
        /// <summary>"MAKEREPORT" - Отчет об исполнении указания.</summary>
        public const string MakeReport = "MAKEREPORT";
        /// <summary>"TOVISE" - Согласование указания.</summary>
        public const string ToVise = "TOVISE";
        /// <summary>"TAKEMESSAGE" - Принятие к исполнению.</summary>
        public const string TakeMessage = "TAKEMESSAGE";
        /// <summary> Отправка проекта по почте </summary>
        public const string SendProjectMail = "SendProjectMail";
        /// <summary>"REPORTMESSAGE" - Списание указания.</summary>
        public const string AcceptReport = "REPORTMESSAGE";
        // Не логируемые операции
        /// <summary>Создание новой папки документов.</summary>
        public const int NewDocFolder = 1412;
        /// <summary>Задание прав на папку документов.</summary>
        public const int DocFolderSetRights = 1416;
        /// <summary>Назначить право владельца</summary>
        public const int GrantOwnerRightToObject = 1888;
        /// <summary>Отозвать право владельца</summary>
        public const int RevokeOwnerRightFromObject = 1889;
        #endregion // Текст операций
        
        #region Текст состояния операций
        
        /// <summary>Операция выполняется.</summary>
        public const int Executing = 1;
        /// <summary>Операция успешно завершена.</summary>
        public const int Completed = 2;
        /// <summary>Отказ в доступе.</summary>
        public const int Refused = 3;
        /// <summary>Операция не выполнена.</summary>
        public const int Failed = 4;
        /// <summary>Операция отменена.</summary>
        public const int Canceled = 5;
        #endregion // Текст состояния операций
        #region Операции с ЭЦП
        /// <summary>
        /// Подпись только файлов
        /// </summary>
        public const int SignVersionOnlyOperation = 0x10001;
        /// <summary>
        /// Подпись файлов одновременно с находящимся в них объектом
        /// </summary>
        public const int SignVersionWithObject = 0x10003;
        #endregion
    }
}
