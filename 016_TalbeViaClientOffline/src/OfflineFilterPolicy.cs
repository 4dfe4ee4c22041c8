/*
 * Filter policy for offline mode that classes every request as offline, whatever object, container
 * or list it names.
 */
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;

namespace TalbeVia.Client.Offline
{
	public class OfflineFilterPolicy:IFilterPolicy
	{
		#region IFilterPolicy Members

		public bool IsOfflineRequest(CompoundKey objectID, string objectType, CompoundKey containerID, string containerType, string listName)
		{
			return true;
		}

		#endregion

		#region IFilterPolicy Members


		public IDataManager DataManager
		{
			get;
			set;
		}

		#endregion
	}
}
