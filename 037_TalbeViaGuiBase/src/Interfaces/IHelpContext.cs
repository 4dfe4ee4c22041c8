/*
 * Exposes a read-only integer help topic identifier for the implementing object.
 */
namespace TalbeVia.GuiBase.Interfaces
{
  public interface IHelpContext
  {
    int HelpTopicID { get; }
  }
}
