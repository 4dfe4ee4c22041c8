/*
 * Declares a factory that builds a runtime object list from its supplier, name, load mode, type,
 * modifiability and repository manager.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects.Base
{
	public interface IGenericListFactory
	{
		IRuntimeObjectList Create(bool isMofifiable, IObjectListSupplier supplier, string name, string loadMode, string type, TalbeVia.Repository.IRepositoryManager repositoryManager);
	}
}
