/*
 * Provides a modal property-grid editor that lets a designer user pick an attribute for an
 * IDataMember-typed property. EditValue reads the card's entity name from the designer host's
 * loader and the editor parameters from the property's AttributeEditorParametersAttribute, then
 * shows AttributeFormEditor. After a confirmed choice it may reset the choice view's filter and
 * clears SourceChild on the selected objects before returning the new attribute. Item pairs a name
 * with a display caption.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
namespace TalbeVia.VisualControls.TypeEditors
{
	/// <summary>
	/// Caption is required, and a null caption throws; ToString returns the caption, so list
	/// controls display it.
	/// </summary>
	internal class Item
	{
		private bool _visible = true;
		public Item(String name, String caption)
		{
			Name = name;
			Caption = caption;
			if (caption == null)
				throw new ArgumentNullException("caption");
		}
		public String Name { get; private set; }
		public String Caption { get; private set; }
		/// <summary>
		/// _visible is never reassigned, so this is always true.
		/// </summary>
		public Boolean Visible { get { return _visible; } }
		public override string ToString()
		{
			return Caption;
		}
	}
	public class AttributeEditor: UITypeEditor
	{
		#region Public methods
		public AttributeEditor()
			: base()
		{
		}
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object objectValue)
		{
			if (context != null && context.Instance != null && context.PropertyDescriptor != null && provider != null)
			{
				IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				// Any other value type shows an error and returns the value unchanged.
				if ((objectValue == null) || (objectValue is IDataMember))
				{
					Object desighner = context.GetService(typeof(IDesignerHost));
					ILoaderOwner lowner = desighner.Cast<ILoaderOwner>();
					// The entity name found here is passed to the form along with the parameters
					// taken from the attribute.
					ICardOwner cowner = lowner.Loader.Cast<ICardOwner>();
					string entName = cowner.CardEntityName;
	
					AttributeEditorParametersAttribute propAttrEditor = context.PropertyDescriptor.Attributes[typeof(AttributeEditorParametersAttribute)] as AttributeEditorParametersAttribute;
					// A property without AttributeEditorParametersAttribute opens no dialog.
					if (propAttrEditor == null)
						return objectValue;
					AttributeFormEditor form = new AttributeFormEditor(entName, propAttrEditor.TypeAttribute, propAttrEditor.DataTypeAttribute,
						propAttrEditor.AvailableEntities, propAttrEditor.DisabledCategories);
					editorService.ShowDialog(form);
					if (form.DialogResult == DialogResult.Cancel)
						return objectValue;
					
					//перед изменением свойства Attribute, 
					//нужно сбросить свойство Filter - так как новый Attribute может не сочетаться с произольным фильтром
					TalbeViaBaseAttributeView узелТипаРеквизита = context.Instance as TalbeViaBaseAttributeView;
					if (узелТипаРеквизита != null
						&& узелТипаРеквизита.ParentFlexibleCard != null
						&& узелТипаРеквизита.ParentFlexibleCard.CardContainer != null
						&& узелТипаРеквизита is IAttributeChoiceView)
					{
						var ac = (IAttributeChoiceView)узелТипаРеквизита;
						if (ac.Filter != null)
						{//если фильтр есть, то предупредить и сбросить
							// Answering No abandons the whole edit, so the filter, SourceChild and
							// the attribute all stay as they were.
							if (ResourceMessageBox.ShowQuestionFormat(узелТипаРеквизита, MessageBoxButtons.YesNo, "infCustomFilterWillReset", this) ==
									DialogResult.No)
							{
								return objectValue;
							}
							ac.Filter = null;
						}
					}

					// Runs only after the dialog was confirmed and any filter reset was accepted.
					ClearChildProperty(context);

					return form.SelectedAttribute;
				} 
				else
					ResourceMessageBox.ShowError((IWin32Window)null, "Для инициализации редактора свойства тип значений которого IDataMember необходим объект типа IDataMember");
			}
			return objectValue;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;

			return base.GetEditStyle(context);
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Sets SourceChild to null through reflection on each object selected in the PropertyGrid;
		/// objects whose type has no SourceChild property are skipped.
		/// </summary>
		private void ClearChildProperty(ITypeDescriptorContext context)
		{
			var grid = (PropertyGrid)context.GetService(typeof(PropertyGrid));
			foreach (var sObj in grid.SelectedObjects)
			{
				PropertyDescriptorCollection props = TypeDescriptor.GetProperties(sObj.GetType());//получим список свойств
				PropertyDescriptor pd = props.Find("SourceChild", false);//найдем свойство
				if (pd != null)
					sObj.GetType().InvokeMember("SourceChild", System.Reflection.BindingFlags.SetProperty, null, sObj, new Object[] { null });
			}
		}
		#endregion
	}
}
