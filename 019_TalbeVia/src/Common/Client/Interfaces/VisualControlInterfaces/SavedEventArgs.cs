using System;
using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
	/// <summary>
	/// Результат сохранения объекта
	/// </summary>
	public class SavedEventArgs : EventArgs
	{
		/// <summary> Результат сохранения объекта </summary>
		public SavedResult Result { get; private set; }

		/// <summary>
		/// The result is fixed at construction and read-only for handlers.
		/// </summary>
		public SavedEventArgs(SavedResult result)
		{
			Result = result;
		}
	}
}
