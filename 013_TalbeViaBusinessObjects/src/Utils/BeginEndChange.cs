/*
 * Declares callbacks run around an attribute change, each given the attribute name and value. The
 * begin callback returns a bool.
 */
using System;

namespace TalbeVia.BusinessObjects.Utils
{
	public delegate bool BeginChangeCallback (String attributeName, object value);
	public delegate void EndChangeCallback (String attributeName, object value);
}
