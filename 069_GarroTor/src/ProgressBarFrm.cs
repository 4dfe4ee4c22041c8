/*
 * A small wait window: a fixed tool window centred on screen and kept off the taskbar, filled by a
 * marquee bar that animates without showing any amount done.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace GarroTor
{
    /// <summary>
    /// Окно ожидания, которое показывается на время долгой операции.
    /// </summary>
    public class ProgressBarFrm : XtraForm
    {
        public ProgressBarFrm()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            // With no close box, the caller has to close it.
            ControlBox = false;
            Text = "Подождите...";
            ClientSize = new Size(300, 40);
            var progress = new MarqueeProgressBarControl { Dock = DockStyle.Fill };
            Controls.Add(progress);
        }
    }
}
