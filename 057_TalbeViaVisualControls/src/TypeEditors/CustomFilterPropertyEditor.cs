/*
 * Modal editor that edits an attribute view's Filter through a custom filter form supplied by the
 * card's container. It works only when the editor service is available and the instance is a
 * TalbeViaBaseAttributeView inside a card that has a container. If the view has no source child,
 * it shows a warning and stops. On OK, the form's value is written straight to Filter and the
 * change service is notified. In every path the property's own value is passed on unchanged
 * through base.EditValue.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TalbeVia.GuiBase;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;

namespace TalbeVia.VisualControls.TypeEditors 
{
    public class CustomFilterPropertyEditor : UITypeEditor
	{
        public CustomFilterPropertyEditor()
		{
		}

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService svc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (svc != null)
            {
                TalbeViaBaseAttributeView attrView = context.Instance as TalbeViaBaseAttributeView;
                if (attrView != null && attrView.ParentFlexibleCard != null && attrView.ParentFlexibleCard.CardContainer != null)
                {
                    // Assumes the attribute view also implements IAttributeChoiceView; the cast
                    // throws otherwise.
                    IAttributeChoiceView attrChoiceView = (IAttributeChoiceView)attrView;
                    if (attrChoiceView.SourceChild == null)
                    {
                        ResourceMessageBox.ShowWarning(attrView, MessageBoxButtons.OK, "wrnCustomFilterNoCardFieldAttr");
                        return base.EditValue(context, provider, value);
                    }

                    // The form starts from the current filter and is bound to the source child's
                    // entity.
                    ICustomFilterEditForm form = CommonUtils.Cast<IViewContainerInternal>(attrView.ParentFlexibleCard.CardContainer)
                        .GetCustomFilterEditForm(attrChoiceView.Filter, attrChoiceView.SourceChild.Entity);
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        attrChoiceView.Filter = form.Value;
                        // Filter is assigned directly instead of being returned, so
                        // OnComponentChanged tells the designer that the instance changed; the
                        // null arguments name no specific member or values.
                        IComponentChangeService ch = (IComponentChangeService)context.GetService(typeof(IComponentChangeService));
                        if (ch != null)
                            ch.OnComponentChanged(context.Instance, null, null, null);
                    }
                }
            }
            return base.EditValue(context, provider, value);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }        
    }
}
