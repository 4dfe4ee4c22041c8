using TalbeVia.Client.Core.Repository;
using TalbeVia.Repository;

namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Extension methods that wrap a path in a FileStorage so the manager can load or save through
    /// a plain path.
    /// </summary>
    public static class IClientRepositoryManagerExtender
    {
        /// <param name="mgr">
        /// Объект <see cref="IClientRepositoryManager"/>, реализуемый данным методо-расширением.
        /// </param>
        /// <param name="path">
        /// Путь.
        /// </param>
        public static void LoadFrom(this IClientRepositoryManager mgr, string path)
        {
            // Each call makes a new FileStorage for the given path. No storage object is kept
            // between calls.
            var storage = new FileStorage(path);
            mgr.LoadFrom(storage);
        }

        /// <param name="mgr">
        /// Объект <see cref="IClientRepositoryManager"/>, реализуемый данным методо-расширением.
        /// </param>
        public static void LoadClientVersion(this IClientRepositoryManager mgr)
        {
            // Calls the string-path overload defined above.
            mgr.LoadFrom("");
        }

        /// <param name="mgr">
        /// Объект <see cref="IClientRepositoryManager"/>, реализуемый данным методо-расширением.
        /// </param>
        /// <param name="path">
        /// Путь.
        /// </param>
        public static void SaveTo(this IClientRepositoryManager mgr, string path)
        {
            // Uses the same path-to-FileStorage wrapping as LoadFrom, so a path saved here can be
            // loaded back with LoadFrom.
            var storage = new FileStorage(path);
            mgr.SaveTo(storage);
        }
    }
}
