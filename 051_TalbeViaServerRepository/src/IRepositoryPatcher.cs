/*
 * Declares one hook that takes a RepositoryClass and returns nothing.
 */
namespace TalbeVia.Server.Repository
{
    public interface IRepositoryPatcher
    {
        void Patch(RepositoryClass repository);
    }
}
