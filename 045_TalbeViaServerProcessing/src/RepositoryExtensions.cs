using TalbeVia.Repository;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Клиентский (TalbeVia.Repository) и серверный (TalbeVia.Server.Repository)
    /// IRepositoryManagerExtender лежат в одной сборке и дают одинаковые методы-расширения;
    /// обработчики сервера вызывают серверные.
    /// </summary>
    internal static class RepositoryExtensions
    {
        public static bool IsSuccessorOf(this IEntity current, string entityName)
        {
            return TalbeVia.Server.Repository.IRepositoryManagerExtender.IsSuccessorOf(current, entityName);
        }

        public static AttributeRole GetRole(this IAttribute attribute, IEntity original)
        {
            return TalbeVia.Server.Repository.IRepositoryManagerExtender.GetRole(attribute, original);
        }
    }
}
