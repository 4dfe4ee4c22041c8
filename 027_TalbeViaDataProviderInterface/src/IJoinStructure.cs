/*
 * Join state for a query under construction is exposed here. The FROM and WHERE clauses are
 * StringBuilders, so callers such as ISqlVendorHelper.HandleJoins can append to them in place. The
 * joins themselves are kept as a list of names, plus dictionaries keyed by name for the joins and
 * the FROM aliases.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.DataProvider.Interface
{
    public interface IJoinStructure
    {
        IList<string> JoinList { get; }
        IDictionary<string, IJoin> Joins { get; }
        IDictionary<string, string> FromAliases { get; }
        IQuery Query { get; }
        StringBuilder FromClause { get; }
        IJoin RootOrigin { get; }
        StringBuilder WhereClause { get; }

        string GetColumnEntry(string column, string alias);
        string GetColumnEntry(IServerAttribute attribute, string alias);
        string GetTableEntry(IJoin join, string alias);
        /// <summary>
        /// This decides per join and alias whether an outer join must be written.
        /// </summary>
        Boolean NeedsOuterJoin(IAddedJoin join, string joinAlias);
    }
}
