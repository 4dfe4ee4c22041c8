/*
 * Pairs a form with the name it is composed under and offers its ribbon and services. A ribbon
 * wrapper is made only when the form is a RibbonForm; otherwise Ribbon stays null. A service
 * lookup goes to the form when it implements IServiceProviderManagement and returns null
 * otherwise.
 */
using System;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.Common.Client.Plugins.CustomComposing;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.GuiBase.Composing
{
    public class ComposableForm : IComposableForm
    {
        private readonly IForm _form;
        private readonly string _mefName;

        public IForm Form
        {
            get { return _form; }
        }

        public IComRibbon Ribbon { get; private set; }

        public string Name
        {
            get { return _mefName; }
        }

        /// <summary>
        /// The name comes from the container's MefName, so a null container throws here before the
        /// other constructor runs.
        /// </summary>
        public ComposableForm(IPluginContainer form)
            : this(form, form.MefName)
        {
            
        }

        public ComposableForm(IForm form, string mefName)
        {
            _form = form;
            _mefName = mefName;

            var rForm = form as RibbonForm;
            if (rForm != null)
            {
                // If the form is not an ILocalizableForm, the cast yields null, and the ribbon
                // wrapper then leaves Popups unset.
                Ribbon = new ComRibbon(form as Providers.ILocalizableForm, rForm.Ribbon);
            }
        }

        public object GetServiceByType(Type interfaceType)
        {
            var pluginContainer = _form as IServiceProviderManagement;
            if (pluginContainer == null)
                return null;
            return pluginContainer.GetService(interfaceType);
        }
    }
}
