/*
 * A stored filter, SQL or not, with a name, parameters and a verification stage. MakeFilterSql
 * builds SQL for an entity and user and may return an extra constraint through out, while
 * TranslateFilterToConstraint yields a constraint instead.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface IFilter
   {
      bool IsSQL { get; }
      long ID { get; }
      /// <summary>
      /// IFilterManager.FindFilter looks a filter up by this value or by ID, chosen by its
      /// isDatabaseID flag.
      /// </summary>
      long DatabaseID { get; }
      string Name { get; }

      bool IsParametrized { get; }
      FilterVerificationStage VerificationStage { get; }
      IEnumerable<FilterParameterInfo> Parameters { get; }

      string MakeFilterSql(IEntity entity, long userID, NameValueCollection parameters,
                           IParameterAllocator allocator, IValueWrapper wrapper, IMacroProviderEx attributeMacros, IUnicodeHelper unicodeHelper, IFullTextSearchProvider fullTextSearch, bool ignoreFullTextSearch,
                           out IConstraint additionalConstraint);

      IConstraint TranslateFilterToConstraint(NameValueCollection parameters, IServerEntity entity);
   }
}
