/*
 * Event argument for a source whose compound key changed, carrying the old and new keys next to
 * the source passed to the ViewableEventArgs base.
 */
using System;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Аргумент события выбора объекта.
	/// </summary>
	[Serializable]
	public class GuidChangedEventArgs : ViewableEventArgs
	{
		/// <summary>
		/// Set only in the constructor without null checks, so either key may be null.
		/// </summary>
		private CommonTypes.CompoundKey oldID;
		private CommonTypes.CompoundKey newID;

		/// <exclude />
		public CommonTypes.CompoundKey OldGuid
		{ get { return oldID; } }

		/// <exclude />
		public CommonTypes.CompoundKey NewGuid
		{ get { return newID; } }

		/// <exclude />
		public GuidChangedEventArgs(IViewable source, CommonTypes.CompoundKey oldGuid, CommonTypes.CompoundKey newGuid)
			: base(source)
		{
			oldID = oldGuid;
			newID = newGuid;
		}
	}
}
