using System.Collections.Generic;

namespace TalbeVia.Server.Processing {
    /// <summary>
    /// Skup stringova (imena atributa) sa brzom proverom pripadnosti; FilteredXmlReader ga koristi za izostavljene atribute.
    /// </summary>
    public class SmartStringSet {
        private readonly HashSet<string> _items;

        public SmartStringSet(IEnumerable<string> items) {
            _items = new HashSet<string>(items ?? new string[0]);
        }

        public bool Contains(string item) {
            return item != null && _items.Contains(item);
        }
    }
}
