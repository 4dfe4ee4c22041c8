/*
 * Lets a control report, read-only, whether it is bound to data.
 */
namespace TalbeVia.GuiBase.Interfaces
{
  public interface IDataBindableControl
  {
    bool BoundToData { get; }
  }
}
