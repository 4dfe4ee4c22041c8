/*
 * Adds a settable parent query and a read-only list of parent sequence queries.
 */
using System.Collections.Generic;

namespace TalbeVia.Server.DataLayer
{
   public interface IModifyingQuery2 : IModifyingQuery
   {
      IModifyingQuery2 ParentQuery { get; set; }

      IList<IModifyingQuery2> ParentSeqQueries
      {
         get;
      }
   }
}
