/*
 * Adds a ParentId to ListViewValue's displayed text, category and extra info.
 */
namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.DisplayedData
{
  public class TreeViewValue : ListViewValue
  {
    public long ParentId
    {
      get;
      set;
    }
  }
}
