using System;
using System.Drawing;

namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Представляет изображение и ресурсы для просмотра этого изображения.
    /// </summary>
    public interface IImage : IDisposable
    {
        /// <summary>
        /// Инструменты для обработки изображения.
        /// </summary>
        IImageProcessing Processing { get; }

        /// <summary>
        /// Рабочий просмотрщик.
        /// </summary>
        IImageViewer Viewer { get; }

        /// <summary>
        /// Окно предварительного просмотра.
        /// </summary>
        IImageViewer Preview { get; }

        /// <summary>
        /// Навигатор для извлечения страниц из небольших документов.
        /// </summary>
        INavigator Navigator { get; }

        /// <summary>
        /// Размер изображения
        /// </summary>
        Size ImageSize { get; }

        /// <summary>
        /// Загружает изображение из файла.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>Успешность операции.</returns>
        bool LoadImage(string fileName);

        /// <summary>
        /// Загружает изображение из буфера.
        /// </summary>
        /// <param name="imageId">Идентификатор изображения.</param>
        /// <returns>Успешность операции.</returns>
        bool LoadImage(int imageId);

        /// <summary>
        /// Обновляет предварительный просмотр.
        /// </summary>
        /// <returns></returns>
        void UpdatePreview();
    }
}
