namespace TalbeVia.GuiBase.Subscribers
{
  /// <summary>
  /// Encapsulates action which can be broke in the middle of execution.
  /// </summary>
  public interface IStoppableAction
  {
    /// <summary>
    /// Gentle request to stop the action. Action stops
    /// in either safe manner or in moment when it is interuptable.
    /// </summary>
    /// <returns>True - Request accepted, False - No ongoing action or
    /// break is not avalaible</returns>
    bool Stop();
    /// <summary>
    /// Stop the action immediatelly, e.g. with TreadAbort.
    /// </summary>
    bool Force();
  }
}
