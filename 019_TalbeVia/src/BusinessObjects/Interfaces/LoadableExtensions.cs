using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Загрузка объектов в режиме по умолчанию.
    /// </summary>
    public static class LoadableExtensions
    {
        /// <summary>
        /// Распространёная загрузка объекта в режиме <see cref="GroupAttributes.Generic"/>, как BusinessObject.LoadGeneric().
        /// </summary>
        public static void LoadGeneric(this ILoadable loadable)
        {
            loadable.LoadGeneric(GroupAttributes.Generic);
        }
    }
}
