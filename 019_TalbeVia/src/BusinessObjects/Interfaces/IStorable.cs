/*
 * Persistence contract for a business object: store synchronously or through a BeginStore and
 * EndStore pair that passes an IAsyncResultEx, delete physically or logically, and raise saved and
 * deleted events.
 */
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces.Data;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface IStorable : TalbeVia.BusinessObjects.Interfaces.IBusinessObject
    {
        IModifiableList ContainerList { get; }
        IAsyncResultEx BeginStore();
        StoreResult EndStore(IAsyncResultEx request);
        StoreResult Store();
        bool Delete();
        event ObjectSavedEventHandler ObjectSaved;
        event ObjectDeletedEventHandler ObjectDeleted;
        void SaveObject();
        void DeleteObject();
        void DeleteObjectLogical();
    }
}
