/*
 * A write query bound to one Table name. It redeclares ParentQuery as IWriteQuery, links parent
 * queries, finds the sub-query for a table, carries an optional added join, and has a ForCreate
 * flag.
 */
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
   public interface IWriteQuery : IModifyingQuery2
   {
      bool AddEntity(IServerEntity entity);
      bool AddParentQuery(IWriteQuery parentQuery);
      bool IsEntityInQuery(IServerEntity entity);
      bool IsTableInQuery(string table);
      IWriteQuery GetQueryForTable(string table);
      System.Collections.Generic.IList<string> OrderAttributes { get; }
      string Table { get; }
      IAddedJoin AddedJoin { get; set; }
      IWriteQuery ParentQuery { get; set; }
      bool ForCreate { get; set; }
      void CheckForID();
      void CheckForDep();
   }
}
