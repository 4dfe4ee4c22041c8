using System.Collections.Generic;
using System.Collections;


namespace TalbeVia.VisualControls.Utils
{
	/// <summary>
	/// Interface for working with list of ControlValueElements, searching etc.
	/// </summary>
	internal interface IControlValueList
	{
		#region [ Public Methods ]

		/// <summary>
		/// Finds text assosiated with Guid,
		/// Uses binary search algorithm, so the list must be SORTED before calling this method
		/// </summary>
		/// <param name="id">Guid, by which to search</param>
		/// <returns>text</returns>
		string FindText(System.Guid id);

		/// <summary>
		/// Finds Guid assosiated with specified text. Uses the specified comparison type and analyze all decendants.
		/// </summary>
		/// <param name="text">Text to search.</param>
		/// <param name="ignoreCase">If comparison case insensitive.</param>
		/// <returns>Guid if found, null otherwise</returns>
		ControlValueElement FindText(string text, bool ignoreCase);

		/// <summary>
		/// Finds Guid assosiated with specified text.
		/// Uses the specified comparison type and analyze all decendants, but ignores list of specified guids
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="ignoreCase">if set to <c>true</c> [ignore case].</param>
		/// <param name="ignoreIdList">The list of ids not to process.</param>
		/// <returns>Guid if found, null otherwise</returns>
		ControlValueElement FindText(string text, bool ignoreCase, IList<long> ignoreIdList);

		/// <summary>
		/// Finding element by concrete id.
		/// </summary>
		/// <param name="id">As ChildByValue - ignored.</param>
		/// <returns></returns>
		ControlValueElement FindElement(long id);
		#endregion

		#region [ Public Properties ]

		bool UseAdvancedText { get; set; }
		#endregion
	}

	/// <summary>
	/// Editable control value list
	/// </summary>
	internal interface IEditableControlValueList : IControlValueList
	{
		/// <summary>
		/// Clears this instance.
		/// </summary>
		void Clear();
		/// <summary>
		/// Adds the specified element.
		/// </summary>
		/// <param name="elem">The element.</param>
		void Add(ControlValueElement elem);
	}
}
