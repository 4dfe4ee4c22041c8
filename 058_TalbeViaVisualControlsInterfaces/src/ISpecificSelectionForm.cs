/*
 * Lets a selection form get and set parent object attributes.
 */
using System.Collections.Generic;

namespace TalbeVia.VisualControls.Interfaces
{
	public interface ISpecificSelectionForm
	{
		IDictionary<string, object> ParentObjectAttributes { get; set; }
	}
}
