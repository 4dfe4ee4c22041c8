/*
 * Shows a 15-by-15 icon with a tooltip for one of four receiver-permission states, taking the
 * images and texts from the project resources in SetState.
 */
using System.Windows.Forms;

namespace TalbeVia.VisualControls
{
    public partial class ReceiversLimitIndicator : UserControl
    {
        public enum IndicatorState
        {
            Undefined, AllAllowed, DeniedPartly, AllDenied
        }
        
        /// <summary>
        /// Starts as Undefined, the enum's zero value, so constructing with Undefined returns early
        /// in SetState and leaves the picture empty.
        /// </summary>
        IndicatorState _state;
        public ReceiversLimitIndicator() : this(IndicatorState.AllAllowed) { }
        public ReceiversLimitIndicator(IndicatorState state)
        {
            InitializeComponent();
            SetState(state);
        }

        public void SetState(IndicatorState state)
        {

            // Repeating the current state does nothing, so callers can set it on every change
            // without reloading the image and tooltip.
            if (_state == state) return;

            if (state == IndicatorState.Undefined)
            {
                pictureBox1.Image = null;
                toolTip1.RemoveAll();
            }
            else if (state == IndicatorState.AllAllowed)
            {
                pictureBox1.Image = Properties.Resources.AllAllowed;
                toolTip1.SetToolTip(pictureBox1, Properties.Resources.AllReceiversAllowed);
            }
            else if (state == IndicatorState.DeniedPartly)
            {
                pictureBox1.Image = Properties.Resources.DeniedPartly;
                toolTip1.SetToolTip(pictureBox1, Properties.Resources.ReceiversDeniedPartly);
            }
            else
            {
                // Reached for AllDenied and also for any other integer cast to IndicatorState.
                pictureBox1.Image = Properties.Resources.AllDenied;
                toolTip1.SetToolTip(pictureBox1, Properties.Resources.AllReceiversDenied);
            }
            _state = state;
        }
        /// <summary>
        /// Moves only the inner picture within the control; the control's own size stays as the
        /// designer set it.
        /// </summary>
        public void SetImagePosition(int left, int top)
        {
            pictureBox1.Left = left;
            pictureBox1.Top = top;
        }
    }
}
