/*
 * Declares a disposable registry of runtime business objects, registered, indexed and removed by
 * BusinessObjectKey. Lookup by CompoundKey returns a list of matches.
 */
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using System;

namespace TalbeVia.BusinessObjects.Utils
{
	public interface IBusinessObjectCollection : IDisposable
	{
		IRuntimeBusinessObject this[BusinessObjectKey objectID] { get; }

		void Register (BusinessObjectKey objectId, IRuntimeBusinessObject objectRef);
		IList<IRuntimeBusinessObject> GetByID (CompoundKey id);
		bool Remove (BusinessObjectKey key);
	}
}
