/*
 * Declares a cache of relation IDs, parent IDs and mail-receiver checks, all keyed by long IDs.
 * The getters return nullable types, so a missing entry can be told apart from a stored value.
 * ClearEntries drops selected IDs and Clear drops everything.
 */
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Interfaces
{
	public interface IInstructionCache
	{
		long? GetRelationId(long id);
		void SetRelationId(long id, long relationId);
		void ClearEntries(IEnumerable<long> ids);
		long? GetParentId(long id);
		void SetParentId(long id, long relationId);
		ICollection<long> ActualReceivers { get; set; }
		void Clear();
		bool? IsUserReceiver(long mailId, long userId);
		void SetReceiverCheck(long mailId, long userId, bool result);
	}
}
