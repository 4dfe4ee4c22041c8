/*
 * Collects query criteria through a fluent chain and runs them against an object list, returning
 * business objects or selected members. Begin and Not open child builders linked by _parent; End,
 * Select or reading the results on a child folds its criteria into the parent through CloseScope
 * and carries on there. And and Or set how a scope's criteria are combined, wrapping earlier
 * criteria when the operator changes. The builder also acts as a read-only list whose items are
 * the lazily selected result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using log4net;

#region Lib

namespace TalbeVia.BusinessObjects.Utils.Queries
{
  internal class QueryBuilder: IQueryBuilder
  {
    private readonly QueryBuilder _parent;
    private readonly IObjectList _source;
    private IList<IBusinessObject> _result;
    private ConstraintGroups _groupOp;
    /// <summary>
    /// Maps operator text to operations case-insensitively, so "StartsWith" and "startswith" match;
    /// several spellings share one operation, e.g. "&lt;&gt;" and "!=" both give NotEqual.
    /// </summary>
    private static readonly Dictionary<string, ConstraintOperations> Operators;
    private static log4net.ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

    static QueryBuilder()
    {
      Operators = new Dictionary<string, ConstraintOperations>(StringComparer.OrdinalIgnoreCase);
      Operators.Add("contains", ConstraintOperations.Contains);
      Operators.Add("starts", ConstraintOperations.StartsWith);
      Operators.Add("startswith", ConstraintOperations.StartsWith);
      Operators.Add("like", ConstraintOperations.Like);
      Operators.Add("in", ConstraintOperations.In);
      Operators.Add(">", ConstraintOperations.Great);
      Operators.Add("<", ConstraintOperations.Less);
      Operators.Add(">=", ConstraintOperations.NotLess);
      Operators.Add("<=", ConstraintOperations.NotGreat);
      Operators.Add("=", ConstraintOperations.Equal);
      Operators.Add("==", ConstraintOperations.Equal);
      Operators.Add("!=", ConstraintOperations.NotEqual);
      Operators.Add("<>", ConstraintOperations.NotEqual);
    }

    /// <summary>
    /// Criteria of this scope, combined with _groupOp when there are two or more.
    /// </summary>
    private readonly List<IQueryCriteria> _queries = new List<IQueryCriteria>();

    public QueryBuilder(IObjectList source)
    {
      _source = source;
    }

    protected QueryBuilder(QueryBuilder parent)
    {
      _parent = parent;
    }

    public IList<IBusinessObject> Select()
    {
      // A nested scope first hands its query to the parent, then the parent (and so on up to the
      // root) runs the select.
      if (_parent != null)
        return _parent.CloseScope(this).Select();

      var query = GetQuery();
      // Caches the result so the collection members below reuse it.
      _result = _source.Select(query, ValueCompareOptions.SqlDefault);
      return _result;
    }

    public IList<IDataRow> SelectMembers(params string[] members)
    {
      if (_parent != null)
        return _parent.CloseScope(this).SelectMembers(members);
      var query = GetQuery();

      return _source.SelectMembers(members, query, ValueCompareOptions.SqlDefault);
    }

    #region IQueryBuilder Members

    public IQueryBuilder Op(IConstraint constraint)
    {
      // A constraint that parses to null is skipped silently.
      var criteria = QueryFactory.ParseConstraint(constraint);
      if (criteria == null)
        return this;

      _queries.Add(criteria);
      return this;
    }

    #endregion

    public virtual IQueryBuilder Op(string name, string op, object value)
    {
      ConstraintOperations oper;
      // Unknown operator text throws a QueryException instead of adding a criterion.
      if (!Operators.TryGetValue(op, out oper))
        throw new QueryException(log, "Неизвестная операция [{0}]", op);

      _queries.Add(new AttributeCriteria(name, oper, value));
      return this;
    }


    public virtual IQueryBuilder Eq(string name, object value)
    {
      _queries.Add(new AttributeCriteria(name, ConstraintOperations.Equal, value));
      return this;
    }

    public virtual IQueryBuilder In(string name, params object[] value)
    {
      _queries.Add(new AttributeCriteria(name, ConstraintOperations.In, value));
      return this;
    }

    public virtual IQueryBuilder Like(string name, string pattern)
    {
      _queries.Add(new AttributeCriteria(name, ConstraintOperations.Like, pattern));
      return this;
    }

    public IQueryBuilder Contains(string name, string substring)
    {
      _queries.Add(new AttributeCriteria(name, ConstraintOperations.Contains, substring));
      return this;
    }

    public IQueryBuilder StartsWith(string name, string substring)
    {
      _queries.Add(new AttributeCriteria(name, ConstraintOperations.StartsWith, substring));
      return this;
    }

    public IQueryBuilder And()
    {
      SwitchToAnd(ConstraintGroups.And);
      return this;
    }

    public IQueryBuilder Or()
    {
      SwitchToAnd(ConstraintGroups.Or);
      return this;
    }

    public IQueryBuilder Not()
    {
      return new QueryBuilderNotScope(this);
    }

    public IQueryBuilder Begin()
    {
      return new QueryBuilder(this);
    }

    IQueryBuilder IQueryBuilder.End()
    {
      return End();
    }

    protected virtual QueryBuilder CloseScope(QueryBuilder child)
    {
      // The child's criteria, combined, become a single entry of this scope, and this scope is
      // returned so the chain continues on it.
      var query = child.GetQuery();
      _queries.Add(query);
      return this;
    }

    public virtual IQueryCriteria GetQuery()
    {
      // No criteria yields null, which is passed on as the query; a single criterion is returned
      // unwrapped.
      if (_queries.Count == 0)
        return null;

      if (_queries.Count == 1)
        return _queries[0];

      return new GroupCriteria(_groupOp, _queries.ToArray());
    }

    protected IList<IBusinessObject> Result
    {
      get
      {
        if (_parent != null)
          return _parent.CloseScope(this).Result;
        // Runs the query only on first access, so enumerating, counting and indexing share one
        // select.
        if (_result == null)
          _result = Select();

        return _result;
      }
    }

    private void SwitchToAnd(ConstraintGroups groupOp)
    {
      // Switching operator freezes what was built so far: with criteria a, b under the old
      // operator, Or() replaces them with one group(a, b), and a later Eq(c) makes GetQuery return
      // Or(group(a, b), c).
      if (_groupOp == groupOp)
        return;

      // With zero or one criterion there is nothing to wrap, so only the operator changes.
      if (_queries.Count > 1)
      {
        var combined = new GroupCriteria(_groupOp, _queries.ToArray());
        _queries.Clear();
        _queries.Add(combined);
      }

      _groupOp = groupOp;
    }

    protected QueryBuilder End()
    {
      // Ending the root scope does nothing and returns the root.
      if (_parent != null)
        return _parent.CloseScope(this);

      return this;
    }

    IEnumerator<IBusinessObject> IEnumerable<IBusinessObject>.GetEnumerator()
    {
      return Result.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return Result.GetEnumerator();
    }

    /// <summary>
    /// The collection view is read-only: every mutator throws NotSupportedException, matching
    /// IsReadOnly.
    /// </summary>
    void ICollection<IBusinessObject>.Add(IBusinessObject item)
    {
      throw new NotSupportedException();
    }

    void ICollection<IBusinessObject>.Clear()
    {
      throw new NotSupportedException();
    }

    bool ICollection<IBusinessObject>.Contains(IBusinessObject item)
    {
      return Result.Contains(item);
    }

    void ICollection<IBusinessObject>.CopyTo(IBusinessObject[] array, int arrayIndex)
    {
      Result.CopyTo(array, arrayIndex);
    }

    bool ICollection<IBusinessObject>.Remove(IBusinessObject item)
    {
      throw new NotSupportedException();
    }

    int ICollection<IBusinessObject>.Count
    {
      get { return Result.Count; }
    }

    bool ICollection<IBusinessObject>.IsReadOnly
    {
      get { return true; }
    }

    int IList<IBusinessObject>.IndexOf(IBusinessObject item)
    {
      return Result.IndexOf(item);
    }

    void IList<IBusinessObject>.Insert(int index, IBusinessObject item)
    {
      throw new NotSupportedException();
    }

    void IList<IBusinessObject>.RemoveAt(int index)
    {
      throw new NotSupportedException();
    }

    IBusinessObject IList<IBusinessObject>.this[int index]
    {
      get { return Result[index]; }
      set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Exposes the collected criteria without allowing changes to the list.
    /// </summary>
    internal ReadOnlyCollection<IQueryCriteria> Queries
    {
      get { return _queries.AsReadOnly(); }
    }
  }

}
#endregion
