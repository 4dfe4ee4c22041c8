namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Общий интерфейс для создания расширений, поддерживующих разделение слоев клиента
    /// реализуется отдельно для каждого варианта ЛД и обеспечивает предоставление реализации слоя приложения.
    /// </summary>
    public interface IApplicationFactory
    {
        /// <summary>
        /// Both instances are created from the same business layer context.
        /// </summary>
        IActualApplication CreateApplicationInstance(IBusinessLayerContext businessLayerContext);
        IAppServicesProvider CreateServiceProviderInstance(IBusinessLayerContext businessLayerContext);
    }
}
