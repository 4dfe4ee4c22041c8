using System.Collections.Concurrent;
using TalbeVia.CommonTypes.ServerTypes;

namespace BraleMex.Folders
{
    /// <summary>
    /// Кэш определенных типов папок поручений: тип папки по ее ID не меняется, поэтому найденное
    /// значение хранится до конца работы приложения.
    /// </summary>
    public class CachedFolderInfo
    {
        private static readonly ConcurrentDictionary<int, CachedFolderInfo> _cache = new ConcurrentDictionary<int, CachedFolderInfo>();

        public int FolderID { get; set; }

        public InstructionType FolderType { get; set; }

        public bool IsRoot { get; set; }

        /// <summary>
        /// Сохраненная информация о папке или null, если папка еще не определялась.
        /// </summary>
        public static CachedFolderInfo Get(int folderID)
        {
            CachedFolderInfo info;
            return _cache.TryGetValue(folderID, out info) ? info : null;
        }

        public static void Add(CachedFolderInfo info)
        {
            _cache[info.FolderID] = info;
        }
    }
}
