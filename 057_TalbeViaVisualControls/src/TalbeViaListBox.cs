/*
 * Wraps a DevExpress image list box as a read-only picker that shows the value of a linked,
 * reference or many-to-many attribute. SetAvailableValues fills the rows from AttributeValue
 * objects, pairing each with an ElementType keyed by a Guid and, where one is found, a 16x16 icon
 * copied from ImageManager. SetValue, reached through the Value setter, clears the selection and
 * reselects the rows whose Guid matches the stored value. While it does this the IsUserClick flag
 * is off, so the selection events it raises are ignored. A click by the user raises
 * SelectedIndexChanged, which assigns the stored value again and so restores the earlier
 * selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors.Controls;
using TalbeVia.BusinessObjectInterfaces;
using TalbeVia.BusinessObjects;
using TalbeVia.Client2.BusinessObjects;
using TalbeVia.Client2.UtilityClasses;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.AttributeControlTypes;
using System.Drawing.Design;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.TypeEditors;
using TalbeVia.VisualControls.BaseControls;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.ClientData;
using System.Collections;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.DisplayedData;
using TalbeVia.VisualControls.Utils;
using TalbeVia.CommonTypes.Utils.Client;
using TalbeVia.Common.Client.Interfaces;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Registered as the "ListBox" visual control; the Attribute setter and the CanDisplayAttribute
    /// and CanEditAttribute checks tie it to linked, reference and many-to-many attributes.
    /// </summary>
    [TalbeViaVisualControl("ListBox")]
    [TalbeViaDisplayName("Список")]
    [TalbeViaCategory("Простые элементы")]
    [TalbeViaDescription("Элемент для выбора значения реквизита из списка")]
    [TypeConverter(typeof(ControlConverter))]
    [PropertyTab(typeof(System.Windows.Forms.Design.EventsTab), PropertyTabScope.Component)]
    public class TalbeViaListBox : TalbeViaBaseAttributeChoice, IListBox
    {
        

        /// <summary>
        /// Backing field for SourceChild; nothing else in this class reads it.
        /// </summary>
        private IChild source;

        /// <summary>
        /// Выбранное значение
        /// </summary>
        private AttributeValue SelValue;

        /// <summary>
        /// Выбор сделал пользователь
        /// </summary>
        private bool IsUserClick;

        /// <summary>
        /// The inner DevExpress list that fills the control; Font, TabStop, SelectedIndex, the
        /// items and the image list are all forwarded to it.
        /// </summary>
        private DevExpress.XtraEditors.ImageListBoxControl lbxImageListBox;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created inside the components container and disposed with it, while the ImageList
        /// property works with the separate list that the constructor attaches to lbxImageListBox.
        /// </summary>
        private System.Windows.Forms.ImageList imageList;

        
        public TalbeViaListBox()
        {
            InitializeComponent();
            // Gives the inner list box a new 16x16 image list; SetAvailableValues appends icons to
            // it, and Images and ImageStream expose it.
            ImageList = new ImageList();
            ImageList.ImageSize = new Size(16, 16);
            ReadOnly = true; 
            
        }

        private ImageList ImageList
        {
            // The cast holds because the only setter, used by the constructor, assigns a WinForms
            // ImageList.
            get { return (ImageList) this.lbxImageListBox.ImageList; }
            set { this.lbxImageListBox.ImageList = value; }
        }

        /// <summary>
        /// Атрибут, к которому привязан контрол
        /// </summary>
        [TalbeVia.VisualControls.Interfaces.AttributeEditorParameters(new Type[] { typeof(LinkedAttribute), typeof(ReferenceAttribute), typeof(Many2ManyChild)}, null, null, ObjectCategory.Child)]
        public override TalbeVia.Repository.IDataMember Attribute
        {
            get
            {
                return base.Attribute;
            }
            set
            {
                base.Attribute = value;
                // Many-to-many attributes allow several selected rows and any other attribute one
                // row, matching the two branches of SetValue that also test for IMany2ManyChild.
                if (value is IMany2ManyChild)
                    lbxImageListBox.SelectionMode = SelectionMode.MultiSimple;
                else
                    lbxImageListBox.SelectionMode = SelectionMode.One;
            }
        }

        [DisplayName("Фильтр")]
        [Category("Основные свойства")]
        [ReadOnly(true)]
        [Description("Фильтр списка реквизита")]
        [Editor(typeof(CustomFilterPropertyEditor), typeof(UITypeEditor))]
        public string FilterProperty
        {
            get
            {
                // Reports only whether a filter exists: null when none, otherwise a fixed label;
                // the property editor does the actual editing.
                if (Filter == null)
                    return null;
                else
                    return "Фильтр установлен";
            }
        }

        [DisplayName("Список объектов")]
        [Category("Основные свойства")]
        [Editor(typeof(ChildEditor), typeof(UITypeEditor))]
        public override IChild SourceChild
        {
            get { return source; }
            set 
            {
               source = value;
            }
        }

        public override AttributeValue Value
        {
            get { return SelValue; }
            set
            {
                // Wraps the single value in a one-item list and passes false as
                // ignoreAvailableList.
                var values = new List<AttributeValue>() { value};
                SetValue(values, false);
            }
        }

        
        protected override void SetValue(IList<AttributeValue> value, bool ignoreAvailableList)
        {
            // An empty list returns at once, leaving both the selection and SelValue as they were.
            if (value.Count == 0) return;
            var val = value.First();

            // Turned off so that SelectedIndexChanged events raised by the clearing and selecting
            // below do not assign Value again; the last line of the method turns it back on.
            IsUserClick = false;
            SelValue = val;

            if (Attribute is IMany2ManyChild)
            {
                // BeginUpdate and EndUpdate make the list redraw once after every row has been
                // unselected.
                this.lbxImageListBox.BeginUpdate();

                // The selected indices are copied first because unselecting a row changes
                // SelectedIndices, which would otherwise be enumerated while it changes.
                var indexex = new List<int>();

                foreach (var indx in this.lbxImageListBox.SelectedIndices)
                    indexex.Add((int)indx);

                foreach (var indx in indexex)
                    this.lbxImageListBox.SetSelected(indx, false);

                this.lbxImageListBox.EndUpdate();
            }
            else
                lbxImageListBox.SelectedIndex = -1;


            // A null PhysicalValue on the first element leaves the list with no row selected.
            if (val.PhysicalValue != null)
            {
                if (Attribute is IMany2ManyChild)
                {
                    // Each value is converted to long and then to a Guid to compare with a row's
                    // ElementType ID; values with IDs 5 and 9 select the two rows built from those
                    // IDs, so any number of rows may end up selected.
                    var idCollections = value.Select(x=>CommonUtils.ConvertTo<long>(x.PhysicalValue));

                    foreach (var id in idCollections)
                        foreach(ImageListBoxItem item in lbxImageListBox.Items)
                        {
                            if (((item.Value as ElementType).ID == GuidHelper.GetGuid(id)))
                            {
                                lbxImageListBox.SetSelected(lbxImageListBox.Items.IndexOf(item), true); 
                            }
                        }
                }
                else
                    foreach (ImageListBoxItem item in lbxImageListBox.Items)
                    {
                        // Here PhysicalValue goes straight to GuidHelper; the loop continues after
                        // a match, so if two rows share an ID the later one stays selected.
                        if (((item.Value as ElementType).ID == GuidHelper.GetGuid(val.PhysicalValue)))
                        {
                            lbxImageListBox.SelectedItem = item;
                        }
                    }
            }
            IsUserClick = true;
        }
        #region Настраиваемые свойства контрола

        /// <summary>
        /// тип контроллера контрола
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IAttributeControllerFactory ControllerType
        {
            get
            {
                // The getter returns the attribute choice view controller of the current factory,
                // and the setter discards whatever is assigned.
                return ControllerFactory.Current.AttributeChoiceViewController;
            }
            set
            {}
        }

        /// <summary>
        /// Значения списка
        /// </summary>
        [Category("Основные свойства")]
        [DisplayName("Список элементов")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DevExpress.XtraEditors.Controls.ImageListBoxItemCollection ItemsColl
        {
            get { return this.lbxImageListBox.Items; }
            set
            {
                // Rebuilds the inner items by copying each item of the given collection.
                this.lbxImageListBox.Items.Clear();
                foreach (ImageListBoxItem item in value)
                    this.lbxImageListBox.Items.Add(item);
            }
        }

        [Browsable(false)]
        public string[] Items
        {
            get 
            {
                // Serializes each row as its value's text, a semicolon and its image index, e.g. a
                // row showing "Order" with icon 2 gives "Order;2" and a row without an icon gives
                // "Order;-1".
                var tmpStrings = new string[this.lbxImageListBox.Items.Count];
                int count = 0;
                foreach(ImageListBoxItem item in this.lbxImageListBox.Items)
                {
                    tmpStrings[count] = item.Value + ";" + item.ImageIndex.ToString();
                    count++;
                }
                return tmpStrings;
            }
            set
            {
                // A null array leaves the current rows untouched.
                if (value != null)
                {
                    this.lbxImageListBox.Items.Clear();
                    foreach (var str in value)
                    {
                        var tmpItem = new ImageListBoxItem();
                        // Splits at the first semicolon: the text before it becomes the row's
                        // value as a plain string and the rest must parse as an int, so "Order;2"
                        // gives value "Order" and image index 2; a string with no semicolon makes
                        // Substring throw.
                        tmpItem.Value = str.Substring(0, str.IndexOf(';'));
                        tmpItem.ImageIndex = Convert.ToInt32(str.Substring(str.IndexOf(';') + 1));
                        this.lbxImageListBox.Items.Add(tmpItem);
                    }
                }
            }
        }

        /// <summary>
        /// Список используемых иконок
        /// </summary>
        [Category("Основные свойства")]
        [DisplayName("Список иконок")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [MergableProperty(false)]
        [Browsable(false)]
        [DefaultValue("")]
        public ImageList.ImageCollection Images
        {
            // Images of the list attached to the inner control in the constructor, not of the
            // imageList field.
            get { return this.ImageList.Images; }
        }


        [Browsable(false)]
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ImageListStreamer ImageStream
        {
            // Streams that same image list so the designer can store and restore it.
            get { return this.ImageList.ImageStream; }
            set { this.ImageList.ImageStream = value; }
        }

        /// <summary>
        /// Элемент выбранный в списке
        /// </summary>
        [Category("Основные свойства")]
        [DisplayName("Индекс выбранного элемента")]
        public int SelectedIndex
        {
            get { return this.lbxImageListBox.SelectedIndex; }
            // Setting the index raises SelectedIndexChanged on the inner control, whose handler
            // reassigns the stored value and so reselects that value's row.
            set { this.lbxImageListBox.SelectedIndex = value; }
        }

        /// <summary>
        /// Свойство, отвечающее за возможность редактирования
        /// </summary>
        [Category("Основные свойства")]
        [DisplayName("Только чтение")]
        [ReadOnly(true)]
        public override bool ReadOnly
        {
            get
            {
                // Always reports read-only and ignores assignments, including the one in the
                // constructor; the SelectedIndexChanged handler undoes selection changes.
                return true;
            }
            set
            {}
        }

        [DisplayName("Шрифт")]
        public new Font Font
        {
            // Hides the base Font, so reading or setting it through this type goes to the inner
            // list box.
            get { return lbxImageListBox.Font; }
            set { lbxImageListBox.Font = value; }
        }

        [DefaultValue(true)]
        public new bool TabStop
        {
            get { return lbxImageListBox.TabStop; }
            // Sets the flag on both the inner control and the wrapper so that they agree.
            set { lbxImageListBox.TabStop = value; base.TabStop = value; }
        }
        #endregion



        public override void SetAvailableValues(IEnumerable<AttributeValue> values)
        {
            // A null sequence keeps the existing rows; otherwise all rows are cleared and rebuilt
            // inside one BeginUpdate and EndUpdate pair.
            if (values != null)
            {
                lbxImageListBox.Items.BeginUpdate();
                lbxImageListBox.Items.Clear();
                foreach (AttributeValue value in values)
                    if (value.PhysicalValue != null)
                    {
                        // Values without a physical value, or whose displayable value is not a
                        // ListViewValue, get no row.
                        var lvValue = value.DisplayableValue as ListViewValue;

                        if (lvValue != null)
                        {
                            // The ElementType carries the displayed text and the Guid that
                            // SetValue later compares against.
                            var et = new ElementType(lvValue.DisplayedValue, GuidHelper.GetGuid(value.PhysicalValue));
                            var smallImageName = lvValue.GetOtherInfo(OtherInfoType.ImageName);
                            // A missing or empty image name gives image index -1, meaning the row
                            // has no icon.
                            if (smallImageName == null || smallImageName.ToString() == string.Empty)
                                lbxImageListBox.Items.Add(et, -1);
                            else
                            {
                                // Looks the name up in the "BusinessObjectsGroup" of ImageManager;
                                // on a hit the small image is appended to this control's list and
                                // the row takes the new last index, e.g. with three icons already
                                // present the row gets index 3; each matched row adds its own copy
                                // even when another row uses the same icon.
                                int index = ImageManager.Instance["BusinessObjectsGroup", smallImageName.ToString()];
                                if (index != -1)
                                {
                                    ImageList.Images.Add(ImageManager.Instance.SmallImageList.Images[index]);
                                    lbxImageListBox.Items.Add(et, ImageList.Images.Count - 1);

                                }
                                else
                                    lbxImageListBox.Items.Add(et, -1);
                            }
                        }
                    }

                lbxImageListBox.Items.EndUpdate();
            }
        }



        protected override void ChangeEditMode(bool edit)
        {
            
        }
        protected override bool CanDisplayAttribute(IDataMember attr)
        {

            // A null attribute is rejected silently; any other unsupported type also shows an
            // error box.
            if (attr == null)
                return false;
            bool res = (attr is ILinkedAttribute || attr is IReferenceAttribute || attr is IMany2ManyChild); 
            if (!res)
                ResourceMessageBox.ShowError(this, "Неверно задано значение свойства Attribute" + Environment.NewLine + "Элемент управления 'Список' предназначен для работы со Ссылочными и Связанными реквизитами");
            return res;
        }

        protected override bool CanEditAttribute(IDataMember attr)
        {
            // Unlike CanDisplayAttribute, this shows no message and also accepts a plain
            // IAttribute whose type is DataSet.
            return
                attr != null && (attr is ILinkedAttribute || attr is IReferenceAttribute 
                    || attr is IMany2ManyChild 
                    || (attr is IAttribute && (attr as IAttribute).Type == DataTypes.DataSet));
        }

        public void lbxImageListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reacts only to the user's clicks: reassigning the stored SelValue runs SetValue,
            // which reselects that value's rows, so the list returns to its previous selection;
            // events raised inside SetValue are skipped because IsUserClick is false there.
            if (IsUserClick )
            {
                Value = SelValue;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns imageList, so disposing it releases that list before
            // the base class disposes the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: the list box docks to fill the control, and its
        /// SelectedIndexChanged event is wired to the handler before layout resumes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbxImageListBox = new DevExpress.XtraEditors.ImageListBoxControl();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.lbxImageListBox)).BeginInit();
            this.SuspendLayout();
            // 
            // lbxImageListBox
            // 
            this.lbxImageListBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.lbxImageListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbxImageListBox.GlyphAlignment = DevExpress.Utils.HorzAlignment.Default;
            this.lbxImageListBox.Location = new System.Drawing.Point(0, 0);
            this.lbxImageListBox.Name = "lbxImageListBox";
            this.lbxImageListBox.Size = new System.Drawing.Size(150, 150);
            this.lbxImageListBox.TabIndex = 0;
            this.lbxImageListBox.SelectedIndexChanged += new System.EventHandler(this.lbxImageListBox_SelectedIndexChanged);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // TalbeViaListBox
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbxImageListBox);
            this.Name = "TalbeViaListBox";
            ((System.ComponentModel.ISupportInitialize)(this.lbxImageListBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
