using System;

namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// Attribute which marks category of attribute editor.
	/// </summary>
	public class TalbeViaCategoryAttribute : Attribute
	{
		/// <summary>
		/// Set once in the constructor and never changed, so the category of an editor is fixed for
		/// its lifetime.
		/// </summary>
		private string categoryVal;		//name of category.

        /// <summary>
        /// Name of category.
        /// </summary>
        public string Category
		{
			get { return categoryVal; }
		}

        /// <summary>
        /// Create new category set with param 
        /// </summary>
        /// <param name="category">Value of createed attribute</param>
		public TalbeViaCategoryAttribute(string category)
		{
			// A null or empty name is stored as is; nothing here checks it.
			categoryVal= category;
		}
	}
}
