namespace TalbeVia.BusinessObjects
{
  /// <summary>
  /// strategy of loading business objects
  /// </summary>
  public enum LoadStrategies
  {
    /// <summary>
    /// load strategy with medium amount of server requests
    /// </summary>
    Medium,
    /// <summary>
    /// load strategy with minumum amount of server requests
    /// </summary>
    Fast,

    /// <summary>
    /// load strategy which firstly try to find object in the cache, 
    /// and then, if object is not presented in the cache
    /// try load it on the server side
    /// </summary>
    None,

    /// <summary>
    /// Строгая политика - только из кэша
    /// </summary>
    Cached

  }
}
