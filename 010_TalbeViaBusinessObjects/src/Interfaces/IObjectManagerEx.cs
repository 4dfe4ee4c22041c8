using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.BackgroundTasks;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// IRuntimeObjectManager + Background loading
    /// </summary>
    public interface IObjectManagerEx : IRuntimeObjectManager
    {
        /// <summary>
        /// Выполняет пакет.
        /// </summary>
        IBatchResult BatchLoad(Batch batch);
    }
}
