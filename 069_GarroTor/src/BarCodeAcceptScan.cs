/*
 * Asks whether to recognize a barcode again for a document that already has one. DialogResult
 * gives the answer (OK for either yes button, Cancel for either no), and ForAll says whether that
 * answer covers the remaining documents.
 */
using System;
using System.Windows.Forms;

namespace GarroTor
{
    public partial class BarCodeAcceptScan : Form
    {
        public BarCodeAcceptScan(string fileName)
        {
            InitializeComponent();
            infoME.Text = infoME.Text.Replace("<filename>", fileName);
            // Closing the window without pressing a button leaves ForAll true.
            ForAll = true;
        }

        private void yesBtn_Click(object sender, EventArgs e)
        {
            ForAll = false;
        }
        private void noBtn_Click(object sender, EventArgs e)
        {
            ForAll = false;
        }
        private void yesForAllBtn_Click(object sender, EventArgs e)
        {
            ForAll = true;
        }
        private void noForAllBtn_Click(object sender, EventArgs e)
        {
            ForAll = true;
        }

        public bool ForAll { get; set; }
    }
}
