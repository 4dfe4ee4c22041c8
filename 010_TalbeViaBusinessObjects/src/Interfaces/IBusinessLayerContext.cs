using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Интерфейс сессии, по которой метод GetContext возвращает экземпляр объекта с таким интерфейсом.
    /// Здесь указываются методы и свойства, которые будут использоваться клиентскими библиотеками,
    /// которые используются в рамках данной сессии.
    /// Ни в коем случае не изменять!!!
    /// </summary>
    public interface IBusinessLayerContext : ISessionContext
    {
        /// <summary>
        /// Used for antilock; PexAssert violations on Release
        /// </summary>
        System.Threading.SynchronizationContext SynchronizationContext { get; }
        
        /// <summary>
        /// Delegates for asking the user and showing messages, so business code does not depend on
        /// forms.
        /// </summary>
        AskUserDelegate AskUserHandle { get; }

        ShowMessageDelegate ShowUserMesageHandle { get; }

        ShowSelectDirectoryDialogDelegate ShowSelectDirectoryDialogHandle { get; }

        /// <summary>
        /// Application layer for the current variant, created by IApplicationFactory.
        /// </summary>
        IActualApplication Application { get; }
        
        IAppServicesProvider AppServicesProvider { get; }

        /// <summary>
        /// Object manager with batch loading for this session.
        /// </summary>
        IObjectManagerEx ObjectManagerEx { get; }

    }
}
