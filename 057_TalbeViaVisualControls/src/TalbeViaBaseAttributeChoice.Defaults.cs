using System.Collections.Generic;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls
{
	public partial class TalbeViaBaseAttributeChoice
	{
		/// <summary>
		/// Clears the available values: the control is no longer backed by a list.
		/// </summary>
		public virtual void ClearAvailableValues()
		{
			UnsubscribeListChanged();
			ObjectListValues = null;
		}

		/// <summary>
		/// Opens the selection dialog of the control. A choice control without its own dialog shows none and returns null.
		/// </summary>
		public virtual ISelectDialogResult OpenSelectDialog()
		{
			return null;
		}

		/// <summary>
		/// Sets the values of the control; the base takes the first value as the control's value.
		/// </summary>
		/// <param name="value">Values to set.</param>
		/// <param name="ignoreAvailableList">Whether values missing from the available list are kept as given.</param>
		protected virtual void SetValue(IList<AttributeValue> value, bool ignoreAvailableList)
		{
			Value = value != null && value.Count > 0 ? value[0] : default(AttributeValue);
		}
	}
}
