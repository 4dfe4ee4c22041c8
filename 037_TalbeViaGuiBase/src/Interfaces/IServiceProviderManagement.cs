using System;

namespace TalbeVia.GuiBase.Interfaces
{
  public interface IServiceProviderManagement
  {
    /// <summary>
    /// Obtains service reference to specified type
    /// </summary>
    /// <param name="serviceType">Service type</param>
    /// <returns>Valid service reference or null if API not available</returns>
    object GetService(Type serviceType);

    /// <summary>
    /// Checks availability so callers can branch before requesting the service.
    /// </summary>
    bool ExistsService(Type type);

    /// <summary>
    /// Gets service reference with specified type. 
    /// New references replaces already obtained new ones,
    /// effectively preventing memory leaks in long living services.
    /// </summary>
    /// <typeparam name="T">Interface type</typeparam>
    /// <returns>Valid service reference or null if service unavailable</returns>
    T GetServiceReference<T>() where T : class;

    /// <summary>
    /// Gets service reference with specified type. 
    /// API reference is storead in the ServiceProvider plugin
    /// and new references does not replace already obtaied
    /// ones. It way lead to memory leaks in long living service instances.
    /// </summary>
    /// <typeparam name="T">Interface type</typeparam>
    /// <returns>Valid service reference or null if service unavailable</returns>
    T GetService<T>() where T : class;
  }

}
