using log4net;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces.Queries
{
    /// <summary>
    /// Критерий на не выполнение условия другого критерия
    /// </summary>
    public sealed class NotCriteria : IQueryCriteria
    {
        /// <summary>
        /// Logger named after this class. It is passed to the QueryException thrown by the
        /// constructor.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IQueryCriteria _baseCriteria;

        /// <summary>
        /// Создает экземпляр объекта описания отрицательного критерия.
        /// </summary>
        /// <param name="baseCriteria">Отрицаемые ограничения <see langword="null"/>.</param>
        public NotCriteria(IQueryCriteria baseCriteria)
        {
            // Rejecting null here lets Visit call the nested criterion without a test.
            if (baseCriteria == null)
                throw new QueryException("Для NOT критерия должен быть задан вложенный критерий", log);

            _baseCriteria = baseCriteria;
        }

        /// <summary>
        /// Вложенный критерий.
        /// </summary>
        public IQueryCriteria BaseCriteria
        {
            get { return _baseCriteria; }
        }

        #region IQueryCriteria Members

        /// <summary>
        /// Проходит по дереву объектов запроса, вызывая необходимые методы в объекте обработчика запроса
        /// </summary>
        /// <param name="visitor">Объект, обрабатывающий описание запроса</param>
        public void Visit(IQueryWalker visitor)
        {
            // BeginNot and EndNot bracket the entire nested subtree. Any groups or negations
            // inside it finish before EndNot is called.
            visitor.BeginNot(this);
            _baseCriteria.Visit(visitor);
            visitor.EndNot(this);
        }

        #endregion
    }
}
