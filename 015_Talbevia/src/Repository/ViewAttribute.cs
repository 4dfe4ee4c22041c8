using System;
using System.Collections.Generic;
using System.Reflection;

using log4net;
using DefinitionTypes = TalbeVia.Repository;
using TalbeVia.Common.Interfaces.CommonTypes.Extensions;


namespace TalbeVia.Repository
{
    /// <summary>
    /// Класс описывает атрибут представления данных.
    /// Атрибуд представления данных обозначает возможность работать с данными
    /// в определенном контексте.
    /// </summary>
    internal class ViewAttribute :
        DataMember,
        IViewAttribute
    {
        #region Внутренние поля

        /// <summary>
        /// Журнал для подфиксации событий в этом классе.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Коллекция атрибутов сущности, которые необходимы для расчета
        /// значений этого атрибута.
        /// </summary>
        protected SortedList<String, ISimpleDataMember> dependOnAttributes
            = new SortedList<String, ISimpleDataMember>();


        /// <summary>
        /// Поле содержит имя колонки в ДБ, которая имеет это поле.
        /// </summary>
        private String column;


        /// <summary>
        /// Поле содержит тип данных этого атрибута.
        /// </summary>
        private DefinitionTypes.DataTypes type;


        /// <summary>
        /// Поле содержит индекс атрибута в представлении. Этот индекс позволяет
        /// отсортировать атрибуты по возрастанию в зависимости от их индексов.
        /// </summary>
        private Int32 visibleIndex;


        #endregion


        #region Закрытые методы

        /// <summary>
        /// Метод добавляет атрибут сущности в список атрибутов, необходимых для расчета
        /// значений атрибута.
        /// </summary>
        /// <param name="attribute">Атрибут, который необходим для расчета значений.</param>
        protected void AddDependAttribute(Attribute attribute)
        {
            log.Debug("Метод AddDependAttribute, вход");
            // Duplicate names throw, because SortedList rejects repeated keys. The list stays
            // ordered by attribute name.
            dependOnAttributes.Add(attribute.Name, attribute);
            log.Debug("Метод AddDependAttribute, выход");
        }

        #endregion


        #region Открытые методы и свойства

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="owner">Владелец атрибута.</param>
        /// <param name="name">Имя атрибута.</param>
        /// <param name="column">Колонка, которая соответствует атрибуту.</param>
        public ViewAttribute(Entity owner, String name, DefinitionTypes.DataTypes type,
            String group, String column, Int32 visibleIndex, Int32 defaultWidth, String caption) :
            base(owner, name, group, caption, defaultWidth)
        {
            // Owner must not be null, because its name is read here before anything else.
            log.DebugFormat("Конструктор, вход owner = [{0}], name = [{1}]", owner.Name, name);

            // Запоминаем колонку
            this.column = InternalStringUtils.GetValue(column, name);
            // Запоминаем тип данных атрибута
            this.type = type;
            // Запоминаем индекс атрибута
            this.visibleIndex = visibleIndex;


            // Если тип не задан, то определяем её по умолчанию:
            if (type == DefinitionTypes.DataTypes.Unknown)
            {
                // Если это поле UID, то его тип int64
                if (this.column == "UID")
                    this.type = DefinitionTypes.DataTypes.Integer;
                // Если это поле заканчивается на ID, то его тип - Guid
                else if (this.column.LastIndexOf("ID") == this.column.Length - 2)
                    this.type = DefinitionTypes.DataTypes.GUID;
                    // Во всех остальных случаях это строка
                else
                {
                    // Only this String fallback is logged as a warning, since it is the one guess
                    // the name gives no hint for.
                    this.type = DefinitionTypes.DataTypes.String;
                    log.Warn("Тип атрибута '" + name + "' сущности '" + owner.Name + "' не определен - используется String");
                }
            }

            log.Debug("Конструктор, выход");
        }



        #endregion


        #region Реализация интерфейса IViewAttribute

        public String Column { get { return column; } }
        public DefinitionTypes.DataTypes Type { get { return type; } }

        public virtual Boolean Calculated
        {
            // True only while the owner lists this exact instance among its calculated attributes.
            get { return Owner.CalculatedAttributes.Contains(this); }
        }

        public ICollection<ISimpleDataMember> DependOnAttributes
        {
            // This is a read-only view over the sorted list, ordered by attribute name. It
            // reflects later Clear and Add calls.
            get { return dependOnAttributes.Values; }
        }

        /// <summary>
        /// Attributes are shown in ascending order of this index.
        /// </summary>
        public Int32 VisibleIndex { get { return visibleIndex; } }

        #endregion
    }
}
