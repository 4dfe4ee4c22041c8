/*
 * Gives callers an IWindowManager through a single parameterless method.
 */
using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.GuiBase.Providers
{
  public interface IWindowManagerAccessForm
  {
    IWindowManager GetWindowManager();
  }
}
