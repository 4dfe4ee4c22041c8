using System;
using System.Collections.Specialized;
using System.Reflection;

using log4net;
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository.Constraints
{
	/// <summary>
	/// Ограничение на основе обращения к SQL-фильтру
	/// </summary>
	public class FilterConstraint : Constraint, IFilterConstraint
    {
        /// <summary>
        /// Признак того, что ID фильтра является идентификатором базы данных
        /// </summary>
        public bool IsDatabaseID
        {
            get { return _isDatabaseID; }
        }

        /// <summary>
        /// Возвращает ID фильтра
        /// </summary>
        public long ID
        {
            get { return _id; }
        }

        /// <summary>
        /// Атрибут
        /// </summary>
        public IAttribute Attribute
        {
            get { return _attribute; }
        }

        private string _attributeName;
        private IAttribute _attribute;
        private long _id;
        private bool _isDatabaseID;
        private NameValueCollection filterParams;

        public NameValueCollection Parameters { get { return filterParams; } }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="attribute">Атрибут, an instance of Attribute class</param>
		/// <param name="id">ID фильтра</param>
		/// <param name="isDatabaseID">Является ли ID идентификатором базы данных</param>
        public FilterConstraint(IAttribute attribute, decimal id, bool isDatabaseID)
            :this(attribute.Name, id, isDatabaseID)
        {
            // The chained constructor has already read attribute.Name, so a null attribute fails
            // there; this keeps the resolved object alongside its name.
            _attribute = attribute;
        }

        /// <summary>
        /// By the filter's database ID, as with an attribute name.
        /// </summary>
        public FilterConstraint(IAttribute attribute, decimal filterID)
            : this(attribute, filterID, true)
        {}

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="attributeName">Имя атрибута сущности</param>
        /// <param name="filterID">ID фильтра</param>
        public FilterConstraint(string attributeName, decimal filterID)
            :this(attributeName, filterID, true)
        {}

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="attributeName">Имя атрибута сущности</param>
        /// <param name="filterID">ID фильтра</param>
        /// <param name="isDatabaseID">Является ли ID идентификатором базы данных</param>
        public FilterConstraint(string attributeName, decimal filterID, bool isDatabaseID)
        {
            _attributeName = attributeName;
            // The explicit decimal-to-long conversion drops any fraction (12.7 becomes 12) and
            // throws OverflowException outside the long range.
            _id = (long)filterID;
            // Instances built from a name only stay unresolved until UpdateData looks up the
            // attribute.
            _attribute = null;
            _isDatabaseID = isDatabaseID;
            // Each instance gets its own empty collection.
            filterParams = new NameValueCollection();
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Обновляет данные ссылающиеся на сущность
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="Repository"></param>
        internal override void UpdateData(IEntity entity, TalbeVia.Repository.Interfaces.IRepository Repository)
        {
            log.Debug("Метод UpdateData, вход");
            // The name is looked up in the given entity, and the result replaces any attribute
            // passed to the constructor.
            _attribute = entity.GetAttribute(_attributeName);

            // An unknown name stops resolution with an exception rather than leaving the attribute
            // null.
            if (_attribute == null) throw new RepositoryException(
                "Не удалось найти атрибут '" + _attributeName + "' сущности '" + entity.Name +
                "' для ограничения!", log);
            log.Debug("Метод UpdateData, выход");
        }

        /// <summary>
        /// Дублирует ограничение не включая в него данные зависящие от контекста
        /// </summary>
        /// <returns>Дубликат ограничения</returns>
        /// <remarks>Метод дублировает ограничение выполняя полное копирование всех его данных, без копирования данных
        /// зависящих от контекста выполнения. Эти данные должны инициализироваться заново.</remarks>
        public override IConstraint Clone()
        {
            // A resolved attribute is carried over; otherwise the copy keeps only the name and
            // needs UpdateData again.
            FilterConstraint copy;
            if (Attribute != null)
            {
                copy = new FilterConstraint(Attribute, ID, IsDatabaseID);
            }
            else copy = new FilterConstraint(_attributeName, ID, IsDatabaseID);
            copy.filterParams.Add(filterParams);
            return copy;
        }
    }
}
