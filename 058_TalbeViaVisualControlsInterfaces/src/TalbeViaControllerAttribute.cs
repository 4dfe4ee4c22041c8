namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// Attribute which marks controller interfaces.
	/// </summary>
	public class TalbeViaControllerAttribute : TalbeViaTypeAttribute
	{
        /// <summary>
        /// Create new object wich stored type attribute of controller.
        /// </summary>
        /// <param name="typeNameVal">Value of assembly name</param>
        public TalbeViaControllerAttribute(string typeNameVal) : base(typeNameVal)
        {
        }
	}
}
