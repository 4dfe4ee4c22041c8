using System.ServiceModel;
using TalbeVia.CommonTypes;
using System;

namespace TalbeVia.CommonTypes
{
  /// <summary>
  /// Pair of Line and Column number of text position.<br/>
  /// Usage: current position of a Request enumerator.
  /// </summary>
  [Serializable]
  public struct RequestPosition
  {
    /// <value> Pair Line [R] </value>
    public readonly int Line;

    /// <value> Pair Column [R] </value>
    public readonly int Column;
  }
}
