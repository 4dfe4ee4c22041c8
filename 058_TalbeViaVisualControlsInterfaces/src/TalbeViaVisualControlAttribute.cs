namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// Attribute which mark type of visual control.
	/// </summary>
	public class TalbeViaVisualControlAttribute : TalbeViaTypeAttribute
	{
        /// <summary>
        /// Constructor of type visual control attribute
        /// </summary>
        /// <param name="typeNameVal">Value of parameter assembly name</param>
        public TalbeViaVisualControlAttribute(string typeNameVal) : base(typeNameVal)
        {
        }
	}
}
