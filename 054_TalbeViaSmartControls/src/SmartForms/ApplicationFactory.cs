/*
 * Creates the desktop application layer and its service provider for a business-layer context.
 * Each call returns a new instance.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartForms.Providers
{
    /// <summary>
    /// Слой приложения настольного клиента для контекста бизнес-слоя (BusinessLayerContextProvider.Application).
    /// </summary>
    public class ApplicationFactory : IApplicationFactory
    {
        public IActualApplication CreateApplicationInstance(IBusinessLayerContext businessLayerContext)
        {
            // Every application instance shares the single WindowManager.Instance.
            return new ActualApplication(businessLayerContext, WindowManager.Instance);
        }

        public IAppServicesProvider CreateServiceProviderInstance(IBusinessLayerContext businessLayerContext)
        {
            // The context is not used. Each call makes a separate provider with its own InstanceID
            // and task set.
            return new AppServicesProvider();
        }
    }
}
