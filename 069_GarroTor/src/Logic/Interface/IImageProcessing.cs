using System;
using System.Drawing;

namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Содержит средства для обработки изображений.
    /// </summary>
    public interface IImageProcessing : IDisposable, ICloneable
    {
        /// <summary>
        /// Выполняет изменение яркости и контраста.
        /// </summary>
        /// <param name="brightness">Яркость.</param>
        /// <param name="contrast">Контраст.</param>
        /// <returns>Успешность операции.</returns>
        bool Brightness(int brightness, int contrast);

        /// <summary>
        /// Выполняет поворот изображения.
        /// </summary>
        /// <param name="angle">Угол поворота.</param>
        /// <param name="flipHor">Флаг, указывающий, необходимо ли выполнить разворот изображения относительно горизонтальной оси.</param>
        /// <param name="flipVer">Флаг, указывающий, необходимо ли выполнить разворот изображения относительно вертикальной оси.</param>
        /// <returns>Успешность операции.</returns>
        bool Rotate(int angle, bool flipHor, bool flipVer);

        /// <summary>
        /// Возвращает эскиз всего изображения.
        /// </summary>
        /// <param name="size">Максимальный размер эскиза.</param>
        /// <returns>Эскиз.</returns>
        IImageHandle GetThumbnail(Size size);

        /// <summary>
        /// Возвращает эскиз страницы.
        /// </summary>
        /// <param name="page">Страница.</param>
        /// <param name="size">Максимальный размер эскиза.</param>
        /// <returns>Эскиз.</returns>
        IImageHandle GetThumbnail(int page, Size size);

        /// <summary>
        /// Создает экземпляр изображения из страницы.
        /// </summary>
        /// <param name="page">Страница.</param>
        /// <returns>Экземпляр изображения.</returns>
        IImageHandle ClonePage(int page);

        /// <summary>
        /// Создает экземпляр изображения из текущей страницы.
        /// </summary>
        /// <returns>Экземпляр изображения.</returns>
        IImageHandle CloneCurrentPage();

        /// <summary>
        /// Отделяет от класса обработки текущего изображения.
        /// </summary>
        /// <returns>Дескриптор изображения.</returns>
        IImageHandle Detach();

        /// <summary>
        /// Дескриптор изображения GdImage.
        /// </summary>
        int GdImage { get; set; }

        /// <summary>
        /// Признак наличия изображения.
        /// </summary>
        bool HasImage { get; }

        /// <summary>
        /// Признак, является ли текущее изображение многостраничным.
        /// </summary>
        bool IsMultiPage { get; }

        /// <summary>
        /// Признак, можно ли редактировать текущее изображение.
        /// </summary>
        bool IsEditable { get; }

        /// <summary>
        /// Признак, что изображение чёрно-белое (не содержит никаких оттенков).
        /// </summary>
        bool IsBlackAndWhiteImage { get; }

        /// <summary>
        /// Признак, В документе содержатся только страницы с одинаковыми форматами цвета.
        /// </summary>
        bool HasSameColorModel { get; }

        /// <summary>
        /// Информация о текущем изображении.
        /// </summary>
        ImageInfo Info { get; }

        /// <summary>
        /// Размер изображения.
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// Разрешение изображения по осям X и Y (точек на дюйм).
        /// </summary>
        SizeF Resolution { get; set; }

        /// <summary>
        /// Номер активной страницы.
        /// </summary>
        int CurrentPage { get; set; }

        /// <summary>
        /// Количество страниц в документе.
        /// </summary>
        int PageCount { get; }

        /// <summary>
        /// Является ли страница пустой.
        /// </summary>
        /// <param name="page">Номер страницы</param>
        /// <returns>true - страница пустая</returns>
        bool IsPageBlank(int page);

        /// <summary>
        /// Пустые страницы
        /// </summary>
        int[] BlankPages { get; }

        /// <summary>
        /// Переключиться на указанную страницу.
        /// </summary>
        /// <param name="page">Номер страницы.</param>
        /// <returns>Успешность операции.</returns>
        bool SetCurrentPage(int page);

        /// <summary>
        /// Очистить текущую страницу.
        /// </summary>
        /// <returns>Успешность операции.</returns>
        bool ClearPage();

        /// <summary>
        /// Выровнять текущую страницу.
        /// </summary>
        /// <returns>Успешность операции.</returns>
        bool UnSkrew();

        /// <summary>
        /// Добавляет страницу и в конец документа.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        bool AddPage(IImageHandle image);

        /// <summary>
        /// Добавляет страницу в документ.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        bool InsertPage(int page, IImageHandle image);

        /// <summary>
        /// Добавляет страницу в документ.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        bool InsertPage(int page, Bitmap image);

        /// <summary>
        /// Вставляет страницы из файлов в документ.
        /// </summary>
        /// <param name="page">Страница перед которой необходимо вставить страницы.</param>
        /// <param name="fileNames">Пути к файлам.</param>
        /// <returns>Успешность операции.</returns>
        bool InsertFromFiles(int page, params string[] fileNames);

        /// <summary>
        /// Удаляет страницу из документа.
        /// </summary>
        /// <param name="page">Страница.</param>
        /// <returns>Успешность операции.</returns>
        bool DeletePage(int page);

        /// <summary>
        /// Меняет местами две страницы.
        /// </summary>
        /// <param name="fromPage">Страница.</param>
        /// <param name="toPage">Новое место для страницы.</param>
        /// <returns>Успешность операции.</returns>
        bool SwapPage(int fromPage, int toPage);

        /// <summary>
        /// Перемещает страницу на новое место.
        /// </summary>
        /// <param name="page">Страница.</param>
        /// <param name="destination">Новое место для страницы.</param>
        /// <returns>Успешность операции.</returns>
        bool MovePage(int page, int destination);

        /// <summary>
        /// Оптимизация размера текущего документа.
        /// </summary>
        /// <param name="colorModel"></param>
        /// <param name="resolution"></param>
        /// <returns></returns>
        bool OptimizeSize(int colorModel, SizeF resolution);

        /// <summary>
        /// Создает экземпляр IImageHandle открывая указанный файл.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <returns>Экземпляр.</returns>
        IImageHandle CreateImageFromFile(string fileName);

        /// <summary>
        /// Создает новое изображение.
        /// </summary>
        /// <param name="size">Размер изображения.</param>
        void NewImage(Size size);

        /// <summary>
        /// Загружает изображение из файла.
        /// </summary>
        /// <param name="fileName">Файл.</param>
        /// <returns>Успешность операции.</returns>
        bool LoadImageFromFile(string fileName);

        /// <summary>
        /// Загружает изображение из объекта Bitmap.
        /// </summary>
        /// <param name="bitmap">Экземпляр изображения.</param>
        /// <returns>Успешность операции.</returns>
        bool LoadImageFromBitmap(Bitmap bitmap);

        /// <summary>
        /// Загружает изображение по указанному дескриптору.
        /// </summary>
        /// <param name="handle">Дескриптор изображения.</param>
        /// <returns>Успешность операции.</returns>
        bool LoadImageFromHBitmap(System.IntPtr handle);

        /// <summary>
        /// Сохраняет текущее изображение в указанный файл.
        /// </summary>
        /// <param name="fileName">Полный путь к сохраняемому файлу.</param>
        /// <param name="tiffCompressionType">Тип компрессии для сохранения файлов формата Tiff.</param>
        /// <param name="pdfQuality">Качество сохранения для файлов формата Pdf.</param>
        /// <returns>Успешность операции.</returns>
        bool Save(string fileName, int tiffCompressionType, int pdfQuality);

        /// <summary>
        /// Закрывает файл
        /// </summary>
        void CloseTiffFile();

        /// <summary>
        /// Очищает все ресурсы текущего класса.
        /// </summary>
        void Close();

        /// <summary>
        /// Возвращает Bitmap по GDImage.
        /// </summary>
        /// <returns>Возвращает Bitmap</returns>
        Bitmap GetBitmap();

        /// <summary>
        /// Получает GdImage
        /// </summary>
        /// <returns></returns>
        IntPtr GetHBitmap();

        /// <summary>
        /// ищем штрих-код на текущей странице
        /// </summary>
        /// <param name="region">область (если null, ищем на всей странице)</param>
        /// <returns>массив найденных штрих-кодов</returns>
        BarcodeInfo[] ScanBarCodes(Rectangle? region);

        /// <summary>
        /// Проверяем штрихкод на соответствие его типа его значению
        /// </summary>
        /// <param name="value">значение штрихкода</param>
        /// <param name="type">тип штрихкода</param>
        void CheckBarcode(ref String value, ref String type);
    }
}
