using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls.Utils
{
	/// <summary>
	/// Represents the 'ControllerFactory' class,
	/// which holds the current 'IApplicationControllers' instance
	/// </summary>
	public static class ControllerFactory
	{
		#region [ Public Static Properties ]
		/// <summary>
		/// Gets or sets the current 'IApplicationControllers' instance
		/// </summary>
		public static IApplicationControllers Current { get; set; }
		#endregion
	}
}
