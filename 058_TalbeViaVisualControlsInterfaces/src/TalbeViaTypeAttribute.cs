using System;

namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// The base class for TalbeVia attributes, using for marking visual controls and controllers with special attributes.
	/// </summary>
	public abstract class TalbeViaTypeAttribute : Attribute
	{
		/// <summary>
		/// Read only after construction, so every derived marker attribute carries exactly one type
		/// name.
		/// </summary>
		private string typeNameVal;

        /// <summary>
        /// 	Name of the type.
        /// </summary>
        /// <remarks>
        /// 	Usually this property using for construct assemblyname, which needed for create instance via reflection.
        /// </remarks>
        public string TypeName
		{
			get { return typeNameVal; }
		}

        /// <summary>
        /// 	Creates new instance of the TalbeViaTypeAttribute.
        /// </summary>
        /// <param name="typeNameVal">	
        /// 	Name of type.
        /// </param>
        public TalbeViaTypeAttribute(String typeNameVal)
		{
			// Not checked for null or empty. A wrong name only shows up when the type is resolved
			// by name.
			this.typeNameVal= typeNameVal;
		}
	}
}
