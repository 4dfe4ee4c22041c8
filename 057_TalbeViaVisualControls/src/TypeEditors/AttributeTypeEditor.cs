/*
 * Edits a list of string names for a property grid object that implements IAttributeChoiceView.
 * EditValue captures the selected object's source child, its upper-cased entity name and the
 * incoming list, then opens the base collection dialog. CreateCollectionForm keeps a reference to
 * that dialog so that CreateInstance can use it as the owner of a NamesEditor. When the user adds
 * an item, CreateInstance offers the member's own name and the names of entities that list it as a
 * parent. It then appends the chosen name to the captured list.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls.TypeEditors
{
	public class AttributeTypeEditor : CollectionEditor
	{
		#region Поля
		/// <summary>
		/// Shared by EditValue and CreateInstance. When the edited value is a List&lt;string&gt;,
		/// this field becomes that same list, so names added in CreateInstance also go into it.
		/// </summary>
		System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
		private IDataMember dataMember = null;
		private string memberName = null;

		private Form collectionForm = null;

		private PropertyGrid pg = null;

		#endregion

		#region констуктор / деструктор
		public AttributeTypeEditor(Type type) : base(type)
		{
		}
		#endregion

		#region Переопределенные методы
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			pg = (PropertyGrid) provider.GetService(typeof(PropertyGrid));
			if(pg.SelectedObjects[0] is IAttributeChoiceView)
			{
				dataMember = ((IAttributeChoiceView)pg.SelectedObjects[0]).SourceChild;
				memberName = ((IAttributeChoiceView)pg.SelectedObjects[0]).SourceChild.Entity.Name.ToUpper();
				if(value is System.Collections.Generic.List<string>)
				{
					values = value as System.Collections.Generic.List<string>;
				}
			}
			object o = base.EditValue(context, provider, value);
			// The form reference is cleared once the dialog returns, and CreateCollectionForm sets
			// it again the next time the base editor builds a form.
			collectionForm = null;
			return o;
		}

		protected override CollectionForm CreateCollectionForm()
		{
			collectionForm = base.CreateCollectionForm();
			return this.collectionForm as CollectionForm;
		}
		#endregion

		#region Методы

		protected override object CreateInstance(Type ItemType)
		{
			// With no data member captured, the new item is this empty string and no chooser is
			// shown.
			string ret = "";
			if(dataMember != null)
			{
				System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
				if(!values.Contains(memberName))
					names.Add(memberName);
				foreach (IEntity ent in RepositoryRegistrator.Current.Entities)
				{
					if(ent.Parents!=null)
					foreach (string parent in ent.ParentNames)
					{
						if(parent.ToUpper() == memberName)
						{
							// An entity already in the list is skipped, and the break stops after
							// the first matching parent, so each entity is offered at most once.
							if(values.Contains(ent.Name))
								break;
							names.Add(ent.Name);
							break;
						}
					}
				}
				NamesEditor ed = new NamesEditor(names);
				if(ed.ShowDialog(this.collectionForm) == DialogResult.OK)
				{
					ret = ed.SelectedAttribute;
					if(!values.Contains(ret))
						values.Add(ret);
				}
				else
					return null;
			}
			return ret;
		}
		#endregion
	}
}
