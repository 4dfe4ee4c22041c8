namespace GarroTor.Logic.Net
{
    #region Библиотеки


    using GarroTor.Logic.Interface;
    #endregion

    /// <summary>
    /// Класс реализации операции с изображением, базовый (только чтение)
    /// </summary>
    public class NetImageReadonlyProcessors : NetImageProcessorBase
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public NetImageReadonlyProcessors()
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="imageId">идентификатор для создания обработчика</param>
        public NetImageReadonlyProcessors(int imageId)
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
                return Operations.Print;
            }
        }

        #region Методы

        /// <summary>
        /// загрузить картинку по заданному имени файла
        /// </summary>
        /// <param name="fileName">имя файла</param>
        public override bool LoadImageFromFile(string fileName)
        {
            // Unlike the editable variant, the file is opened read-only and loaded as a plain
            // image instead of a multipage container.
            this.Processor.TiffOpenMultiPageForWrite(false);
            this.GdImage = this.Processor.CreateGdPictureImageFromFile(fileName);
            return this.HasImage;
        }

        #endregion
    }
}
