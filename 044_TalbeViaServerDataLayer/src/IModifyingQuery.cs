/*
 * A query that changes data. It holds attributes and target entities, and each trusted attribute
 * carries a sort mode, a result flag, a value and a ValueSource that records where the value came
 * from.
 */
using System.Collections.Generic;

using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
   public interface IModifyingQuery : IQuery
   {
      IAttributeCollection Attributes { get; }
      IList<IServerEntity> Entities { get; }
      void AddTrustedAttribute(IServerAttribute attribute,
         SortModes sortMode, bool includeInResult, object value, ValueSource source);
      void RemoveAttribute(IServerAttribute attributeToRemove);
   }
}
