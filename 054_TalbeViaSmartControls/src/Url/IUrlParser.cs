using System;

namespace TalbeVia.SmartControls.Url
{
    /// <summary>
    /// Converts between link text and an alias/id pair.
    /// </summary>
    public interface IUrlParser
    {
        /// <summary>
        /// Пытается получить значение вида http://alias/id
        /// </summary>
        bool TryParse(string url, out string alias, out string id);

        /// <summary>
        /// Builds a link from an alias and an id. TryParse is the reverse operation.
        /// </summary>
        string CreateUrl(string alias, Guid id);
    }
}
