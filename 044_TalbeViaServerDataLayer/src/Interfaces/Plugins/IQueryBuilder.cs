/*
 * Fills a write query for creation or update from two attribute dictionaries keyed by name, plus
 * the names passed as trusted attributes.
 */
using System.Collections.Generic;

namespace TalbeVia.Server.DataLayer.Interfaces.Plugins
{
   public interface IQueryBuilder
   {
      void BuildCreateQuery(IWriteQuery query, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes, ICollection<string> trustedAttributes);
      void BuildUpdateQuery(IWriteQuery query, IDictionary<string, object> strAttributes, IDictionary<string, object> reqAttributes, ICollection<string> trustedAttributes);
   }
}
