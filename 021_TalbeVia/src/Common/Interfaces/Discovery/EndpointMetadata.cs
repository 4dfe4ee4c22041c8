/*
 * Data contract describing a service endpoint: a contract name, an address, scopes, and option
 * strings keyed by Uri. Clone makes a deep copy. Every Uri in it is rebuilt from its string, and
 * the list and dictionary are new instances, so editing the copy's collections leaves the original
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.Discovery
{
    /// <summary>
    /// Описывает точку подключения сервиса
    /// </summary>
    [DataContract]
    public class EndpointMetadata : ICloneable
    {
        /// <summary>
        /// Имя контракта
        /// </summary>
        [DataMember]
        public string ContractTypeName { get; set; }

        /// <summary>
        /// Адрес подключения
        /// </summary>
        [DataMember]
        public Uri Endpoint { get; set; }

        /// <summary>
        /// Области действия сервиса
        /// </summary>
        [DataMember]
        public IList<Uri> Scopes { get; set; }

        /// <summary>
        /// Опции поиска сервиса
        /// </summary>
        [DataMember]
        public IDictionary<Uri, string> Options { get; set; }

        #region ICloneable Members

        /// <summary>
        /// The explicit ICloneable method forwards to the typed Clone, so both return the same kind
        /// of copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Возвращает копию объекта
        /// </summary>
        public EndpointMetadata Clone()
        {
            var result = new EndpointMetadata();
            result.ContractTypeName = ContractTypeName;
            // RelativeOrAbsolute lets a relative endpoint be copied; a null endpoint stays null.
            result.Endpoint = (Endpoint == null) ? null : new Uri(Endpoint.ToString(), UriKind.RelativeOrAbsolute);
            // A null collection stays null in the copy rather than becoming empty.
            if (Scopes != null)
            {
                result.Scopes = new List<Uri>(Scopes.Count);
                foreach (var scope in Scopes)
                {
                    // Scopes and option keys use the single-argument Uri constructor, which
                    // accepts absolute URIs only.
                    result.Scopes.Add(new Uri(scope.ToString()));
                }
            }
            if (Options != null)
            {
                result.Options = new Dictionary<Uri, string>();
                foreach (var option in Options)
                {
                    result.Options.Add(new Uri(option.Key.ToString()), option.Value);
                }
            }

            return result;
        }

        #endregion
    }
}
