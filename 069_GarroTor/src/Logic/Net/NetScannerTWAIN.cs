/*
 * Drives a TWAIN scanner through a GdPicture imaging object and turns what it acquires into
 * multipage TIFF handles. The constructor looks for the configured scanner among the TWAIN sources
 * and opens it. If that works, it pushes the configured settings to the device through
 * InitScanConfig, unless the scanner's own options dialog is to be shown. ScanPacket and ScanPages
 * then loop over acquisitions while the source still has transfers pending, rotate or correct each
 * page, and merge the page ids into TIFFs. Shared state is the imaging object, the parameter
 * object (InitScanConfig writes TempDuplex into it) and the software-deskew flag that
 * InitScanConfig sets and ApplyAutoCorrection reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GdPicture10;
using log4net;
using GarroTor.Logic.Interface;

namespace GarroTor.Logic.Net
{
    /// <summary>
    /// Implements IScanner over one TWAIN source; the instance owns the imaging object and releases
    /// the source, source manager and imaging object in Dispose.
    /// </summary>
    public class NetScannerTWAIN : IScanner, IDisposable
    {
        #region private fields

        private static readonly ILog log = LogManager.GetLogger("FenreMexLogRepository", MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Imaging object created in the constructor; every TWAIN call and every page or TIFF id in
        /// this class belongs to it.
        /// </summary>
        private readonly GdPictureImaging _processor;
        /// <summary>
        /// Settings object passed in by the caller; InitScanConfig also writes TempDuplex back into
        /// it.
        /// </summary>
        private readonly IniParametrs _params;
        /// <summary>
        /// Set by InitScanConfig when deskew is requested but the device cannot do it itself;
        /// ApplyAutoCorrection then deskews in software instead.
        /// </summary>
        private bool isDeskewRequired;

        #endregion

        /// <summary>
        /// NotFound when the configured name is not among the TWAIN sources, NotReady when opening
        /// it failed, Ready after a successful open and configuration.
        /// </summary>
        public ScanerState State { get; private set; }

        /// <summary>
        /// Construction ends without an exception when the scanner is missing or will not open;
        /// callers must check State, because in those cases no settings have been applied.
        /// </summary>
        public NetScannerTWAIN(IniParametrs iniParams)
        {
            log.Info("ctor");

            // Stays true until the end of the try block, so any exception thrown during setup
            // disposes the imaging object before it is rethrown.
            var processorIsInitialized = true;
            _params = iniParams;
            try
            {
                // графическая компонента
                _processor = NetImagingCreator.Create();

                // Only logged; the device actually opened is the one named in the parameters, not
                // the default source.
                var sourceName = _processor.TwainGetDefaultSourceName(_params.WindowHandle);
                WriteOperResultInLog("TwainGetDefaultSourceName: " + sourceName);

                // проверяем подключенность такого сканера 
                var count = _processor.TwainGetSourceCount(_params.WindowHandle);
                var isEquipmentFound = false;
                // Source indices are 1-based, so the loop runs from 1 to count inclusive; the name
                // must match exactly, character for character.
                for (int i = 1; i <= count; i++)
                {
                    if (_params.ScannerName == _processor.TwainGetSourceName(_params.WindowHandle, i))
                    {
                        isEquipmentFound = true;
                        WriteOperResultInLog("Данное устройство найдено: " + _params.ScannerName);
                    }
                }

                if (!isEquipmentFound)
                {
                    State = ScanerState.NotFound;
                    return;
                }

                if (_processor.TwainOpenSource(_params.WindowHandle, _params.ScannerName))
                {
                    // TwainScanLogName is used as a directory, and the fixed file name
                    // TwainLog.log is combined onto it.
                    if (_params.EnableTwainScanLog)
                        _processor.TwainLogStart(Path.Combine(_params.TwainScanLogName, "TwainLog.log"));

                    // The capability dump makes many TWAIN queries, so it runs only when debug
                    // logging is on.
                    if (log.IsDebugEnabled) CheckAvailableCapabilities();

                    State = ScanerState.Ready;
                    WriteOperResultInLog("Удалось успешно подключиться к данному устройству: " + _params.ScannerName);

                    // Settings are applied only after the source is open, because the capability
                    // setters act on the currently open source.
                    InitScanConfig();
                }
                else
                {
                    State = ScanerState.NotReady;
                    WriteOperResultInLog("Не удалось подключиться к данному устройству: " + _params.ScannerName);
                    return;
                }

                processorIsInitialized = false;
            }
            catch (Exception ex)
            {
                log.Error("ctor", ex);
                if (processorIsInitialized && _processor != null)
                    _processor.Dispose();

                throw;
            }
        }

        public void Dispose()
        {
            log.Info("Dispose");
            _processor.TwainCloseSource();
            _processor.TwainCloseSourceManager(_params.WindowHandle);
            _processor.TwainUnloadSourceManager(_params.WindowHandle);
            if (_params.EnableTwainScanLog)
                _processor.TwainLogStop();
            _processor.Dispose();
        }

        /// <summary>
        /// Decides where the duplex flag comes from and forces the configured device settings when
        /// the options dialog is hidden. It can then require AutoScan and AutoFeed, and finally
        /// chooses whether the TWAIN UI is hidden. Values outside the listed cases of each switch
        /// leave that device setting unchanged.
        /// </summary>
        private void InitScanConfig()
        {
            log.Info("Метод InitScanConfig");

            // устанавливаем дуплекс
            // Если активный режим сканирования, то дуплекс берем с сервера (если с сервера он засылается)
            if (_params.ActiveScanMode)
            {
                // With the options dialog shown in active mode, TempDuplex records the duplex
                // state the device currently reports.
                if (_params.ShowScannerOptions)
                    _params.TempDuplex = _processor.TwainIsDuplexEnabled();
            }
            else
            {
                // With the dialog shown in passive mode, TempDuplex copies the configured Duplex
                // value. When the dialog is hidden, TempDuplex is not touched here.
                if (_params.ShowScannerOptions)
                    _params.TempDuplex = _params.Duplex;
            }

            // Если диалог опций закрыт, то применяем настройки принудительно.
            if (!_params.ShowScannerOptions)
            {
                _processor.TwainSetErrorMessage(_params.TwainSetErrorMessage);
                WriteOperResultInLog("TwainEnableDuplex: ");

                // Устанавливаем формат бумаги      
                if (_params.Crop)
                {
                    // Maps the paper index to a size: 0 A4, 1 A5, 2 A6, 3 JIS B5, 4 ISO B6, 5 US
                    // Letter, 6 US Legal, 7 A3.
                    switch (_params.TypeScanPaper)
                    {
                        case 0:
                            _processor.TwainSetPaperSize(TwainPaperSize.TWSS_A4);
                            break;
                        case 1:
                            _processor.TwainSetPaperSize(TwainPaperSize.TWSS_A5);
                            break;
                        case 2:
                            _processor.TwainSetPaperSize(TwainPaperSize.TWSS_A6);
                            break;
                        case 3:
                            _processor.TwainSetPaperSize(TwainPaperSize.TWSS_JISB5);
                            break;
                        case 4:
                            _processor.TwainSetPaperSize(TwainPaperSize.TWSS_ISOB6);
                            break;
                        case 5:
                            _processor.TwainSetPaperSize(TwainPaperSize.TWSS_USLETTER);
                            break;
                        case 6:
                            _processor.TwainSetPaperSize(TwainPaperSize.TWSS_USLEGAL);
                            break;
                        case 7:
                            _processor.TwainSetPaperSize(TwainPaperSize.TWSS_A3);
                            break;
                    }
                }
                else
                {
                    // Without Crop, no paper size is set, so the device's own default applies.
                    _processor.TwainSetPaperSize(TwainPaperSize.TWSS_NONE);
                }
                WriteOperResultInLog("TwainSetPaperSize: ");

                // Устанавливаем формат, в котором будем сканировать scan in color/gray scale/black&white
                switch (_params.ConvertColorTo)
                {
                    case 0:
                        // Index 0 scans in colour, 1 in grayscale, 2 in black and white.
                        _processor.TwainSetPixelType(TwainPixelType.TWPT_RGB);
                        break;
                    case 1:
                        _processor.TwainSetPixelType(TwainPixelType.TWPT_GRAY);
                        break;
                    case 2:
                        _processor.TwainSetPixelType(TwainPixelType.TWPT_BW);
                        break;
                }
                WriteOperResultInLog("TwainSetCurrentPixelType: ");

                // Устанавливаем резолюцию
                switch (_params.ScanerResolution)
                {
                    case 0:
                        // Resolution index to DPI: 0 gives 300, 1 gives 200, 2 gives 150, 3 gives
                        // 96.
                        _processor.TwainSetResolution(300);
                        break;
                    case 1:
                        _processor.TwainSetResolution(200);
                        break;
                    case 2:
                        _processor.TwainSetResolution(150);
                        break;
                    case 3:
                        _processor.TwainSetResolution(96);
                        break;
                }
                WriteOperResultInLog("TwainSetCurrentResolution: ");

                // Устанавливаем контраст
                _processor.TwainSetContrast(_params.Contrast);
                WriteOperResultInLog("TwainSetCurrentContrast: ");

                // Устанавливаем яркость
                _processor.TwainSetBrightness(_params.Brightness);
                WriteOperResultInLog("TwainSetCurrentBrightness: ");

                // Automatic Deskew (устанавливаем выпрямление)
                if (_processor.TwainIsAutomaticDeskewAvailable())
                {
                    // Если выпрямление доступно
                    if (_processor.TwainIsAutomaticDeskewEnabled())
                    {
                        // The device does the deskew only when it both offers and currently
                        // enables automatic deskew; in every other case the request falls back to
                        // software deskew after acquisition.
                        _processor.TwainSetAutomaticDeskew(_params.AutoDeskew);
                        WriteOperResultInLog("TwainSetAutomaticDeskew: ");
                    }
                    else
                    {
                        isDeskewRequired = _params.AutoDeskew;
                    }
                }
                else
                {
                    isDeskewRequired = _params.AutoDeskew;
                }

                // Устанавливаем автоматическое сканирование
                if (_processor.TwainIsAutoScanAvailable())
                {
                    _processor.TwainSetAutoScan(true);
                    WriteOperResultInLog("TwainSetAutoScan: ");
                }
                // Устанавливаем авто подачу

                if (_processor.TwainIsAutoFeedAvailable())
                {
                    // With a flatbed present, auto feed is turned on only when the current
                    // CAP_FEEDERLOADED value is nonzero, that is when the feeder reports loaded
                    // paper. Without a flatbed it is always turned on.
                    if (_processor.TwainHasFlatBed())
                    {
                        // Get current value
                        var feederType = 0d;
                        _processor.TwainGetCapCurrentNumeric(TwainCapabilities.CAP_FEEDERLOADED, ref feederType);
                        _processor.TwainSetAutoFeed(feederType != 0);
                    }
                    else
                    {
                        _processor.TwainSetAutoFeed(true);
                    }
                    WriteOperResultInLog("TwainSetAutoFeed: ");
                }

                // Duplex is set from the configured value only on this forced-settings path.
                _processor.TwainEnableDuplex(_params.Duplex);
            }

            // принудительное сканирование
            if (_params.CompulsoryScanning)
            {
                // Устанавливаем автоматическое сканирование
                if (_processor.TwainIsAutoScanAvailable())
                {
                    // Compulsory scanning turns on AutoScan and AutoFeed whenever the device
                    // supports them, even when the options dialog is shown, and unlike the path
                    // above it ignores the flatbed and feeder state.
                    _processor.TwainSetAutoScan(true);
                    WriteOperResultInLog("TwainSetAutoScan: ");
                }
                // Устанавливаем авто подачу
                if (_processor.TwainIsAutoFeedAvailable())
                {
                    _processor.TwainSetAutoFeed(true);
                    WriteOperResultInLog("TwainSetAutoFeed: ");
                }
            }

            // Определяем показывать ли:
            // а) всплывающее окно для настройки сканера
            // б) ошибки
            if (_params.ShowScannerOptions)
            {
                // Showing the options dialog and hiding the TWAIN UI are tied together: the UI is
                // visible exactly when ShowScannerOptions is set.
                _processor.TwainSetHideUI(false);
            }
            else
            {
                _processor.TwainSetHideUI(true);
            }
        }

        /// <summary>
        /// Runs the shared post-processing on one acquired page, then deskews it in software if the
        /// device could not. Only ScanPages calls this; ScanPacket applies rotation alone.
        /// </summary>
        private void ApplyAutoCorrection(int imageID)
        {
            ScannerUtils.PostProcessing(_params, new NetScannedImageProcessor(imageID));

            if (isDeskewRequired)
            {
                log.Info("Применяем выравнивание с использованием графической компоненты");
                _processor.AutoDeskew(imageID);
            }
        }


        /// <summary>
        /// Rotates a page in place by the configured setting: 1 turns it 90 degrees, 2 turns it
        /// 270, 3 turns it 180; 0 or any other value leaves it unrotated.
        /// </summary>
        private void ApplyImageFilters(int imageID)
        {
            log.Info("Метод ApplyImageFilters");
            // поворачиваем страницы
            switch (_params.RotateScanPaper)
            {
                case 1:
                    _processor.Rotate(imageID, System.Drawing.RotateFlipType.Rotate90FlipNone);
                    break;
                case 2:
                    _processor.Rotate(imageID, System.Drawing.RotateFlipType.Rotate270FlipNone);
                    break;
                case 3:
                    _processor.Rotate(imageID, System.Drawing.RotateFlipType.Rotate180FlipNone);
                    break;
            }
        }


        /// <summary>
        /// True while the source state is past TWAIN_SOURCE_ENABLED, which in TWAIN terms means
        /// transfers are still pending. Both scan loops use it to decide whether to acquire another
        /// page.
        /// </summary>
        private bool IsTwainReady { get { return (int)_processor.TwainGetState() > (int)TwainStatus.TWAIN_SOURCE_ENABLED; } }


        #region IScanner member

        /// <summary>
        /// Scans until the feeder is exhausted and splits the stream into separate TIFF documents
        /// at blank pages or at maxPages pages each. An exception is logged, and the documents
        /// finished before it are still returned.
        /// </summary>
        public List<IImageHandle> ScanPacket(int? maxPages, bool stopOnEmpty)
        {
            log.Info("start");
            var pack = new List<IImageHandle>();
            try
            {
                // A blank page is stored as a 0 entry instead of an image id, so pages.Count
                // counts every side acquired, blanks included.
                var pages = new List<int>(); // элементы = id страниц в памяти

                // Read once before the loop, so the blank-separator rule stays fixed for the whole
                // packet.
                var duplexMode = _processor.TwainIsDuplexEnabled();
                log.Info("duplexMode=" + duplexMode);

                var countSkip = 0;
                do
                {
                    log.Info("сканируем");
                    int pageId = _processor.TwainAcquireToGdPictureImage(_params.WindowHandle);
                    log.Info("imageId=" + pageId);
                    WriteOperResultInLog("TwainAcquireToGdPictureImage: ");

                    // A page id of 0 means nothing was acquired; the loop just retries while the
                    // source still reports pending transfers.
                    if (pageId != 0)
                    {
                        bool endImage = false;

                        if (stopOnEmpty && _processor.IsBlank(pageId, (float)_params.EmtpyPagePersentWhitePixels))
                        {
                            log.Info("stopOnEmpty=true");
                            countSkip++;
                            pages.Add(0);
                            log.Info("pages.Add(0)");
                            // Simplex: a single blank side ends the document. Duplex: at least two
                            // blanks in a row are needed, with an even count. Example: front,
                            // back, blank, blank gives pages [a, b, 0, 0], countSkip 2 and count
                            // 4, so the document splits there. A lone blank back side, as in [a,
                            // 0], does not split it.
                            endImage = duplexMode ? countSkip >= 2 && pages.Count % 2 == 0 : countSkip == 1;
                            log.Info("endImage=" + endImage);
                            
                            // The blank image is released at once; only its 0 placeholder stays in
                            // pages.
                            _processor.ReleaseGdPictureImage(pageId);
                            log.Info("_processor.ReleaseGdPictureImage");
                        }
                        else
                        {
                            // Any non-blank page resets the run of consecutive blanks.
                            countSkip = 0;
                            pages.Add(pageId);
                            log.Info("pages.Add(imageId)");

                            ApplyImageFilters(pageId);
                            log.Info("ApplyImageFilters()");
                        }

                        // With maxPages null this comparison is false. Pages are cleared after
                        // each split, so maxPages caps each document rather than the whole packet,
                        // and blank placeholders count toward it.
                        if (pages.Count == maxPages)
                            endImage = true;

                        log.Info("endImage=" + endImage);

                        if (endImage)
                        {
                            // The split resets the skip counter, and CreateTiffFromPages clears
                            // pages, so the next document and the final CreateTiffFromPages after
                            // the loop hold only pages gathered after this split.
                            countSkip = 0;
                            int tiff;
                            if ((tiff = NetImagingCreator.CreateTiffFromPages(pages, true)) != 0)
                            {
                                log.Info("tiff created");
                                pack.Add(new NetImageHandle(_processor, tiff));
                                log.Info("packet.Add(tiff)");
                            }
                        }
                    }
                } while (IsTwainReady);

                // сохраняем всё на диск и освобождаем ресурсы
                int tiff2;
                // Writes out whatever pages were gathered after the last split; a 0 result means
                // no TIFF was produced, and nothing is added.
                if ((tiff2 = NetImagingCreator.CreateTiffFromPages(pages, true)) != 0)
                {
                    log.Info("tiff created");
                    pack.Add(new NetImageHandle(_processor, tiff2));
                    log.Info("packet.Add(tiff)");
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
            log.Info("end. returning.");
            return pack;
        }

        /// <summary>
        /// Scans one document into a single TIFF. It returns null if the open source is not the
        /// configured scanner, if no TIFF was produced, or if an exception was logged.
        /// </summary>
        public IImageHandle ScanPages(int? maxPages)
        {
            log.Info("start");
            if (_processor.TwainGetCurrentSourceName(_params.WindowHandle) != _params.ScannerName)
                return null;

            int tiff = 0;
            try
            {
                // output device capabilities
                log.Info("вывод доступных режимов сканера");
                if (log.IsDebugEnabled)
                    CheckAvailableCapabilities();
                log.Info("вывод доступных режимов сканера завершен");

                // When maxPages is given, the device is told the transfer count up front, and the
                // loop below also stops at that many pages.
                if (maxPages != null)
                {
                    log.Info("задано максимальное кол-во страниц. задаем его сканеру");
                    _processor.TwainSetXferCount(maxPages.Value);
                    log.Info("запись операции задания кол-ва страниц сканеру в лог");
                    WriteOperResultInLog("TwainSetXferCount: ");
                }

                var pages = new List<int>(); // элементы = id страниц в памяти
                // начинаем сканирование
                do
                {
                    log.Info("сканирование");
                    int pageId = _processor.TwainAcquireToGdPictureImage(_params.WindowHandle);
                    log.Info("запись в лог операции сканирования");
                    WriteOperResultInLog("TwainAcquireToGdPictureImage: ");
                    if (pageId != 0)
                    {
                        log.Info("скан получен");

                        // Rotation runs before post-processing and software deskew, so those steps
                        // work on the page in its final orientation.
                        ApplyImageFilters(pageId);
                        ApplyAutoCorrection(pageId);
                        log.Info("применение фильтров к скану");

                        pages.Add(pageId);
                        log.Info("добавление скана в массив страниц");

                        if (pages.Count == maxPages)
                        {
                            log.Info("достигнуто максимально число страниц сканирования, больше не сканируем");
                            break;
                        }
                    }
                } while (IsTwainReady);

                // The source is closed after acquisition, before the pages are merged, so later
                // scans on this instance need the source opened again, for example by CheckTwain.
                _processor.TwainCloseSource();
                log.Info("создание tiff из массива сканов");
                tiff = NetImagingCreator.CreateTiffFromPages(pages, true);
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
            if (tiff == 0)
            {
                log.Info("tiff не созданы, возвращаем ноль. end");
                return null;
            }
            log.Info("tiff созданы, создаем ActiveXImageHandle. end");
            // The handle wraps the TIFF id together with the imaging object that owns it.
            return new NetImageHandle(_processor, tiff);
        }
        #endregion

        #region IScanner Members

        /// <summary>
        /// Shows the TWAIN source-selection dialog and returns its result; the configured
        /// ScannerName is not changed.
        /// </summary>
        public bool SelectSource()
        {
            return _processor.TwainSelectSource(_params.WindowHandle);
        }

        public string SourceName
        {
            // Asks the source manager each time for the default source, which can differ from the
            // configured scanner.
            get { return _processor.TwainGetDefaultSourceName(_params.WindowHandle); }
        }

        /// <summary>
        /// Both checks always run, even if the first fails, so the user may see both messages. The
        /// result is false if either check failed.
        /// </summary>
        public bool CheckTwain()
        {
            log.Info("Метод CheckTwain");
            bool scanReady = true;
            // проверка наличия интерфейса Twain 
            if (!_processor.TwainIsAvailable())
            {
                WindowManager.GetMessage(6, "", "");
                scanReady = false;
            }

            // открываем выбранный сканер
            _processor.TwainOpenSource(_params.WindowHandle, _params.ScannerName);
            // A state below TWAIN_SOURCE_OPEN after the open call means the configured source
            // could not be opened.
            if ((int)_processor.TwainGetState() < (int)TwainStatus.TWAIN_SOURCE_OPEN)
            {
                WindowManager.GetMessage(9, "", "");
                scanReady = false;
            }
            return scanReady;
        }

        #endregion

        /// <summary>
        /// Logs the outcome of the last TWAIN call, so it must be called right after that call.
        /// Success logs SUCCESS, a failed result with a successful condition logs the result code
        /// at debug level, and otherwise the condition code is logged as a warning.
        /// </summary>
        private void WriteOperResultInLog(string operName)
        {
            if (_processor.TwainGetLastResultCode() == TwainResultCode.TWRC_SUCCESS)
                log.Debug(operName + "SUCCESS");
            else if (_processor.TwainGetLastConditionCode() == TwainConditionCode.TWCC_SUCCESS)
                log.Debug(operName + _processor.TwainGetLastResultCode());
            else
                log.Warn(operName + _processor.TwainGetLastConditionCode());
        }

        /// <summary>
        /// Writes the open source's capabilities to the debug log. The per-item getters take
        /// 1-based indices, hence i + 1 in each loop; a zero count logs a warning instead of a
        /// list.
        /// </summary>
        private void CheckAvailableCapabilities()
        {
            log.Debug("===AVAILABLE CAPABILITIES OF CURRENT SOURCE:===");

            log.Debug("TwainGetCurrentSourceName: " + _processor.TwainGetCurrentSourceName(_params.WindowHandle));
            log.Debug(_processor.TwainIsAvailable() ? "TwainIsAvailable: TRUE" : "TwainIsAvailable: FALSE");
            log.Debug(_processor.TwainIsAutoFeedAvailable() ? "TwainIsAutoFeedAvailable: TRUE" : "TwainIsAutoFeedAvailable: FALSE");
            log.Debug(_processor.TwainIsAutoScanAvailable() ? "TwainIsAutoScanAvailable: TRUE" : "TwainIsAutoScanAvailable: FALSE");

            var twainColorAvailability = _processor.TwainGetAvailablePixelTypeCount();
            log.Debug("TwainGetAvailablePixelTypeCount: " + twainColorAvailability);
            if (twainColorAvailability != 0)
            {
                for (int i = 0; i < twainColorAvailability; i++)
                    log.Debug("Supported Pixel Type: " + _processor.TwainGetAvailablePixelTypeNo(i + 1));
            }
            else
            {
                log.Warn("WARNING! There are no available pixel types!");
            }

            var twainBitDepthAvailability = _processor.TwainGetAvailableBitDepthCount();
            log.Debug("TwainGetAvailableBitDepthsCount: " + twainBitDepthAvailability);
            if (twainBitDepthAvailability != 0)
            {
                for (int i = 0; i < twainBitDepthAvailability; i++)
                    log.Debug("Supported Bit Depth: " + _processor.TwainGetAvailableBitDepthNo(i + 1));
            }
            else
            {
                log.Warn("WARNING! There are no available bit depths!");
            }

            var twainCompressionAvailability = _processor.TwainGetAvailableCompressionCount();
            log.Debug("TwainGetAvailableCompressionCount: " + twainCompressionAvailability);
            if (twainCompressionAvailability != 0)
            {
                for (int i = 0; i < twainCompressionAvailability; i++)
                    log.Debug("Supported Compression: " + _processor.TwainGetAvailableCompressionNo(i + 1));
            }
            else
            {
                log.Warn("WARNING! There are no available compressions!");
            }

            var twainImageFileFormatAvailability = _processor.TwainGetAvailableImageFileFormatCount();
            log.Debug("TwainGetAvailableImageFileFormatCount: " + twainImageFileFormatAvailability);
            if (twainImageFileFormatAvailability != 0)
            {
                for (int i = 0; i < twainImageFileFormatAvailability; i++)
                    log.Debug("Supported Image File Format: " + _processor.TwainGetAvailableImageFileFormatNo(i + 1));
            }
            else
            {
                log.Warn("WARNING! There are no available image file formats!");
            }

            var twainXResolutionAvailability = _processor.TwainGetAvailableXResolutionCount();
            log.Debug("TwainGetAvailableXResolutionsCount: " + twainXResolutionAvailability);
            if (twainXResolutionAvailability == 0)
                log.Debug("WARNING! There are no available x-resolutions!");

            var twainYResolutionAvailability = _processor.TwainGetAvailableYResolutionCount();
            log.Debug("TwainGetAvailableYResolutionsCount: " + twainYResolutionAvailability);
            if (twainYResolutionAvailability == 0)
                log.Warn("WARNING! There are no available y-resolutions!");

            var twainBarCodeTypeAvailability = _processor.TwainGetAvailableBarCodeTypeCount();
            log.Debug("TwainGetAvailableBarCodeTypeCount: " + twainBarCodeTypeAvailability);
            if (twainBarCodeTypeAvailability != 0)
            {
                for (int i = 0; i < twainBarCodeTypeAvailability; i++)
                    log.Debug("Supported Bar Code Type: " + _processor.TwainGetAvailableBarCodeTypeNo(i + 1));
            }
            else
            {
                log.Warn("WARNING! There are no available bar code types!");
            }

            var twainBrightnessAvailability = _processor.TwainGetAvailableBrightnessCount();
            log.Debug("TwainGetAvailableBrightnessCount: " + twainBrightnessAvailability);
            if (twainBrightnessAvailability == 0)
                log.Warn("WARNING! There are no available brightness!");

            var twainContrastAvailability = _processor.TwainGetAvailableContrastCount();
            log.Debug("TwainGetAvailableContrastCount: " + twainContrastAvailability);
            if (twainContrastAvailability == 0)
                log.Warn("WARNING! There are no available contrasts!");

            log.Debug(_processor.TwainIsAutoBrightnessAvailable() ? "TwainIsAutoBrightnessAvailable: TRUE" : "TwainIsAutoBrightnessAvailable: FALSE");
            log.Debug(_processor.TwainIsAutomaticBorderDetectionAvailable() ? "TwainIsAutomaticBorderDetectionAvailable: TRUE" : "TwainIsAutomaticBorderDetectionAvailable: FALSE");
            log.Debug(_processor.TwainIsAutomaticDeskewAvailable() ? "TwainIsAutomaticDeskewAvailable: TRUE" : "TwainIsAutomaticDeskewAvailable: FALSE");
            log.Debug(_processor.TwainIsAutomaticDiscardBlankPagesAvailable() ? "TwainIsAutomaticDiscardBlankPagesAvailable: TRUE" : "TwainIsAutomaticDiscardBlankPagesAvailable: FALSE");
            log.Debug(_processor.TwainIsAutomaticRotationAvailable() ? "TwainIsAutomaticRotationAvailable: TRUE" : "TwainIsAutomaticRotationAvailable: FALSE");
            log.Debug(_processor.TwainIsAutoSizeAvailable() ? "TwainIsAutoSizeAvailable: TRUE" : "TwainIsAutoSizeAvailable: FALSE");
            log.Debug(_processor.TwainIsBarcodeDetectionAvailable() ? "TwainIsBarcodeDetectionAvailable: TRUE" : "TwainIsBarcodeDetectionAvailable: FALSE");
            log.Debug(_processor.TwainIsFileTransferModeAvailable() ? "TwainIsFileTransferModeAvailable: TRUE" : "TwainIsFileTransferModeAvailable: FALSE");
        }
    }
}
