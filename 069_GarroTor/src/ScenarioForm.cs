/*
 * Scenario form whose three scan buttons come from its designer part; the constructor only builds
 * controls and Load does nothing.
 */
using DevExpress.LookAndFeel;

namespace GarroTor
{
// ReSharper disable once CheckNamespace
    using System;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    public partial class ScenarioForm : XtraForm
    {
        public ScenarioForm()
        {
            InitializeComponent();
        }

        private void ScenarioForm_Load(object sender, EventArgs e)
        {

        }
    }
}
