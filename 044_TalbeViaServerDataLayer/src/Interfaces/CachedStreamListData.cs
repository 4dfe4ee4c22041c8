/*
 * Wraps a CachedListData and exposes its DependentObjects set through a property; both reads and
 * writes go straight to the wrapped instance.
 */
using System.Collections.Generic;

namespace TalbeVia.Server.DataLayer.Interfaces
{
	public class CachedStreamListData
	{
		public CachedStreamListData(CachedListData data)
		{
			_data = data;
		}

		private CachedListData _data;

		public HashSet<long> DependentObjects
		{
			get
			{
				return _data.DependentObjects;
			}
			set
			{
				_data.DependentObjects = value;
			}
		}
	}
}
