/*
 * Carries a mouse event raised by a multiple-values text box, adding the box that raised it to the
 * standard WinForms mouse data.
 */
using System.Windows.Forms;


namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl.MVEventArgs
{
    public class MvTextBoxMouseEventArgs : MouseEventArgs
    {
        public MvTextBoxMouseEventArgs( MouseButtons button, int clicks, int x, int y, int delta ) : base( button, clicks, x, y, delta ) {}

        public MvTextBoxMouseEventArgs( MouseButtons button, int clicks, int x, int y, int delta, IMultipleValuesTextBox box ) : this( button, clicks, x, y, delta )
        {
            Box = box;
        }

        /// <summary>
        /// Box is not compared, so args from different boxes with the same button, clicks, position
        /// and delta are equal.
        /// </summary>
        public override bool Equals( object obj )
        {
            var e = obj as MvTextBoxMouseEventArgs;

            if ( e == null )
            {
                return false;
            }

            return Button == e.Button  &&
                   Clicks == e.Clicks  &&
                   X      == e.X       &&
                   Y      == e.Y       &&
                   Delta  == e.Delta;
        }

        /// <summary>
        /// Sums the compared fields except Button, so equal args hash alike; X=3, Y=4, Delta=0,
        /// Clicks=1 gives 8.
        /// </summary>
        public override int GetHashCode()
        {
            return X + Y + Delta + Clicks;
        }

        public IMultipleValuesTextBox Box { get; private set; }
    }
}
