namespace TalbeVia.CommonTypes
{
  /// <summary>
  /// Сгруктура описывающа доступ к спискам уч32ов
  /// </summary>  
  public struct ListInfo
  {
    //Имя Контэйнера (модуль или другая группа)
    private string _containerName;
    //Имя Списка
    private string _listName;

    /// <param name="container">Имя группы (модуля)</param>
    /// <param name="list">Имя листинга</param>
    public ListInfo(string container, string list)
    {
      // Null arguments become empty strings here, but the setters below still accept null.
      _containerName = container ?? string.Empty;
      _listName = list ?? string.Empty;
    }

    /// <summary>
    /// Имя группы, модуля
    /// </summary>
    public string ContainerName
    {
      get { return _containerName; }
      set { _containerName = value; }

    }
    /// <summary>
    /// Имя спиcка
    /// </summary>
    public string ListName
    {
      get { return _listName; }
      set { _listName = value; }
    }

    public override int GetHashCode()
    {
      // Null is hashed like empty so a default struct does not throw; equal values always give
      // equal hashes.
      return (ContainerName ?? string.Empty).GetHashCode() ^ (ListName ?? string.Empty).GetHashCode();
    }

    public override bool Equals(object obj)
    {
      if (obj is ListInfo)
      {
        var lvi = (ListInfo)obj;
        // A value with any empty name is never equal to anything, itself included, so such entries
        // cannot be found by key lookup.
        if (string.IsNullOrEmpty(lvi.ContainerName) || string.IsNullOrEmpty(lvi.ListName) ||
       string.IsNullOrEmpty(ContainerName) || string.IsNullOrEmpty(ListName))
        {
          return false;
        }
        // Ordinal, case-sensitive comparison.
        return lvi.ContainerName.Equals(ContainerName) && lvi.ListName.Equals(ListName);
      }
      return false;
    }

    public override string ToString()
    {
      return string.Format("[{0}/{1}]", ContainerName, ListName);
    }
  }
}
