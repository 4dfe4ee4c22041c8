/*
 * Creates the runtime list for type T: a SimpleObjectList<T> when isModifiable is false, otherwise
 * a ModifiableObjectList<T>, each given the same supplier, name, load mode, type and repository
 * manager.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Base
{ 
    public class GenericListFactory<T> : IGenericListFactory
        where T : class, IBusinessObject 
    {
        public IRuntimeObjectList Create(bool isModifiable, IObjectListSupplier supplier, string name, string loadMode, string type, IRepositoryManager repositoryManager)
        {
            if (!isModifiable)
                return new SimpleObjectList<T>(supplier, name, loadMode, type, repositoryManager);

            return new ModifiableObjectList<T>(supplier, name, loadMode, type, repositoryManager);
        }
    }
}
