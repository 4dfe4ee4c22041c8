/*
 * Pairs a Guid identifier with its display text as a value.
 */
using System;

namespace TalbeVia.SmartControls.Interfaces
{
	public struct DefaultValueStruct
	{
		public Guid ID;
		public string Text;

		public DefaultValueStruct(Guid id, string text)
		{
			ID = id;
			Text = text;
		}
	}
}
