/*
 * A delete query over several entities. It adds entities, looks up per-table sub-queries, keeps
 * ordering names and redeclares ParentQuery with the IDeleteQuery type.
 */
using System.Collections.Generic;

using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
   public interface IDeleteQuery : IModifyingQuery2
   {
      IDeleteQuery ParentQuery { get; set; }
      bool AddEntity(IServerEntity entity);
      bool IsEntityInQuery(IServerEntity entity);
      bool IsTableInQuery(string table);
      IDeleteQuery GetQueryForTable(string table);
      IList<string> OrderAttributes { get; }
      void CheckForID();
      void CheckForDep();
   }
}
