/*
 * Exposes extra object attributes through a getter-only string-keyed dictionary.
 */
using System.Collections.Generic;

namespace TalbeVia.VisualControls.Interfaces
{
	public interface IComplexAttribute
	{
		IDictionary<string, object> AdditionalObjectAttributes { get; }
	}
}
