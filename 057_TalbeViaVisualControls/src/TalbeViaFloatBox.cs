/*
 * A numeric editor control built around one DevExpress TextEdit that fills the control, with a
 * numeric "f2" mask by default. The base class reads and writes the value through GetInternalValue
 * and SetInternalValue. Reading converts the editor's EditValue to double. When the editor loses
 * focus, the value is checked against MinValue and MaxValue, and focus is sent back if it is out
 * of range. Edit mode switches the editor to read-only and changes its background, and resizing
 * keeps the control's height equal to the editor's.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using TalbeVia.VisualControls.Interfaces;
using TalbeVia.CommonTypes.Attributes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.VisualControls.TypeEditors;
using TalbeVia.CommonTypes;
using System.Drawing.Design;

namespace TalbeVia.VisualControls
{
	/// <summary>
	/// Description of FloatBox.
	/// </summary>
    [TalbeViaCategoryAttribute("Редактирование атрибутов")]
    [TalbeViaVisualControlAttribute("FloatBox")]
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    [TalbeViaDisplayName("Вещественное число")]
    [TalbeViaDescription("Элемент для редактирования вещественных реквизитов")]
    [TypeConverter(typeof(ControlConverter))]
    public class TalbeViaFloatBox : TalbeViaDecimalEditControl
    {

		/// <summary>
		/// используется в конструкторе формы
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		#region [ Элементы управления ]
		/// <summary>
		/// The only child control; every property and event below works on it.
		/// </summary>
		private DevExpress.XtraEditors.TextEdit textEdit;
		#endregion


		#region [ Конструкторы и деструкторы ]

		#region public TalbeViaFloatBox()

		public TalbeViaFloatBox()
		{
			InitializeComponent();
		}
		#endregion
		#endregion


		#region [ Методы ]

		protected override double GetInternalValue()
		{
			try
			{
				return Convert.ToDouble(textEdit.EditValue);
			}
			catch (FormatException)
			{
				return 0;
			}
		}

		protected override void SetInternalValue(object value)
		{
			// The value is stored as given; the mask, used as the display format, controls how it
			// looks.
			textEdit.EditValue = value;
		}

        #endregion

        #region [ Свойства ]

        /// <summary>
        /// Gives derived controls direct access to the inner editor.
        /// </summary>
        protected TextEdit TextEditControl { get { return this.textEdit; } }

        [DisplayName("Маска ввода (MaskType)")]
        [Category("Основные свойства")]
        public DevExpress.XtraEditors.Mask.MaskType MaskType
        {
            // Writes straight into the editor's mask and replaces the Numeric type set in
            // InitializeComponent.
            get { return this.textEdit.Properties.Mask.MaskType; }
            set { this.textEdit.Properties.Mask.MaskType = value; }
        }

        [DisplayName("Маска ввода (EditValue)")]
        [Category("Основные свойства")]
        public string MaskEditValue
        {
            // Replaces the default "f2" mask string.
            get { return this.textEdit.Properties.Mask.EditMask; }
            set { this.textEdit.Properties.Mask.EditMask = value; }
        }

        #region public System.Drawing.Font Font

        /// <summary>
        /// Получает или заданет шрифт элемента управления
        /// </summary>
        [DisplayName("Шрифт")]
        public System.Drawing.Font Font
        {
            get
            {
                // Only the inner editor's font is read or changed.
                return textEdit.Font;
            }
            set
            {
                textEdit.Font = value;
            }
        }
        #endregion
        #region public bool TabStop

        [DefaultValue(true)]
        public bool TabStop 
        {
            get 
            {
                return textEdit.TabStop;
            }
            set 
            {
                // Sets the inner editor and this control together, so Tab stops or skips both the
                // same way.
                textEdit.TabStop = value;
                base.TabStop = value;
            }
        }
        #endregion
        protected override void ChangeEditMode(bool edit)
		{
			// The editor is made read-only rather than disabled, and its background colour changes
			// with the mode.
			textEdit.Properties.ReadOnly = !edit;
            this.textEdit.BackColor = edit ? SystemColors.Window : SystemColors.Control; //'cause the people want to see the control even we cannot change it
        }
        #endregion


		#region [ Обработчики событий ]

		[Browsable(true)]
		public event System.EventHandler Changed
		{
			add
			{
				// Subscribers are attached directly to the editor's TextChanged, so they fire on
				// every text change.
				textEdit.TextChanged += value;
			}
			remove
			{
				textEdit.TextChanged -= value;
			}
		}	

		private void TalbeViaFloatBox_Resize(object sender, System.EventArgs e)
		{
			((Control)sender).Height = this.textEdit.Height;
		}

		private void spinEdit_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (MaxLength > 0)
			{
				int count = this.textEdit.Text.Length;
				if (count <= MaxLength)
				{
					return;
				}
			}
		}

		private void textEdit_Leave(object sender, EventArgs e)
		{
			// Text that cannot be parsed reads as 0 and is checked as 0. For example, with
			// MinValue 0 and MaxValue 100, typing 150 sends focus back to the editor, so the user
			// cannot leave the field until the value is in range.
			var realValue = CommonUtils.ConvertTo<decimal>(GetInternalValue());
			if (realValue < this.MinValue || realValue > this.MaxValue)
			{
				textEdit.Focus();
			}
		}
		#endregion

		#region [ Dispose ]

		#region protected override void Dispose( bool disposing )
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the base handles the rest.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#endregion

		#region [ Component Designer generated code]
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textEdit = new DevExpress.XtraEditors.TextEdit();
			((System.ComponentModel.ISupportInitialize) (this.textEdit.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// textEdit
			// 
			this.textEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textEdit.Location = new System.Drawing.Point(0, 0);
			this.textEdit.Name = "textEdit";
			// 
			// 
			// 
			this.textEdit.Properties.Mask.EditMask = "f2";
			this.textEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
			this.textEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
			this.textEdit.Size = new System.Drawing.Size(150, 20);
			this.textEdit.TabIndex = 0;
			this.textEdit.Leave += new System.EventHandler(this.textEdit_Leave);
			// 
			// TalbeViaFloatBox
			// 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textEdit);
			this.Name = "TalbeViaFloatBox";
			this.Size = new System.Drawing.Size(150, 20);
			this.Resize += new System.EventHandler(this.TalbeViaFloatBox_Resize);
			((System.ComponentModel.ISupportInitialize) (this.textEdit.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
