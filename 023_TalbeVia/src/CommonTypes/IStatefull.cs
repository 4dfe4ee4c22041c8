using System;

namespace TalbeVia.CommonTypes
{
  /// <summary>
  /// Defines the interface of the object that enables stacking of its states.
  /// </summary>
  /// <typeparam name="T">This is the type of the state that is stacked.</typeparam>
  public interface IStatefull<T>
  {
    /// <summary>
    /// Stacks the current state and returns it to the client.
    /// </summary>
    /// <returns>Returns the current state.</returns>
    T GetState();

    /// <summary>
    /// Removes the current state from the stack and restores the previous one.
    /// </summary>
    /// <param name="savedState">Pass the result of GetState as this parameter when you call RestoreState if you want the object to release the latest state.</param>
    void RestoreState(T savedState);
  }

  /// <summary>
  /// Defines the IDisposable interface for the state saver. State saver is an object that is responsible for stacking and releasing the object's states.
  /// This interface is needed because we cant really know when the stacked state should be released.
  /// Implement IStateSaver only if you can make sure that the user will definetely release the state by calling TimeStampedStates::Dispose.
  /// </summary>
  public interface IStateSaver : IDisposable
  {
    /// <summary>
    /// Releases the latest object's state.
    /// </summary>
    void ReleaseState();
  }
}
