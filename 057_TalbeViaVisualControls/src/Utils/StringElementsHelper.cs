using System.Collections.Generic;
using System.Text;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.DisplayedData;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.VisualControls.Utils
{
	/// <summary>
	/// Helper class for managing an string list
	/// </summary>
	internal static class StringElementsHelper
	{
		#region [ Constants ]
		/// <summary>
		/// Separator character
		/// </summary>
		public const char ElementsSeparator = ';';

		/// <summary>
		/// Separator and Space character
		/// </summary>
		public const char ElementsSeparatorSpace = ' ';
		#endregion

		#region [ Public Static Methods ]

		/// <summary>
		/// Finds the start of the last element
		/// </summary>
		/// <param name="text">Initail string</param>
		/// <param name="index">Starting index</param>
		/// <param name="excludeWhitespaces">If to exclude white spaces</param>
		/// <returns>Found element's start</returns>
		public static int GetElementStartIndex(string text, int index, bool excludeWhitespaces)
		{
			// Start is one past the last separator before index, or 0 when there is none; with "a;
			// b;c" and index 4 it is 2.
			int start = text.Substring(0, index).LastIndexOf(ElementsSeparator) + 1;
			if (excludeWhitespaces)
			{
				// Whitespace is skipped only after a separator (start > 0), so leading spaces of
				// the first element are kept.
				while (start > 0 && start < text.Length &&
					char.IsWhiteSpace(text[start]))
				{
					start++;
				}
			}
			return start;
		}

		/// <summary>
		/// Returns the position of the next separator at or after index, or the text length when no
		/// separator follows.
		/// </summary>
		public static int GetElementEndIndex(string text, int index)
		{
			int end = text.IndexOf(ElementsSeparator, index);
			if (end == -1)
			{
				end = text.Length;
			}
			return end;
		}


		/// <summary>
		/// IEnumerator - gets the elements list
		/// </summary>
		/// <param name="text">Initial string</param>
		/// <returns>Elements</returns>
		public static IEnumerable<string> GetElements(string text)
		{
			// Empty entries are dropped by the split, and entries of only whitespace are dropped
			// after trimming.
			string[] splitted = text.Split(new [] { ElementsSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
			foreach (string str in splitted)
			{
				string s = str.Trim();
				if (!string.IsNullOrEmpty(s))
				{
					yield return s;
				}
			}
		}
		/// <summary>
		/// Replaces the element.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="index">The index.</param>
		/// <param name="element">The element.</param>
		/// <param name="newIndex">The new position where to place cursor after replacement.</param>
		/// <returns></returns>
		public static string ReplaceElement(string text, int index, string element, out int newIndex)
		{
			int start = GetElementStartIndex(text, index, false);
			int end = GetElementEndIndex(text, index);
			// The separator that ends the element is consumed with it and put back after the new
			// element, so the new element stays apart from the text after it.
			bool separatorConsumed = false;
			if (end < text.Length && text[end] == ElementsSeparator)
			{
				end++;
				separatorConsumed = true;
			}
			
			StringBuilder newStr = new StringBuilder(text.Substring(0, start));
			if (newStr.Length > 0)
			{
				// A space is inserted only when text precedes the element, so a first element gets
				// no leading space.
				newStr.Append(' ');
			}
			newStr.Append(element.Trim());
			// The cursor goes right after the inserted element and before the remaining text; "a;
			// b;c" at index 4 with "X" gives "a; X;c" and 4.
			newIndex = newStr.Length;
			if (separatorConsumed)
			{
				newStr.Append(ElementsSeparator);
			}
			newStr.Append(text.Substring(end));            
			return newStr.ToString();
		}

		/// <summary>
		/// Gets the starting text.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="index">The index.</param>
		/// <returns></returns>
		public static string GetElementStartingText(string text, int index)
		{
			int start = GetElementStartIndex(text, index, true);
			// Index must lie within the text; the result is the typed part of the current element,
			// from its start up to index.
			return text.Substring(start, index - start).Trim();
		}

		public static string GetDisplayText(this AttributeValue value)
		{
			if (value.DisplayableValue == null)
				return string.Empty;
			// Tree and list values show their DisplayedValue rather than ToString(), and a null
			// DisplayedValue becomes an empty string.
			if (value.DisplayableValue is TreeViewValue)
			{
				TreeViewValue treeValue = value.DisplayableValue as TreeViewValue;
				return treeValue.DisplayedValue ?? string.Empty;
			}
			if (value.DisplayableValue is ListViewValue)
			{
				ListViewValue lvValue = value.DisplayableValue as ListViewValue;
				return lvValue.DisplayedValue ?? string.Empty;
			}
			return value.DisplayableValue.ToString();
		}
		public static ControlValueElement ToAutoSearch(this AttributeValue value)
		{
			string displayText = GetDisplayText(value);
			// The element id comes from PhysicalValue and the shown text from GetDisplayText.
			System.Guid guidValue = GuidHelper.GetGuid(value.PhysicalValue);
			ControlValueElement res = new ControlValueElement(guidValue, displayText)
			{
				AdvancedText = value.AdvancedText
			};
			return res;
		}
		#endregion
	}
}
