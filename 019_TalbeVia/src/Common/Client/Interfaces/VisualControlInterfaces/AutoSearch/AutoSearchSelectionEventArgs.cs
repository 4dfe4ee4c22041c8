using System;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch
{
	/// <summary>
	/// Объект, ожидающий выбор объекта в дополняющем комбобоксе (выбор сделан)
	/// </summary>
	public class AutoSearchSelectionEventArgs : EventArgs
	{
		/// <summary> Выбранный объект </summary>
		public IAutoSearchItem SelectedValue { get; private set; }

		/// <summary>
		/// The selected item is stored as passed and cannot be replaced after construction.
		/// </summary>
		public AutoSearchSelectionEventArgs(IAutoSearchItem selectedValues)
		{
			SelectedValue = selectedValues;
		}
	}
}
