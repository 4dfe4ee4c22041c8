/*
 * Tells the plugin host, when one exists, that a form holding the given plugin container has been
 * created, and records that this has happened.
 */
using TalbeVia.Common.Client.Plugins;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.GuiBase.Providers
{
    public class PluginContainerProvider : IPluginContainerProvider, IInitializableProvider
    {
        private readonly IPluginContainer _pluginContainer;
        private bool _initialized;

        public PluginContainerProvider(IPluginContainer pluginContainer)
        {
            _pluginContainer = pluginContainer;
        }

        /// <summary>
        /// Reports false until OnFormInitialized has run, then true.
        /// </summary>
        public bool InitializeOnce
        {
            get { return _initialized; }
        }

        public void OnFormInitialized()
        {
            _initialized = true;
            
            // When no plugin host instance is set the notification is skipped, though the provider
            // still counts as initialized.
            if (PluginsHost.Instance != null)
            {
                PluginsHost.Instance.OnFormCreated(_pluginContainer);
            }
        }

        public void OnCollectionChanged()
        {
        }

        public void OnRemove()
        {
        }
    }
}
