using System.Drawing;

namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Обеспечивает навигацию по маленьким (до 15 страниц) документам.
    /// </summary>
    public interface INavigator
    {
        /// <summary>
        /// Получает текущую страницу документа.
        /// </summary>
        /// <param name="sz">Максимальный размер изображения.</param>
        /// <returns>Текущая страниица документа.</returns>
        IImageHandle GetCurrentPage(Size sz);
    }
}
