/*
 * Fluent query builder that is itself a list of business objects: the condition methods Op, Eq,
 * In, Like, Contains and StartsWith, the connectors And, Or and Not, and Begin and End grouping
 * each return a builder so calls chain. Select then returns matching objects, and SelectMembers
 * returns the named members as rows.
 */
using System.Collections;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Security;
using TalbeVia.Client;

namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries
{
    public interface IQueryBuilder : IList<IBusinessObject>
    {
        IList<IBusinessObject> Select();

        IList<IDataRow> SelectMembers(params string[] members);

        IQueryBuilder Op(IConstraint constraint);
        IQueryBuilder Op(string name, string op, object value);

        IQueryBuilder Eq(string name, object value);
        IQueryBuilder In(string name, params object[] value);
        IQueryBuilder Like(string name, string pattern);
        IQueryBuilder Contains(string name, string substring);
        IQueryBuilder StartsWith(string name, string substring);

        IQueryBuilder And();
        IQueryBuilder Or();
        IQueryBuilder Not();
        IQueryBuilder Begin();
        IQueryBuilder End();
    }
}
