/*
 * Declares query building blocks: token kinds ending in EOS, and row evaluators that match rows,
 * nest child evaluators and select rows from a table.
 */
using System.Collections.Generic;
using System.Data;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    enum TokenType
    {
        Name, Value, OpEq, OpNotEq, OpLike, OpIn, OpAnd, OpOr, OpNot, OpGreater, OpLess, OpGreaterOrEq, OpLessOrEq, LeftBracket, RightBracket, Comma, OpContains, OpStartsWith, EOS
    }

    interface IRowEvaluator
    {
        bool Match(DataRow row);
        void Add(IRowEvaluator child);
        IEnumerable<DataRow> TrySelect(DataTable table);
    }
}
