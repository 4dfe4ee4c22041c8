// Stand-in for the DevExpress library: data-related enums and selection events.
using System;
using System.ComponentModel;

namespace DevExpress.Data
{
	public enum ColumnSortOrder { None, Ascending, Descending }
	public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

	/// <summary>A list whose rows have detail lists (master-detail in the grids).</summary>
	public interface IRelationList
	{
		int RelationCount { get; }
		string GetRelationName(int index, int relationIndex);
		System.Collections.IList GetDetailList(int index, int relationIndex);
		bool IsMasterRowEmpty(int index, int relationIndex);
	}

	public class SelectionChangedEventArgs : EventArgs
	{
		public SelectionChangedEventArgs() : this(CollectionChangeAction.Refresh) { }
		public SelectionChangedEventArgs(CollectionChangeAction action) { Action = action; }
		public CollectionChangeAction Action { get; }
	}
	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
