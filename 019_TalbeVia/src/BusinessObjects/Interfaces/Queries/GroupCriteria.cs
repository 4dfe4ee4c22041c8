using System;
using System.Collections.Generic;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using System.Reflection;
using log4net;

namespace TalbeVia.BusinessObjects.Interfaces.Queries
{
    /// <summary>
    /// Аргументы группирующего критерия.
    /// </summary>
    public sealed class GroupCriteria : IQueryCriteria
    {
        /// <summary>
        /// Logger named after this class. It is passed to the QueryException thrown by the
        /// constructor.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ConstraintGroups _operation;
        private IList<IQueryCriteria> _constraints;

        /// <summary>
        /// Создает экземпляр объекта описания группирующего критерия.
        /// </summary>
        /// <param name="operation">Операция над внутренними критериями.</param>
        /// <param name="constraints">Внутренние критерии.  Не может быть <see langword="null"/> или пустым.</param>
        public GroupCriteria(ConstraintGroups operation, params IQueryCriteria[] constraints)
        {
            // Rejects an explicit null array and a call with no criteria at all. The items
            // themselves are not checked for null.
            if (constraints == null || constraints.Length == 0)
                throw new QueryException(
                    "Для группирующего критерия список вложенных критериев не должна быть пуст", log);

            _operation = operation;

            // Wraps the caller's array without copying. Nothing can be changed through
            // Constraints, but later writes to the original array still show through.
            _constraints = Array.AsReadOnly(constraints);
        }

        /// <summary>
        /// Внутренние критерии.
        /// </summary>
        public IList<IQueryCriteria> Constraints
        {
            get { return _constraints; }
        }

        /// <summary>
        /// Операция над внутренними критериями.
        /// </summary>
        public ConstraintGroups Operation
        {
            get { return _operation; }
        }

        #region IQueryCriteria Members

        /// <summary>
        /// Проходит по дереву объектов, просит указанный объект обработать каждый из объектов
        /// </summary>
        /// <param name="visitor">Объект, обрабатывающий описание запроса</param>
        public void Visit(IQueryWalker visitor)
        {
            // The walker sees BeginGroup, then each child, with ContinueGroup only between
            // children, then EndGroup. Three children give Begin, c0, Continue, c1, Continue, c2,
            // End. One child gives no Continue call.
            visitor.BeginGroup(this);
            for (int i = 0; i < _constraints.Count; i++)
            {
                if (i != 0)
                    visitor.ContinueGroup(this);
                _constraints[i].Visit(visitor);
            }
            visitor.EndGroup(this);
        }

        #endregion
    }
}
