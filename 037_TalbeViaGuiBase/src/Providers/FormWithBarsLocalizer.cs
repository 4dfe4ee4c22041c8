/*
 * Localizes a form's bars: when the subscribed ILocalizationProvider raises OnLoadResources, its
 * resource loader processes the form's bar manager and then each popup menu. Subscribe and
 * Unsubscribe attach and detach that handler.
 */
using System.Reflection;
using DevExpress.XtraBars;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase.Interfaces;
using log4net;

namespace TalbeVia.GuiBase.Providers
{
    public class FormWithBarsLocalizer : SubscribingProvider<ILocalizationProvider>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IFormWithBars barForm;

        /// <summary>
        /// The form must also implement IServiceProviderManagement; otherwise this cast throws
        /// InvalidCastException.
        /// </summary>
        public FormWithBarsLocalizer(IFormWithBars form)
            : base((IServiceProviderManagement)form)
        {
            barForm = form;
        }
        private void OnLoadResources(object sender, LocalizationEventArgs e)
        {
            LoadBarResources(e.Resources);
        }

        /// <summary>
        /// A null Manager or PopupMenus is skipped, so a form with only one of them still gets
        /// localized.
        /// </summary>
        protected virtual void LoadBarResources(IResourceLoader loader)
        {
            if (barForm.Manager != null)
            {
                loader.ProcessBarManager(barForm.Manager);
            }
            if (barForm.PopupMenus != null)
            {
                for (var i = 0; i < barForm.PopupMenus.Count; i++)
                    loader.ProcessPopupMenu(barForm.PopupMenus[i]);
            }
        }

        protected override void Subscribe(ILocalizationProvider provider)
        {
            provider.OnLoadResources += OnLoadResources;
        }

        protected override void Unsubscribe(ILocalizationProvider provider)
        {
            provider.OnLoadResources -= OnLoadResources;
        }
    }
}
