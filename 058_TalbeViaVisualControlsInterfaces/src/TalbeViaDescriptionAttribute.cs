using System;

namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// Attribute which marks description of controller or view.
	/// </summary>
	public class TalbeViaDescriptionAttribute : Attribute
	{
		/// <summary>
		/// Fixed after construction; the attribute exposes no way to change the description later.
		/// </summary>
		private string descriptionVal;

        /// <summary>
        /// Value of description
        /// </summary>
        public string Description
		{
			get { return descriptionVal; }
		}

        /// <summary>
        /// Create new object which stored description attribute of controller
        /// </summary>
        /// <param name="descriptionVal">Value of param display description</param>
		public TalbeViaDescriptionAttribute(string descriptionVal)
		{
			// Stored without checks, so null gives a null Description.
			this.descriptionVal= descriptionVal;
		}
	}
}
