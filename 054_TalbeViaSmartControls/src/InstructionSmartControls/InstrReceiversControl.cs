namespace TalbeVia.SmartControls.InstructionSmartControls
{
    /// <summary>
    /// Receivers field of an instruction form; its value is the form's receivers list.
    /// </summary>
    public class InstrReceiversControl : LDUserControl
    {
        /// <summary>
        /// The receivers as one line of text, as the form gives them; empty outside an
        /// instruction form.
        /// </summary>
        public string Values
        {
            get { return InstructionDataProvider != null ? InstructionDataProvider.GetRecieversListAsText() : string.Empty; }
        }
    }
}
