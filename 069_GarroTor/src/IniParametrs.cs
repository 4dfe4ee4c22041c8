using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using DevExpress.XtraBars.Docking;
using GarroTor.Logic;
using log4net;

namespace GarroTor
{
    /// <summary>
    /// [Serializable] and [NonSerialized] affect runtime serialization only. The XML files are
    /// shaped by XmlSerializer, which writes every public read/write property and on load sets only
    /// the elements present. Any field missing from an older file keeps the initializer shown
    /// below.
    /// </summary>
    [Serializable]
    public class IniParametrs
    {
        #region Инициализация

        /// <summary>
        /// The logger is resolved once, from the named log4net repository, when the type is first
        /// used, so that repository must be configured before then. Failures in Serializ and
        /// DeSerializ are reported only through this logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("FenreMexLogRepository", MethodBase.GetCurrentMethod().DeclaringType);

        public IniParametrs ()
        {
            // XmlSerializer runs this constructor before it reads any elements. A file without a
            // UserScale element therefore loads "0", not the "1" from the field initializer.
            UserScale = (0.ToString());
        }
        #endregion

        private int _brightness;
        private int _contrast;
        private bool _viewFirstOrLastPageAfterScan = true;


        private long _parametrs;
        private long defJournalID;
        private long defRID;
        private string _comments;

        private bool SaveTIFF = true;

        private bool SavePDF = true;
        private bool SaveGIF = true;
        private bool SaveJPEG = true;
        private bool SaveBMP = true;
        private bool SavePNG = true;

        private int _formatDate;
        private int _formatTime;

        /// <summary>
        /// This initializer runs for every new instance, including the one XmlSerializer creates
        /// during load. The My Documents path is therefore the value whenever the file has no
        /// TempDir element.
        /// </summary>
        private string _tempDir = FileManager.GetPath(FilePath.MyDocuments);
        private int numdoc = 1;


        private int _step = 1;
        private int _number = 3;
        private string _template = "[YMD]_Документ_[C]";

        private int _selectDossierMode = 3;
        private int _lastSelectDossierMode = 3;

        [XmlIgnore]private string _currentPath = "";

        private long exportjournalid;
        private long deloid;

        private string exportjournalname = "";
        private string deloname = "";
        private bool delfileafterexport;
        private bool sheafdelo;

        private string _fileName = String.Empty;

        //для лога TwainScanner
        private bool _EnableTwainScanLog;
        private bool _EnableLog;
        private bool _wasFirstConnect;
        private bool _twainSetErrorMessage;

        /// <summary>
        /// As with TempDir, the FenreMex folder path is the value whenever the file has no
        /// TwainScanLogName element.
        /// </summary>
        private string _twainScanLogName = FileManager.GetPath(FilePath.FenreMex);

        //для отправки в LanUser
        private string _tempUserName = "1";
        private int TempDefRID;
        private string _tempJournalName = "1";
        private int _tempParams;
        private int TempDefJournalID;

        private string _sessionGuid = "";

        private string _hideSettings = "no";

        private bool ConvertToPDFBeforExport;

        private string _password = "";
        private string _login = "";

        private string _reconnectFlag = "false";
        private bool _autoConnectFlag;

        private int _twainScanCompression;
        private int _twainScanImageFileCompression;



        private int locationx;
        private int locationy;
        private bool _topMost;

        [NonSerialized] private IntPtr _windowHandle;

        private int sizewidth = 1000;
        private int sizeheight = 700;



        private bool _previewPageVisible = true;
        private bool _navigatorVisible = true;

        private int _workRegim = 1;
        private string _currentProfileName = "По умолчанию";
        private string _currentScale = "1";

        

        private int packetscanregim = 1;
        private int countpageindocument = 1;

        private int _emtpyPagePersentWhitePixels = 99;

        //опознование штрих кодов
        private int recognizesystem = 2;
        private int recognizedfileformat = 1;

        /// <summary>
        /// These docking defaults apply only when the file lacks the matching elements. Values are
        /// stored by DockingStyle member name.
        /// </summary>
        private DockingStyle _documDockingStyle = DockingStyle.Bottom;
        private DockingStyle _navigatorDockingStyle = DockingStyle.Right;
        private DockingStyle _pagePreviewDockingStyle = DockingStyle.Left;

        private Point _docPanelLocation = new Point(200, 406);
        private Size _docPanelSize = new Size(827, 310);

        private int _typeOfFile = 1;

        private bool _showScenarioWindowAfterStart = true;

        private ProfileIniParametrs _profileOptions = new ProfileIniParametrs();
        #region сериализация_настроек//

        /// <summary>
        /// Created on first access with constructor defaults only; this getter does not read the
        /// saved file. Because it is static, XmlSerializer never writes it.
        /// </summary>
        public static IniParametrs Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new IniParametrs();
                }
                return _instance;
            } 
        }

        /// <summary>
        /// This property is public and read/write, so XmlSerializer writes it as a nested element.
        /// The profile-backed properties below are also public read/write, so they are written
        /// again as top-level elements of this class. On load, whichever element is applied later
        /// overwrites the earlier value in the same object. Setting this to null makes every
        /// delegating getter and setter throw NullReferenceException.
        /// </summary>
        public ProfileIniParametrs ProfileOptions
        {
            get { return _profileOptions; }
            set { _profileOptions = value; }
        }

        #region Штриг коды

        /// <summary>
        /// Штрихкоды процентный размер
        /// </summary>
        public float BarCodeXF
        {
            get { return _profileOptions.BarCodeXF; }
            set { _profileOptions.BarCodeXF = value; }
        }

        /// <summary>
        /// Штрихкоды процентный размер
        /// </summary>
        public float BarCodeYF
        {
            get { return _profileOptions.BarCodeYF; }
            set { _profileOptions.BarCodeYF = value; }
        }
        /// <summary>
        /// Штрихкоды процентный размер
        /// </summary>
        public float BarCodeWidthF
        {
            get { return _profileOptions.BarCodeWidthF; }
            set { _profileOptions.BarCodeWidthF = value; }
        }
        /// <summary>
        /// Штрихкоды процентный размер
        /// </summary>
        public float BarCodeHeightF
        {
            get { return _profileOptions.BarCodeHeightF; }
            set { _profileOptions.BarCodeHeightF = value; }
        }

        /// <summary>
        /// Столбец штрихкода
        /// </summary>
        public int BarcodeX
        {
            get { return _profileOptions.BarcodeX; }
            set { _profileOptions.BarcodeX = value; }
        }

        /// <summary>
        /// Строка штрихкода
        /// </summary>
        public int BarcodeY
        {
            get { return _profileOptions.BarcodeY; }
            set {_profileOptions.BarcodeY = value;}
        }

        /// <summary>
        /// Ширина штрихкода
        /// </summary>
        public int BarcodeWidth
        {
            get { return _profileOptions.BarcodeWidth; }
            set { _profileOptions.BarcodeWidth = value; }
        }

        /// <summary>
        /// Высота штрихкода
        /// </summary>
        public int BarcodeHeight
        {
            get { return _profileOptions.BarcodeHeight; }
            set { _profileOptions.BarcodeHeight = value; }
        }

        /// <summary>
        /// This property is not stored itself; only the four int properties it maps to reach the
        /// file. Example: assigning Rectangle(10, 20, 300, 50) sets BarcodeX 10, BarcodeY 20,
        /// BarcodeWidth 300 and BarcodeHeight 50 in four separate writes to ProfileOptions.
        /// </summary>
        [XmlIgnore]
        public Rectangle BarcodeBounds
        {
            get { return new Rectangle(BarcodeX, BarcodeY, BarcodeWidth, BarcodeHeight); }
            set
            {
                BarcodeX = value.Left;
                BarcodeY = value.Top;
                BarcodeWidth = value.Width;
                BarcodeHeight = value.Height;
            }
        }

        /// <summary>
        /// На каком листе начинается поиск штрихкода
        /// </summary>
        public int BarcodePageNum
        {
            get { return _profileOptions.BarcodePageNum; }
            set { _profileOptions.BarcodePageNum = value; }
        }

        /// <summary>
        /// Автоматический поиск штрихкода
        /// </summary>
        public bool BarcodeScanAuto
        {
            get { return _profileOptions.BarcodeScanAuto; }
            set { _profileOptions.BarcodeScanAuto = value; }
        }

        #endregion

        /// <summary>
        /// Переходить ли на первую или последнюю страницу после сканирования
        /// </summary>
        public bool ViewFirstOrLastPageAfterScan
        {
            get { return _viewFirstOrLastPageAfterScan; }
            set { _viewFirstOrLastPageAfterScan = value; }
        }

        public int Brightness
        {
            get { return _brightness; }
            set { _brightness = value; }
        }

        public int Contrast
        {
            get { return _contrast; }
            set { _contrast = value; }
        }

        public string ScannerName
        {
            get { return _profileOptions.ScannerName; }
            set { _profileOptions.ScannerName = value; }
        }

        public string ScannerProtocol
        {
            get { return _profileOptions.ScannerProtocol; }
            set { _profileOptions.ScannerProtocol = value; }
        }

        public int TypeScanPaper
        {
            get { return _profileOptions.TypeScanPaper; }
            set { _profileOptions.TypeScanPaper = value; }
        }

        /// <summary>
        /// Derived from TypeScanPaper on every read, so it is never persisted on its own.
        /// </summary>
        [XmlIgnore]
        public Size PaperSize
        {
            get
            {
                // Sizes are width by height in millimetres, portrait. Example: Letter is 8.5 x 11
                // in, which is 215.9 x 279.4 mm, rounded to 216 x 279. Any other TypeScanPaper,
                // including negative values, yields Size.Empty (0 x 0), which callers must check
                // before using it as a page size.
                switch (TypeScanPaper)
                {
                    case 0://А4
                        return new Size(210, 297);
                    case 1://А5
                        return new Size(148, 210);
                    case 2://А6
                        return new Size(105, 148);
                    case 3://B5
                        return new Size(176, 250);
                    case 4://B6
                        return new Size(125, 176);
                    case 5:// Letter 
                        return new Size(216, 279);
                    case 6://Legal
                        return new Size(216, 356);
                    case 7://Tabloid
                        return new Size(297, 420);
                    default:
                        return Size.Empty;
                }
            }
        }

        /// <summary>
        /// Режим сканирования
        /// </summary>
        public int ScanMode
        {
            get { return _profileOptions.ScanMode; }
            set {_profileOptions.ScanMode = value;}
        }
        /// <summary>
        /// Качество PDF
        /// </summary>
        public int PdfQuality
        {
            get { return _profileOptions.PdfQuality; }
            set {_profileOptions.PdfQuality = value;}
        }
        /// <summary>
        /// Видимость настроек сканера
        /// </summary>
        public bool ShowScannerOptions
        {
            get { return _profileOptions.ShowScannerOptions; }
            set {_profileOptions.ShowScannerOptions = value;}
        }
        /// <summary>
        /// Сканирование в 2 стороны
        /// </summary>
        public bool Duplex
        {
            get { return _profileOptions.Duplex; }
            set {_profileOptions.Duplex = value;}
        }
        /// <summary>
        /// Выравнивание
        /// </summary>
        public bool Unskew
        {
            get { return _profileOptions.Unskew; }
            set { _profileOptions.Unskew = value; }
        }

        /// <summary>
        /// Автоматическое выпрямление
        /// </summary>
        public bool AutoDeskew
        {
             get { return _profileOptions.AutoDeskew; }
             set { _profileOptions.AutoDeskew = value; }
        }
        /// <summary>
        /// Конвертировать
        /// </summary>
        public int ConvertColorTo
        {
            get { return _profileOptions.ConvertColorTo; }
            set { _profileOptions.ConvertColorTo = value; }
        }

        /// <summary>
        /// Автокадрирование
        /// </summary>
        public bool Crop
        {
            get { return _profileOptions.Crop; }
            set { _profileOptions.Crop = value; }
        }

        /// <summary>
        /// Поворот сканированной страницы
        /// </summary>
        public int RotateScanPaper
        {
            get { return _profileOptions.RotateScanPaper; }
            set { _profileOptions.RotateScanPaper = value; }
        }

        /// <summary>
        /// Формат сохраняемого файла
        /// </summary>

        public bool  SaveTiff
        {
            get { return SaveTIFF; }
            set { SaveTIFF = value; }
        }
        
        public bool SavePdf
        {
            get { return SavePDF; }
            set { SavePDF = value; }
        }

        public bool SaveGif
        {
            get { return SaveGIF; }
            set { SaveGIF = value; }
        }

        public bool SaveJpeg
        {
            get { return SaveJPEG; }
            set { SaveJPEG = value; }
        }

        public bool SaveBmp
        {
            get { return SaveBMP; }
            set { SaveBMP = value; }
        }

        public bool SavePng
        {
            get { return SavePNG; }
            set { SavePNG = value; }
        }


        public int SelectDossierMode
        {
            get { return _selectDossierMode; }
            set { _selectDossierMode = value; }
        }

        public int LastSelectDossierMode
        {
            get { return _lastSelectDossierMode; }
            set { _lastSelectDossierMode = value; }
        }

        /// <summary>
        /// Предупреждения
        /// </summary>
        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        /// <summary>
        /// Временная директория для сохранения отсканированных образов
        /// </summary>
        public string TempDir
        {
            get { return _tempDir; }
            set { _tempDir = value; }
        }

        /// <summary>
        /// Счетчик файлов
        /// </summary>
        public int Numdoc
        {
            // Public and read/write, so the counter is saved with the settings and numbering
            // resumes from the stored value. A fresh instance starts at 1.
            get { return numdoc; }
            set { numdoc = value; }
        }

        public int Step
        {
            get { return _step; }
            set { _step = value; }
        }

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        /// <summary>
        /// Формат даты имени файла
        /// </summary>
        public int FormatDate
        {
            get { return _formatDate; }
            set { _formatDate = value; }
        }

        /// <summary>
        /// Формат временном имени файла
        /// </summary>
        public int FormatTime
        {
            get { return _formatTime; }
            set { _formatTime = value; }
        }

        /// <summary>
        /// Шаблон имени файла
        /// </summary>
        public string Template
        {
            get { return _template; }
            set { _template = value; }
        }

        /// <summary>
        /// Папка для сохранения
        /// </summary>
        [XmlIgnore]
        public string CurrentPath
        {
            get { return _currentPath; }
            set { _currentPath = value; }
        }

        ///<summary>
        /// Имя файла по-умолчанию
        /// </summary>
        public string DefaultFileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Параметры подключения к TalbeVia
        /// </summary>
        public long Parametrs
        {
            get { return _parametrs; }
            set { _parametrs = value; }
        }

        public long DefJournalId
        {
            get { return defJournalID; }
            set { defJournalID = value; }
        }

        public long DefRid
        {
            get { return defRID; }
            set { defRID = value; }
        }

        /// <summary>
        /// Разрешающая способность сканера
        /// </summary>
        public int ScanerResolution
        {
            get { return _profileOptions.ScanerResolution; }
            set {_profileOptions.ScanerResolution = value;}
        }

        /// <summary>
        /// Максимальный размер файла
        /// </summary>
        public long MaxFileSize
        {
            get { return _profileOptions.MaxFileSize; }
            set { _profileOptions.MaxFileSize = value; }
        }

        /// <summary>
        /// Контроль максимального размера файла
        /// </summary>
        public int ControlMaxFileSize
        {
            get { return _profileOptions.ControlMaxFileSize; }
            set { _profileOptions.ControlMaxFileSize = value; }
        }

        /// <summary>
        /// Сжатие файла TIFF
        /// </summary>
        public int Tiffcompression
        {
            get { return _profileOptions.Tiffcompression; }
            set {_profileOptions.Tiffcompression = value;}
        }

        /// <summary>
        /// Режим пакетного сканирования
        /// </summary>
        public int PacketsSanregim
        {
            get { return  packetscanregim; }
            set { packetscanregim = value; }
        }

        /// <summary>
        /// Количество страниц в документе
        /// </summary>
        public int CountPageinDocument
        {
            get { return countpageindocument; }
            set { countpageindocument = value; }
        }

        

        /// <summary>
        /// Формат файла постраничного документа
        /// </summary>
        public int FormatFileMultiPageDoc
        {
            get { return _profileOptions.FormatFileMultiPageDoc; }
            set {_profileOptions.FormatFileMultiPageDoc = value;}
        }

        /// <summary>
        /// Формат файла однопостраничного документа
        /// </summary>
        public int FormatFileOnePageDoc
        {
            get { return _profileOptions.FormatFileOnePageDoc; }
            set { _profileOptions.FormatFileOnePageDoc = value; }
        }

        /// <summary>
        /// Система опознавания
        /// </summary>
        public int RecognizeSystem
        {
            get { return recognizesystem; }
            set { recognizesystem = value; }
        }

        /// <summary>
        /// При опознании формат выходных файлов
        /// </summary>
        public int RecognizedFileFormat
        {
            get { return recognizedfileformat; }
            set { recognizedfileformat = value; }
        }

        /// <summary>
        /// порог на пустую страницу
        /// </summary>
        public int EmtpyPagePersentWhitePixels
        {
            get { return _emtpyPagePersentWhitePixels; }
            set { _emtpyPagePersentWhitePixels = value; }
        }

        /// <summary>
        /// ИД журнала для открытия после сканирования
        /// </summary>
        public long ExportJournalID
        {
            get { return exportjournalid; }
            set { exportjournalid = value; }
        }

        /// <summary>
        /// ИД дела для открытия после сканирования
        /// </summary>
        public long DeloID
        {
            get { return deloid; }
            set { deloid = value; }
        }

        /// <summary>
        /// Имя журнала для открытия после сканирования
        /// </summary>
        public string ExportJournalName
        {
            get { return exportjournalname; }
            set { exportjournalname = value; }
        }

        /// <summary>
        /// Имя дела для открытия после сканирования
        /// </summary>
        public string DeloName
        {
            get { return deloname; }
            set { deloname = value; }
        }

        /// <summary>
        /// Удалять файл при экспорте
        /// </summary>
        public bool DelFileAfterExport
        {
            get { return delfileafterexport; }
            set { delfileafterexport = value; }
        }

        /// <summary>
        /// Создавать папки для сохранения в делопроизводстве
        /// </summary>
        public bool SheafDelo
        {
            get { return sheafdelo; }
            set { sheafdelo = value; }
        }

        /// <summary>
        /// Вести лог TWAIN
        /// </summary>
        public bool EnableTwainScanLog
        {
            get { return _EnableTwainScanLog; }
            set { _EnableTwainScanLog = value; }
        }

        /// <summary>
        /// Вести лог
        /// </summary>
        public bool EnableLog
        {
            get { return _EnableLog; }
            set { _EnableLog = value; }
        }

        /// <summary>
        /// Флаг того, что первое подключение было совершено
        /// </summary>
        public bool WasFirstConnect
        {
            get { return _wasFirstConnect; }
            set { _wasFirstConnect = value; }
        }

        /// <summary>
        /// Отображать ли сообщения об ошибке драйвера TWAIN
        /// </summary>
        public bool TwainSetErrorMessage
        {
            get { return _twainSetErrorMessage; }
            set { _twainSetErrorMessage = value; }
        }

        /// <summary>
        /// Имя log-файла TWAIN
        /// </summary>
        public string TwainScanLogName
        {
            get { return _twainScanLogName; }
            set { _twainScanLogName = value; }
        }

        /// <summary>
        /// Имя пользователя для отправки в LanUser
        /// </summary>
        public string TempUserName
        {
            get { return _tempUserName; }
            set { _tempUserName = value; }
        }

        /// <summary>
        /// Имя журнала для отправки в LanUser
        /// </summary>
        public string TempJournalName
        {
            get { return _tempJournalName; }
            set { _tempJournalName = value; }
        }

        /// <summary>
        /// Параметры подключения,для отправки в LanUser
        /// </summary>
        public int TempDefRid
        {
            // This is an int, unlike DefRid, which is a long. Copying DefRid here needs an
            // explicit conversion.
            get { return TempDefRID; }
            set { TempDefRID = value; }
        }

        /// <summary>
        /// Параметры подключения,для отправки в LanUser
        /// </summary>
        public int TempParams
        {
            get { return _tempParams; }
            set { _tempParams = value; }
        }

        /// <summary>
        /// Журнал для открытия,для отправки в LanUser
        /// </summary>
        public int TempDefJournalId
        {
            // This is an int, unlike DefJournalId, which is a long. Copying DefJournalId here
            // needs an explicit conversion, and values above Int32.MaxValue do not fit.
            get { return TempDefJournalID; }
            set { TempDefJournalID = value; }
        }


        /// <summary>
        /// Текущий сессионный ГУИД TalbeVia
        /// </summary>
        public string SessionGuid
        {
            get { return _sessionGuid; }
            set { _sessionGuid = value; }
        }

        /// <summary>
        /// Текущий масштаб отображения 
        /// </summary>
        public string UserScale
        {
            get { return _currentScale; }
            set { _currentScale = value; }
        }

        /// <summary>
        /// Не отображать окно TalbeVia при отправки в него
        /// </summary>
        public bool HideSaveToTalbeViaDialog
        {
            get { return _profileOptions.HideSaveToTalbeViaDialog; }
            set { _profileOptions.HideSaveToTalbeViaDialog = value; }
        }

        /// <summary>
        /// Спрятать окно Параметры, on или off
        /// Включение признака показа окна Параметры без пароля
        /// </summary>
        public string HideSettings
        {
            get { return _hideSettings; }
            set { _hideSettings = value; }
        }

        /// <summary>
        /// Конвертировать docx в pdf перед отправкой в TalbeVia
        /// </summary>
        public bool ConvertToPdfBeforExport
        {
            get { return ConvertToPDFBeforExport; }
            set { ConvertToPDFBeforExport = value; }
        }

        /// <summary>
        /// Пароль для записи параметров (не для программиста)
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Логин для записи параметров (не для программиста)
        /// </summary>
        public string Login
        {
            get { return _login; }
            set { _login = value; }
        }

        public string ReconnectFlag
        {
            get { return _reconnectFlag; }
            set { _reconnectFlag = value; } 
        }

        /// <summary>
        /// Автоподключения к серверу при обнаружении сигнала реконнект
        /// </summary>
        public bool AutoConnectFlag
        {
            get { return _autoConnectFlag; }
            set { _autoConnectFlag = value; }
        }

        /// <summary>
        /// Тип компрессии изображения для TWAIN
        /// </summary>
        public int TwainScanCompression
        {
            get { return _twainScanCompression; }
            set { _twainScanCompression = value; }
        }

        /// <summary>
        /// Метод компрессии в файле для TWAIN
        /// </summary>
        public int TwainScanImageFileCompression
        {
            get { return _twainScanImageFileCompression; }
            set { _twainScanImageFileCompression = value; }
        }

        /// <summary>
        /// Сканирование на 2 стороны (используется при сканирования в режиме "Пакетный подаватель")
        /// </summary>
        public bool TempDuplex
        {
            get { return _profileOptions.TempDuplex; }
            set { _profileOptions.TempDuplex = value; }
        }

        /// <summary>
        /// Ширина окна
        /// </summary>
        public int Sizewidth
        {
            // Together with Sizeheight, this gives a 1000 x 700 window when the file lacks these
            // elements.
            get { return sizewidth; }
            set { sizewidth = value; }
        }

        /// <summary>
        /// Высота окна
        /// </summary>
        public int Sizeheight
        {
            get { return sizeheight; }
            set { sizeheight = value; }
        }

        /// <summary>
        /// Позиция окна слева
        /// </summary>
        public int Locationx
        {
            get { return locationx; }
            set { locationx = value; }
        }

        /// <summary>
        /// Позиция окна сверху
        /// </summary>
        public int Locationy
        {
            get { return locationy; }
            set { locationy = value; }
        }

        /// <summary>
        /// Основное окно должно быть сверху
        /// </summary>
        public bool TopMost
        {
            get { return _topMost; }
            set { _topMost = value; }
        }

        /// <summary>
        /// Предпросмотр страниц
        /// </summary>
        public bool PreviewPageVisible
        {
            get { return _previewPageVisible; }
            set { _previewPageVisible = value; }
        }

        /// <summary>
        /// Видимость навигатора
        /// </summary>
        public bool NavigatorVisible
        {
            get { return _navigatorVisible; }
            set { _navigatorVisible = value; }
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        public int WorkRegim
        {
            get { return _workRegim; }
            set { _workRegim = value; }
        }

        /// <summary>
        /// Включено ли сканирование документов в актив
        /// </summary>
        public bool ActiveScanMode
        {
            get { return _profileOptions.ActiveScanMode; }
            set { _profileOptions.ActiveScanMode = value; }
        }

        /// <summary>
        /// Проверять ли наличие штрихкода при сканировании, если нет - сообщать пользователю
        /// </summary>
        public bool CompulsoryScanning
        {
            get { return _profileOptions.CompulsoryScanning; }
            set { _profileOptions.CompulsoryScanning = value; }
        }

        /// <summary>
        /// Имя текущего сценария
        /// </summary>
        public string CurrentProfileName
        {
            get { return _currentProfileName; }
            set { _currentProfileName = value; }
        }

        /// <summary>
        /// Показывать окно "Выбор профиля" перед сканированием
        /// </summary>
        public bool ShowProfilesWindow
        {
            get { return _profileOptions.ShowProfilesWindow;}
            set { _profileOptions.ShowProfilesWindow = value; }
        }

        /// <summary>
        /// Местоположение окна документа
        /// </summary>
        public DockingStyle DocumDockingStyle
        {
            get { return _documDockingStyle; }
            set { _documDockingStyle = value; }
        }

        /// <summary>
        /// Местоположение окна навигатора
        /// </summary>
        public DockingStyle NavigatorDockingStyle
        {
            get { return _navigatorDockingStyle; }
            set { _navigatorDockingStyle = value; }
        }

        /// <summary>
        /// Местоположение окна просмотра страницы
        /// </summary>
        public DockingStyle PagePreviewDockingStyle
        {
            get { return _pagePreviewDockingStyle; }
            set { _pagePreviewDockingStyle = value; }
        }

        /// <summary>
        /// Позиция свертнутого окна документов
        /// </summary>
        public Point DocPanelLocation
        {
            // Point is written as X and Y child elements. A file without this element keeps (200,
            // 406).
            get { return _docPanelLocation; }
            set { _docPanelLocation = value; }
        }

        /// <summary>
        /// Размер свертнутого окна документов
        /// </summary>
        public Size DocPanelSize
        {
            // Size is written as Width and Height child elements. A file without this element
            // keeps 827 x 310.
            get { return _docPanelSize; }
            set { _docPanelSize = value; }
        }

        /// <summary>
        /// Тип передаваемого файла text/xml
        /// </summary>
        public int TypeOfFile
        {
            get { return _typeOfFile; }
            set { _typeOfFile = value; }
        }

        /// <summary>
        /// Показывать окно сценариев после запуска
        /// </summary>
        public bool ShowScenarioWindowAfterStart
        {
            get { return _showScenarioWindowAfterStart; }
            set { _showScenarioWindowAfterStart = value; }
        }

        /// <summary>
        /// A window handle is only meaningful in the process that created it, so this attribute
        /// keeps it out of the XML. The [NonSerialized] on the backing field has no effect on
        /// XmlSerializer.
        /// </summary>
        [XmlIgnore]
        public IntPtr WindowHandle {
            get { return _windowHandle; } 
            set { _windowHandle = value; } 
        }

        /// <summary>
        /// Сериализация переменных в файл
        /// </summary>
        public static void Serializ(ProfileIniParametrs imageIniParametrs, string curSerializeFileName)
        {
            // A null or empty name writes the profile to the default settings file, the same file
            // used for IniParametrs.
            Serializ<ProfileIniParametrs>(imageIniParametrs, curSerializeFileName);
        }

        public static void Serializ(IniParametrs imageIniParametrs)
        {
            // This always writes the default settings file, creating its folder if needed.
            Serializ<IniParametrs>(imageIniParametrs, String.Empty);
        }

        private static void Serializ<T> (T imageIniParametrs, string curSerializeFileName)
        {
            try
            {
                // A null object throws here. The catch below logs it and nothing is written.
                var serial = new XmlSerializer(imageIniParametrs.GetType());

                string filename;

                // A null or empty name selects the default settings file and creates its folder
                // first. A caller-supplied path is used as given, so its folder must already
                // exist, or the write fails and is only logged.
                if (String.IsNullOrEmpty(curSerializeFileName))
                {
                    FileManager.EnsurePath(FilePath.FenreMex);
                    filename = FileManager.GetFileName(FilePath.FenreMex, FileName.GarroTorXml);
                }
                else
                {
                    filename = curSerializeFileName;
                }

                // XmlTextWriter creates or truncates the file before writing. An exception during
                // Serialize leaves a partial file, which a later DeSerializ fails to parse and
                // then skips.
                using (XmlWriter serw = new XmlTextWriter(filename, System.Text.Encoding.UTF8))
                {
                    serial.Serialize(serw, imageIniParametrs);
                    serw.Close();
                }
            }
            catch (Exception e)
            {
                // Errors are swallowed after logging, so callers get no signal that the save
                // failed.
                log.Error("", e);
            }
        }

        //Десериализация
        public static void DeSerializ (ref ProfileIniParametrs AImageIniParametrs, string ASerializeFileName)
        {
            // A null or empty name reads the default settings file and expects a
            // ProfileIniParametrs root. If the file is missing, the argument is left unchanged.
            DeSerializ<ProfileIniParametrs>(ref AImageIniParametrs, ASerializeFileName);
        }

        public static void DeSerializ(ref IniParametrs AImageIniParametrs)
        {
            // This always reads the default settings file. If that file is missing or unreadable,
            // the passed object keeps its constructor defaults.
            DeSerializ<IniParametrs>(ref AImageIniParametrs, string.Empty);
        }


        /// <summary>
        /// The ref argument is replaced only when the file exists and parses as T. If the file is
        /// missing, malformed or has a different root element, the caller's object stays as it was
        /// and the error is only logged. A caller that passes null gets null back in those cases.
        /// </summary>
        private static void DeSerializ <T> (ref T AImageIniParametrs, string curSerializeFileName)
        {
            try
            {
                // This reads as the static type T, while Serializ builds its serializer from the
                // runtime type. An instance of a derived type would be written under a root
                // element that this reader rejects.
                var serial = new XmlSerializer(typeof (T));

                string filename;
                if (String.IsNullOrEmpty(curSerializeFileName))
                {
                    string path = FileManager.GetPath(FilePath.FenreMex);
                    FileManager.EnsurePath(FilePath.FenreMex);
                    // This must name the same file that Serializ writes for an empty name, where
                    // the path comes from FileManager.GetFileName with FileName.GarroTorXml.
                    // The two paths are built in different ways, so change them together.
                    filename = Path.Combine(path, "GarroTor.xml");
                }
                else
                {
                    filename = curSerializeFileName;
                }

                if (File.Exists(filename))
                {
                    // DTD processing is prohibited, so a file that carries a DOCTYPE throws on
                    // read and the error is logged. With no resolver, no external entities or
                    // schemas are fetched.
                    using (XmlReader serw = new XmlTextReader(filename) { XmlResolver = null, DtdProcessing = DtdProcessing.Prohibit })
                    {
                        // A root element of another type throws InvalidOperationException here.
                        // The assignment is skipped and the caller keeps its object.
                        AImageIniParametrs = (T) serial.Deserialize(serw);
                        serw.Close();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
        }

        ///<summary> Клонирование сценария сканирования</summary>
        ///<return>Copy</return>
        public IniParametrs StandartClone()
        {
            // Shallow copy: the clone and the original share one ProfileOptions object. Setting a
            // profile-backed property on either one, such as BarcodeX, ScannerName or Duplex,
            // changes both. Plain fields, strings and the window handle are copied by value.
            IniParametrs imageIniParametrsCopy = (IniParametrs) MemberwiseClone();
            return  imageIniParametrsCopy;
        }
    

        #endregion
        /// <summary>
        /// Static, so it is neither serialized nor copied by StandartClone.
        /// </summary>
        private static IniParametrs _instance;

    }
}
