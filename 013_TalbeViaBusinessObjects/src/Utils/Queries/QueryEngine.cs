/*
 * Filters the rows of one DataTable against a query criteria tree. The constructor walks the
 * criteria with an EvalBuilder visitor and keeps the row evaluator it produces. Select then
 * applies that evaluator either to a candidate set the evaluator offers or to every row of the
 * table.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using log4net;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    public class QueryEngine
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private DataTable _content;
        private IRowEvaluator _evaluator;

        #region Init

        public QueryEngine(IQueryCriteria query, DataTable content, ValueCompareOptions options)
        {
            _content = content;
            
            EvalBuilder builder = new EvalBuilder(_content, options);
            query.Visit(builder);
            // Complete is called only after Visit has walked the whole criteria tree.
            _evaluator = builder.Complete();
        }

        #endregion

        /// <summary>
        /// Производим выборку записей
        /// </summary>
        public IEnumerable<DataRow> Select()
        {
            // A non-null result is a candidate set that may hold null entries, and each candidate
            // is still checked with Match. Null means the table gets a full scan. Both branches
            // are lazy, so rows are matched only when the result is enumerated.
            IEnumerable<DataRow> selected = _evaluator.TrySelect(_content);
            if (selected != null)
                return selected.Where(r => r != null && _evaluator.Match(r));
            else
                return _content.Rows.Cast<DataRow>().Where(_evaluator.Match);
        }
    }
}
