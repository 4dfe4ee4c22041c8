/*
 * Drop-down property editor for choosing a one-to-many child for the attribute shown in the
 * property grid. EditValue goes on only if every selected view exposes an attribute with the same
 * name. ChildsForReference then finds the entity that attribute points to and collects the
 * matching IOne2ManyChild children of two named repository entities. Each child is wrapped in a
 * ChildItem, shown as "Owner.Name" in a ChildListBox, and the current value is pre-selected. The
 * list box closes the drop-down on click and records whether a choice was made, which decides if
 * the new child or the old value is returned.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls.TypeEditors
{
	public class ChildEditor : UITypeEditor
	{
		#region класс ChildListBox
		private class ChildListBox : ListBox
		{

			private IWindowsFormsEditorService editorService;
			/// <summary>
			/// Set on click or Enter and read by EditValue after the drop-down closes.
			/// </summary>
			public bool IsItemSelected = false;

			public ChildListBox(IWindowsFormsEditorService editorService)
			{
				this.BorderStyle = System.Windows.Forms.BorderStyle.None;
				this.editorService = editorService;
			}

			protected override void OnClick(EventArgs e)
			{
				base.OnClick(e);
				this.IsItemSelected = true;
				if (editorService != null)
					editorService.CloseDropDown();
			}

			/// <summary>
			/// Hovering moves the highlight, but this alone does not change the value unless
			/// IsItemSelected is also set.
			/// </summary>
			protected override void OnMouseMove(MouseEventArgs e)
			{
				base.OnMouseMove(e);
				int i = IndexFromPoint(e.Location);
				if (i != -1)
					this .SelectedIndex = i;
			}

			protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
			{
				// Escape clears the selection, so SelectedItem is null and EditValue keeps the old
				// value.
				if (e.KeyCode == Keys.Escape)
					this.SelectedIndex = -1;
				else if (e.KeyCode == Keys.Enter)
					this.IsItemSelected = true;
				base.OnPreviewKeyDown (e);
			}
		}
		#endregion
		#region класс ChildItem
		private class ChildItem
		{
			private IChild child;

			public ChildItem(IChild value)
			{
				this.child = value;
			}

			public IChild Child
			{
				get { return this.child; }
			}

			public override string ToString()
			{
				return this.child.Owner.Name + "." + this.child.Name;
			}
		}
		#endregion
		#region Переопределенные методы
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService) provider.GetService(typeof (IWindowsFormsEditorService));
			ChildListBox listBox = new ChildListBox(edSvc);


			PropertyGrid pg = (PropertyGrid) provider.GetService(typeof(PropertyGrid));

			IDataMember dataMember = ((IAttributeView)(pg.SelectedObjects[0])).Attribute;
			if (dataMember != null)
			{				
				// For example, two selected views whose attributes are both named "A" keep
				// dataMember, but a view with a null attribute or one named "B" clears it, and the
				// drop-down then shows an empty list.
				foreach (IAttributeView igsv in pg.SelectedObjects)
				{
					if (igsv.Attribute == null || igsv.Attribute.Name != dataMember.Name)
					{
						dataMember = null;
						break;
					}
				}
			}

			if (dataMember != null)
			{
				// Only the children of these two entities are searched.
				System.Collections.ICollection coll = ChildsForReference(dataMember,
					RepositoryRegistrator.Current.GetEntity("VOCABULARIESLIST"),
					RepositoryRegistrator.Current.GetEntity("CURRENTUSER"));

				foreach (IChild child in coll)
				{
					int index = listBox.Items.Add(new ChildItem(child));
					if (child.Equals(value))
						listBox.SelectedIndex = index;
				}
			}
			
			// Blocks until the drop-down is closed, either by a click or by the editor service.
			edSvc.DropDownControl(listBox);
			
			// Unless an item was clicked or chosen with Enter, the property keeps its old value;
			// otherwise the highlighted child is returned.
			if (listBox.IsItemSelected && listBox.SelectedItem != null)
				return ((ChildItem)listBox.SelectedItem).Child;
			else
				return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		#endregion

		#region Методы
		private System.Collections.ICollection ChildsForReference(IDataMember dataMember, params IEntity[] entities)
		{
			// Accepts only reference, linked or child members; any other member raises an
			// ApplicationException.
			if( (dataMember as IReferenceAttribute) == null && (dataMember as ILinkedAttribute) == null && (dataMember as IChild) == null)
				throw new ApplicationException("Неверно передан параметр в метод ChildsForReference");

			System.Collections.ArrayList l = new System.Collections.ArrayList();
			IEntity entity;
			// The target entity is found by the first interface that matches: a reference uses its
			// Entity, a linked attribute uses the Entity of its source reference, and a child uses
			// its own Entity.
			if(dataMember as IReferenceAttribute!=null)
				entity = ((IReferenceAttribute)dataMember).Entity;
			else if(dataMember as ILinkedAttribute!=null)
				entity = ((ILinkedAttribute)dataMember).SourceReference.Entity;
			else
				entity= ((IChild)dataMember).Entity;

			foreach(IEntity ent in entities)
			{
				foreach(IChild child in ent.AllChilds)
				{
					// Keeps only one-to-many children whose entity equals the target.
					if( child as IOne2ManyChild != null && child.Entity.Equals(entity))
						l.Add(child);
				}
			}

			return l;
		}
		#endregion
	}
}
