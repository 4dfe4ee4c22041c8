using System;

namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// Attribute whicn marks display name of controller and view.
	/// </summary>
	public class TalbeViaDisplayNameAttribute : Attribute
	{
		/// <summary>
		/// Fixed after construction, so a display name cannot change while the type is in use.
		/// </summary>
		private string displayNameVal;

        /// <summary>
        /// Value of diaplay name
        /// </summary>
        public string DisplayName
		{
			get { return displayNameVal; }
		}

        /// <summary>
        /// Create new object and initialize display attribute value
        /// </summary>
        /// <param name="displayNameVal">Value of param display name</param>
        public TalbeViaDisplayNameAttribute(string displayNameVal)
		{
			// Stored without checks, so null gives a null DisplayName.
			this.displayNameVal= displayNameVal;
		}
	}
}
