namespace TalbeVia.GuiBase.Interfaces
{
  /// <summary>
  /// Represents object which can lock its life cycle.
  /// </summary>
  public interface ILockableContainer
  {
    /// <summary>
    /// Blocker through which the container's life cycle is held.
    /// </summary>
    IControlBlocker Blocker { get; }
  }
}
