/*
 * Holds one table row's cell values keyed by column name; the dictionary exists from construction.
 */
using System.Collections.Generic;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.DisplayedData
{
	public class TableViewValue
	{
		private IDictionary<string, object> _columnValues = new Dictionary<string, object>();

		public IDictionary<string, object> ColumnValues
		{
			get { return _columnValues; }
		}
	}
}
