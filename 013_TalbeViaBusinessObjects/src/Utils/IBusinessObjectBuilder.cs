/*
 * Builds a runtime business object from one DataRow of object data.
 */
using System.Data;

namespace TalbeVia.BusinessObjects.Utils
{
    using TalbeVia.BusinessObjects.Interfaces;

    public interface IBusinessObjectBuilder
	{
        IRuntimeBusinessObject Create(DataRow objectData);
	}
}
