using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase.Orders;
using TalbeVia.SmartControls.Resources;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Грид с результатами распознавания имён.
    /// </summary>
    public class NamesRecognResults : ObjectListGridView, INewArchitecture
    {
        private System.ComponentModel.IContainer components;

        public NamesRecognResults()
        {
            InitializeComponent();
            HasBlank = true;
            // NoElementsStub должен целиком заполнять весь грид
            NoElementsStub.Dock = DockStyle.Fill;
        }

        #region INewArchitecture Members

        /// <summary>
        /// Returns the selected object as T, or null.
        /// </summary>
        /// <returns>Selected object</returns>
        public T GetSelectedObject<T>() where T : class
        {
            return SelectedObject.Cast<T>(true);
        }

        #endregion

        /// <summary>
        /// Display object
        /// </summary>
        public override IDocumentViewDocument DisplayedObject
        {
            get
            {
                return base.DisplayedObject;
            }
            set
            {
                // Columns are fitted after the base setter loads the new object, so widths follow
                // the current rows.
                base.DisplayedObject = value;
                Grid.BestFitColumns();
            }
        }

        /// <summary>
        /// The getter always returns this resource key. A value given to the setter goes to the
        /// base but is not read back here.
        /// </summary>
        protected override string NoElementsText { get { return "lblNoNamesRecognitioned"; } set { base.NoElementsText = value; } }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary> 
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NamesRecognResults
            // 
            this.AllowFiltering = false;
            this.AllowGrouping = false;
            this.AllowMultipleSelection = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ColumnSettingsConfigNodeName = "DocNamesRecognResults";
            this.Name = "NamesRecognResults";
            this.StatusBarVisible = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Disposes the designer container first, then the base grid.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

    }
}
