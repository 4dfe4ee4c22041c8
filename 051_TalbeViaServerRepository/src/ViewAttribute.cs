/*
 * Describes one column-backed attribute of an entity. The constructor fills in a missing type from
 * the column name. The join and the calculated flag are read from the owning entity each time they
 * are requested. Derived classes fill a sorted set of attributes that this one depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.CommonTypes.DTO;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.Repository
{
    /// <summary>
    /// данные об атрибуте подделения
    /// </summary>
    [Serializable]
    public class ViewAttribute : DataMember, IServerViewAttribute
    {
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Наименование поля
        /// </summary>
        private string column;

        /// <summary>
        /// тип аттрибута
        /// </summary>
        private DataTypes type;

        /// <summary>
        /// Таблица, соответствующая атрибуту
        /// </summary>
        private string table;

        /// <summary>
        /// Индекс колонки при отображении
        /// </summary>
        private int visibleIndex;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">имя атрибута</param>
        /// <param name="type">тип атрибута</param>
        /// <param name="group">группа атрибута</param>
        /// <param name="column">колонка атрибута</param>
        /// <param name="table">таблица атрибута</param>
        /// <param name="visibleIndex">индекс колонки атрибута</param>
        /// <param name="defaultWidth">ширина колонки</param>
        /// <param name="caption">описатель колонки</param>
        public ViewAttribute(Entity owner, string name, DataTypes type, string group, string column, string table, int visibleIndex, int defaultWidth, string caption)
            : base(owner, name, group, caption, defaultWidth)
        {
            log.DebugFormat("Конструктор, вход owner = [{0}], name = [{1}]", owner.Name, name);
            // The type inference below tests this resolved column value, not the attribute name.
            this.column = StringUtils.GetValue(column, name);
            this.type = type;
            this.table = table;
            this.visibleIndex = visibleIndex;

            // For an Unknown type, a column of exactly "UID" becomes GUID, a column like "OrderID"
            // becomes Int, and anything else becomes String with a warning. The match is ordinal
            // and case-sensitive, so "OrderId" falls through to String. The "UID" test must come
            // first because "UID" also ends with "ID".
            if (type == DataTypes.Unknown)
            {
                if (this.column == "UID")
                {
                    this.type = DataTypes.GUID;
                }
                else if (this.column.EndsWith("ID", StringComparison.Ordinal))
                {
                    this.type = DataTypes.Int;
                }
                else
                {
                    this.type = DataTypes.String;
                    log.Warn("Тип атрибута '" + name + "' сущности '" + owner.Name + "' не определен - используется String");
                }
            }

            log.Debug("Конструктор, выход"); 
        }

        public int VisibleIndex
        {
            get { return this.visibleIndex; }
        }

        public string Column
        {
            get { return this.column; }
        }

        public DataTypes Type
        {
            get { return this.type; }
        }

        public IJoin Join
        {
            // Nothing is cached here; every read asks the owner for its join under an empty key.
            get { return this.Owner.GetJoin(string.Empty); }
        }

        /// <summary>
        /// Keyed by member name, so the same name cannot be added twice, and Values comes back
        /// sorted by name. Derived classes clear and refill this list.
        /// </summary>
        protected SortedList<string, ISimpleDataMember> dependOnAttributes = new SortedList<string, ISimpleDataMember>();
        public ICollection<ISimpleDataMember> DependOnAttributes
        {
            get { return this.dependOnAttributes.Values; }
        }


        public virtual bool Calculated
        {
            // Membership in the owner's collection is checked on every call, so the result follows
            // later changes to that collection.
            get { return Owner.CalculatedAttributes.Contains(this); }
        }
    }
}
