/*
 * A track bar with a caption label above it and a value label to its right. The value label
 * follows the bar's changes.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace GarroTor.Controls
{
    /// <summary>
    /// Ползунок с подписью и текущим значением.
    /// </summary>
    public class FenreMexTrackBarControl : UserControl
    {
        private readonly LabelControl _caption = new LabelControl();
        private readonly LabelControl _value = new LabelControl();
        private readonly TrackBarControl _trackBar = new TrackBarControl();

        public FenreMexTrackBarControl()
        {
            _caption.Dock = DockStyle.Top;
            _value.Dock = DockStyle.Right;
            _trackBar.Dock = DockStyle.Fill;
            // The label updates only on EditValueChanged, so it stays empty until the first
            // change.
            _trackBar.EditValueChanged += (s, e) => _value.Text = CurentValue.ToString();
            // Docking is laid out from the last-added control back. So the caption takes the top,
            // the value label the right, and the track bar fills what remains.
            Controls.Add(_trackBar);
            Controls.Add(_value);
            Controls.Add(_caption);
        }

        /// <summary>
        /// Подпись над ползунком.
        /// </summary>
        public string Caption
        {
            get { return _caption.Text; }
            set { _caption.Text = value; }
        }

        public int MinValue
        {
            // Minimum and maximum pass straight through to the track bar's properties.
            get { return _trackBar.Properties.Minimum; }
            set { _trackBar.Properties.Minimum = value; }
        }

        public int MaxValue
        {
            get { return _trackBar.Properties.Maximum; }
            set { _trackBar.Properties.Maximum = value; }
        }

        /// <summary>
        /// Положение ползунка.
        /// </summary>
        public int CurentValue
        {
            get { return _trackBar.Value; }
            set { _trackBar.Value = value; }
        }
    }
}
