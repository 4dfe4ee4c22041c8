/*
 * Builds a MEF container over each subdirectory of the configured plugins path and exports the
 * session observer, form factory and resource manager held in its fields. It imports all client
 * plugins plus an optional workflow connect plugin, then initializes the plugins. OnFormCreated
 * later passes a ComposableForm wrapper to those plugins that list the form's MefName. Composition
 * failures are logged, not thrown, so the host may hold no plugins.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.GuiBase.Composing;
using TalbeVia.GuiBase.Configuration;
using TalbeVia.GuiBase.Forms;
using TalbeVia.GuiBase.Interfaces;
using TalbeVia.Security.Client;
using log4net;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Mef plugins composition container
    /// </summary>
    public class PluginsHost
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These private fields are exported through ComposeParts(this), so plugins can import the
        /// constructor's services; they must be assigned before composition.
        /// </summary>
        [Export(typeof (ISessionObserver))]
        private ISessionObserver _sessionObserver;

        [Export(typeof(IPluginFormFactory))]
        private IPluginFormFactory _formFactory;

        [Export(typeof(IResourceManager))]
	    private IResourceManager _resourceManager;

        [ImportMany]
        private IEnumerable<IClientPlugin> _plugins;

        /// <summary>
        /// AllowDefault leaves this null when no part exports the contract, and AllowRecomposition
        /// lets the value change if the catalogs change.
        /// </summary>
        [Import(typeof(Common.Client.Plugins.BusinessInterfaces.IWorkflowConnectPlugin),
            AllowDefault = true, 
            AllowRecomposition = true)]
        private Common.Client.Plugins.BusinessInterfaces.IWorkflowConnectPlugin _workflowConnect;
        public Common.Client.Plugins.BusinessInterfaces.IWorkflowConnectPlugin WorkflowConnect
        {
            get { return _workflowConnect; }
        }

        public static PluginsHost Instance { get; set; }

        /// <summary>
        /// To use in designer where no MEF available
        /// </summary>
        /// <param name="plugins"></param>
        public PluginsHost(IEnumerable<IClientPlugin> plugins)
        {
            _plugins = plugins;
            InitPlugins();
        }

		/// <summary>
		/// Constructor with providing plugins services
		/// </summary>
		/// <param name="resourceManager"></param>
		/// <param name="formFactory"></param>
		/// <param name="sessionObserver"></param>
        public PluginsHost(IResourceManager resourceManager, IPluginFormFactory formFactory, ISessionObserver sessionObserver)
        {
            log.Debug("PluginsHost. Begin plugins composition");

            _sessionObserver = sessionObserver;
        	_formFactory = formFactory;
        	_resourceManager = resourceManager;

            var catalog = new AggregateCatalog();

            // With no plugins folder the constructor returns before InitPlugins, so _plugins stays
            // null and OnFormCreated does nothing.
            if (!Directory.Exists(ConfigurationHelper.PluginsPath))
            {
                log.WarnFormat("Plugin error. Path \"{0}\" not exists", ConfigurationHelper.PluginsPath);
                return;
            }

            // Only immediate subfolders get a DirectoryCatalog; assemblies placed directly in the
            // plugins path or in deeper folders are not scanned.
            foreach (var dir in Directory.GetDirectories(ConfigurationHelper.PluginsPath))
            {
                log.InfoFormat("ctor. Plugin folder added: [{0}]", dir);
                catalog.Catalogs.Add(new DirectoryCatalog(dir));
            }

            var container = new CompositionContainer(catalog);

            try
            {
                container.ComposeParts(this);
                log.InfoFormat("Plugins was successfully composed");
            }
            catch (CompositionException ex)
            {
                // Errors are joined into one string, so two errors A and B give " ;Error: A
                // ;Error: B".
                log.WarnFormat("Plugin compose error {0} {1} ", ex.Message, ex.Errors == null ? "" : ex.Errors.Aggregate("", (str, er) => str + " ;Error: " + er));
            }
            catch (Exception exc)
            {
                log.Warn("Plugin compose error", exc);
            }

            // Runs even after a failed composition; _plugins may then be null and initialization
            // is skipped.
            InitPlugins();
        }

        private void InitPlugins()
        {
            if (_plugins != null)
            {
                foreach (var plugin in _plugins)
                {
                    // An exception from Initialize stops the loop and propagates out of the
                    // constructor.
                    plugin.Initialize();
                }
                log.InfoFormat("Plugins was successfully initialized");
            }
        }

        
        /// <summary>
        /// Call after formCreated in all plugins that subscribed to
        /// </summary>
        /// <param name="form"></param>
        public virtual void OnFormCreated(IPluginContainer form)
        {
            if (form == null)
            {
                throw new ArgumentNullException("form");
            }
            if (_plugins == null)
            {
                return;
            }
            // An exception from any plugin is logged and the remaining plugins are still
            // notified.
            foreach (var plugin in _plugins)
            {
                try
                {
                    // A new ComposableForm wrapper is built for each matching plugin.
                    if (plugin.FormNames.Contains(form.MefName))
                    {
                        plugin.OnFormCreated(new ComposableForm(form));
                    }
                }
                catch (Exception exc)
                {
                    log.Warn("Plugin OnFormCreated error", exc);
                }
            }
        }
    }
}
