/*
 * Two-value choice between displaying a message and ignoring it.
 */
namespace TalbeVia.GuiBase
{
  public enum MessageDisplayModes
  {
    Display,
    Ignore
  }
}
