using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Контрол отображения изображения.
    /// </summary>
    public interface IImageViewer : IDisposable
    {
        /// <summary>
        /// Событие, возникающее после загрузки изображения.
        /// </summary>
        event EventHandler OnImageLoaded;

        /// <summary>
        /// Событие, возникающее при изменении масштаба.
        /// </summary>
        event EventHandler OnZoomChanged;

        /// <summary>
        /// Событие, возникающее после выделения области на изображении.
        /// </summary>
        event EventHandler OnZoomRect;

        /// <summary>
        /// Событие, возникающее при изменении страницы.
        /// </summary>
        event EventHandler OnPageChanged;

        /// <summary>
        /// Raised while a page is being painted so subscribers can draw over it, for example
        /// barcode regions.
        /// </summary>
        event PaintEventHandler OnPagePaint;
        
        /// <summary>
        /// Событие возникающее при передвижении мыши по контролу
        /// </summary>
        event MouseEventHandler OnMouseMove;


        /// <summary>
        /// Выбранный фрагмент изображения.
        /// </summary>
        Rectangle SelectedArea { get; set; }

        /// <summary>
        /// Размер прокручиваемой области.
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// Режим использования мыши.
        /// </summary>
        MouseMode MouseMode { get; set; }

        /// <summary>
        /// Дескриптор страницы.
        /// </summary>
        int GdImage { get; set; }

        /// <summary>
        /// Номер страницы.
        /// </summary>
        int CurrentPage { get; set; }

        /// <summary>
        /// Общее количество страниц.
        /// </summary>
        int PageCount { get; }

        /// <summary>
        /// Текущий масштаб в процентах.
        /// </summary>
        int Zoom { get; set; }

        /// <summary>
        /// Режим масштабирования.
        /// </summary>
        ZoomMode ZoomMode { get; set; }

        /// <summary>
        /// Масштабирует изображение по указанной области.
        /// </summary>
        /// <param name="area">Выбранная область.</param>
        void ZoomArea(Rectangle area);

        /// <summary>
        /// Загружает изображение.
        /// </summary>
        /// <param name="gdImage">Дескриптор изображения.</param>
        /// <param name="page">Номер страницы.</param>
        void LoadImage(int gdImage, int page);

        /// <summary>
        /// Обновляет отображение с пересчётом параметров.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Обновляет отображение.
        /// </summary>
        void Redraw();

        /// <summary>
        /// Переходит к указанной странице.
        /// </summary>
        /// <param name="page">Номер страницы.</param>
        void SetPage(int page);


        /// <summary>
        /// Переходит к первой странице
        /// </summary>
        void GoFirstPage();

        /// <summary>
        /// Переходит к последней странице
        /// </summary>
        void GoLastPage();

        /// <summary>
        /// Переходит к следующей странице
        /// </summary>
        void GoNextPage();

        /// <summary>
        /// Переходит к предыдущей странице
        /// </summary>
        void GoPrevPage();

        /// <summary>
        /// Масштабируем изображение движением колесика мыши
        /// </summary>
        /// <param name="percent">На сколько изменить масштаб в процентах</param>
        void ZoomTo(int percent);

        /// <summary>
        /// Заблокировано ли обновление просмотрщика.
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// Блокирует обновление просмотрщика.
        /// </summary>
        void LockViewer();

        /// <summary>
        /// Разблокирует обновление просмотрщика.
        /// </summary>
        /// <param name="redraw">Выполнять после разблокирования обновление.</param>
        void UnlockViewer(bool redraw);

        /// <summary>
        /// Печать изображения.
        /// </summary>
        /// <param name="dialogTitle">Заголовок диалогового окна печати.</param>
        void Print(string dialogTitle);

        /// <summary>
        /// Пересчитывает экранные координаты к координатам на изображении.
        /// </summary>
        /// <param name="pt">Координаты в экранной системе.</param>
        /// <returns>Координаты в системе изображения.</returns>
        Point Image2Client(Point pt);

        /// <summary>
        /// Пересчитывает координаты на изображении к экранным координатам.
        /// </summary>
        /// <param name="pt">Координаты в системе изображения.</param>
        /// <returns>Координаты в экранной системе.</returns>
        Point Client2Image(Point pt);
    }
}
