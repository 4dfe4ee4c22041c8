using System.Collections.Generic;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Resources;

namespace TalbeVia.SmartControls.Url
{
    /// <summary>
    /// Copies links to objects to the clipboard and reports problems through a window service.
    /// </summary>
    public interface IUrlEntityClipboardService
    {
        /// <summary>
        /// Пытается скопировать ссылку объекта в буфер обмена.
        /// Если в буфер обмена будет скопировано больше одной ссылки, то соответствующее сообщение будет показано пользователю
        /// и метод вернет <b>false</b>.
        /// </summary>
        /// <param name="urlEntities">Объекты для копирования ссылок.</param>
        /// <param name="windowService">Сервис, обеспечивающий взаимодействие с пользователем.</param>
        /// <returns><b>true</b>, если в буфер обмена будет скопирована одна ссылка; в противном случае - <b>false</b>.</returns>
        bool TryCopyUrlToClipboard(IEnumerable<IUrlEntity> urlEntities, IUrlEntityClipboardWindowService windowService);

        /// <summary>
        /// Overload that starts from business objects and uses the given window as the owner of
        /// messages. It follows the same true/false rule as the overload above.
        /// </summary>
        bool TryCopyUrlToClipboard(IEnumerable<IBusinessObject> businessObjects, System.Windows.Forms.IWin32Window win32Window);
    }

    /// <summary>
    /// Взаимодействие с пользователем <see cref="UrlEntityClipboardService"/>.
    /// </summary>
    public interface IUrlEntityClipboardWindowService
    {
        /// <summary>
        /// Показывает пользователю сообщение об ошибке. Если интерфейс недоступен, то ошибки писать в лог.
        /// </summary>
        void ShowCopyingDeletedObjectUrlError();

        /// <summary>
        /// Показывает пользователю сообщение об ошибке. Если интерфейс недоступен, то ошибки писать в лог.
        /// </summary>
        /// <param name="message">Сообщение для отображения пользователю.</param>
        void ShowError(string message);

        /// <summary>
        /// Показывает пользователю информационное сообщение. Если интерфейс недоступен, то ничего не происходит.
        /// </summary>
        /// <param name="message">Сообщение для отображения пользователю.</param>
        void ShowInfo(string message);
    }
}
