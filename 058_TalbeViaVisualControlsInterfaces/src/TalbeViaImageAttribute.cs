using System;
using System.Drawing;

namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// Attribute which marks image of controller and view.
	/// </summary>
	public class TalbeViaImageAttribute : Attribute
	{
	    /// <summary>
		/// Image for visualization controller.
	    /// </summary>
		public Image Image
		{
			get
			{
			    // This getter always returns null, so callers must handle a missing image.
			    return null;
			}
		}
	}
}
