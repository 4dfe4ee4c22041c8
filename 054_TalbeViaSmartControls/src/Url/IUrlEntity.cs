using System;
using System.Windows.Forms;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.SmartControls.Resources;

namespace TalbeVia.SmartControls.Url
{
    /// <summary>
    /// Описывает сущность, которая может быть выделена в клиенте и которую можно скопировать
    /// в буфер обмена в виде url адреса.
    /// </summary>
    public interface IUrlEntity
    {
        /// <summary>
        /// Возвращает true, если к объекту нельзя получить доступ из-за отсутствия прав у текущего пользователя или удаления объекта.
        /// </summary>
        /// <returns>True, если к объекту нельзя получить доступ из-за отсутствия прав у текущего пользователя или удаления объекта.</returns>
        bool AccessIsDenied();

        /// <summary>
        /// Возвращает значение, показывающее, может ли ссылка на объект быть получена.
        /// </summary>
        /// <returns>
        /// <b>true</b>, если объект существует и у текущего пользователя есть права на него; в противном случае - <b>false</b>.
        /// </returns>
        bool CanGetUrl();

        /// <summary>
        /// Возвращает алиас объекта.
        /// </summary>
        /// <returns>Алиас объекта.</returns>
        string GetAlias();

        /// <summary>
        /// Returns the business object this link entity describes.
        /// </summary>
        IBusinessObject GetBusinessObject();

        /// <summary>
        /// Возвращает сообщение, информирующее пользователя о том, что URL адрес объекта скопирован в буфер обмена.
        /// </summary>
        /// <returns>Сообщение, информирующее пользователя о том, что URL адрес объекта скопирован в буфер обмена.</returns>
        string GetClipboardMessage();

        /// <summary>
        /// Возвращает описание объекта.
        /// </summary>
        /// <returns>Описание объекта.</returns>
        string GetDescription();

        /// <summary>
        /// Возвращает идентификатор объекта.
        /// </summary>
        /// <returns>Идентификатор объекта.</returns>
        long GetId();

        /// <summary>
        /// Возвращает имя объекта.
        /// </summary>
        /// <returns>Имя объекта.</returns>
        string GetName();

        /// <summary>
        /// Возвращает URL адрес объекта.
        /// </summary>
        /// <exception cref="NotSupportedException">Если для объекта нельзя построить ссылку, то метод выбросит исключение.</exception>
        /// <returns>URL адрес объекта.</returns>
        string GetUrl();

        /// <summary>
        /// Пытается построить URL адрес объекта.
        /// </summary>
        /// <param name="url"> URL адрес объекта.</param>
        /// <returns><b>true</b>, если удалось построить URL адрес объекта; в противном случае - <b>false</b>.</returns>
        bool TryGetUrl(out string url);
    }
}
