using System.ComponentModel;


namespace TalbeVia.VisualControls.InstructionSimpleControls
{
    /// <summary>
    /// A rich edit control whose Font property passes straight through to the base control.
    /// </summary>
    public class LDRichEditControl : DevExpress.XtraRichEdit.RichEditControl
    {
        private System.ComponentModel.IContainer components = null;

        public LDRichEditControl()
		{
			InitializeComponent();
		}

        public override System.Drawing.Font Font
        {
            get
            {
                return base.Font;
            }

            set
            {
                base.Font = value;
            }
        }

        /// <summary> 
		/// Освободить все используемые ресурсы.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components is created in InitializeComponent, so it is always disposed here when
				// disposing is true.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Требуемый метод для поддержки конструктора — не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
        }
		#endregion
	}
}
