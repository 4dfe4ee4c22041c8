using System;

namespace TalbeVia.GuiBase
{
  /// <summary>
  /// Flags markup for localizer, e.g. which part of tree should be processed
  /// </summary>
  [Flags]
  public enum LocalizationProcessingFlags
  {
    /// <summary>
    /// Full is Children | Self (1 | 2 = 3); Stop clears both.
    /// </summary>
    Stop = 0,
    Children = 1,
    Self = 2,
    Full = 3
  }
}
