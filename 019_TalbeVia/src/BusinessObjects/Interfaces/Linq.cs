using System;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Помогает работать с объектного списком, как с IQueryable
    /// </summary>
    public static class Linq
    {
        /// <summary>
        /// Начинает построение критериев запроса
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder Where(this IObjectList list)
        {            
            // Every helper below starts a fresh builder; chaining must continue on the returned
            // builder, not on the list.
            return Query.Factory.Where(list);
        }

        /// <summary>
        /// Начинает построение критериев запроса для типизированного списка
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder Where<T>(this IObjectList<T> list) where T : class, IBusinessObject
        {
            return Query.Factory.Where((IObjectList)list);
        }

        /// <summary>
        /// Начинает построение критериев запроса
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <param name="name">Имя атрибута</param>
        /// <param name="op">Оператор сравнения - одно из значений <c>=, &lt;&gt;, &gt;, &gt;=, &lt;, &lt;=</c></param>
        /// <param name="value">Константа для проверки условия</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder Where(this IObjectList list, string name, string op, object value)
        {
            var ret = Where(list);
            // op is passed through unchecked; the builder decides what counts as a valid operator.
            return ret.Op(name, op, value);
        }

        /// <summary>
        /// Начинает построение критериев запроса с <c>=</c>
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <param name="name">Имя атрибута</param>
        /// <param name="value">Константа для проверки условия</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder Where(this IObjectList list, string name, object value)
        {
            var ret = Where(list);
            return ret.Eq(name, value);
        }

        /// <summary>
        /// Начинает построение критериев запроса
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <param name="constraint">Готовое условие</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder Where(this IObjectList list, IConstraint constraint)
        {
            var ret = Where(list);
            // Wraps an existing constraint so that further criteria can be chained after it.
            return ret.Op(constraint);
        }

        /// <summary>
        /// Начинает/дополняет построение критериев запроса условием с <c>=</c>
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <param name="name">Имя атрибута</param>
        /// <param name="value">Константа для проверки условия</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder Eq(this IObjectList list, string name, object value)
        {
            var ret = Where(list);
            return ret.Eq(name, value);
        }

        /// <summary>
        /// Начинает/дополняет построение критериев запроса условием с <c>Like</c>
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <param name="name">Имя атрибута</param>
        /// <param name="pattern">Образец,отсравнения, который может содержать w-ключевые символы</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder Like(this IObjectList list, string name, string pattern)
        {
            var ret = Where(list);
            return ret.Like(name, pattern);
        }

        /// <summary>
        /// Начинает/дополняет построение критериев запроса условием с <c>Contains</c>
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <param name="name">Имя атрибута</param>
        /// <param name="substring">Подстрока</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder Contains(this IObjectList list, string name, string substring)
        {
            var ret = Where(list);
            return ret.Contains(name, substring);
        }

        /// <summary>
        /// Начинает/дополняет построение критериев запроса условием с <c>StartsWith</c>
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <param name="name">Имя атрибута</param>
        /// <param name="substring">Подстрока</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder StartsWith(this IObjectList list, string name, string substring)
        {
            var ret = Where(list);
            return ret.StartsWith(name, substring);
        }

        /// <summary>
        /// Начинает/дополняет построение критериев запроса условием с <c>In</c>
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <param name="name">Имя атрибута</param>
        /// <param name="values">Набор констант для проверки, ипользуется как скобка "(",</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder In(this IObjectList list, string name, params object[] values)
        {
            var ret = Where(list);
            // An empty params array is passed to the builder as an empty set.
            return ret.In(name, values);
        }

        /// <summary>
        /// Начинает/дополняет построение критериев запроса, устанавливая первую операцию <c>Or</c>
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder Or(this IObjectList list)
        {
            var ret = Where(list);
            // Only sets the connective; the next condition call supplies its operand.
            return ret.Or();
        }

        /// <summary>
        /// Начинает/дополняет построение критериев запроса, устанавливая первую операцию <c>And</c>
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder And(this IObjectList list)
        {
            var ret = Where(list);
            return ret.And();
        }

        /// <summary>
        /// Начинает/дополняет построение критериев запроса, устанавливая первую операцию <c>Not</c>.
        /// Установить <c>Not</c> в качестве операции можно и так: <c>list.Not().Eq(...)</c>
        /// </summary>
        /// <param name="list">Объектный список</param>
        /// <returns>Возвращает конструктор критериев</returns>
        public static IQueryBuilder Not(this IObjectList list)
        {
            var ret = Where(list);
            // Negates the condition that follows, e.g. list.Not().Eq("A", 1) means A is not equal
            // to 1.
            return ret.Not();
        }

        /// <summary>
        /// Возвращает объектный список 
        /// </summary>
        /// <param name="genericObjectList">Объектный список</param>
        /// <param name="interfaceType">Тип интерфейса</param>
        /// <returns>Возвращает переданный объектный список</returns>
        public static IObjectList GetObjectList(this IObjectList genericObjectList, Type interfaceType)
        {
            // interfaceType is ignored; the same list is returned unchanged.
            return genericObjectList;
        }

        /// <summary>
        /// Выбирает только указанные атрибуты
        /// </summary>
        /// <param name="builder">Построитель условия выборки</param>
        /// <param name="members">Список атрибутов</param>
        public static IAttributeSelector Members(this IQueryBuilder builder, params string[] members)
        {
            // Limits the selected attributes for the query that builder defines.
            return Query.Factory.SelectMembers(builder, members);
        }
    }
}
