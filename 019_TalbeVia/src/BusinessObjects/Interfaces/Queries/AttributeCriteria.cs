using System;
using log4net;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces.Queries
{
    /// <summary>
    /// Критерий на значение атрибута.
    /// </summary>
    public sealed class AttributeCriteria : IQueryCriteria
    {
        /// <summary>
        /// Logger named after this class. It is passed to every QueryException thrown here.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _attributeName;
        private ConstraintOperations _operation;
        private object _value;

        /// <summary>
        /// Создает экземпляр объекта описания атрибутного критерия.
        /// </summary>
        /// <param name="attributeName">Имя атрибута. Не может быть <see langword="null"/>.</param>
        /// <param name="operation">Операция сравнения.</param>
        /// <param name="value">Значение.</param>
        public AttributeCriteria(string attributeName, ConstraintOperations operation, object value)
        {
            // Empty names are rejected as well as null ones. The value is not checked, so a null
            // value is stored as given.
            if (String.IsNullOrEmpty(attributeName))
                throw new QueryException("Имя атрибута должно быть задано для критерия поиска", log);
            // The fields are set only here, so a criterion keeps the same name, operation and
            // value for its whole life.
            _attributeName = attributeName;
            _operation = operation;
            _value = value;
        }

        /// <summary>
        /// Имя атрибута.
        /// </summary>
        public string AttributeName
        {
            get { return _attributeName; }
        }

        /// <summary>
        /// Операция.
        /// </summary>
        public ConstraintOperations Operation
        {
            get { return _operation; }
        }

        /// <summary>
        /// Значение.
        /// </summary>
        public object Value
        {
            get { return _value; }
        }

        #region IQueryCriteria Members

        /// <summary>
        /// Проходит по дереву объектов запроса, вызывая необходимые методы в объекте обработчика запроса
        /// </summary>
        /// <param name="visitor">Объект, обрабатывающий описание запроса</param>
        public void Visit(IQueryWalker visitor)
        {
            // A leaf: the walker gets this criterion alone, with no begin or end call around it.
            visitor.VisitAttribute(this);
        }

        #endregion
    }
}
