/*
 * Finds plugin assemblies with MEF and holds them for the server's lifetime. The constructor
 * builds one catalog from every subdirectory of Plugins and composes this instance, which fills
 * the builder list and the optional workflow import. WorkflowPlugin then hands that import out,
 * and Dispose walks the same builders before releasing the container. When the Plugins directory
 * is missing nothing is composed, so both imports stay null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using log4net;
using TalbeVia.Common.Workflow.Servers;
using TalbeVia.Server.DataLayer.Interfaces.Plugins;

namespace TalbeVia.Server.DataLayer.Plugins
{
    /// <summary>
    /// Загружает модули расширения сервера из подкаталогов каталога Plugins рядом с приложением и
    /// стоит в цепочке фильтров запросов, пропуская запросы дальше без изменений. Перед остановкой
    /// (Dispose) каждому построителю модулей вызывается BeforeStop.
    /// </summary>
    internal sealed class PluginManager : EmptyDataRequestFilter, IPluginManager, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string PluginsDirectory = "Plugins";

        private CompositionContainer _container;

        /// <summary>
        /// Filled by ComposeParts with every exported IPluginsBuilder; Dispose checks it for null
        /// because it is never set when no Plugins directory exists.
        /// </summary>
        [ImportMany]
        private IEnumerable<IPluginsBuilder> _builders;

        /// <summary>
        /// AllowDefault lets composition succeed with no workflow export, leaving WorkflowPlugin
        /// null.
        /// </summary>
        [Import(typeof(ITalbeViaWorkflowSupport), AllowDefault = true)]
        private ITalbeViaWorkflowSupport _workflowPlugin;

        public PluginManager(IDataManagerEx dataManager)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, PluginsDirectory);
            if (!Directory.Exists(path))
            {
                log.InfoFormat("Каталог модулей расширения \"{0}\" не найден", path);
                return;
            }

            var catalog = new AggregateCatalog();
            // Only the immediate subdirectories are scanned, each by its own DirectoryCatalog.
            foreach (var dir in Directory.GetDirectories(path))
            {
                log.InfoFormat("Каталог модулей расширения: [{0}]", dir);
                catalog.Catalogs.Add(new DirectoryCatalog(dir));
            }

            _container = new CompositionContainer(catalog);
            // A composition error is only logged, so construction still completes and the server
            // starts.
            try
            {
                _container.ComposeParts(this);
            }
            catch (CompositionException ex)
            {
                log.Warn("Ошибка загрузки модулей расширения", ex);
            }
        }

        public ITalbeViaWorkflowSupport WorkflowPlugin
        {
            get { return _workflowPlugin; }
        }

        public void Dispose()
        {
            if (_builders != null)
            {
                foreach (var builder in _builders)
                {
                    // Each BeforeStop is guarded so one failing builder does not keep the rest
                    // from stopping.
                    try
                    {
                        builder.BeforeStop();
                    }
                    catch (Exception ex)
                    {
                        log.Warn("Ошибка остановки модуля расширения", ex);
                    }
                }
                // Clearing the fields makes a second Dispose do nothing.
                _builders = null;
            }
            if (_container != null)
            {
                _container.Dispose();
                _container = null;
            }
        }
    }
}
