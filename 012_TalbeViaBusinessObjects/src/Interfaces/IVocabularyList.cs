using System.Collections.Generic;

using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Определяет действия над объектом
    /// </summary>
    public enum VocabularyActions
    {
        /// <summary>
        /// Actions a vocabulary object can allow.
        /// </summary>
        Fix,
        Close,
        CreatePartner,
        WriteOff,
        View,
        New,
        Edit,
        Delete,
        List,
        CheckDouble,
        Lock,
        Unlock

    }


    /// <summary>
    /// Стадия вызова методов объектов при их разборе, сохранении или перед сохранением.
    /// </summary>
    public enum ExecutionStage
    {
        /// <summary>
        /// Инициализация объектов производится в момент создания связанных объектов.
        /// При этом вызов observable методов объектов может приводить к неожиданным эффектам,
        /// так как эти объекты еще не полностью инициализированы (например, не загружены дочерние списки 
        /// репозитория). На этой стадии ВЫЗЫВАТЬ observable МЕТОДЫ ЗАПРЕЩЕНО.
        /// </summary>
        Initialization,

        /// <summary>
        /// Регулярная стадия. При работе objectmanager'а вызываются observable события объектов, блокируется смена состояния объекта.
        /// </summary>
        Regular
    }
}
