/*
 * Dictionary-backed IDataRow whose getters first verify that the member was requested, raising
 * QueryException otherwise, then cast the stored object directly. The dictionary is kept by
 * reference, so later changes the caller makes to it are visible through the row.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;

namespace TalbeVia.SmartControls.ObjectListWrapper
{
	public class DataRowWrapperLight : IDataRow
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private readonly Dictionary<string, object> _members;

        public DataRowWrapperLight(Dictionary<string, object> members)
		{
			_members = members;
		}

		public object GetObject(string member)
		{
			Check(member);
			return _members[member];
		}

		public string GetString(string member)
		{
			Check(member);
			return (string) _members[member];
		}

		public byte[] GetBytes(string member)
		{
			Check(member);
			return (byte[]) _members[member];
		}

		public int GetInt(string member)
		{
			Check(member);
		    // Only the int getter maps null to 0. Unboxing null in GetDate, GetGuid or GetLong
		    // throws, and a stored value of the wrong type raises InvalidCastException in any
		    // casting getter.
		    if (_members[member] == null) return 0;
			return (int) _members[member];
		}

		public DateTime GetDate(string member)
		{
			Check(member);
			return (DateTime) _members[member];
		}

		public Guid GetGuid(string member)
		{
			Check(member);
			return (Guid) _members[member];
		}

		public long GetLong(string member)
		{
			Check(member);
			return (long) _members[member];
		}

		private void Check(string key)
		{
			if (!_members.ContainsKey(key))
                throw new QueryException(log, "Атрибут [{0}] не был запрошен", key);
		}

	}
}
