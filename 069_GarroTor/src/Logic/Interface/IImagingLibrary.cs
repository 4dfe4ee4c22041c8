using System.Drawing;

namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Factory for image objects, processors and scanners; FileMode picks a quicker load or a
    /// full-featured one.
    /// </summary>
    public interface IImagingLibrary
    {
        /// <summary>
        /// Возвращает возможные операции над файлом.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <returns>Возможные операции.</returns>
        Operations GetFileCapabilities(string fileName);

        /// <summary>
        /// Создает экземпляр класса для работы с изображением.
        /// </summary>
        /// <param name="mode">Режим создания.</param>
        /// <param name="operations">Возможные операции.</param>
        /// <param name="size">Изображение.</param>
        /// <returns>Экземпляр класса для работы с файлом.</returns>
        IImage CreateImage(FileMode mode, Operations operations, Size size);

        /// <summary>
        /// Создает экземпляр класса для работы с изображением.
        /// </summary>
        /// /// <param name="mode">Режим создания.</param>
        /// <param name="operations">Возможные операции.</param>
        /// <param name="image">Изображение.</param>
        /// <returns>Экземпляр класса для работы с файлом.</returns>
        IImage CreateImage(FileMode mode, Operations operations, IImageHandle image);

        /// <summary>
        /// Возвращает ссылку на графическое изображение в соответствии со статусом открытия файла.
        /// </summary>
        /// <param name="mode">Статус открытия файла.</param>
        /// <param name="operations">Операции с открытым файлом.</param>
        /// <param name="fileName">Имя файла.</param>
        /// <returns>Ссылка на графическое изображение.</returns>
        IImage GetImage(FileMode mode, Operations operations, string fileName);

        /// <summary>
        /// Возвращает экземпляр класса для обработки изображения.
        /// </summary>
        /// <param name="mode">Режим открытия файла.</param>
        /// <param name="fileName">Имя файла.</param>
        /// <returns>Экземпляр класса для обработки изображения.</returns>
        IImageProcessing GetProcessorByFileName(FileMode mode, string fileName);

        /// <summary>
        /// Получает сканер
        /// </summary>
        /// <param name="iniParams">настройки сканера</param>
        /// <returns>сканер</returns>
        IScanner GetScanner(IniParametrs iniParams);
    }

    /// <summary>
    /// Режим открытия файла.
    /// </summary>
    public enum FileMode
    {
        /// <summary>
        /// Explicit numbers, so the values can be stored or compared as integers without depending
        /// on member order.
        /// </summary>
        Fastest = 0,
        FullFeatured = 1
    }
}
