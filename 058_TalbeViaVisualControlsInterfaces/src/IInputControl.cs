using System.Windows.Forms;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// InputLocked and Enabled are separate settings; GetControl gives the Windows Forms control
    /// behind it.
    /// </summary>
    public interface IInputControl
    {
        bool InputLocked { get; set; }

        event KeyEventHandler KeyDown;

        Control GetControl();

        /// <summary>
        /// Gets or sets a value indicating whether the control can respond to user interaction.
        /// </summary>
        bool Enabled { get; set; }
    }
}
