/*
 * Adapts DataTable input and null results for IAttributeCollection child lists: table rows become
 * ID sequences, one-child tables go to the concrete collection, and absent many-child lists read
 * as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.Application;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils
{
	public static class ChildListExtenders
	{
		/// <summary>
		/// Для правильности работы метода в таблице обязательно должна быть колонка "ID".
		/// </summary>
		public static void SetManyChild(this IAttributeCollection members, string childName, DataTable table)
		{
			// A null table or one without an ID column passes null instead of a sequence;
			// otherwise IDs are read lazily, when the overload enumerates them.
			members.SetManyChild(childName,
				table == null || !table.Columns.Contains("ID") ? null : table.Rows.Cast<DataRow>().Select(r => r.AsLong("ID")));
		}

		public static void SetOneChild(this IAttributeCollection members, string childName, DataTable table, IEntity childEntity)
		{
			// Other IAttributeCollection implementations are silently skipped.
			AttributeCollection attributeCollection = members as AttributeCollection;
			if (attributeCollection == null)
				return;
			attributeCollection.SetOneChild(childName, table, childEntity);
		}

		/// <summary>
		/// Shared zero-length array; as an IList it is fixed-size, so Add on it throws.
		/// </summary>
		private static readonly IList<long> emptyList = new long[0];

		public static IList<long> GetManyChildList(this IAttributeCollection members, string value)
		{
			IList<long> result = members.GetManyChild(value);
			// Callers can enumerate the result without a null check.
			if (result == null)
				return emptyList;

			return result;
		}
	}
}
