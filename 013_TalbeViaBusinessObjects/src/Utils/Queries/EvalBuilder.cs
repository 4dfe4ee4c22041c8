/*
 * Turns a query criteria tree into a tree of row evaluators over a DataTable: the walker's visits
 * create evaluators, which are attached under the group open on a stack, and Complete returns the
 * root.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
  internal class EvalBuilder: IQueryWalker
  {
    private DataTable _table;
    private ValueCompareOptions _options;
    private List<IRowEvaluator> stack = new List<IRowEvaluator>();

    public EvalBuilder(DataTable table, ValueCompareOptions options)
    {
      _table = table;
      _options = options;
    }

    public IRowEvaluator Complete()
    {
      // The first evaluator pushed is the root; this throws if nothing was visited.
      return stack[0];
    }

    void IQueryWalker.VisitAttribute(AttributeCriteria criteria)
    {
      AttributeEvaluator eval = new AttributeEvaluator(_table, criteria, _options);
      Push(eval, false);
    }

    void IQueryWalker.BeginNot(NotCriteria criteria)
    {
      // A negation is an And group flagged true, holding whatever is visited before EndNot.
      GroupEvaluator eval = new GroupEvaluator(true, ConstraintGroups.And);
      Push(eval, true);
    }

    void IQueryWalker.EndNot(NotCriteria criteria)
    {
      Pop();
    }

    void IQueryWalker.BeginGroup(GroupCriteria criteria)
    {
      GroupEvaluator eval = new GroupEvaluator(false, criteria.Operation);
      Push(eval, true);
    }

    void IQueryWalker.ContinueGroup(GroupCriteria criteria)
    {
    }

    void IQueryWalker.EndGroup(GroupCriteria criteria)
    {
      Pop();
    }

    public void VisitConstraint(ConstraintCriteria criteria)
    {
      var cc = QueryFactory.ParseConstraint(criteria.Constraint);
      if (cc == null)
        return;

      // Walking the parsed criteria with this builder nests its evaluators under the current
      // group.
      cc.Visit(this);
    }

    private void Push(IRowEvaluator evaluator, bool putOnStack)
    {
      if (stack.Count == 0)
      {
        stack.Add(evaluator);
        return;
      }

      stack.Last().Add(evaluator);

      if (putOnStack)
        stack.Add(evaluator);
    }

    private void Pop()
    {
      // The root is never removed, so Complete still finds it after the outermost End.
      if (stack.Count > 1)
        stack.RemoveAt(stack.Count - 1);
    }
  }

}
