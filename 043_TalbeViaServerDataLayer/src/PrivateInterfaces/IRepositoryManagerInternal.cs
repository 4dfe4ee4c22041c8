/*
 * Combines the server and common repository manager contracts and adds a call that replaces the
 * repository and returns a bool.
 */
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;

namespace TalbeVia.Server.DataLayer.PrivateInterfaces
{
    interface IRepositoryManagerInternal : IServerRepositoryManager, TalbeVia.Repository.IRepositoryManager
    {
        bool SetRepository(IRepository newRepository);
    }
}
