/*
 * An integer editor for attributes of type Integer, built around one SpinEdit docked at the top of
 * the container. Value, which wraps the number in an AttributeValue, and ValueLD, which is a plain
 * int, both read and write the spin editor directly. MinValue and MaxValue are only stored; they
 * take effect when focus leaves the editor, where the value is clamped. The mask, spin-button and
 * tab-stop properties pass through to the editor's settings. MouseUp and GotFocus subscriptions
 * are attached to the inner editor, so handlers receive that editor's events rather than the
 * container's.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Контрол для отображения атрибута. Простые атрибуты (целые числа)
    /// </summary>
    [TalbeViaVisualControl(@"IntegerBox")]
    [TalbeViaCategory(@"Редактирование атрибутов")]
	[TalbeViaDisplayName("Целое число")]
	[TalbeViaDescription("Элемент для редактирования целочисленных реквизитов")]
    [TypeConverter(typeof(ControlConverter))]
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    public class TalbeViaIntegerBox : TalbeViaBaseAttributeView
    {
		  private SpinEdit numericUpDown1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// With the full Int32 range as defaults, the clamp on leaving the editor changes nothing
        /// until a limit is set.
        /// </summary>
        private int maxValueVal = Int32.MaxValue;
        private int minValueVal = Int32.MinValue;

        public TalbeViaIntegerBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit Dispose call; the base class
            // disposes in either case.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.numericUpDown1 = new DevExpress.XtraEditors.SpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Dock = System.Windows.Forms.DockStyle.Top;
            this.numericUpDown1.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.numericUpDown1.Location = new System.Drawing.Point(0, 0);
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Properties.Mask.EditMask = "d";
            this.numericUpDown1.Size = new System.Drawing.Size(150, 20);
            this.numericUpDown1.TabIndex = 0;
            this.numericUpDown1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.numericUpDown1_KeyDown);
            this.numericUpDown1.Leave += new System.EventHandler(this.numericUpDown1_Leave);
            // 
            // TalbeViaIntegerBox
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.numericUpDown1);
            this.Name = "TalbeViaIntegerBox";
            this.Size = new System.Drawing.Size(150, 20);
            this.Resize += new System.EventHandler(this.TalbeViaIntegerBox_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Limits this editor to Repository.Attribute members whose data type is Integer.
        /// </summary>
        [AttributeEditorParameters(
            new Type[]{typeof(TalbeVia.Repository.Attribute)},
            new DataTypes[]{DataTypes.Integer}
        )]
        public override IDataMember Attribute
        {
            get
            {
                return base.Attribute;
            }
            set
            {
                base.Attribute = value;
            }
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IAttributeControllerFactory ControllerType
        {
            // Always reports the current factory's attribute view controller; the setter ignores
            // what it is given.
            get { return ControllerFactory.Current.AttributeViewController; }
            set { }
        }
   
        public override AttributeValue Value
        {
            get
            {
                // Convert.ToInt32 rounds a fractional decimal to the nearest integer, so 2.7
                // becomes 3.
                return new AttributeValue(Convert.ToInt32(numericUpDown1.Value));
            }
            set
            {
            // If Convert.ToInt32 cannot convert DisplayableValue, it throws and the editor keeps
            // its previous value.
            numericUpDown1.Value = (decimal)Convert.ToInt32(value.DisplayableValue);
            }
        }
        
		  [DisplayName("Значение"),
        Category("Основные свойства")]
        public int ValueLD
        {
            get
            {
                // The explicit cast truncates toward zero, so 2.7 gives 2 here, while the Value
                // getter gives 3.
                return (int)numericUpDown1.Value;
            }
            set
            {
                numericUpDown1.Value = (decimal)value;
            }
        }

        [DisplayName("Максимальное значение"),
        Category("Основные свойства")]
        public int MaxValue
        {
            get
            {
                return this.maxValueVal;
            }
            set
            {
                // Changing the limit does not touch the current value; it is applied only the next
                // time focus leaves the editor.
                this.maxValueVal = value;
            }
        }

		  [DisplayName("Минимальное значение"),
        Category("Основные свойства")]
        public int MinValue
        {
            get
            {
                return this.minValueVal;
            }
            set
            {
                this.minValueVal = value;
            }
        }

		  [DisplayName("Маска ввода (MaskType)"),
		 Category("Основные свойства")]
		  public MaskType MaskType
		  {
			get
			{
				// The spin editor's settings are reached through their text-edit base type to get
				// at the mask.
				return ((RepositoryItemTextEdit)this.numericUpDown1.Properties).Mask.MaskType;
			}
			set
			{
				((RepositoryItemTextEdit)this.numericUpDown1.Properties).Mask.MaskType = value;
			}
		  }

		  [DisplayName("Маска ввода (EditValue)"),
		 Category("Основные свойства")]
		  public string MaskEditValue
		  {
			get
			{
				// Starts as "d", the value set in InitializeComponent.
				return ((RepositoryItemTextEdit)this.numericUpDown1.Properties).Mask.EditMask;
			}
			set
			{
				((RepositoryItemTextEdit)this.numericUpDown1.Properties).Mask.EditMask = value;
			}
		  }
		  		  
		  [DefaultValue(true)]
		  public bool TabStop
		  {
			get { return numericUpDown1.TabStop; }
			set { 
				// Sets both the inner editor and the container; the getter reports only the inner
				// editor's setting.
				numericUpDown1.TabStop = value;
				base.TabStop = value;
				}
		  }

		  [DisplayName("Видимость спина"),
		 Category("Основные свойства")]
		  public bool SpinVisible
		  {
			get
			{
				// The spin counts as visible whenever the editor has at least one button.
				return this.numericUpDown1.Properties.Buttons.Count > 0;
			}
			set
			{
				// All buttons are removed first, custom ones included, and true adds back one
				// default button.
				this.numericUpDown1.Properties.Buttons.Clear();
				if (value)
					this.numericUpDown1.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton());
			}
		  }


        public void SelectAll()
        {
            this.numericUpDown1.SelectAll();
        }

        [Browsable(true)]
        public new event MouseEventHandler MouseUp
        {
            add
            {
                // Handlers are attached to the inner editor, so clicks over it reach them.
                this.numericUpDown1.MouseUp += value;
            }
            remove
            {
                this.numericUpDown1.MouseUp -= value;
            }
        }

        [Browsable(true)]
        public new event EventHandler GotFocus
        {
            add
            {
                this.numericUpDown1.GotFocus += value;
            }
            remove
            {
                this.numericUpDown1.GotFocus -= value;
            }
        }

        protected override void  ChangeEditMode(bool edit)
        {
            // Switches the editor to read-only and leaves it enabled.
            this.numericUpDown1.Properties.ReadOnly = !edit;
        }


        protected override bool CanDisplayAttribute(IDataMember attr)
        {
            TalbeVia.Repository.IAttribute att = attr as TalbeVia.Repository.IAttribute;
            // Data members that are not IAttribute are rejected.
            if (att == null)
                return false;
			return (att.Type == DataTypes.Integer);
        }

        /// <summary>
        /// Keeps the container exactly as tall as the editor, so a resize can only change the
        /// width.
        /// </summary>
        private void TalbeViaIntegerBox_Resize(object sender, EventArgs e)
        {
            ((Control)sender).Height = this.numericUpDown1.Height;
        }

        private void numericUpDown1_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void numericUpDown1_Leave(object sender, EventArgs e)
        {
            // With MinValue 0 and MaxValue 10, a typed 15 becomes 10 on leaving. If MinValue is
            // greater than MaxValue, the second check runs last and wins: with a minimum of 5 and
            // a maximum of 3, the value 1 becomes 5 and then 3.
            if (this.numericUpDown1.Value < MinValue)
            {
                this.numericUpDown1.Value = MinValue;
            }
            if (this.numericUpDown1.Value > MaxValue)
            {
                this.numericUpDown1.Value = MaxValue;
            }
        }

    }
}
