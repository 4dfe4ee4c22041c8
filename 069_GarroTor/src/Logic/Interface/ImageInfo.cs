using System.Drawing;

namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Value type: a copy keeps the values from when it was made and does not follow later page
    /// changes.
    /// </summary>
    public struct ImageInfo
    {
        /// <summary>
        /// Размер изображения.
        /// </summary>
        public Size Dimention;

        /// <summary>
        /// Для текущей страницы - разрешение изображения по осям X и Y  (дотс-пер-инч).
        /// </summary>
        public SizeF Resolution;

        /// <summary>
        /// Строковое представление кодирования цвета изображения.
        /// </summary>
        public string ColorSpace;

        /// <summary>
        /// Количество битов в пикселе изображения.
        /// </summary>
        public int PixelDepth;
        
        /// <summary>
        /// Количество страниц изображения.
        /// </summary>
        public int PageCount;
    }
}
