/*
 * Enumerates Granted, NoMatch and Denied; Granted is zero, so it is the default.
 */
namespace TalbeVia.CommonTypes
{
  public enum RightCheckResult
  {
    Granted,
    NoMatch,
    Denied,
  }
}
