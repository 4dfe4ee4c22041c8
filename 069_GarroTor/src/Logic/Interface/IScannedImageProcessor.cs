namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Обработчик отсканированного изображения.
    /// </summary>
    public interface IScannedImageProcessor
    {
        /// <summary>
        /// Обработка яркости.
        /// </summary>
        /// <param name="brightness"></param>
        /// <returns></returns>
        bool SetBrightness(int brightness);

        /// <summary>
        /// Обработка контраста.
        /// </summary>
        /// <param name="contrast"></param>
        /// <returns></returns>
        bool SetContrast(int contrast);

        /// <summary>
        /// Получает битность изображения.
        /// </summary>
        /// <returns></returns>
        int GetBitDepth();
    }
}
