using System;

namespace TalbeVia.GuiBase.Providers
{
  /// <summary>
  /// Provides localization
  /// 
  /// When localization is suspended then we are gathering
  /// controls that have changed and requires localization.
  /// 
  /// If localization is enabled then create appropriate
  /// localization and apply it.
  /// 
  /// EnsureLocalization triggers localization immediatelly.
  /// </summary>
  public interface ILocalizationProvider
  {
    /// <summary>
    /// Raised while resources load, so handlers can add their own localization.
    /// </summary>
    event EventHandler<LocalizationEventArgs> OnLoadResources;

    void LoadIcon();
    void LoadCaption();
    void LoadResources();
    /// <summary>
    /// Localizes changes collected during suspension right away instead of waiting.
    /// </summary>
    void EnsureLocalization();
    /// <summary>
    /// While suspended, changed controls are gathered rather than localized.
    /// </summary>
    void SuspendLocalization();
  }
}
