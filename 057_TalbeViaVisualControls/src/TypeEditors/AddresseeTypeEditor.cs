/*
 * Customizes the designer's collection editor so that adding an item offers only those
 * TypesReceiver names not already shown in the editor's list box. CreateCollectionForm captures
 * that list box from the base dialog. CreateInstance then reads its items through
 * CollectionFormItems, so the form must be created before any item is added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.VisualControls.TypeEditors
{
    public class AddresseeTypeEditor: CollectionEditor
    {
        private ListBox _collectionFormListBox;
        public AddresseeTypeEditor(Type type) : base(type)
        {
        }

        private TalbeViaAddresseeBox AdressBox
        {
            get
            {
                // Null when the edited component is not a TalbeViaAddresseeBox.
                if (Context.Instance != null)
                {
                    object obj = Context.Instance;
                    return obj as TalbeViaAddresseeBox;
                }

                return null;
            }
        }

        protected override object CreateInstance(Type itemType)
        {
            var collectionItemNames = Enum.GetNames(typeof(TypesReceiver));
            var showTypes = new List<string>();

            foreach (var collectionItemName in collectionItemNames)
            {
                bool found = false;
                foreach (var item in CollectionFormItems)
                {
                    // Each item's ToString text is compared with the enum name after upper-casing
                    // both, so an item that differs only in case still counts as already present.
                    if (item.ToString().ToUpper() == collectionItemName.ToUpper())
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    showTypes.Add(collectionItemName);
            }

            using (var f = new AddresseeTypeEditorForm(showTypes))
            {
                // Cancelling the dialog yields null instead of a new item; the using block
                // disposes the form either way.
                return f.ShowDialog() == DialogResult.OK ? f.SelectedType : null;
            }
        }

        protected override CollectionForm CreateCollectionForm()
        {
            var collectionForm = base.CreateCollectionForm();
            if (collectionForm.Controls.Count > 0)
            {
                var c = collectionForm.Controls[0];
                // The list box is looked up by the control key "listbox" inside the form's first
                // child control; if it is not found, the field keeps whatever value it already
                // held.
                if (c.Controls.ContainsKey("listbox"))
                {
                    _collectionFormListBox = (ListBox)c.Controls["listbox"];
                }
            }
            return collectionForm;
        }

        private System.Windows.Forms.ListBox.ObjectCollection CollectionFormItems
        {
            get { return _collectionFormListBox.Items; }
        }
    }
}
