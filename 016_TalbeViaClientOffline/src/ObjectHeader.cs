using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Локальный заголовок объекта
    /// </summary>
    public class ObjectHeader
    {
        /// <summary>
        /// Имена полей заголовка в локальном хранилище.
        /// </summary>
        public const string KEY_LOCAL_STATUS = "LocalStatus";
        public const string KEY_SYNC_MODE = "SyncMode";
        public const string KEY_LAST_SYNC_TIME = "LastSyncTime";
        public const string KEY_S_LAST_UPDATE_TIME = "ServerLastUpdateTime";

        /// <summary>
        /// Составной ключ объекта
        /// </summary>
        public CompoundKey Key { get; set; }

        /// <summary>
        /// Название
        /// </summary>
        public string EntityName { get; set; }

        /// <summary>
        /// Режим синхронизации
        /// </summary>
        public int SyncMode { get; set; }

        /// <summary>
        /// Статус локального объекта
        /// </summary>
        public LocalObjectState Status { get; set; }

        /// <summary>
        /// Время последнего доступа к объекту
        /// </summary>
        public DateTime LastAccessTime { get; set; }

        /// <summary>
        /// Время последнего обновления объекта на ApplicationServer
        /// </summary>
        public DateTime? ServerLastUpdateTime { get; set; }
    }
}
