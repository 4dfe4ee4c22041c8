namespace TalbeVia.GuiBase.Providers
{
  /// <summary>
  /// Lets a form choose whether Escape closes it.
  /// </summary>
  public interface ICloseOnEscapeProvider
  {
    /// <summary>
    /// Determines whether current form is closed when escape key is pressed.
    /// </summary>
    bool Enable { get; set; }
  }
}
