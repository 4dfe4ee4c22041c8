/*
 * Base user control for instruction editors. It finds the hosting form's data provider on first
 * use and caches it. It gives derived controls virtual hooks for setup, localization and
 * validation. It gathers every nested control of the same type at any depth, and it disposes a
 * lazily created list of disposables along with the control.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public class LDUserControl : XtraUserControl
    {
        #region Private fields

        /// <summary>
        /// Filled on first read of InstructionDataProvider; derived classes may also set it
        /// directly.
        /// </summary>
        protected IInstructionFormDataProvider instructionDataProvider;
        private DisposableList _toDispose;

        #endregion

        #region Constructors

        public LDUserControl()
        {
            InitializeComponent();
            // A new control counts as already validated until a derived class says otherwise.
            DataValidated = true;
            NeedValidate = true;
        }

        #endregion        

        protected DisposableList ToDispose
        {
            get
            {
                // Created on first access, so controls that never use it allocate nothing.
                if (_toDispose == null)
                {
                    _toDispose = new DisposableList();
                }
                return _toDispose;
            }
        }

        public IInstructionFormDataProvider InstructionDataProvider
        {
            get
            {                
                // A null result is not cached, so reading this before the control is placed on a
                // provider form returns null and the lookup is retried on the next read.
                return instructionDataProvider ?? (instructionDataProvider = GetInstructionDataProvider(this));
            }
        }


        public static IInstructionFormDataProvider GetInstructionDataProvider(Control control)
        {
            var form = control.FindForm();

            // Also false when FindForm returns null because the control has no parent form yet.
            if (form is IInstructionFormDataProvider)
            {
                return form as IInstructionFormDataProvider;
            }
            else
            {
                return null;
            }
        }

        public virtual void Initialize()
        {
        }

        public virtual void RestoreLocalizationControl()
        {
        }

        public bool NeedValidate { get; set; }

        public virtual bool ValidateData()
        {
            // The base control accepts any data; derived controls override this to apply their own
            // checks.
            return true;
        }
        public virtual bool DataValidated { get; protected set; }

        public bool ChangedByUser { get; protected set; }

        public IList<LDUserControl> LDUserControls
        {
            get
            {
                // Includes descendants at any depth, not just direct children, listed as all
                // direct children first and then each child's subtree in turn.
                var controls =
                    this.AllControls.Where(x => x is LDUserControl).Cast<LDUserControl>().ToList();
                return controls;
            }
        }

        private IEnumerable<Control> AllControls
        {
            get { return GetAllControls(this.Controls.Cast<Control>().ToList()); }
        }

        private static IEnumerable<Control> GetAllControls(IEnumerable<Control> controls)
        {
            var result = new List<Control>();
            result.AddRange(controls);
            foreach (var control in controls)
            {

                // Recursion ends at controls with no children, whose empty list adds nothing.
                result.AddRange(GetAllControls(control.Controls.Cast<Control>().ToList()));
            }
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Null unless ToDispose was read at least once.
                if (_toDispose != null)
                {
                    _toDispose.Dispose();
                }                
            }
           
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
