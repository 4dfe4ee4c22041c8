using System.Collections.Generic;

namespace TalbeVia.VisualControls
{
	/// <summary>
	/// List of avaliable buttons
	/// </summary>
	public enum ButtonAction
	{
		/// <summary>
		/// Actions offered by the list toolbar buttons.
		/// </summary>
		Add,		
		Remove,		
		MoveUp,		
		MoveDown,		
		ViewInfo		
	}
}
