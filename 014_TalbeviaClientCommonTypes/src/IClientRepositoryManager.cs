/*
 * This extends IRepositoryManager so that it can load from, and save to, an IModuleStorage.
 */
using TalbeVia.Client.Core.Repository.Interfaces;
using TalbeVia.Repository;
using Talbevia.Client.CommonTypes;

namespace Talbevia.Client.CommonTypes
{
    public interface IClientRepositoryManager: IRepositoryManager
    { 
        void LoadFrom(IModuleStorage storage);
        void SaveTo(IModuleStorage storage);
    }
}
