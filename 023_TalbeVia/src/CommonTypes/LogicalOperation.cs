/*
 * Enumerates None, And and Or; None is zero, so it is the default value.
 */
namespace TalbeVia.CommonTypes
{
  public enum LogicalOperation
  {
    None = 0,
    And,
    Or,
  }
}
