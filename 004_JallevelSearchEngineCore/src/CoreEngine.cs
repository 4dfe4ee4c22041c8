/*
 * Registers SearchCore as the ISearchCore implementation when the module framework calls
 * Initialize on this Unity-built module.
 */
using System.Runtime.InteropServices;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Unity;
using Jallevel.SearchEngine.Infrastructure;
using Jallevel.SearchEngine.Core.Services;

namespace Jallevel.SearchEngine.Core
{
    [Module(ModuleName = "CoreEngine")]
    [ComVisible(false)]
    public class CoreEngine : IModule
    {
        private readonly IUnityContainer container;

        public CoreEngine(IUnityContainer container)
        {
            this.container = container;
        }

        public void Initialize()
        {
            RegisterViewsAndServices();
        }
        private void RegisterViewsAndServices()
        {
            // Container-controlled lifetime gives every resolver one shared SearchCore, so its
            // server address and last results are shared too.
            container.RegisterType<ISearchCore, SearchCore>(new ContainerControlledLifetimeManager());

        }
    }
}
