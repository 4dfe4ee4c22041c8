namespace TalbeVia.GuiBase.Interfaces
{
  /// <summary>
  /// Provides access to components on form to localizer.
  /// </summary>
  public interface ILocalizableElement
  {
    /// <summary>
    /// Resource key in resource file (resx)
    /// </summary>
    string ResourceName { get; }
    /// <summary>
    /// Receives the localized value read under ResourceName.
    /// </summary>
    string Text { get; set; }
  }
}
