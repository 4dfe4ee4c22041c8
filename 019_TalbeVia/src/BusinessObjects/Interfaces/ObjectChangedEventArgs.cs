using System.Collections.Generic;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Представляет аргумент события объекта, что объект был модифицирован
    /// </summary>
    public class ObjectChangedEventArgs : IdentifiableEventArgs
    {
        /// <summary>
        /// Shared empty arrays replace null arguments, so handlers can iterate Members and
        /// OtherLists without null checks.
        /// </summary>
        private static readonly string[] _noList = new string[0];
        private static readonly IDataMember[] _noMembers = new IDataMember[0];

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parent">Источник события</param>
        /// <param name="members">Список атрибутов, которые изменились. Может быть <c>null</c></param>
        /// <param name="lists">Имена списков, объектов которых изменены. Может быть <c>null</c></param>
        public ObjectChangedEventArgs(IMultiKeyObject parent, IList<IDataMember> members, IList<string> lists)
            : base(parent)
        {
            // The passed list is stored, not copied, so later changes by the caller are visible to
            // handlers.
            Members = members ?? _noMembers;
            OtherLists = lists ?? _noList;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parent">Источник события</param>
        /// <param name="members">Список атрибутов, которые изменились. Может быть <c>null</c></param>
        public ObjectChangedEventArgs(IMultiKeyObject parent, IList<IDataMember> members)
            : this(parent, members, null)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parent">Источник события</param>
        /// <param name="lists">Имена списков, объектов которых изменены. Может быть <c>null</c></param>
        public ObjectChangedEventArgs(IMultiKeyObject parent, IList<string> lists)
            : this(parent, null, lists)
        {
        }

        /// <summary>
        /// Изменённые атрибуты
        /// </summary>
        /// <remarks>
        /// Документировано
        /// </remarks>
        public IList<IDataMember> Members { get; private set; }

        /// <summary>
        /// Имена списков, объекты которых изменены
        /// </summary>
        /// <remarks>
        /// Документировано
        /// </remarks>
        public IList<string> OtherLists { get; private set; }
    }
}
