namespace GarroTor.Logic.Net
{
    #region Библиотеки

    using System;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Reflection;
    using System.IO;

    using GarroTor.Logic.Interface;
    using GarroTor.Properties;

    using GdPicture10;
    using log4net;
    #endregion

    /// <summary>
    /// Класс реализации операции с изображением, базовый (только чтение)
    /// </summary>
    public abstract class NetImageProcessorBase : IImageProcessing, INavigator
    {
        #region Поля

        /// <summary>
        /// Объект реализации операций
        /// </summary>
        private GdPictureImaging _processor;

        /// <summary>
        /// Указатель на GdPictureImage
        /// </summary>
        protected int _gdImage;

        /// <summary>
        /// Логгер
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("FenreMexLogRepository", MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Свойства

        /// <summary>
        /// Вернуть интерфейс для обработки
        /// </summary>
        protected GdPictureImaging Processor
        {
            get
            {
                // The imaging object is created lazily on first use and kept until Dispose;
                // members that read _processor directly instead of Processor assume something has
                // already touched Processor.
                return _processor ?? (_processor = NetImagingCreator.Create());
            }
        }

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        public NetImageProcessorBase()
        {
            log.Info("ctor");
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="imageId">идентификатор для создания обработчика</param>
        public NetImageProcessorBase(int imageId)
        {
            log.Info("ctor( int )");
            // Goes through the GdImage setter, so a non-positive id leaves the processor without
            // an image.
            GdImage = imageId;
        }

        #endregion

        #region Методы
        /// <summary>
        /// Яркость и контрастность.
        /// </summary>
        /// <param name="brightness"> The brightness. </param>
        /// <param name="contrast"> The contrast. </param>
        /// <returns> The System.Boolean. </returns>
        public virtual bool Brightness(int brightness, int contrast)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Поворот по часовой стрелке на заданный угол.
        /// </summary>
        /// <param name="angle"> The angle. </param>
        /// <param name="flipHor"> The flip hor. </param>
        /// <param name="flipVer"> The flip ver. </param>
        /// <returns> The System.Boolean. </returns>
        public virtual bool Rotate(int angle, bool flipHor, bool flipVer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Создает копию изображения размером size
        /// </summary>
        /// <param name="size">размер копии</param>
        public virtual IImageHandle GetThumbnail(Size size)
        {
            // The returned handle shares this processor's imaging object; the thumbnail is taken
            // from whichever page is currently selected.
            return new NetImageHandle(Processor, Processor.CreateThumbnail(GdImage, size.Width, size.Height));
        }

        /// <summary>
        /// Вернуть копию заданной страницы нужного размера
        /// </summary>
        /// <param name="page">страница</param>
        /// <param name="size">размер копии</param>
        public virtual IImageHandle GetThumbnail(int page, Size size)
        {
            // A failed page selection yields null rather than a thumbnail of some other page.
            if (!SetCurrentPage(page))
            {
                return null;
            }

            return GetThumbnail(size);
        }

        /// <summary>
        /// создает копию страницы с выбранным индексом
        /// </summary>
        /// <param name="page">индекс выбранной страницы</param>        
        public virtual IImageHandle ClonePage(int page)
        {
            // Null when the page cannot be selected, so callers must check before using the
            // handle.
            if (!SetCurrentPage(page))
            {
                return null;
            }

            return new NetImageHandle(Processor, Processor.CreateClonedGdPictureImage(GdImage));
        }

        /// <summary>
        /// создает копию текущей страницы
        /// </summary>
        /// <returns>IImageHandle</returns>      
        public virtual IImageHandle CloneCurrentPage()
        {
            return new NetImageHandle(Processor, Processor.CreateClonedGdPictureImage(GdImage));
        }

        /// <summary>
        /// отсоединяет фрагмент и возвращает отсоединенный фрагмент и убирает ссылку из фрагмента внутри контейнера 
        /// (ответственность за очищение памяти переходит к вызывающей стороне)
        /// </summary>
        /// <returns>отсоединенный фрагмент</returns> 
        public virtual IImageHandle Detach()
        {
            // Ownership of the image moves to the returned handle; zeroing the field directly
            // bypasses the GdImage setter so the image is not released here.
            var ret = new NetImageHandle(Processor, _gdImage);
            _gdImage = 0;

            return ret;
        }

        /// <summary>
        /// создает копию всех страниц
        /// </summary>
        /// <returns>копия контейнера</returns>
        public virtual object Clone()
        {
            NetImageProcessor clone = null;

            // Pages are 1-based. The first cloned page seeds a new multipage container and later
            // pages are appended, so an empty source returns null.
            for (int page = 1; page <= PageCount; page++)
            {
                if (SetCurrentPage(page))
                {
                    // The temporary clone is disposed after it has been copied into the new
                    // container.
                    using (var h = new NetImageHandle(Processor, Processor.CreateClonedGdPictureImage(GdImage)))
                    {
                        if (clone == null)
                        {
                            clone = new NetImageProcessor(Processor.TiffCreateMultiPageFromGdPictureImage(h.Handle));
                        }
                        else
                        {
                            clone.AddPage(h);
                        }
                    }
                }
            }

            return clone;
        }

        /// <summary>
        /// Идентификаторы загруженного изображения
        /// </summary>
        public int GdImage
        {
            get
            {
                return _gdImage;
            }
            set
            {
                // Replacing the id closes and releases the previous image first; assigning the
                // same id again is a no-op so the live image is not freed.
                if (HasImage && _gdImage != value)
                {
                    Processor.TiffCloseMultiPageFile(_gdImage);
                    Processor.ReleaseGdPictureImage(_gdImage);
                    _gdImage = 0;
                }

                // Zero or negative leaves the field at 0, which is how assigning 0 clears the
                // image.
                if (value > 0)
                {
                    _gdImage = value;
                }
            }
        }

        /// <summary>
        /// логическое значение того, выбрано ли изображение для обработки
        /// </summary>
        public virtual bool HasImage
        {
            get { return GdImage > 0; }
        }

        /// <summary>
        /// редактируемый контейнер
        /// </summary>
        /// <returns>признак возможности редактирования контейнера</returns>
        public virtual bool IsEditable
        {
            get
            {
                return Processor.TiffIsEditableMultiPage(GdImage);
            }
        }

        /// <summary>
        /// информация об изображении
        /// </summary>
        /// <returns>информация об изображении</returns>
        public ImageInfo Info
        {
            get
            {
                // Reads _processor directly, so this throws if Processor has never been accessed.
                // The color-space name is stored without its "ImageColorSpace" prefix.
                return new ImageInfo
                {
                    Dimention = this.Size,
                    Resolution = this.Resolution,
                    ColorSpace = _processor.GetImageColorSpace(GdImage).ToString().Replace("ImageColorSpace", string.Empty),
                    PixelDepth = _processor.GetBitDepth(GdImage),
                    PageCount = PageCount
                };
            }
        }

        /// <summary>
        /// контейнер является многостраничным
        /// </summary>
        /// <returns>признак того, что контейнер является многостраничным</returns>
        public virtual bool IsMultiPage
        {
            get
            {
                if (!HasImage)
                {
                    return false;
                }

                return Processor.TiffIsMultiPage(GdImage);
            }
        }

        /// <summary>
        /// контейнер является чернобелым
        /// </summary>        
        public virtual bool IsBlackAndWhiteImage
        {
            // Reflects only the currently selected page.
            get { return Processor.GetBitDepth(_gdImage) == 1; }
        }

        /// <summary>
        /// одинаковая цветовая модель по всем страницам
        /// </summary>        
        public virtual bool HasSameColorModel
        {
            get
            {
                // The loop changes the selected page, so the original page is saved here and
                // restored afterwards.
                int old = CurrentPage;
                int first = _processor.GetBitDepth(_gdImage);
                int total = PageCount;

                bool result = true;

                // Stops at the first page whose bit depth differs from the page that was current
                // on entry.
                for (int c = 1; c <= total; c++)
                {
                    CurrentPage = c;
                    if (_processor.GetBitDepth(_gdImage) != first)
                    {
                        result = false;
                        break;
                    }
                }

                CurrentPage = old;
                return result;
            }
        }

        /// <summary>
        /// размер изображения
        /// </summary>
        public virtual Size Size
        {
            get { return new Size(Processor.GetWidth(_gdImage), Processor.GetHeight(_gdImage)); }
        }

        /// <summary>
        /// разрешающая способность
        /// </summary>
        public SizeF Resolution
        {
            get
            {
                return new SizeF(Processor.GetHorizontalResolution(GdImage),
                                    Processor.GetVerticalResolution(GdImage));
            }
            set
            {
                Processor.SetHorizontalResolution(GdImage, value.Width);
                Processor.SetVerticalResolution(GdImage, value.Height);
            }
        }

        /// <summary>
        /// Выбранная страница
        /// </summary>
        /// <returns>номер выбранной страницы</returns>
        public virtual int CurrentPage
        {
            get
            {
                // Returns 0 with no image and 1 for a single-page image, matching PageCount.
                if (HasImage)
                {
                    if (IsMultiPage)
                    {
                        return Processor.TiffGetCurrentPage(GdImage);
                    }

                    return 1;
                }

                return 0;
            }
            set
            {
                SetCurrentPage(value);
            }
        }

        /// <summary>
        /// общее число страниц
        /// </summary>
        /// <returns>количество страниц</returns>
        public virtual int PageCount
        {
            // Same rule as CurrentPage: 0 with no image, 1 for a single page, otherwise the TIFF
            // page count.
            get { if (HasImage) { if (this.IsMultiPage) { return Processor.TiffGetPageCount(GdImage); } else return 1; } else return 0; }
        }

        /// <summary>
        /// Проверка, является ли страница пустой.
        /// </summary>
        /// <param name="page">номер страницы</param>
        /// <returns> true, если страница пустая</returns>
        public virtual bool IsPageBlank(int page)
        {
            return false;
        }

        /// <summary>
        /// Вернуть массив номеров пустых страниц.
        /// </summary>
        /// <returns> массив номеров пустых страниц</returns>
        public virtual int[] BlankPages
        {
            get
            {
                return new int[0];
            }
        }

        /// <summary>
        /// Делает заданную страницу активной
        /// </summary>
        /// <param name="page">страница</param>
        public virtual bool SetCurrentPage(int page)
        {
            // Skips the library call when the page is already selected; with no image this is
            // always false.
            return HasImage &&
                (CurrentPage == page ||
                 Processor.TiffSelectPage(GdImage, page) == GdPictureStatus.OK);
        }

        /// <summary>
        /// Очищает текущую страницу от черных точек
        /// </summary>
        public virtual bool ClearPage()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// выравнивание перекошенного изображения
        /// </summary>
        public virtual bool UnSkrew()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// добавление изображения в конец документа. при этом раскладка страницы и разрешающая способность должны быть одинаковыми
        /// </summary> 
        /// <param name="image"> изображение</param>
        public virtual bool AddPage(IImageHandle image)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// вставка изображения на заданное место в документ. при этом раскладка страницы и разрешающая способность должны быть одинаковыми
        /// </summary>
        /// <param name="page"> страница</param>
        /// <param name="image"> изображение</param>
        public virtual bool InsertPage(int page, IImageHandle image)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// вставка изображения на заданное место в документ. при этом раскладка страницы и разрешающая способность должны быть одинаковыми
        /// </summary> 
        /// <param name="page"> страница</param>
        /// <param name="image"> изображение</param>
        public virtual bool InsertPage(int page, Bitmap image)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Вставляет страницы из файлов, начиная со страницы page
        /// </summary>
        /// <param name="page">страница, перед которой будет вставляться содержимое файлов</param>
        /// <param name="fileNames">список имен файлов</param>
        /// <returns>результат операции</returns>
        public virtual bool InsertFromFiles(int page, params string[] fileNames)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// удаление страницы
        /// </summary>
        /// <param name="page">страница</param>
        public virtual bool DeletePage(int page)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// смена двух страниц местами
        /// </summary>
        /// <param name="fromPage">первая страница</param>
        /// <param name="toPage">вторая страница</param>
        public virtual bool SwapPage(int fromPage, int toPage)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Перемещает страницу на указанную позицию
        /// </summary>
        /// <param name="page">какую</param>
        /// <param name="destination">куда</param>
        /// <returns>true если все ок</returns>
        public virtual bool MovePage(int page, int destination)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// уменьшить размер изображения с заданной цветовой модели и разрешающей способностью
        /// </summary>
        /// <param name="colorModel">цвета</param>
        /// <param name="resolution">целевое разрешение</param>
        public virtual bool OptimizeSize(int colorModel, SizeF resolution)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Создать картинку по заданному имени файла
        /// </summary>
        /// <param name="fileName">имя файла</param>
        /// <returns>картинка</returns>
        public virtual IImageHandle CreateImageFromFile(string fileName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Создать новую картинку
        /// </summary>
        public virtual void NewImage(Size size)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// загрузить картинку по заданному имени файла
        /// </summary>
        /// <param name="fileName">имя файла</param>
        public virtual bool LoadImageFromFile(string fileName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// загрузить картинку по заданному битмапу
        /// </summary>
        /// <param name="bitmap">битмап</param>
        /// <returns>результат операции - успех или нет</returns>
        public virtual bool LoadImageFromBitmap(Bitmap bitmap)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Создание картинки по заданному указателю на HBitmap
        /// </summary>
        /// <param name="handle">указатель на HBitmap</param>
        /// <returns>результат операции - успех или нет</returns>
        public virtual bool LoadImageFromHBitmap(IntPtr handle)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Метод переопределения компрессии
        /// </summary>
        /// <param name="compressionType">компрессия</param>
        /// <returns>результат</returns>
        public TiffCompression GetTiffCompression(int compressionType)
        {
            log.Info("GetTiffCompression");
            // Maps the stored numeric compression setting to a TIFF codec; any unknown value falls
            // back to no compression.
            switch (compressionType)
            {
                case 0:
                    //Нет компрессии
                    return TiffCompression.TiffCompressionNONE;
                case 1:
                    //CCITT Fax 3 B/W
                    return TiffCompression.TiffCompressionCCITT3;
                case 2:
                    //CCITT Fax 4 B/W
                    return TiffCompression.TiffCompressionCCITT4;
                case 3:
                    //JPEG
                    return TiffCompression.TiffCompressionJPEG;
                case 4:
                    return TiffCompression.TiffCompressionRLE;
                case 5:
                    return TiffCompression.TiffCompressionPACKBITS;
                case 6:
                    return TiffCompression.TiffCompressionLZW;
                default:
                    return TiffCompression.TiffCompressionNONE;
            }
        }
        /// <summary>
        /// сохранить изображение в заданный файл
        /// </summary>
        /// <param name="fileName"> имя файла</param>
        /// <param name="tiffCompressionType"> тип сжатия</param>
        /// <param name="pdfQuality"> Качество jpeg для pdf</param>
        /// <returns> результат операции - успех или нет</returns>
        public virtual bool Save(string fileName, int tiffCompressionType, int pdfQuality)
        {
            // A read-only target would make the save fail, so the attribute is reset first.
            if (File.Exists(fileName) && (File.GetAttributes(fileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                File.SetAttributes(fileName, FileAttributes.Normal);
            }

            var fileType = FileManager.GetFileTypeByName(fileName);

            if (fileType != null)
            {
                switch (fileType)
                {
                    case FileType.Tiff:
                    case FileType.Tif:
                        // Any other file type, or an unrecognised name, returns false.
                        return SaveFileAsTiff(fileName, GetTiffCompression(tiffCompressionType), GdImage);

                    case FileType.Png:
                        return Processor.SaveAsPNG(_gdImage, fileName) == GdPictureStatus.OK;

                    case FileType.Jpg:
                        // JPEG output is always written at quality 75.
                        return Processor.SaveAsJPEG(_gdImage, fileName, 75) == GdPictureStatus.OK;

                    case FileType.Gif:
                        return Processor.SaveAsGIF(_gdImage, fileName) == GdPictureStatus.OK;

                    case FileType.Bmp:
                        return Processor.SaveAsBMP(_gdImage, fileName) == GdPictureStatus.OK;

                    case FileType.Pdf:
                        return SaveFileAsPdf(fileName, pdfQuality);
                }
            }

            return false;
        }

        /// <summary>
        /// Сохраняет в файл TIFF
        /// </summary>
        /// <param name="fileName">имя файла</param>
        /// <param name="compression">компрессия</param>
        /// <param name="gdImage"> картинка gd</param>
        /// <returns>результат операции</returns>
        protected virtual bool SaveFileAsTiff(string fileName, TiffCompression compression, int gdImage)
        {
            // Multipage containers need the multipage save call; a plain image uses the
            // single-image save.
            if (Processor.TiffIsMultiPage(gdImage))
            {
                var res = Processor.TiffSaveMultiPageToFile(gdImage, fileName, compression);
                return res == GdPictureStatus.OK;
            }

            return Processor.SaveAsTIFF(gdImage, fileName, compression) == GdPictureStatus.OK;
        }

        /// <summary>
        /// Сохраняет в файл PDF
        /// </summary>
        /// <param name="fileName">имя файла</param>
        /// <param name="pdfQuality">качество JPEG</param>
        /// <returns>результат операции</returns>
        protected virtual bool SaveFileAsPdf(string fileName, int pdfQuality)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// закрытие ImageProcessing
        /// </summary>
        public void Close()
        {
            // A non-OK release is only logged; the field is still cleared below without a
            // second release.
            var s = Processor.ReleaseGdPictureImage(GdImage);
            if (s != GdPictureStatus.OK)
            {
                log.WarnFormat("Очистка документа завершилась со статусом {0}", s);
            }

            _gdImage = 0;
        }

        /// <summary>
        /// загрузить картинку по заданному битмапу
        /// </summary>
        /// <returns> битмап</returns>
        public virtual Bitmap GetBitmap()
        {
            var handle = Processor.GetHBitmapFromGdPictureImage(_gdImage);
            // The HBITMAP is released after it has been copied into a managed Bitmap; on a failed
            // status null is returned.
            if (Processor.GetStat() == GdPictureStatus.OK)
            {
                var res = Image.FromHbitmap(handle);
                Processor.ReleaseHBitmap(handle);
                return res;
            }

            return null;
        }

        /// <summary>
        /// Получить указатель на HBitmap
        /// </summary>
        /// <returns>указатель на HBitmap</returns>
        public virtual IntPtr GetHBitmap()
        {
            // The caller owns the returned HBITMAP and must release it.
            return Processor.GetHBitmapFromGdPictureImage(_gdImage);
        }


        /// <summary>
        /// Проверка - соответствует ли формат изображения стандартному для исходящих документов (правка 29497)
        /// </summary>
        public bool IsDeclaredFormate(string value)
        {
            var result = false;
            result = true;
            return result;
        }


        

        /// <summary>
        /// Обработать текущую страницу на предмет наличия штрихкода
        /// </summary>        
        public virtual BarcodeInfo[] ScanBarCodes(Rectangle? region)
        {
            List<BarcodeInfo> resultLocal = new List<BarcodeInfo>();
            if (region != null)
            {
                // The region of interest limits the scan; without a region any earlier ROI is
                // cleared so the whole page is scanned.
                Processor.SetROI(region.Value.Left, region.Value.Top, region.Value.Width, region.Value.Height);
            }
            else
            {
                Processor.ResetROI();
            }

            Processor.Barcode1DReaderDoScan(_gdImage, Barcode1DReaderScanMode.BestQuality);
            // Barcode indexes are 1-based.
            for (int i = 1; i <= Processor.Barcode1DReaderGetBarcodeCount(); i++)
            {
                BarcodeInfo barcodeInfo = new BarcodeInfo();

                barcodeInfo.Value = Processor.Barcode1DReaderGetBarcodeValue(i);

                barcodeInfo.Type = Processor.Barcode1DReaderGetBarcodeType(i).ToString();

                if (barcodeInfo.Type.StartsWith("Barcode1DReader"))
                {
                    // Drops the 15-character "Barcode1DReader" prefix from the enum name.
                    barcodeInfo.Type = barcodeInfo.Type.Substring(15);
                }
                else
                {
                    // A value with no enum name comes through as its number, and this one is
                    // reported as EAN13.
                    if (barcodeInfo.Type == "32768")
                    {
                        barcodeInfo.Type = "EAN13";
                    }
                }


                barcodeInfo.PageNumber = CurrentPage;
                barcodeInfo.Angle = Processor.Barcode1DReaderGetBarcodeSkewAngle(i);
                barcodeInfo.TopLeft.X = Processor.Barcode1DReaderGetBarcodeX1(i);
                barcodeInfo.TopLeft.Y = Processor.Barcode1DReaderGetBarcodeY1(i);
                barcodeInfo.TopRight.X = Processor.Barcode1DReaderGetBarcodeX2(i);
                barcodeInfo.TopRight.Y = Processor.Barcode1DReaderGetBarcodeY2(i);
                barcodeInfo.BottomLeft.X = Processor.Barcode1DReaderGetBarcodeX3(i);
                barcodeInfo.BottomLeft.Y = Processor.Barcode1DReaderGetBarcodeY3(i);
                barcodeInfo.BottomRight.X = Processor.Barcode1DReaderGetBarcodeX4(i);
                barcodeInfo.BottomRight.Y = Processor.Barcode1DReaderGetBarcodeY4(i);

                // Corner coordinates come back relative to the region, so they are shifted back
                // into page coordinates.
                if (region != null)
                {
                    barcodeInfo.TopLeft.Offset(region.Value.Location);
                    barcodeInfo.TopRight.Offset(region.Value.Location);
                    barcodeInfo.BottomLeft.Offset(region.Value.Location);
                    barcodeInfo.BottomRight.Offset(region.Value.Location);
                }

                resultLocal.Add(barcodeInfo);
            }

            // The results and the ROI are reset so the next scan starts clean.
            Processor.Barcode1DReaderClear();
            Processor.ResetROI();
            return resultLocal.ToArray();
        }

        /// <summary>
        /// Проверить штрихкод, если при распознавании произошла ошибка
        /// </summary>
        public void CheckBarcode(ref string valueBarcode, ref string typeBarcode)
        {
        }

        /// <summary>
        /// очистка неуправляемых ресурсов
        /// </summary>
        public void Dispose()
        {
            log.Info("Dispose");
            try
            {
                // The imaging object is disposed even when closing the image throws.
                Close();
            }
            finally
            {
                if (_processor != null)
                {
                    _processor.Dispose();
                    _processor = null;
                }
            }
        }

        /// <summary>
        /// возвращает копию выбранной страницы
        /// </summary>
        public virtual IImageHandle GetCurrentPage(Size sz)
        {
            return GetThumbnail(CurrentPage, sz);
        }

        /// <summary>
        /// Преобразовать в многостраничный файл
        /// </summary>
        public virtual void Convert2MultiPage()
        {
            // The setter releases the previous image after the new multipage container has been
            // created from it.
            GdImage = Processor.TiffCreateMultiPageFromGdPictureImage(GdImage);
        }

        /// <summary>
        /// операции
        /// </summary>
        public virtual Operations Operations
        {
            get
            {
                return Operations.None;
            }
        }

        /// <summary>
        /// закрытие тифа
        /// </summary>
        public void CloseTiffFile()
        {
            Processor.TiffCloseMultiPageFile(_gdImage);
        }
        
        #endregion
    }
}
