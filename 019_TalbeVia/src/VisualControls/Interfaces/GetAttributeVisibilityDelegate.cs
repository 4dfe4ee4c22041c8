/*
 * Delegate returning a list of attribute values, used by IAttributeChoiceView.GetVariants.
 */
using System.Collections.Generic;
using TalbeVia.CommonTypes;

namespace TalbeVia.VisualControls.Interfaces
{
	public delegate List<AttributeValue> GetAttributeValueListDelegate();
}
