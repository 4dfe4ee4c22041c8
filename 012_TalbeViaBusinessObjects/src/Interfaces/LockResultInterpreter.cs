namespace TalbeVia.BusinessObjects.Interfaces
{
  /// <summary>
  /// Class interpreting results of Lock functions
  /// </summary>
  public class LockResultInterpreter
  {

    /// <summary>
    /// Check whether result parameter is failed
    /// </summary>
    /// <param name="result">lock function result</param>
    /// <returns>if true - action failed</returns>
    public static bool IsFailed(LockResult result)
    {
      // Any value other than Succeed counts as failure, including values added to LockResult
      // later.
      return result != LockResult.Succeed;
    }

    /// <summary>
    /// Check whether result parameter is succeed
    /// </summary>
    /// <param name="result">lock function result</param>
    /// <returns>if true - action succeed</returns>
    public static bool IsSucceed(LockResult result)
    {
      return result == LockResult.Succeed;
    }

  }
}
