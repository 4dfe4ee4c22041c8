namespace TalbeVia.CommonTypes
{
  /// <summary>
  /// Filter comparison operators; numbering starts at 1, so a default value of zero matches no
  /// member.
  /// </summary>
  public enum RelativeOperation
  {
    Equal = 1,
    Less = 2,
    Greater = 3,
    LessOrEqual = 4,
    GreaterOrEqual = 5,
    NotEqual = 6,
    Blank = 7,
    NotBlank = 8,
    Contains = 9,
    BeginsWith = 10,
    EndsWith = 11,
    NotContains = 12,
    NotBeginsWith = 13,
    NotEndsWith = 14,
    Between = 15,
    NotBetween = 16,
    /// <summary>A comparison that takes no value; value not given by any source; next free value.</summary>
    EqualToFirst = 17,
  }
}
