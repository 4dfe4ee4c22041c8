/*
 * Lets an object record or drop the list containers that hold it, each paired with its child entry
 * in that container.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;


namespace TalbeVia.BusinessObjects.Utils
{
	public interface IContained
	{
		void AddContainer (IObjectListContainer container, IChild child);
		void RemoveContainer (IObjectListContainer container, IChild child);
	}
}
