/*
 * Finds filters by ID or database ID, drops one from the cache, verifies a filter against a read
 * query and entity, and turns filter constraints into constraints or SQL.
 */
using System;

using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface IFilterManager : IDisposable
   {
      IConstraint TranslateFilterConstraint(IFilterConstraint constraint, IServerEntity entity);

      /// <summary>
      /// Unlike IFilter.MakeFilterSql, it takes a read query and has no flag for ignoring full-text
      /// search.
      /// </summary>
      string MakeFilterSql(IFilterConstraint constraint, IReadQuery query, long userID, IParameterAllocator allocator, IValueWrapper wrapper, IMacroProviderEx attributeMacros, IUnicodeHelper unicodeHelper, IFullTextSearchProvider fullTextSearch, out IConstraint additionalConstraint);

      IFilter FindFilter(long filterID, bool isDatabaseID);
      bool VerifyFilter(IFilter filter, IReadQuery readQuery, IEntity readEntity);
      void RemoveFilterFromCache(long filterID);
   }
}
