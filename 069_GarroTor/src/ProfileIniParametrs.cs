using System;
using System.Drawing;

using FenreMex.Misc;
using GarroTor.Properties;
using GarroTor.Logic;

using Rectangle = System.Drawing.Rectangle;

namespace GarroTor
{
    /// <summary>
    /// Saved profiles are restored by serialization, so renaming or retyping fields can stop older
    /// profiles from loading.
    /// </summary>
    [Serializable]
    public class ProfileIniParametrs
    {
        #region поля

        /// <summary>
        /// The initialisers are the values a new profile starts with. None of the setters below
        /// validate their input, so any int is accepted.
        /// </summary>
        private string _scannerName = "";
        /// <summary>
        /// The default protocol is WIA. The property summary names TWAIN as the other value.
        /// </summary>
        private string _scannerProtocol = "WIA";
        private bool _showScannerOptions;
        private int _convertColorTo = 2;

        private bool _activeScanMode;
        private bool _compulsoryScanning;
        private bool _crop = true;
        private int _typeScanPaper;
        private int _scanMode = 1;
        /// <summary>
        /// Default PDF quality of 75.
        /// </summary>
        private int _pdfQuality=75;

        private bool _duplex;
        private bool _tempDuplex;
        private bool _unskew;
        private int _rotateScanPaper;
        private bool _autoDeskew;
        private int _scanerResolution;

        /// <summary>
        /// Zero until set.
        /// </summary>
        private long _maxFileSize;
        private int _controlMaxFileSize;
        /// <summary>
        /// Defaults to 2. The meaning of the code is decided by the consumer.
        /// </summary>
        private int _tiffcompression = 2;

        private int _formatfilemultipagedoc;
        private int _formatfileOnepagedoc;

        private bool _hideSaveToTalbeViaDialog;

        private bool _showProfilesWindow = true;

        private int packetscanregim = 1;//выбор режима пакетн.сканировани  0 -авто 1- полуавто
        private int countpageindocument=1;//скол-во страниц в документе
        /// <summary>
        /// Defaults to 99, so a page counts as empty only when 99 percent of it is white.
        /// </summary>
        private int _emtpyPagePersentWhitePixels=99;

        #region Распознавание

        /// <summary>
        /// Recognition settings with their non-zero defaults.
        /// </summary>
        private int recognizesystem = 2;
        private int recognizedfileformat = 1;
        private int formatfilemultipagedoc;
        private int formatfileOnepagedoc;

        #endregion

        /// <summary>
        /// Integer barcode area. It is kept alongside the float BarCode*F properties, and nothing
        /// in this class keeps the two sets in step.
        /// </summary>
        private int _barcodeX;
        private int _barcodeY;
        private int _barcodeWidth;
        private int _barcodeHeight;
        private int _barcodePageNum;

        /// <summary>
        /// Off unless set.
        /// </summary>
        private bool _barcodeScanAuto;

        #endregion


        #region свойства

        /// <summary>
        /// Имя сканера
        /// </summary>
        public string ScannerName
        {
            set { _scannerName = value; }
            get { return _scannerName; }
        }
        /// <summary>
        /// Протокол работы со сканером (может быть - TWAIN или WIA)
        /// </summary>
        public string ScannerProtocol
        {
            set { _scannerProtocol = value; }
            get { return _scannerProtocol; }

        }
        /// <summary>
        /// Вид сканирования (Flat=1, ADF = 2)
        /// </summary>
        public int TypeScanPaper
        {
            // The summary gives Flat=1 and ADF=2, but the field defaults to 0, which matches
            // neither.
            set { _typeScanPaper = value; }
            get { return _typeScanPaper; }


        }
        /// <summary>
        /// Режим сканирования (ч/б. сер.. цв.)
        /// </summary>
        public int ScanMode
        {
            // Defaults to 1.
            set { _scanMode = value; }
            get { return _scanMode; }

        }

        /// <summary>
        /// Уровень качества пдф
        /// </summary>
        public int PdfQuality
        {
            set { _pdfQuality = value; }
            get { return _pdfQuality; }

        }

        /// <summary>
        /// Отображать ли окно с параметрами сканирования
        /// </summary>
        public bool ShowScannerOptions
        {
            set { _showScannerOptions = value; }
            get { return _showScannerOptions; }
        }

        /// <summary>
        /// двустороннее сканирование? 
        /// </summary>
        public bool Duplex
        {
            set { _duplex = value; }
            get { return _duplex; }
        }

        /// <summary>
        /// Выправление?
        /// </summary>
        public bool Unskew
        {
            set { _unskew = value; }
            get { return _unskew; }
        }

        /// <summary>
        /// преоброзование в какой то цвет
        /// </summary>
        public int ConvertColorTo
        {
            // Defaults to 2.
            set { _convertColorTo = value; }
            get { return _convertColorTo; }
        }

        /// <summary>
        /// Обрезать изображение по краям
        /// </summary>
        public bool Crop {
            // Cropping is on by default.
            set { _crop = value; }
            get { return _crop; }
        }
        /// <summary>
        /// Поворот сканируемого листа
        /// </summary>
        public int RotateScanPaper
        {
            set { _rotateScanPaper = value; }
            get { return _rotateScanPaper; }

        }
        /// <summary>
        /// Автовеение
        /// </summary>
        public bool AutoDeskew
        {
            set { _autoDeskew = value; }
            get { return _autoDeskew; }

        }
        /// <summary>
        /// Временное сохранение Duplex для проверки
        /// </summary>
        public bool TempDuplex
        {
            // Holds a second copy of the duplex flag that is separate from Duplex. Nothing here
            // copies one into the other.
            set { _tempDuplex = value; }
            get { return _tempDuplex; }

        }

        /// <summary>
        /// Активировать панель кнопок при сканировании?
        /// </summary>
        public bool ActiveScanMode
        {
            set { _activeScanMode = value; }
            get { return _activeScanMode; }
        }

        /// <summary>
        /// Включить обязательное сканирование перед сохранением
        /// </summary>
        public bool CompulsoryScanning
        {
            set { _compulsoryScanning = value; }
            get { return _compulsoryScanning; }
        }

        /// <summary>
        /// Разрешение сканера
        /// </summary>
        public int ScanerResolution
        {
            // Zero until set.
            set { _scanerResolution = value; }
            get { return _scanerResolution; }
        }

        /// <summary>
        /// максимальный размер файла с истонника
        /// </summary>
        public long MaxFileSize
        {
            set { _maxFileSize = value; }
            get { return _maxFileSize; }

        }
        /// <summary>
        /// Контроль максимального размера файла
        /// </summary>
        public int ControlMaxFileSize
        {
            // Kept apart from MaxFileSize, which holds the limit value.
            set { _controlMaxFileSize = value; }
            get { return _controlMaxFileSize; }

        }
        /// <summary>
        /// размер компрессии при многостраничном файле
        /// </summary>
        public int Tiffcompression
        {
            set { _tiffcompression = value; }
            get { return _tiffcompression; }

        }
        /// <summary>
        /// формат сохранения многостраничного сканируемого файла
        /// </summary>
        public int FormatFileMultiPageDoc
        {
            set { _formatfilemultipagedoc = value; }
            get { return _formatfilemultipagedoc; }

        }
        /// <summary>
        /// формат сохранения 1страниччного сканируемого файла
        /// </summary>
        public int FormatFileOnePageDoc
        {
            set { _formatfileOnepagedoc = value; }
            get { return _formatfileOnepagedoc; }

        }
        /// <summary>
        /// Скрывать диалог отправки документа в Talbevia 
        /// </summary>
        public bool HideSaveToTalbeViaDialog
        {
            set { _hideSaveToTalbeViaDialog = value; }
            get { return _hideSaveToTalbeViaDialog; }

        }

        /// <summary>
        /// Показать окно SCANMODES?
        /// </summary>
        public bool ShowProfilesWindow
        {
            // Defaults to true, so the profiles window shows unless it is turned off.
            set { _showProfilesWindow = value; }
            get { return _showProfilesWindow; }


        }


        /// <summary>
        /// Float copies of the barcode area. They are auto-properties, so their values are held in
        /// compiler-generated fields that serialization also stores.
        /// </summary>
        public float BarCodeXF { get; set; }
        public float BarCodeYF { get; set; }
        public float BarCodeWidthF { get; set; }
        public float BarCodeHeightF { get; set; }
        public int BarcodeX {
            set { _barcodeX = value; }
            get { return _barcodeX; }
        }
        public int BarcodeY
        {
            set { _barcodeY = value; }
            get { return _barcodeY; }
        }
        public int BarcodeWidth
        {
            set { _barcodeWidth = value; }
            get { return _barcodeWidth; }
        }
        public int BarcodeHeight
        {
            set { _barcodeHeight = value; }
            get { return _barcodeHeight; }
        }

        public int BarcodePageNum
        {
            // Which page to look for the barcode on. The base, 0 or 1, is set by the consumer.
            set { _barcodePageNum = value; }
            get { return _barcodePageNum; }
        }
        public bool BarcodeScanAuto
        {
            set { _barcodeScanAuto = value; }
            get { return _barcodeScanAuto; }
        }
        #endregion
    }

}
