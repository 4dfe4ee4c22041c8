/*
 * Declares a cached item that reports validity and accepts reload requests, plus a three-way macro
 * check result.
 */
using System.ServiceModel.Channels;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.CommonTypes.Utils
{
  public interface ICachedItem
  {
    bool IsValid
    {
      get;
    }
    void RequestReload();
  }

  public enum MacroCheckResult
  {
    No,
    EntireString,
    Embedded,
  }
}
