/*
 * Exposes the current server repository, loads and ensures the server version, and finds client
 * modules by name. Its Changed event hides the base event, so subscribers holding an
 * IRepositoryManager reference bind to the base event.
 */
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface IServerRepositoryManager : IRepositoryManager
   {
      IServerRepository CurrentRepository { get; }
      void LoadServerVersion();
      void EnsureServerVersion();
      string GetClientModule(string name);
      new event System.EventHandler Changed;
      string ModulesPath { get; }
   }
}
