using System.Collections.Concurrent;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.Client.Offline.Data
{
    public class LocalEntity
    {
        /// <summary>
        /// Id сущности, также это название таблицы, в которой хранятся записи этой сущности.
        /// </summary>
        public long EntityId { get; set; }


        /// <summary>
        /// Kept separate from EntityId so the value used in SQL can differ from the entity id.
        /// </summary>
        public long EntityIdForSql { get; set; }

        public long EntityIdForMap { get; set; }

        public string Name { get; set; }
        public SyncModeEnum SyncMode { get; set; }
        /// <summary>
        /// Stored as int, not bool, so values other than zero and one are possible.
        /// </summary>
        public int IsMKey { get; set; }
    }
}
