/*
 * Event argument classes with fixed payloads: a bar or a bar item, a grid view operation, and the
 * previous and new keys of a displayed group. Each value is set only in a constructor and exposed
 * through a read-only property.
 */
using System;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.Interfaces
{
	#region Bar Events
	public class BarEventArgs:EventArgs
	{
		private IBar barRef;
		private IBarItem barItemRef;
		public IBar Bar
		{
			get {return barRef;}
		}
		public IBarItem BarItem
		{
			get {return barItemRef;}
		}
		/// <summary>
		/// Only the bar is stored, so BarItem returns null for arguments built here.
		/// </summary>
		public BarEventArgs(IBar bar)
		{
			barRef = bar;
		}
		/// <summary>
		/// Only the item is stored, so Bar returns null; a handler has to check which of the two is
		/// set.
		/// </summary>
		public BarEventArgs(IBarItem barItem)
		{
			barItemRef = barItem;
		}

	}

	#endregion

	#region GridViewOperation
	public class GridViewOperationEventArgs:EventArgs
	{
		private EventOperation _currentOperation;

		public GridViewOperationEventArgs(EventOperation operation)
		{
			_currentOperation = operation;
		}
		public EventOperation CurrentOperation
		{
			get{return _currentOperation;}
		}
	}
	#endregion

	#region DisplayedGroupChangedEventArgs
	public class DisplayedGroupChangedEventArgs:EventArgs
	{
		private object _previosGroupKey;
		private object _newGroupkey;

		/// <summary>
		/// Both keys are untyped objects stored exactly as given, and either may be null.
		/// </summary>
		public DisplayedGroupChangedEventArgs(object previosKey, object newKey)
		{
			_previosGroupKey = previosKey;
			_newGroupkey = newKey;
		}
		public object PreviosGroupKey
		{
			get{return _previosGroupKey;}
		}
		public object NewGroupkey
		{
			get{return _newGroupkey;}
		}
	}
	#endregion
}
