/*
 * Provides a designer-configurable WinForms control for choosing addressees, built on
 * TalbeViaSelectListTextBox. Each time the picker is opened, the control gets a fresh selection
 * form from the parent card's container, limited to the configured visible types. It seeds that
 * form with the current selection and shows it modally. On OK it writes the chosen IDs back into
 * SelectedID or SelectedIDs, and it disposes the form in every case. The same deduplicated type
 * list also drives auto-search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TalbeVia.Common.Interfaces.CommonTypes.PresentationLayer.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.AttributeControlTypes;
using TalbeVia.VisualControls.TypeEditors;
using TalbeVia.VisualControls.Utils;
using DevExpress.XtraEditors;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.VisualControls
{
    [TypeConverter(typeof(ControlConverter))]
    [TalbeViaVisualControl("Addressee")]
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    [TalbeViaDisplayName("Адресат")]
    [TalbeViaDescription("Элемент на базе элемента с возможностью выбора из списка для работы с типами, описывающими участников производственного процесса.")]
    [TalbeViaCategory("Редактирование атрибутов")]
    public class TalbeViaAddresseeBox : TalbeViaSelectListTextBox, IAddresseeBox
    {
        private ISelectObjectsForm _selectObjectsForm;
        /// <summary>
        /// Receives the values handed to SetAvailableValues when they also implement
        /// ICollection&lt;long&gt;. It is internal, so other code in the assembly can read it.
        /// </summary>
        internal ICollection<long> _receiversFilter;
        private IContainer components;

        public TalbeViaAddresseeBox()
        {
            // Created before InitializeComponent so the designer's Content serialization has an
            // existing list to add items to; right after construction the list is empty, not null.
            AddresatVisibleTypeList = new List<string>();
            InitializeComponent();
            _loadMode.SelectTypeMode = true;
        }


        /// <summary>
        /// Any previous form is disposed before a new one is created, so at most one selection form
        /// is held at a time.
        /// </summary>
        protected override void InitSelectObjectsForm()
        {
            if (_selectObjectsForm != null)
            {
                _selectObjectsForm.Dispose();
                _selectObjectsForm = null;
            }
            _selectObjectsForm = CreateSelectObjectsFormNew();
        }


        private ISelectObjectsForm CreateSelectObjectsFormNew()
        {
            // With no parent card or card container there is nothing to ask for a form, so a
            // null-object form is returned rather than failing on the cast below.
            if (ParentFlexibleCard == null || ParentFlexibleCard.CardContainer == null)
                return new NullSelectObjectsForm();
            else
                return CommonUtils.Cast<IViewContainerInternal>(ParentFlexibleCard.CardContainer).
                    GetSelectObjectsForm(AddresatVisibleTypeListValue.ToArray(), Multiselect);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IAttributeControllerFactory ControllerType
        {
            get { return ControllerFactory.Current.AttributeChoiceViewController; }
            set { }
        }

        [AttributeEditorParameters(
                                             new[] { typeof(LinkedAttribute), typeof(ReferenceAttribute), typeof(Many2ManyChild) },
                                             null,
                                             new[] { "USER", "MEMBER", "CITIZEN", "DEPARTMENT", "ORGANIZATION", "ROLE" },
                                             null
            )]
        [Category("Основные свойства")]
        [DisplayName("Реквизит")]
        public override IDataMember Attribute
        {
            get { return base.Attribute; }
            set
            {
                base.Attribute = value;
                // Assigning an attribute always switches the control back to single selection;
                // Multiselect has to be set after Attribute to take effect.
                Multiselect = false;
            }
        }

        [DisplayName("Список объектов")]
        [Category("Основные свойства")]
        public override IChild SourceChild
        {
            get
            {
                return base.SourceChild;
            }
            set
            {
                base.SourceChild = value;
            }
        }

        /// <summary>
        /// A collection of IDs is kept as a receiver filter instead of being passed to the base
        /// list handling.
        /// </summary>
        public override void SetAvailableValues(IEnumerable<AttributeValue> values)
        {
            if (values is ICollection<long>)
                _receiversFilter = values as ICollection<long>;
            else
                base.SetAvailableValues(values);
        }

        [Category("Основные свойства")]
        [DisplayName("Список видимых типов")]
        [MergableProperty(false)]
        [Editor(typeof(AddresseeTypeEditor), typeof(UITypeEditor))]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<string> AddresatVisibleTypeList
        {
            get;
            set;
        }

        private IEnumerable<string> AddresatVisibleTypeListValue
        {
            // Duplicates are dropped, so for example {"USER","USER","ROLE"} yields two type names;
            // HashSet enumeration order is not guaranteed to follow the list.
            get { return new HashSet<string>(AddresatVisibleTypeList); }
        }

        /// <summary>
        /// The form is rebuilt on every open and disposed by the using block. The field is then
        /// cleared so a later InitSelectObjectsForm does not dispose it again. OnChanged is raised
        /// only when the dialog returns OK.
        /// </summary>
        protected override DialogResult OpenFormAndSelectObjects()
        {
            InitSelectObjectsForm();
            DialogResult result;
            using (_selectObjectsForm)
            {
                result = OpenFormAndSelectObjects2();
            }
            _selectObjectsForm = null;
            if (result == DialogResult.OK)
            {
                OnChanged(EventArgs.Empty);
            }
            return result;
        }


        private DialogResult OpenFormAndSelectObjects2()
        {
            if (Multiselect)
            {
                _selectObjectsForm.SetSelectedItems(SelectedIDs);
            }
            else
            {
                // In single-select mode the current SelectedID is wrapped in a one-element array
                // for the form.
                _selectObjectsForm.SetSelectedItems(new long[] { SelectedID });
            }

            var res = ((Form)_selectObjectsForm).ShowDialog(this);
            if (res != DialogResult.OK)
                return res;


            var selectedReceivers = _selectObjectsForm.SelectedReceivers;
            // IDs are read from the "ID" column of each selected receiver row. In single-select
            // mode only the first one is kept.
            long[] selectedIDs = selectedReceivers.Keys.Select(row => row.AsLong("ID")).ToArray();
            if (Multiselect)
                SelectedIDs = selectedIDs;
            else
                SelectedID = selectedIDs[0];
            ChangedByUserInput = false;
            return res;
        }


       

        /// <summary>
        /// Auto-search uses the same deduplicated type set as the selection form.
        /// </summary>
        protected override string[] GetAutoSearchEntityNames()
        {
            return AddresatVisibleTypeListValue.ToArray();
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // appearanceObjectPurpose
            // 
            Appearance.BackColor = Color.Transparent;
            Appearance.Options.UseBackColor = true;
            // 
            // TalbeViaAddresseeBox
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "TalbeViaAddresseeBox";
            Size = new Size(199, 22);
            ResumeLayout(false);
        }

        #endregion
    }
}
