using System;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;

namespace TalbeVia.GuiBase.Interfaces
{
  /// <summary>
  /// Common functionality of plugin container
  /// </summary>
  public interface IPluginContainer : IForm, IDisposable
  {
    /// <summary>
    /// Name under which the plugin container is registered.
    /// </summary>
    string MefName { get; }
  }
}
