namespace TalbeVia.GuiBase.Providers
{
  /// <summary>
  /// Implementing classes can load and save configuration stored in Talbevia configuration system
  /// </summary>
  public interface IPersistentForm
  {
    /// <summary>
    /// Node in the configuration system where the form's settings are stored.
    /// </summary>
    string ConfigurationNode { get; }
  }
}
