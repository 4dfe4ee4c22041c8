using System;
using System.Windows.Forms;
using TalbeVia.Configuration;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Panel above the nomenclature list: the year whose nomenclatures are shown, kept in the user
    /// configuration, and the check box that limits the department tree to the departments owning
    /// nomenclatures of that year.
    /// </summary>
    public class NomenclaturePanel : UserControl
    {
        private readonly Label lblYear = new Label();
        private readonly NumericUpDown numYear = new NumericUpDown();
        private readonly CheckBox cbDepartments = new CheckBox();

        /// <summary>
        /// Raised when the year or the check box changes; the sender is the changed control, so a
        /// CheckBox sender means the department filter changed.
        /// </summary>
        public event EventHandler FilterChanged;

        public NomenclaturePanel()
        {
            lblYear.AutoSize = true;
            lblYear.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblYear", "lblYear");
            lblYear.Dock = DockStyle.Left;
            numYear.Minimum = 1900;
            numYear.Maximum = 9999;
            numYear.Width = 70;
            numYear.Dock = DockStyle.Left;
            int year = ConfigurationHelper.UserConfig.GetConfigurationInt(ConfigurationConstants.NomenclaturePanel,
                ConfigurationConstants.NomenclatureYear, DateTime.Today.Year);
            numYear.Value = Math.Max(numYear.Minimum, Math.Min(numYear.Maximum, year));
            cbDepartments.AutoSize = true;
            cbDepartments.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "cbNomenclatureDepartments", "cbNomenclatureDepartments");
            cbDepartments.Dock = DockStyle.Left;
            Controls.Add(cbDepartments);
            Controls.Add(numYear);
            Controls.Add(lblYear);
            Height = numYear.Height;
            numYear.ValueChanged += OnFilterChanged;
            cbDepartments.CheckedChanged += OnFilterChanged;
        }

        /// <summary>
        /// The chosen year.
        /// </summary>
        public int NumValue
        {
            get { return (int)numYear.Value; }
        }

        private void OnFilterChanged(object sender, EventArgs e)
        {
            if (sender == numYear)
                ConfigurationHelper.UserConfig.SetConfigurationInt(ConfigurationConstants.NomenclaturePanel,
                    ConfigurationConstants.NomenclatureYear, NumValue);
            if (FilterChanged != null)
                FilterChanged(sender, e);
        }
    }
}
