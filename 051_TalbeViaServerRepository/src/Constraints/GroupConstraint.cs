using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using TalbeVia.Repository;
using log4net;

namespace TalbeVia.Server.Repository.Constraints
{
    /// <summary>
    /// Група условий.
    /// Коллекция подчиненных ограничений. Возвращает истину если
    /// выполняются все ограничения
    /// groupType (в ограничении ConstraintGroup)
    /// </summary>
    public class GroupConstraint : Constraint, IGroupConstraint
    {
        ConstraintGroups groupType;

        /// <summary>
        /// An And group; its conditions are added with AddSubConstraint.
        /// </summary>
        public GroupConstraint()
            : this(ConstraintGroups.And)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public GroupConstraint(ConstraintGroups groupType, params IConstraint[] constraints)
        {
            
            log.Debug("Конструктор, вход");
            this.groupType = groupType;
            foreach (IConstraint subConstraint in constraints)
            {
                AddSubConstraint(subConstraint);
            }
            log.Debug("Конструктор, выход");
        }

		/// <summary>
		/// Группировка gruopType
		/// </summary>
		/// 
		public ConstraintGroups GroupType { get { return groupType; } }

        /// <summary>
        /// Field initializers run before the constructor body, so the list already exists when the
        /// constructor adds sub-constraints.
        /// </summary>
        List<IConstraint> subConstraints = new List<IConstraint>();

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Коллекция подчиненных ограничений. Возвращает истину если
        /// выполняются все ограничения
        /// </summary>
        public IList<IConstraint> SubConstraints
        {
            // This is the live list, so items added through it bypass the null and duplicate
            // checks of AddSubConstraint.
            get { return subConstraints; }
        }

        /// <summary>
        /// Добавляет подчиненное ограничение.
        /// </summary>
        public void AddSubConstraint(IConstraint constraint)
        {
            // Null entries are ignored rather than rejected.
            if (constraint == null)
            {
                return;
            }
            // Contains uses Equals, so the same instance passed twice is stored once.
            if (!subConstraints.Contains(constraint))
            {
                subConstraints.Add(constraint);
            }
        }

        /// <summary>
        /// Обновляет данные ссылающиеся на сущность
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="Repository"></param>
        internal override void UpdateData(IEntity entity, TalbeVia.Repository.Interfaces.IRepository Repository)
        {
            log.Debug("Метод UpdateData, вход");
            // Each item is cast to Constraint, so an IConstraint of another type throws
            // InvalidCastException.
            foreach (Constraint constraint in subConstraints)
            {
                constraint.UpdateData(entity, Repository);
            }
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
            GroupConstraint clone = new GroupConstraint(GroupType);
            foreach(IConstraint cons in SubConstraints)
            {
                // Each child is cloned rather than shared, and the original order is kept.
                clone.AddSubConstraint(cons.Clone());
            }
            return clone;
        }

        public static IConstraint Combine(params IConstraint[] constraints)
        {
            return Combine(ConstraintGroups.And, constraints);
        }

        public static IConstraint Combine(ConstraintGroups groupOper, params IConstraint[] constraints)
        {
            // Example: Combine(a, null, b) gives an And group of a and b, Combine(null, a) returns
            // a itself, and empty or all-null input returns null.
            if (constraints == null || constraints.Length == 0)
                return null;
            var notNullConstraints = constraints.Where(x => x != null).ToArray();
            if (notNullConstraints.Length == 0)
                return null;
            if (notNullConstraints.Length == 1)
                return notNullConstraints[0];
            return new GroupConstraint(groupOper, notNullConstraints);
        }
    }
}
