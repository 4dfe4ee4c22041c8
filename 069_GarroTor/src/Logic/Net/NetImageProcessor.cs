namespace GarroTor.Logic.Net
{
    #region Библиотеки

    using System;
    using System.Drawing;
    using System.Collections.Generic;
    using log4net;

    using GarroTor.Logic.Interface;

    using GdPicture10;
    #endregion

    /// <summary>
    /// Класс реализации операции с изображением, полнофункциональный
    /// </summary>
    public class NetImageProcessor : NetImageProcessorBase
    {

        /// <summary>
        /// Конструктор
        /// </summary>
        public NetImageProcessor()
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="imageId">идентификатор для создания обработчика</param>
        public NetImageProcessor(int imageId)
            : base(imageId)
        {
        }
        /// <summary>
        /// операции
        /// </summary>
        public override Operations Operations
        {
            get
            {
                return Operations.ContrastAndBrightness |
                       Operations.DelPage |
                       Operations.RotateByAngle |
                       Operations.RotateRight |
                       Operations.RotateLeft |
                       Operations.Rotate180 |
                       Operations.FlipHorisontal |
                       Operations.FlipVertical |
                       Operations.DelEmptyPages;
            }
        }

        #region Методы
        /// <summary>
        /// Яркость и контрастность.
        /// </summary>
        /// <param name="brightness"> The brightness. </param>
        /// <param name="contrast"> The contrast. </param>
        /// <returns> The System.Boolean. </returns>
        public override bool Brightness(int brightness, int contrast)
        {
            // Each status stays OK when its value is 0, so the method returns true
            // when every adjustment that is performed succeeds.
            GdPictureStatus stat1 = GdPictureStatus.OK;
            GdPictureStatus stat2 = GdPictureStatus.OK;

            if (contrast != 0)
            {
                stat1 = this.Processor.SetContrast(this.GdImage, contrast);
            }

            if (brightness != 0)
            {
                stat2 = this.Processor.SetBrightness(this.GdImage, brightness);
            }

            return stat2 == GdPictureStatus.OK && stat1 == GdPictureStatus.OK;
        }

        /// <summary>
        /// Поворот по часовой стрелке на заданный угол.
        /// </summary>
        /// <param name="angle"> The angle. </param>
        /// <param name="flipHor"> The flip hor. </param>
        /// <param name="flipVer"> The flip ver. </param>
        /// <returns> The System.Boolean. </returns>
        public override bool Rotate(int angle, bool flipHor, bool flipVer)
        {
            // Only the last operation's status is returned, so an earlier flip failure is hidden
            // when a rotation follows.
            GdPictureStatus stat = GdPictureStatus.NotImplemented;
            if (flipHor)
            {
                stat = this.Processor.Rotate(this.GdImage, RotateFlipType.RotateNoneFlipX);
            }

            if (flipVer)
            {
                // Rotate180FlipX gives a vertical flip.
                stat = this.Processor.Rotate(this.GdImage, RotateFlipType.Rotate180FlipX);
            }

            switch (angle)
            {
                case 90:
                    stat = this.Processor.Rotate(this.GdImage, RotateFlipType.Rotate90FlipNone);
                    break;
                case 180:
                    stat = this.Processor.Rotate(this.GdImage, RotateFlipType.Rotate180FlipNone);
                    break;
                case 270:
                // -90 is treated the same as 270.
                case -90:
                    stat = this.Processor.Rotate(this.GdImage, RotateFlipType.Rotate270FlipNone);
                    break;
                default:
                    // Any other nonzero angle rotates around the centre, keeps the image size and
                    // fills uncovered corners with white.
                    if (angle != 0)
                    {
                        stat = this.Processor.RotateAnglePreserveDimensionsCenterBackColor(
                                    this.GdImage,
                                    angle,
                                    Color.White);
                    }

                    break;
            }

            return stat == GdPictureStatus.OK;
        }

        /// <summary>
        /// Проверка, является ли страница пустой.
        /// </summary>
        /// <param name="page">номер страницы</param>
        /// <returns> true, если страница пустая</returns>
        public override bool IsPageBlank(int page)
        {
            // Selects the page as a side effect; a page that cannot be selected counts as not
            // blank.
            return this.SetCurrentPage(page) && this.Processor.IsBlank(this.GdImage);
        }

        /// <summary>
        /// Вернуть массив номеров пустых страниц.
        /// </summary>
        /// <returns> массив номеров пустых страниц</returns>
        public override int[] BlankPages
        {
            get
            {
                List<int> res = new List<int>();
                // Because IsPageBlank selects pages, the selected page ends on the last one
                // checked.
                for (int page = 1; page <= this.PageCount; page++)
                {
                    if (this.IsPageBlank(page))
                    {
                        res.Add(page);
                    }
                }

                return res.ToArray();
            }
        }

        /// <summary>
        /// выравнивание перекошенного изображения
        /// </summary>
        public override bool UnSkrew()
        {
            GdPictureStatus stat = GdPictureStatus.NotImplemented;
            stat = this.Processor.AutoDeskew(this.GdImage);
            return stat == GdPictureStatus.OK;
        }


        /// <summary>
        /// вставка изображения на заданное место в документ. при этом раскладка страницы и разрешающая способность должны быть одинаковыми
        /// </summary>
        /// <param name="page"> страница</param>
        /// <param name="image"> изображение</param>
        public override bool InsertPage(int page, IImageHandle image)
        {
            return Processor.TiffInsertPageFromGdPictureImage(GdImage, page, image.Handle) == GdPictureStatus.OK;
        }

        /// <summary>
        /// вставка изображения на заданное место в документ. при этом раскладка страницы и разрешающая способность должны быть одинаковыми
        /// </summary> 
        /// <param name="page"> страница</param>
        /// <param name="image"> изображение</param>
        public override bool InsertPage(int page, Bitmap image)
        {
            // The image made from the bitmap is copied into the document, so it is released after insertion.
            var handle = NetImagingCreator.Create(image);
            var stat = Processor.TiffInsertPageFromGdPictureImage(GdImage, page, handle);
            Processor.ReleaseGdPictureImage(handle);
            return stat == GdPictureStatus.OK;
        }

        /// <summary>
        /// Вставляет страницы из файлов, начиная со страницы page
        /// </summary>
        /// <param name="page">страница, перед которой будет вставляться содержимое файлов</param>
        /// <param name="fileNames">список имен файлов</param>
        /// <returns>результат операции</returns>
        public override bool InsertFromFiles(int page, params string[] fileNames)
        {
            int successes = 0;
            foreach (var fileName in fileNames)
            {
                // Each file goes at the next position, so files keep their given order; an empty
                // list returns true.
                if (Processor.TiffInsertPageFromFile(GdImage, page++, fileName) == GdPictureStatus.OK)
                {
                    successes++;
                }
            }

            return successes == fileNames.Length;
        }

        /// <summary>
        /// удаление страницы
        /// </summary>
        /// <param name="page">страница</param>
        public override bool DeletePage(int page)
        {
            GdPictureStatus stat = GdPictureStatus.NotImplemented;
            stat = this.Processor.TiffDeletePage(GdImage, page);
            return stat == GdPictureStatus.OK;
        }


        /// <summary>
        /// добавление изображения в конец документа. при этом раскладка страницы и разрешающая способность должны быть одинаковыми
        /// </summary> 
        /// <param name="image"> изображение</param>
        public override bool AddPage(IImageHandle image)
        {
            return Processor.TiffAppendPageFromGdPictureImage(GdImage, image.Handle) == GdPictureStatus.OK;
        }

        /// <summary>
        /// Очищает текущую страницу от черных точек
        /// </summary>
        public override bool ClearPage()
        {
            GdPictureStatus stat = GdPictureStatus.NotImplemented;

            stat = this.Processor.FxBitonalRemoveIsolatedDots2x2(this.GdImage);

            return stat == GdPictureStatus.OK;
        }

        /// <summary>
        /// смена двух страниц местами
        /// </summary>
        /// <param name="fromPage">первая страница</param>
        /// <param name="toPage">вторая страница</param>
        public override bool SwapPage(int fromPage, int toPage)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Перемещает страницу на указанную позицию
        /// </summary>
        /// <param name="page">какую</param>
        /// <param name="destination">куда</param>
        /// <returns>true если все ок</returns>
        public override bool MovePage(int page, int destination)
        {
            return this.Processor.TiffMovePage(this.GdImage, page, destination) == GdPictureStatus.OK;
        }
        /// <summary>
        /// оптимизация размера изображения с заданной цветовой модели и разрешающей способностью
        /// </summary>
        /// <param name="colorModel">цвета</param>
        /// <param name="resolution">разрешение</param>
        public override bool OptimizeSize(int colorModel, SizeF resolution)
        {
            // сначала сделаем изображение нужного цвета - с наименьшей глубиной
            switch (colorModel)
            {
                // Each case converts pixels first and then lowers the bit depth; statuses are
                // ignored and the method always returns true.
                case 1:
                    this.Processor.FxBlackNWhite(this.GdImage, BitonalReduction.BitonalReductionFloydSteinberg);
                    this.Processor.ConvertTo1Bpp(this.GdImage);
                    break;
                case 2:
                    this.Processor.FxGrayscale(this.GdImage);
                    this.Processor.ConvertTo8BppGrayScale(this.GdImage);
                    break;
                case 3:
                    this.Processor.ConvertTo16BppRGB555(this.GdImage);
                    break;
                case 4:
                    this.Processor.ConvertTo24BppRGB(this.GdImage);
                    break;
            }

            this.Resolution = resolution;
            return true;
        }

        /// <summary>
        /// Создать картинку по заданному имени файла
        /// </summary>
        /// <param name="fileName">имя файла</param>
        /// <returns>картинка</returns>
        public override IImageHandle CreateImageFromFile(string fileName)
        {
            var gdImage = this.Processor.TiffCreateMultiPageFromFile(fileName);
            return gdImage != 0 ? new NetImageHandle(Processor, gdImage) : null;
        }

        /// <summary>
        /// Создать новую картинку
        /// </summary>
        public override void NewImage(Size size)
        {
            // The temporary 24-bit white image can be released after the multipage container has
            // been created from it.
            var gdImage = this.Processor.CreateNewGdPictureImage(size.Width, size.Height, 24, Color.White);
            this.GdImage = this.Processor.TiffCreateMultiPageFromGdPictureImage(gdImage);
            this.Processor.ReleaseGdPictureImage(gdImage);
        }

        /// <summary>
        /// загрузить картинку по заданному имени файла
        /// </summary>
        /// <param name="fileName">имя файла</param>
        public override bool LoadImageFromFile(string fileName)
        {
            // Opens multipage files for writing, so editing calls can change the loaded TIFF.
            this.Processor.TiffOpenMultiPageForWrite(true);
            this.GdImage = this.Processor.TiffCreateMultiPageFromFile(fileName);
            return this.HasImage;
        }

        /// <summary>
        /// загрузить картинку по заданному битмапу
        /// </summary>
        /// <param name="bitmap">битмап</param>
        public override bool LoadImageFromBitmap(Bitmap bitmap)
        {
            // The library copies the HBITMAP, so it is released right after loading.
            var handle = bitmap.GetHbitmap();
            this.LoadImageFromHBitmap(handle);
            this.Processor.ReleaseHBitmap(handle);
            return this.HasImage;
        }


        /// <summary>
        /// Создание картинки по заданному указателю на HBitmap
        /// </summary>
        /// <param name="handle">указатель на HBitmap</param>
        public override bool LoadImageFromHBitmap(IntPtr handle)
        {
            this.GdImage = Processor.CreateGdPictureImageFromHBitmap(handle);
            return HasImage;
        }

        #endregion

        /// <summary>
        /// Сохраняет в файл PDF
        /// </summary>
        /// <param name="fileName">имя файла</param>
        /// <param name="pdfQuality">качество JPEG</param>
        /// <returns>результат операции</returns>
        protected override bool SaveFileAsPdf(string fileName, int pdfQuality)
        {
            bool res = false;
            LicenseManager licenseManager = new LicenseManager();
            // The PDF library needs a registered key before a document is created.
            licenseManager.RegisterKEY("YOUR-GDPICTURE-LICENSE-KEY");

            GdPicturePDF pdfDocument = new GdPicturePDF();
            pdfDocument.NewPDF();
            pdfDocument.SetJpegQuality(pdfQuality);

            // A single image is added directly; a multipage container is added page by page.
            if (!Processor.TiffIsMultiPage(_gdImage))
            {
                pdfDocument.AddImageFromGdPictureImage(_gdImage, false, true);
                if (pdfDocument.GetStat() == GdPictureStatus.OK)
                {
                    res = pdfDocument.SaveToFile(fileName) == GdPictureStatus.OK;
                }

                pdfDocument.CloseDocument();
            }
            else
            {
                int count = Processor.TiffGetPageCount(_gdImage);
                bool success = true;

                for (int page = 1; page <= count; page++)
                {
                    // Each page must be selected before it is added, because the add call takes
                    // the current page.
                    Processor.TiffSelectPage(_gdImage, page);
                    pdfDocument.AddImageFromGdPictureImage(_gdImage, false, true);
                    if (pdfDocument.GetStat() != GdPictureStatus.OK)
                    {
                        success = false;
                        // Nothing is saved if any page fails, so a partial PDF is never written.
                        break;
                    }
                }

                if (success)
                {
                    res = pdfDocument.SaveToFile(fileName) == GdPictureStatus.OK;
                }

                pdfDocument.CloseDocument();
            }

            return res;
        }
    }
}
