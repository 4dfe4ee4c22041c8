/*
 * Records, for one entity, pairs of old id to new id in a SyncDictionary; Set adds a pair,
 * IsMapped looks up the new id for an old one, and ToString prints every pair.
 */
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    ///     Каждая сущность имеет свою мапу, состоящую из пар {старое значение, новое значение}.
    /// </summary>
    public class IdMap
    {
        public void Set (long oldId, long newId)
        {
            _map.Add (oldId, newId);
        }

      public bool IsMapped (long oldId, out long newId)
        {
            return _map.TryGetValue (oldId, out newId);
        }

        public override string ToString ()
        {
            var str = new System.Text.StringBuilder ();
            foreach (var pair in _map)
            {
                // Pairs 5→9 and 6→10 print as [5, 9][6, 10] with no separator, and an empty map
                // gives an empty string.
                str.AppendFormat ("[{0}, {1}]", pair.Key, pair.Value);
            }
            return str.ToString ();           
        }
        
        SyncDictionary <long, long> _map = new SyncDictionary <long, long> ();

    }
}
