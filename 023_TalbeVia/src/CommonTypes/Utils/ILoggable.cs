using System.Text;

namespace TalbeVia.CommonTypes.Utils
{
  /// <summary>
  /// Object that writes its own description to log output, using desiredSize as a size hint.
  /// </summary>
  public interface ILoggable
  {
    void WriteText(StringBuilder output, int desiredSize);
  }
}
