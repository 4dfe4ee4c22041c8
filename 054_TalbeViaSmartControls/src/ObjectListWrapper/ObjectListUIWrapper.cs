/*
 * Presents an object list's current content as a bindable list of row wrappers and describes its
 * columns to data-bound controls through ITypedList. The constructor picks the attributes to show,
 * builds one read-only descriptor per attribute, subscribes to the list's Changed event and fills
 * the items. Afterwards every list change or RowFilter change rebuilds the items through
 * UpdateList. Dispose detaches the handler, after which the wrapper stops following the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Utils.Queries;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;

namespace TalbeVia.SmartControls.ObjectListWrapper
{
	public class ObjectListUIWrapper : BindingList<IDataRow>, ITypedList, IDisposable
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IObjectList _list;
		private readonly HashSet<string> _attributes;
		private readonly PropertyDescriptorCollection _propertyDescriptors;
		private string _rowFilter;

		public ObjectListUIWrapper(IObjectList objectList, params string[] attributes)
		{
		    if (objectList == null)
            {
                throw new LoggedException(log, "ObjectListUIWrapper конструктор параметр objectList не может быть null");
            }

            _list = objectList;
            _list.Changed += OnObjectListChanged;
		    _attributes = new HashSet<string>();

		    _propertyDescriptors = new PropertyDescriptorCollection(null);
            // An attribute becomes a column when it is flagged ShowInGUI or named in attributes.
            // The same name set is handed to every row wrapper.
            foreach (var a in _list.ItemEntity.AllAttributes)
				if (a.ShowInGUI || attributes.Contains(a.Name))
				{
					_attributes.Add(a.Name);
					_propertyDescriptors.Add(new DataRowAttributePropertyDescriptor(a));
				}

			UpdateList();
		}

		///<summary>
        /// фильтрация строк по атрибутам
        ///</summary>
		public string RowFilter
		{
			get { return _rowFilter; }
			set
			{
				// Assigning the same filter again skips the rebuild.
				if (_rowFilter != value)
				{
					_rowFilter = value;
					UpdateList();
				}
			}
		}

	    private void OnObjectListChanged(object sender, ViewableEventArgs e)
		{
			UpdateList();
		}

		private void UpdateList()
		{
		    var rows = new DataView(_list._GetContent(), RowFilter, "", DataViewRowState.CurrentRows);
            // Only DataRowWrapper items are candidates for removal, so other IDataRow items in the
            // list stay. Contains and Remove compare with Equals, so which old items survive
            // depends on how DataRowWrapper defines equality.
            var oldListItems = new List<IDataRow>(Items.OfType<DataRowWrapper>());
            var wrappers = new List<IDataRow>();
            foreach (DataRowView r in rows)
                wrappers.Add(new DataRowWrapper(r.Row, _attributes, _list.ItemEntity));
            foreach (var item in Items)
            {
                if (wrappers.Contains(item))
                {
                    oldListItems.Remove(item);
                    wrappers.Remove(item);
                }
            }
            foreach (var itemToRemove in oldListItems)
                Items.Remove(itemToRemove);
            foreach (var itemToAdd in wrappers)
                Items.Add(itemToAdd);
            // Items is changed directly, which raises no per-item notifications, so a single reset
            // tells bound controls to reload.
            ResetBindings();
		}

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
		    return _propertyDescriptors;
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return _list.Name;
		}

		public void Dispose()
		{
			_list.Changed -= OnObjectListChanged;
		}
	}
}
