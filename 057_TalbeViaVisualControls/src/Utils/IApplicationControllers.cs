using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls.Utils
{
	/// <summary>
	/// Interface, providing the controller instances
	/// Used to get around the dependency between UI Library and BusinessLogicLayer
	/// </summary>
	public interface IApplicationControllers
	{
		#region [ Public Properties ]
		/// <summary>
		/// Singleton acsess to AttributeViewController
		/// </summary>
		IAttributeControllerFactory AttributeViewController { get; }
		
		/// <summary>
		/// The factory for attribute choice views, reached in the same way as
		/// AttributeViewController without a direct reference to the business logic layer.
		/// </summary>
		IAttributeControllerFactory AttributeChoiceViewController { get; }
		#endregion
	}
}
