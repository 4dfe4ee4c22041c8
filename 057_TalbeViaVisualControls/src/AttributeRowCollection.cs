using System.Collections.ObjectModel;

namespace TalbeVia.VisualControls
{
  /// <summary>
  /// Rows of a table control set in the designer (edited by AttributeRowsEditor)
  /// </summary>
  public class AttributeRowCollection : Collection<AttributeRow>
  {
  }
}
