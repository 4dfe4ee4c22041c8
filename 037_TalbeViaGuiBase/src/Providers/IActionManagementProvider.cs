/*
 * Exposes a single parameterless call that loads actions and returns nothing.
 */
namespace TalbeVia.GuiBase.Providers
{
  public interface IActionManagementProvider
  {
    void LoadActions();
  }
}
