using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Where the instruction preview pane is shown, or Off to hide it.
    /// </summary>
    public enum InstructionListPreviewMode
    {
        Bottom,
        Right,
        Off,
        /// <summary>Размещение выбирается по форме вкладки; value not given by any source; next free value.</summary>
        Auto = 3
    }
}
