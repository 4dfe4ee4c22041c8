using System.Collections.Generic;

namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Атрибут-список (MultiList): кроме полей атрибута хранит атрибуты деталей списка.
    /// </summary>
    internal class LocalListAttribute : LocalAttribute
    {
        private readonly List<LocalDetailAttribute> _detailAttributes = new List<LocalDetailAttribute>();

        public List<LocalDetailAttribute> DetailAttributes
        {
            get { return _detailAttributes; }
        }
    }
}
