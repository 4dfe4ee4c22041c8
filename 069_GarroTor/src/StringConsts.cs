/*
 * Holds the program's fixed texts as public constants: library license keys, user-facing captions,
 * questions and error messages, help and log file names, and about-box details. Messages use two
 * substitution styles. Most carry a literal token such as FileName, N, ProfileName or PageNum that
 * a caller swaps for a real value, while a few use a {0} placeholder meant for string.Format.
 * Because these are const fields, their values are copied into each assembly that references them,
 * so a change takes effect there only after that assembly is rebuilt.
 */
namespace GarroTor
{
    public static class StringConsts
    {
        // cLicenseNumber - лицензия GdPicture
        public const string cLicenseNumber = "<GDPICTURE_LICENSE_KEY>";
        // cLicenseNumberNET - лицензия GdPictureNet
        public const string cLicenseNumberNetV9 = "<GDPICTURE_NET_V9_LICENSE_KEY>";
        /// <summary>
        /// Keys come in V9 and V10 pairs, one per library generation, so each generation's entry
        /// has to be kept up to date on its own.
        /// </summary>
        public const string cLicenseNumberNetV10 = "<GDPICTURE_NET_V10_LICENSE_KEY>";
        // cLicenseNumberForBarcode - лицензия библиотеки штрих кода
        public const string cLicenseNumberForBarcodeV9 = "<BARCODE_V9_LICENSE_KEY>";
        public const string cLicenseNumberForBarcodeV10 = "<BARCODE_V10_LICENSE_KEY>";

        public const string cLicenseNumberForPdfPlaginV10 = "<PDF_PLUGIN_V10_LICENSE_KEY>";


        
        public const string cFineReaderDeveloperLicense = "<FINEREADER_DEVELOPER_LICENSE>";
        //репозитарий
        public const string cLogRepositoryName = "FenreMexLogRepository";
        //действие для протокола

        public const string cOpenFile = "Открыть файл";
        /// <summary>
        /// These action names carry no substitution tokens and are used as they stand.
        /// </summary>
        public const string cPrintDocument = "Печать документа";
        public const string cSaveAs = "Сохранить как";
        
        //биты в кодировке цвета изображения

        public const string cImageColorSpaceUnknown = "Неизвестно";
        /// <summary>
        /// Only the unknown and grey entries are translated; the others are the standard
        /// colour-model abbreviations and stay as they are.
        /// </summary>
        public const string cImageColorSpaceRGB = "RGB";
        public const string cImageColorSpaceCMYK = "CMYK";
        public const string cImageColorSpaceGRAY = "Оттенки серого";
        public const string cImageColorSpaceYCBCR = "YCBCR";
        public const string cImageColorSpaceYCCK = "YCCK";
        /// <summary>
        /// The unit word alone, with no number; a pixel depth has to be placed next to it by
        /// whoever builds the text.
        /// </summary>
        public const string cBit = "Бит";
        //общие сообщения

        public const string cCantDelLastPage = "Нельзя удалить все страницы из документа";
        public const string cFileNotSaved = "Файл не был сохранен.";

        public const string cSave = "Сохранить?";
        public const string cError = "Ошибка!";
        public const string cAttention = "Внимание!";

        public const string cDelPageCaption = "Удаление станиц";
        /// <summary>
        /// Same text as cNotFoundScanSource; editing one leaves the other unchanged.
        /// </summary>
        public const string cNotFoundTwainScanner = "Источник сканирования не выбран. Для продолжения работы выберите источник сканирования.";
        public const string cSaveChangesInDocument = "Сохранить изменения в документе";
        public const string cTwainCaption = "Сканирование документа";
        public const string cTwainError = "Ошибка сканера";
        /// <summary>
        /// Same text as cDelPageCaption; the two captions change independently.
        /// </summary>
        public const string cDeletePageCaption = "Удаление станиц";
        public const string cDeletePageConfirm = "Удалить выделенные страницы?";
        /// <summary>
        /// The token here is &lt;FileName&gt; with its angle brackets, while cNotSaveDocument uses
        /// the bare word FileName, so a replacement must target the exact token of each message.
        /// </summary>
        public const string cConfirmSaveChangesInDocument = "Документ <FileName> содержит несохраненные изменения. Сохранить?";

        public const string cNotFoundFineReader = "Не найдена программа распознавания - FineReader";
        /// <summary>
        /// A bare file name with no folder; the directory it ends up in comes from the code that
        /// opens it.
        /// </summary>
        public const string cTwainLogFileName = "TwainLog.log";


        public const string cNotAnyTwainDriver = "Twain - драйвер не установлен!";
        public const string cNotFoundHelpFile = "Файл справки не найден.";
        public const string cHelpFenreMexFileName = "FenreMex.chm";
        public const string cHelpFenreMexExtFileName = "FenreMexExt.chm";
        /// <summary>
        /// The leading and trailing spaces are part of the key, so it can be concatenated between
        /// other command-line text without adding separators.
        /// </summary>
        public const string cKeyStandart = " -standart ";
        /// <summary>
        /// N stands for a single page number here, while cDelManyPage uses the same token for
        /// several pages.
        /// </summary>
        public const string cRescanNPage = "Страница N будет заменена отсканированным изображением. Продолжить?";
        public const string cRescanAllPage = "Все страницы документа будут заменены отсканированным изображением. Продолжить?";
        public const string cNotFoundScanSource = "Источник сканирования не выбран. Для продолжения работы выберите источник сканирования.";
        public const string cDelOnePage = "Страница N будет удалена. Продолжить?";
        public const string cDelManyPage = "Страницы N будут удалены. Продолжить?";
        public const string cDelNPage = "Выделенные страницы будут удалены. Продолжить?";
        public const string cDelNEmptyPage = "В документе найдено пустых страниц: N. Удалить?";
        public const string cNoEmptyPages = "В документе не найдено пустых страниц.";
        public const string cNotSaveDocument = "Документ FileName содержит несохраненные изменения. Сохранить?";
        public const string cFileSizeEexceeded = "Размер файла документа FileName превышает максимально допустимый размер. Произведите оптимизацию размера документа";
        /// <summary>
        /// Differs from cFileSizeEexceeded only by the closing full stop.
        /// </summary>
        public const string cWarningLblText = "Размер файла документа FileName превышает максимально допустимый размер. Произведите оптимизацию размера документа.";
        public const string cTryOpenSystemFile = "Файл является системным и недоступен к просмотру.";
        

        //О программе
        public const string cFenreMexCaption = "О программе TalbeVia: Сканирование документов";
        public const string cFenreMexProgramName = "TalbeVia: Сканирование документов";
        public const string cFenreMexExtCaption = "О программе TalbeVia: Пакетное cканирование документов";
        public const string cFenreMexExtProgramName = "TalbeVia: Пакетное сканирование документов";
        /// <summary>
        /// The trailing space lets the version number be appended directly.
        /// </summary>
        public const string cVersion = "Версия ";
        public const string cAttentionMessage = "Внимание! Данная программа защищена законами об авторских правах и международными соглашениями. Незаконное воспроизведение или распространение программы или любой ее части влечет за собой гражданскую и уголовную ответственность.";
        public const string cTel = "тел. +7 (000) 555-0100";
        public const string cFax = "факс +7 (000) 555-0101";
        public const string cEmail = "e-mail: support@docscan.example";
        public const string cSite = "www.docscan.example";
        public const string cCopyright = "© 2005-2010 ЗАО «Пример»";
        public const string cRights = "Все права защищены";


        //Редактор графических документов

        //Не загружен файл
        public const string cNoFiles = "Нет файла";
        public const string cNewDocument = "Новый документ";
        //редактор страниц документа

        public const string cCaptionMoveForm = "Перемещение страницы PageNum из AllPages";

        public const string cConfirmBeforeRecognize = "Документ содержит несохраненные изменения. Для продолжения сохраните документ";
        //Форма сканирование и распознавания документов

        public const string cAbbyDevelopperSN = "<FINEREADER_DEVELOPER_SN>";
        /// <summary>
        /// This is a regular literal, so each doubled backslash is one path separator. The value is
        /// a fixed default folder and does not follow where the engine is really installed.
        /// </summary>
        public const string cAbbyDefaultPath = "C:\\Program Files\\ABBYY FineReader Engine 9.0\\Bin";
        public const string cNoFile = "Файл не найден.";
        public const string cNoConnectedToBase = "Вы не подключены к системе.";
        public const string cNoParametrsToExport = "Вы не задали параметры для экспорта.";
        public const string сExportYet = "Файл уже был экспортирован. Повторный экспорт не возможен.";
        
        public const string сLblTextTemplate = "Пример имени файла";
        /// <summary>
        /// This and cFilesCount both use the token N, so the page count and the file count are each
        /// substituted into their own string.
        /// </summary>
        public const string cPagesScan = "Отсканировано страниц – N";
        public const string cFilesCount = "Создано файлов – N";
        /// <summary>
        /// The text ends with a colon and reads as a lead-in to whatever choices are shown after
        /// it.
        /// </summary>
        public const string cDuplicateFileSave = "В рабочем каталоге документ FileName уже существует. Возможные действия:";
        public const string cDeleteRecognize = "Перезаписываемый документ был распознан. Удалить файл распознанного текста FileName?";
        public const string cUserNameCaptionStatusBar = "Пользователь:";
        public const string cNoConnectionToTalbeVia = "Подключение к системе TalbeVia отсутствует";
        public const string cConnectionCaption = "Подключение";
        public const string cReConnectionCaption = "Перерегистрироваться";
        public const string cConnectionTip = "Подключиться к системе TalbeVia";
        public const string cReConnectionTip = "Перерегистрироваться в системе TalbeVia";
        /// <summary>
        /// In the literal, \\ is one backslash, so the forbidden characters are backslash, slash,
        /// colon, asterisk, question mark, both angle brackets and the vertical bar. cErrorSymbols
        /// lists the same set for a plain file name.
        /// </summary>
        public const string cErrorSymbolsInTemplate = "Шаблон имени файла не должен содержать символов \\ / : * ?  < > |.";
        public const string cConfirmDeletingDocument = "Файлы выбранных документов будут удалены. Продолжить?";
        public const string cConfirmDeletingOperation = " Удалить все записи об удаленных документах без возможности восстановления?";
        /// <summary>
        /// The token is FilePath here, while cErrorCreateFile uses FileName and MessageTest. Each
        /// must be replaced by its exact spelling.
        /// </summary>
        public const string cErrorCreateWorkDirectory = "Ошибка сохранения документа. Невозможно создать рабочий каталог FilePath. Рекомендовано: задайте в настройке «Рабочий каталог» другую папку.";
        public const string cErrorCreateFile = "Ошибка сохранения документа FileName. MessageTest";
        public const string cFineReader40 = "FineReader 4.0";
        public const string cFineReader60 = "FineReader 6.0 Scripting Edition";
        public const string cFineReader70 = "FineReader 7.0 Scripting Edition";
        public const string cFineReader90 = "FineReader Engine 9.0";
        /// <summary>
        /// Holds two tokens, RecognizeSystem and MessageText, and each is replaced separately.
        /// </summary>
        public const string cRecognizeSystemError = "Ошибка запуска системы распознавания RecognizeSystem. MessageText";
        public const string cCaptionMaxFileSizeLimit = "Размер файла документа FileName превышает максимально допустимый размер. Продолжить экспорт?";
        /// <summary>
        /// Error prompts come in Many and One forms: the Many text asks whether to go on with the
        /// next document, and the One text only reports the failure.
        /// </summary>
        public const string cCaptionConfirmDeletingFileMany = "Ошибка удаления документа FileName. Продолжить выполнение операции со следующим документом?";
        public const string cCaptionConfirmDeletingFileOne = "Ошибка удаления документа FileName.";
        public const string cCaptionConfirmRecognitionMany = "Ошибка распознавания документа FileName.Продолжить выполнение операции со следующим документом?";
        public const string cCaptionConfirmRecognitionOne = "Ошибка распознавания документа FileName.";
        public const string cCaptionConfirmExportMany = "Ошибка экспорта документа FileName. Продолжить выполнение операции со следующим документом?";
        public const string cCaptionConfirmExportOne = "Ошибка экспорта документа FileName.";
        public const string cCaptionConfirmReRecognition = "Документ FileName был распознан ранее. Хотите распознать документ вновь?";


        public const string cCancelOperation = "Операция была отменена";
        /// <summary>
        /// Export cancellation reasons, each a complete sentence with no tokens.
        /// </summary>
        public const string cCancelExportNoFiles = "Отмена экспорта. Файлов для экспорта не найдено.";
        public const string cCancelExportDel = "Отмена экспорта. Документ был ранее удален.";
        public const string cDelDocumentFromstorehouse = "Документ был удален из хранилища.";
        public const string cCancelExportExp = "Отмена экспорта. Документ был ранее экспортирован";
        public const string cErrorExportNoScanFile = "Ошибка экспорта. Файл графического образа не найден, экспортирован только файл распознанного текста.";
        public const string cErrorExportNoRecognizeFile = "Ошибка экспорта. Файл распознанного текста не найден, экспортирован только файл отсканированного образа документа.";
        public const string cCancelExportErrorMaxFileSize = "Отмена экспорта. Размер файла документа превышает максимально допустимый размер";
        public const string cNoFoundScanDocument = "Ошибка распознавания документа. Не найден графический образ документа";
        public const string cCantOpenDocBecauseFileDelete = "Невозможно открыть документ FileName. Документ удален";
        public const string cNoDocRoExport = "Не выбрано ни одного документа для экспорта";
        public const string cCantRunFineReader = "Ошибка запуска системы распознавания ";
        public const string cReturnToScanState = "Распознанный файл был удален.";
        /// <summary>
        /// Five filter captions: one for no filtering and one for each document state.
        /// </summary>
        public const string cAllFilterDocumentCbx = "Все";
        public const string cScanFilterDocumentCbx = "Отсканированные";
        public const string cRecognizeFilterDocumentCbx = "Распознанные";
        public const string cDeleteFilterDocumentCbx = "Удаленные";
        public const string cExportFilterDocumentCbx = "Экспортированные";
        public const string cNotFileName = "Не задано имя файла. Для продолжения укажите имя сохраняемого файла";
        public const string cErrorSymbols = "Имя файла не должно содержать символов \\ / : * ?  < > |";
        public const string cNotFileFormat = "Не задан формат файла. Для продолжения укажите формат сохраняемого файла";
        /// <summary>
        /// Ends with a colon and a space so the directory path can be appended directly.
        /// </summary>
        public const string cNoRightsToPath = "Нет прав на запись в директорию: ";
        public const string cFileOccuped = "Невозможно открыть документ FileName. Документ занят другим приложением";
        public const string cCancelExportFileOccuped = "Отмена экспорта. Документ занят другим приложением";
        /// <summary>
        /// The default profile name also appears, in guillemets, inside cNotDefaultProfileName and
        /// cNoDeleteDefaultProfile, so renaming it means editing those texts too.
        /// </summary>
        public const string cDefaultNameProfile = "По умолчанию";
        /// <summary>
        /// The bracketed parts [YMD] and [C] are template fields and the rest is literal text. Any
        /// template must avoid the characters listed in cErrorSymbolsInTemplate.
        /// </summary>
        public const string cDefaultTemplate = "[YMD]_Документ_[C]";
        public const string cNotDefaultProfileName = "Профиль «По умолчанию» изменить нельзя. Выберите другое имя";
        /// <summary>
        /// ProfileName is a token here and in cConfirmProfileDeleting; it is replaced while the
        /// guillemets around it stay.
        /// </summary>
        public const string cProfileExists = "Профиль «ProfileName» уже существует. Изменить?";
        public const string cNoDeleteDefaultProfile = "Профиль «По умолчанию» удалить нельзя";
        public const string cConfirmProfileDeleting = "Профиль «ProfileName» будет удален. Продолжить?";
        public const string cProfileLbl = "Текущий профиль: ";
        public const string cChooseProfile = "Выбор профиля";
        /// <summary>
        /// Holds two tokens. For example, replacing CountFinished with 3 and AllCount with 10 gives
        /// "Обработано документов 3 из 10".
        /// </summary>
        public const string cCountFinishedDoc = "Обработано документов CountFinished из AllCount";
        //сообщения справок о прогрессе
        public const string cCaptionDocOperFormExport = "Экспорт документов в систему TalbeVia";
        public const string cCaptionDocOperFormRecognize = "Распознавание документов";
        public const string cCaptionDocOperFormDelete = "Удаление документов";
        public const string cResDocOperFormExport = "Экспорт документов завершен";
        public const string cResDocOperFormRecognize = "Распознавание документов завершено";
        public const string cResDocOperFormDelete = "Удаление файлов документов завершено";
        public const string cInfoDocOperFormExport = "Выполняется экспорт документов...";
        public const string cInfoDocOperFormRecognize = "Выполняется распознавание документов...";
        public const string cInfoDocOperFormDelete = "Выполняется удаление документов...";
        public const string cOperNameDocOperFormExport = "Экспортировано";
        public const string cOperNameDocOperFormRecognize = "Распознано";
        public const string cOperNameDocOperFormDelete = "Удалено";
        /// <summary>
        /// Names without a suffix are past-tense results, and those ending in 1 are the noun form
        /// of the same operation.
        /// </summary>
        public const string cOperNameDocOperFormExport1 = "Экспорт";
        public const string cOperNameDocOperFormRecognize1 = "Распознавание";
        public const string cOperNameDocOperFormDelete1 = "Удаление";
        public const string cConfirmDelMessageDocOperForm = "Удалить все экспортированные файлы?";
        /// <summary>
        /// Holds three tokens: OperName1 and OperName2 take operation names, and CountDocument
        /// takes the number of documents not yet processed.
        /// </summary>
        public const string cConfirmCancelMessageDocOperForm = "Не OperName1 документов: CountDocument. Вы действительно хотите отменить OperName2?";
        public const string cConfirm = "Подтверждение";
        public const string cCaptionChageProfile = "Выбор профиля";
        public const string cChooseProfilelbl = "Укажите имя профиля";

        public const string cScanerNoFound = "Не найден сканер";
        public const string cScanerNotReady = "Не удалось подключиться к сканеру. Устройство не готово к сканированию.";
        /// <summary>
        /// Filled with string.Format, so {0} becomes the extension text passed in.
        /// </summary>
        public const string cNotSuportFileExtention = "Расширение {0} не поддерживается FenreMex.";

        /// <summary>
        /// Same text as cNoEmptyPages.
        /// </summary>
        public const string cNotFindEmptyPages = "В документе не найдено пустых страниц.";
        /// <summary>
        /// Asks the same question as cDelNEmptyPage but is filled by string.Format instead of
        /// replacing N. For example, a count of 3 gives "В документе найдено пустых страниц: 3.
        /// Удалить?".
        /// </summary>
        public const string cAskDeleteEmtyPages = "В документе найдено пустых страниц: {0}. Удалить?";
        
        public const string cNotFoundBarCode = "Штрих-код не найден.";
    }
}
