namespace TalbeVia.CommonTypes
{
  /// <summary>
  /// Kind of operand in a filter condition; None is zero and so is the default value.
  /// </summary>
  public enum OperandType
  {
    None = 0,
    Column,
    Value,
    Parameter,
    CurrentDate,
    CurrentMonth,
    CurrentYear,
    CurrentUser,
    /// <summary>A fixed date that a relative date was turned into; value not given by any source; next free value.</summary>
    ValueDateTime,
  }
}
