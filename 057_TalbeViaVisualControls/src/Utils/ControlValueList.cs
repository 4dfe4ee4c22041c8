/*
 * Keeps control values in the order added and looks them up by Guid, by the id converted from the
 * Guid, or by text; each lookup returns the first match, so a duplicate added later is never
 * found.
 */
using System.Collections.Generic;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.VisualControls.Utils
{
	/// <summary>
	/// List of values set to a control directly (not taken from an object list)
	/// </summary>
	internal class ControlValueList : IEditableControlValueList
	{
		private readonly List<ControlValueElement> _elements = new List<ControlValueElement>();

		public bool UseAdvancedText { get; set; }

		public void Clear()
		{
			_elements.Clear();
		}

		public void Add(ControlValueElement elem)
		{
			_elements.Add(elem);
		}

		public string FindText(System.Guid id)
		{
			foreach (var element in _elements)
			{
				if (element.ID == id)
					return UseAdvancedText ? element.AdvancedText : element.Name;
			}
			return string.Empty;
		}

		public ControlValueElement FindText(string text, bool ignoreCase)
		{
			return FindText(text, ignoreCase, null);
		}

		public ControlValueElement FindText(string text, bool ignoreCase, IList<long> ignoreIdList)
		{
			if (text == null)
				return null;

			foreach (var element in _elements)
			{
				if (ignoreIdList != null && ignoreIdList.Contains(element.ID.ConvertToLong()))
					continue;

				// The name always counts; the secondary text counts only with UseAdvancedText, so
				// with that flag an element matches on either.
				if (string.Compare(element.Name, text, ignoreCase) == 0 ||
					(UseAdvancedText && string.Compare(element.AdvancedText, text, ignoreCase) == 0))
					return element;
			}
			return null;
		}

		public ControlValueElement FindElement(long id)
		{
			foreach (var element in _elements)
			{
				if (element.ID.ConvertToLong() == id)
					return element;
			}
			return null;
		}
	}
}
