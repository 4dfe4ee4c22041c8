using System;
using TalbeVia.BusinessObjects.Interfaces.Data;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Описывает общий список параметров для человека, организации и подразделения.
    /// </summary>
    public interface IRecieverInfo
    {
        /// <summary>
        /// Shared by people, organizations and departments.
        /// </summary>
        Guid ID { get; }
        string Name { get; }

        /// <summary>
        /// Возвращает имя для полей отправитель и получатель
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Определяет тип отправителя
        /// </summary>
        string Type { get; }
    }
}
