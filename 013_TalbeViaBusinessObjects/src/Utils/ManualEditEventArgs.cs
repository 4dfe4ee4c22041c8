using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// Arguments for a manual edit event of an <see cref="IViewable"/>.
	/// </summary>
	public class ManualEditEventArgs : ViewableEventArgs
	{
		#region Construction

		/// <summary>
		/// Creates a new instance of <see cref="ManualEditEventArgs"/>.
		/// </summary>
		/// <param name="source">The <see cref="IViewable"/> that has produced the event.</param>
		public ManualEditEventArgs(IViewable source)
			: base(source)
		{
		}

		/// <summary>
		/// Creates a new instance of <see cref="ManualEditEventArgs"/>.
		/// </summary>
		/// <param name="sourceID">The identifier of the source <see cref="IViewable"/> that has produced the event.</param>
		public ManualEditEventArgs(long sourceID)
			: base(sourceID)
		{
		}

		#endregion // Construction
	}
}
