using System.Collections.Generic;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
  /// <summary>
  /// Static class. Helper for <see cref="TypesReceiver"/>
  /// </summary>
  public static class ReceiversTypesHelper
  {
    /// <summary>
    /// Translate array of string into array of <see cref="TypesReceiver"/>
    /// </summary>
    /// <param name="array">Array of string to covert</param>
    /// <returns>Array of <see cref="TypesReceiver"/></returns>
    public static TypesReceiver[] ToEnumArray(IEnumerable<string> array)
    {
      List<TypesReceiver> list = new List<TypesReceiver>();
      TypesReceiver type;
      foreach (string str in array)
      {
        // Parsing ignores case; unknown strings are silently dropped, and Enum.TryParse also
        // accepts numeric strings, even numbers that are not defined members.
        if (System.Enum.TryParse(str, true, out type))
        {
          // Duplicates are kept, so two strings naming the same member give two entries.
          list.Add(type);
        }
      }
      return list.ToArray();
    }

    /// <summary>
    /// Translate dictionary of string into dictionary of <see cref="TypesReceiver"/>
    /// </summary>
    /// <param name="dict">Dictionary with string keys to convert</param>
    /// <returns>Dictionary with <see cref="TypesReceiver"/> keys</returns>
    public static IDictionary<TypesReceiver, IConstraint> ToEnumDictionary(IDictionary<string, IConstraint> dict)
    {
      Dictionary<TypesReceiver, IConstraint> list = new Dictionary<TypesReceiver, IConstraint>();
      TypesReceiver type;
      foreach (KeyValuePair<string, IConstraint> pair in dict)
      {
        // Keys that fail to parse are skipped along with their constraints.
        if (System.Enum.TryParse(pair.Key, true, out type))
        {
          // Keys that differ only in case, such as "A" and "a", parse to the same member, and Add
          // then throws ArgumentException.
          list.Add(type, pair.Value);
        }
      }
      return list;
    }

  }
}
