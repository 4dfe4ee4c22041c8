using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces.Queries
{
    /// <summary>
    /// Критерий на однозначное значение.
    /// </summary>
    public sealed class ConstraintCriteria : IQueryCriteria
    {
        /// <summary>
        /// Logger named after this class. It is passed to the QueryException thrown by the
        /// constructor.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IConstraint _constraint;
        /// <summary>
        /// Создает экземпляр объекта описания критерия.
        /// </summary>
        /// <param name="constraint">Ограничение. Не может быть <see langword="null"/>.</param>
        public ConstraintCriteria(IConstraint constraint)
        {
            // The field is assigned only here, so Constraint never returns null after
            // construction.
            if (constraint == null)
                throw new QueryException("Ограничение должно быть задано для критерия поиска", log);
            _constraint = constraint;
        }

        /// <summary>
        /// Ограничение.
        /// </summary>
        public IConstraint Constraint
        {
            get { return _constraint; }
        }

        #region IQueryCriteria Members

        /// <summary>
        /// Проходит по дереву объектов запроса, вызывая необходимые методы в объекте обработчика запроса
        /// </summary>
        /// <param name="visitor">Объект, обрабатывающий описание запроса</param>
        public void Visit(IQueryWalker visitor)
        {
            // A leaf: one call, with no nesting and no begin or end call.
            visitor.VisitConstraint(this);
        }

        #endregion
    }
}
