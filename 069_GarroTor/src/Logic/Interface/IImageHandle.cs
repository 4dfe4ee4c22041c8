using System;

namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Представляет дескриптор изображения.
    /// </summary>
    public interface IImageHandle : IDisposable
    {
        /// <summary>
        /// Дескриптор изображения.
        /// </summary>
        Int32 Handle { get; }

        /// <summary>
        /// Отделяет от дескриптора дескриптор изображения.
        /// </summary>
        /// <returns>Дескриптор изображения.</returns>
        int Detach();

        /// <summary>
        /// Создает класс обработки текущего изображения.
        /// </summary>
        /// <returns></returns>
        /// <remarks>Отделяет дескриптор изображения.</remarks>
        IImageProcessing ToProcessor();
    }
}
