using System.Data;
using log4net;
using TalbeVia.Repository;
using System.Linq;
using System.Collections.Generic;
namespace TalbeVia.BusinessObjects.Utils.Queries
{
    
    /// <summary>
    /// Предикат для группы условий. Прросто набор правил (правило само может быть группой)
    /// </summary>
    internal class GroupEvaluator : IRowEvaluator
    {
        //Отрицание для всей группы
        private bool _not;
        //Группирующий оператор
        private ConstraintGroups _group;
        //Предикаты для условий
        private List<IRowEvaluator> _child = new List<IRowEvaluator>();

        public GroupEvaluator(bool not, ConstraintGroups group)
        {
            _not = not;
            _group = group;
        }

        /// <summary>
        /// Сопоставить строку с данной группой
        /// </summary>
        /// <param name="row">Проверяемая строка</param>
        /// <returns>Истина, если сопоставлена</returns>
        public bool Match(DataRow row)
        {
            if (_not)
            {
                // Negation applies to the result of the whole group under its operator.
                return !(_group == ConstraintGroups.And
                    ? _child.All(c => c.Match(row))
                    : _group == ConstraintGroups.Or && _child.Any(c => c.Match(row)));
            }
            else
            {
                foreach (var c in _child)
                {
                    bool m = c.Match(row);
                    switch (_group)
                    {
                        case ConstraintGroups.And:
                            if (!m)
                                return false;
                            break;
                        case ConstraintGroups.Or:
                            if (m)
                                return true;
                            break;
                    }
                }
                // The loop ended without an early return. For AND that means no child failed, and
                // for OR that none matched. So an empty AND group matches and an empty OR group
                // does not.
                return _group == ConstraintGroups.And;
            }
        }

        /// <summary>
        /// Добавить предикат условия
        /// </summary>
        public void Add(IRowEvaluator child)
        {
            _child.Add(child);
        }

        /// <summary>
        /// Попытаться выполнить ускоренный поиск 
        /// </summary>
        public IEnumerable<DataRow> TrySelect(DataTable table)
        {
            DataColumn[] key = table.PrimaryKey;
            if (key == null || key.Length == 0)
                return null;         //Нет ключей
            // Under OR, a key value from one child does not constrain the row, so only AND groups
            // can use a key lookup.
            if (_group != ConstraintGroups.And)
                return null;           //Только для AND
            List<object> keys = new List<object>();
            for (int i = 0; i < key.Length; i++)
            {
                //Поиск значений для ключей среди дочерних предикатов
                foreach (var c in _child)
                {
                    var a = c as AttributeEvaluator;
                    if (a != null)
                    {
                        object v;
                        if (a.TryGetColumnValue(key[i], out v))
                        {
                            keys.Add(v);
                            break;
                        }
                    }
                }
                // Each key column adds at most one value, so fewer than i + 1 values means column
                // i has none.
                if (keys.Count != i + 1)
                {
                    log.DebugFormat(
                        "Не задан ключ для {0}. Ускоренный поиск не будет выполнен",
                        key[i].ColumnName);
                   return null;    //Отсутсвует одна из колонок ключа
                }
            }
            log.Debug("Используется ускореный поиск");
            // Values are in PrimaryKey column order, as Find expects. When no row matches, Find
            // returns null, and that becomes the single element.
            return new[] { table.Rows.Find(keys.ToArray()) };
        }

		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
	}
}
