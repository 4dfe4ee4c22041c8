/*
 * Drives a WIA scanner through GdPicture's imaging object. The constructor opens the source whose
 * name matches the configured scanner. Unless the scanner's own options dialog is to be shown, it
 * then pushes paper size, colour, resolution, brightness, contrast, duplex and feeder settings to
 * the device. ScanPacket and ScanPages acquire pages into GdPicture images, rotate and deskew each
 * kept page, and merge pages into multipage TIFFs wrapped as image handles that share the same
 * imaging object. Both scan methods first check that the configured scanner is still the open
 * source, and Dispose closes the source before releasing the imaging object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GdPicture10;
using GarroTor.Logic.Interface;
using System.Reflection;
using log4net;

namespace GarroTor.Logic.Net
{
    /// <summary>
    /// Сканнер с WIA драйвером 
    /// </summary>
    internal class NetScannerWia : IScanner
    {
        /// <summary>
        /// Shared settings object; InitScanConfig writes TempDuplex back into it, and ScanPages
        /// reads that value.
        /// </summary>
        private readonly IniParametrs _params;

        /// <summary>
        /// Owns the WIA session and the acquired images; handles returned by the scan methods keep
        /// using it, and it is released only in Dispose or when the constructor fails.
        /// </summary>
        private readonly GdPictureImaging _processor;

        private static readonly ILog log = LogManager.GetLogger("FenreMexLogRepository", MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// None until InitScanConfig runs, then NotFound, NotReady or Ready depending on how far
        /// setup got.
        /// </summary>
        private Interface.ScanerState _state;
        public Interface.ScanerState State { get { return _state; } }

        public NetScannerWia(IniParametrs iniParams)
        {
            log.Info("ctor");
            _state = Interface.ScanerState.None;
            _params = iniParams;
            // ok stays true until every setup step has finished. An exception from creating the
            // object, setting the licence numbers or InitScanConfig therefore disposes whatever
            // imaging object exists and is rethrown to the caller.
            var ok = true;
            try
            {
                _processor = new GdPictureImaging();
                // Licence numbers are set before any WIA call is made on the object.
                _processor.SetLicenseNumber("GDPICTURE_LICENSE_KEY_1");
                _processor.SetLicenseNumber("GDPICTURE_LICENSE_KEY_2");
                InitScanConfig();
                ok = false;
            }
            catch (Exception e)
            {
                log.Error("ctor", e);
                if (ok && _processor != null)
                {
                    _processor.Dispose();
                }
                throw;
            }
        }

        /// <summary>
        /// A missing device or a failed open only sets State and returns, so construction still
        /// succeeds and none of the later settings are applied.
        /// </summary>
        private void InitScanConfig()
        {
            log.Info("Метод InitScanConfig");

            string selectedSourceId = FindSourceIdByName(_params.ScannerName);
            
            if (selectedSourceId == null)
            {
                _state = Interface.ScanerState.NotFound;
                return;
            }

            if (!_processor.WiaOpenSource(selectedSourceId))
            {
                _state = Interface.ScanerState.NotReady;
                return;
            }

            _state = Interface.ScanerState.Ready;

            // TempDuplex is the duplex value ScanPages uses. With options shown, it comes from the
            // device in active scan mode and from the configured Duplex otherwise. With options
            // hidden, it is left as it was.
            if (_params.ActiveScanMode)
            {
                if (_params.ShowScannerOptions)
                {
                    _params.TempDuplex = _processor.WiaIsDuplexEnabled();
                }
            }
            else
            {
                if (_params.ShowScannerOptions)
                {
                    _params.TempDuplex = _params.Duplex;
                }
            }


            // With options hidden, the configured values are pushed to the device here; with
            // options shown, the choices made in the setup dialog that ScanPages opens are used
            // instead.
            if (!_params.ShowScannerOptions)
            {
                _processor.WiaEnableDuplex(_params.Duplex);

                // Размер бумаги (заготовки)
                if (_params.Crop)
                {
                    // TypeScanPaper is an index from 0 to 7; any other value, for example 8,
                    // leaves the device's paper size unchanged.
                    switch (_params.TypeScanPaper)
                    {
                        case 0:
                            _processor.WiaSetPaperSize(WiaPageSize.WiaA4);
                            break;
                        case 1:
                            _processor.WiaSetPaperSize(WiaPageSize.WiaA5);
                            break;
                        case 2:
                            _processor.WiaSetPaperSize(WiaPageSize.WiaA6);
                            break;
                        case 3:
                            _processor.WiaSetPaperSize(WiaPageSize.WiaB5);
                            break;
                        case 4:
                            _processor.WiaSetPaperSize(WiaPageSize.WiaB6);
                            break;
                        case 5:
                            _processor.WiaSetPaperSize(WiaPageSize.WiaUsLetter);
                            break;
                        case 6:
                            _processor.WiaSetPaperSize(WiaPageSize.WiaUsLegal);
                            break;
                        case 7:
                            _processor.WiaSetPaperSize(WiaPageSize.WiaA3);
                            break;
                    }
                }
                else
                {
                    _processor.WiaSetPaperSize(WiaPageSize.WiaAuto);
                }

                // Index from 0 to 2; any other value leaves the image intent as the device had it.
                switch (_params.ConvertColorTo)
                {
                    case 0: //цвета
                        _processor.WiaSetImageIntent(WiaImageIntent.Color);
                        break;
                    case 1: //серый
                        _processor.WiaSetImageIntent(WiaImageIntent.Grayscale);
                        break;
                    case 2: //черно-белый
                        _processor.WiaSetImageIntent(WiaImageIntent.TextImage);
                        break;
                }

                // Разрешение сканировнаия
                switch (_params.ScanerResolution)
                {
                    // ScanerResolution is an index, not a DPI value: 0 gives 300 dpi and 3 gives
                    // 96 dpi, while other values set no resolution.
                    case 0: // 300
                        _processor.WiaSetHorizontalResolution(300);
                        _processor.WiaSetVerticalResolution(300);
                        break;
                    case 1: // 200
                        _processor.WiaSetHorizontalResolution(200);
                        _processor.WiaSetVerticalResolution(200);
                        break;
                    case 2: // 150
                        _processor.WiaSetHorizontalResolution(150);
                        _processor.WiaSetVerticalResolution(150);
                        break;
                    case 3: // 96
                        _processor.WiaSetHorizontalResolution(96);
                        _processor.WiaSetVerticalResolution(96);
                        break;
                }

                // яркость // контраст
                _processor.WiaSetContrast(_params.Contrast);
                _processor.WiaSetBrightness(_params.Brightness);

                // The feeder is selected only when the device reports one, so a device without a
                // feeder keeps its default source.
                if (_processor.WiaHasFeeder())
                {
                    _processor.WiaSelectFeeder(true);
                }
            }

            // Compulsory scanning selects the feeder even when the options dialog is to be shown.
            if (_params.CompulsoryScanning && _processor.WiaHasFeeder())
            {
                _processor.WiaSelectFeeder(true);
            }
        }

        /// <summary>
        /// Rotates and then deskews the given image in place. RotateScanPaper values 1, 2 and 3
        /// mean 90, 270 and 180 degrees; 0 or any other value leaves the orientation unchanged.
        /// </summary>
        private void ApplyImageFilters(int imageId)
        {
            log.Info("Метод ApplyImageFilters");

            // Поворот
            switch (_params.RotateScanPaper)
            {
                case 1: // 90
                    _processor.Rotate(imageId, System.Drawing.RotateFlipType.Rotate90FlipNone);
                    break;
                case 2: // 270
                    _processor.Rotate(imageId, System.Drawing.RotateFlipType.Rotate270FlipNone);
                    break;
                case 3: // 180
                    _processor.Rotate(imageId, System.Drawing.RotateFlipType.Rotate180FlipNone);
                    break;
            }

            // выравнивание изображения

            if (_params.AutoDeskew)
            {
                _processor.AutoDeskew(imageId);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Closes the WIA source before disposing the imaging object, because the close call goes
        /// through that object.
        /// </summary>
        public void Dispose()
        {
            log.Info("Dispose");
            _processor.WiaCloseSource();
            _processor.Dispose();
        }

        #endregion

        #region IScanner Members

        /// <summary>
        /// Scans until the device stops reporting Ok. When stopOnEmpty is set it splits the stream
        /// into several TIFFs at blank separator pages, and it also splits every maxPages pages.
        /// Returns null when the configured scanner is not the open source; an exception stops
        /// scanning, but the TIFFs built so far are still returned.
        /// </summary>
        public List<IImageHandle> ScanPacket(int? maxPages, bool stopOnEmpty)
        {
            log.Info("start");

            string selectedSourceId = FindSourceIdByName(_params.ScannerName);

            // Comparing IDs catches a configured scanner that was not found or that differs from
            // the open source.
            if (selectedSourceId != _processor.WiaGetCurrentSourceID())
            {
                return null;
            }
            List<IImageHandle> packet = new List<IImageHandle>();
            try
            {
                // GdPicture image IDs of the current packet; blank pages stay in the list as 0, so
                // they count towards maxPages and towards the even-count duplex rule.
                var pages = new List<int>();
                // Length of the current run of consecutive blank pages.
                int blanks = 0;

                int imageId;

                do
                {
                    log.Info("сканируем");

                    // 0 means nothing was acquired; the loop condition then uses the last WIA
                    // status to decide whether to try again.
                    imageId = _processor.WiaAcquireToGdPictureImage();

                    log.Info("imageId=" + imageId);

                    if (imageId != 0)
                    {
                        bool endImage = false;

                        // Read after each page, so the split rule follows the device's current
                        // duplex setting.
                        bool isDuplex = _processor.WiaIsDuplexEnabled();

                        if (stopOnEmpty && _processor.IsBlank(imageId, _params.EmtpyPagePersentWhitePixels))
                        {
                            log.Info("stopOnEmpty=true");

                            blanks++;
                            pages.Add(0);
                            log.Info("pages.Add(0)");

                            // In duplex a split needs both sides blank: two or more blanks in a row
                            // ending on an even count. For example pages [5, 7, 0, 0] end a packet,
                            // as do [5, 0, 0, 0], while [5, 0, 0] do not. In simplex one blank is
                            // enough.
                            endImage = isDuplex ? blanks >= 2 && pages.Count % 2 == 0 : blanks == 1;

                            log.Info("endImage=" + endImage);

                            // Blank pages are released at once; only their 0 placeholder remains
                            // in the list.
                            _processor.ReleaseGdPictureImage(imageId);
                            log.Info("_processor.CloseImage");
                        }
                        else
                        {
                            blanks = 0;
                            log.Info("ApplyImageFilters()");
                            ApplyImageFilters(imageId);
                            log.Info("pages.Add(imageId)");
                            pages.Add(imageId);
                        }

                        // This is an int? comparison, so with maxPages null it is never true and
                        // only blanks end a packet. With maxPages 3, pages [4, 0, 6] end a packet,
                        // blank placeholder included.
                        if (pages.Count == maxPages)
                        {
                            endImage = true;
                        }

                        log.Info("endImage=" + endImage);

                        if (endImage)
                        {
                            // CreateTiffFromPages clears the pages list, so the next packet and the
                            // final TIFF start from new pages.
                            blanks = 0;
                            int tiff;
                            // A result of 0 means no TIFF was made, and nothing is added to the
                            // packet.
                            if ((tiff = NetImagingCreator.CreateTiffFromPages(pages, true)) != 0)
                            {
                                log.Info("tiff created");
                                packet.Add(new NetImageHandle(_processor, tiff));
                                log.Info("packet.Add(tiff)");
                            }
                        }
                    }
                } while (_processor.WiaGetLastError() == WiaStatus.Ok);

                int tiffEnd;
                // Pages left after the last split form the final TIFF, so a scan with no blanks
                // and no page limit returns at most one handle.
                if ((tiffEnd = NetImagingCreator.CreateTiffFromPages(pages, true)) != 0)
                {
                    log.Info("tiff created");
                    packet.Add(new NetImageHandle(_processor, tiffEnd));
                    log.Info("packet.Add(tiff)");
                }
            }
            catch (Exception e)
            {
                log.Error("", e);
            }
            log.Info("end. returning.");
            return packet;
        }

        /// <summary>
        /// Scans one batch from the feeder into a single multipage TIFF. Returns null when the
        /// configured scanner is not open, the setup dialog does not return OK, or no page was
        /// acquired.
        /// </summary>
        public IImageHandle ScanPages(int? maxPages)
        {

            string selectedSourceId = FindSourceIdByName(_params.ScannerName);

            if (selectedSourceId != _processor.WiaGetCurrentSourceID())
            {
                return null;
            }

            if (_params.ShowScannerOptions)
            {
                // Any status other than OK closes the source and aborts the scan.
                if (_processor.WiaShowSetupDialogSource() != GdPictureStatus.OK)
                {
                    _processor.WiaCloseSource();
                    return null;
                }
            }

            // принудительное сканирование в автоподатчик
            _processor.WiaSelectFeeder(true);

            // TempDuplex was set in InitScanConfig, either from the device or from the configured
            // value.
            _processor.WiaEnableDuplex(_params.TempDuplex);

            #region сканирование

            var pages = new List<int>();

            // WIA image indexes start at 1, and each pass selects the next one.
            int index = 1;
            do
            {
                bool isFeederLoaded = _processor.WiaIsFeederLoaded();

                bool isFeederSelected = _processor.WiaIsFeederSelected();

                _processor.WiaSelectImageIdx(index++);

                int imageId = _processor.WiaAcquireToGdPictureImage();

                _processor.GetImageFormat(imageId);

                // An empty image or any WIA error ends the scan; pages already acquired are kept.
                if (imageId == 0 || _processor.WiaGetLastError() != WiaStatus.Ok)
                {
                    break;
                }

                // выясняем мультистраничность
                _processor.TiffIsMultiPage(imageId);

                // применяем фильтры
                log.Info("применение фильтров к скану");
                ApplyImageFilters(imageId);

                // добавляем изображение в массив
                log.Info("добавление скана в массив страниц");
                pages.Add(imageId);

                // Выходим из цикла
                if (pages.Count == maxPages)
                {
                    log.Info("достигнуто максимально число страниц сканирования, больше не сканируем");
                    break;
                }

            } while ((pages.Count != maxPages) && (_processor.WiaIsFeederLoaded() && _processor.WiaGetLastError() == WiaStatus.Ok));

            // The source is closed after every scan that gets this far, whether or not pages were
            // acquired.
            _processor.WiaCloseSource();
            #endregion

            // The TIFF is built from all pages in acquisition order and wrapped with the shared
            // imaging object.
            if (pages.Count > 0)
                return new NetImageHandle(_processor, NetImagingCreator.CreateTiffFromPages(pages, true));
            return null;
        }

        /// <summary>
        /// Lets the user pick a WIA scanner and opens it, showing a warning box when no WIA device
        /// is available. Returns true only when a non-empty ID came back and opening that source
        /// succeeded.
        /// </summary>
        public bool SelectSource()
        {
            string sourceSelect = _processor.WiaSelectSource(WiaSourceType.Scanner);
            var status = _processor.WiaGetLastError();
            if (status == WiaStatus.NoDeviceAvailable)
            {
                MessageBox.Show("Отсутствуют сканеры WIA", "Ошибка", MessageBoxButtons.OK,MessageBoxIcon.Warning);
            }
            return !string.IsNullOrEmpty(sourceSelect) && _processor.WiaOpenSource(sourceSelect);
        }

        /// <summary>
        /// Returns the WIA ID of the first source whose name equals name exactly, with a
        /// case-sensitive comparison, searching indexes 1 through the source count. Returns null
        /// when no name matches or there are no sources.
        /// </summary>
        private string FindSourceIdByName(string name)
        {

            int sourceCount = _processor.WiaGetSourceCount();
            for (int sourceIdx = 1; sourceIdx <= sourceCount; sourceIdx++)
            {
                if (_processor.WiaGetSourceName(sourceIdx) == name)
                {
                    return _processor.WiaGetSourceID(sourceIdx);
                }
            }
            return null;
        }

        /// <summary>
        /// 1-based index of the open source among the listed sources, or 0 when its ID is not
        /// listed.
        /// </summary>
        int CurrentSourceIndex
        {
            get
            {
                string sourceID = _processor.WiaGetCurrentSourceID();
                int count = _processor.WiaGetSourceCount();
                for (int idx = 1; idx <= count; idx++)
                {
                    if (_processor.WiaGetSourceID(idx) == sourceID)
                    {
                        return idx;
                    }
                }
                return 0;
            }
        }

        public string SourceName
        {
            get
            {
                int sourceIndex = CurrentSourceIndex;
                // An index of 0 from CurrentSourceIndex gives null rather than a name.
                return sourceIndex <= 0 ? null : _processor.WiaGetSourceName(sourceIndex);
            }
        }
        #endregion


        /// <summary>
        /// True when GdPicture lists at least one WIA source; no source is opened.
        /// </summary>
        public bool CheckTwain()
        {
            int check = _processor.WiaGetSourceCount();
            if (check >= 1)
            {
                return true;
            }
            return false;
        }
    }
}
