/*
 * Combines sub-constraints under one AND or OR operator. The list never holds nulls or the same
 * constraint twice, because every addition, the constructor's included, goes through
 * AddSubConstraint. UpdateData and Clone recurse into each member. Combine builds a group only
 * when at least two non-null constraints remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.CommonTypes.Collections;
using TalbeVia.CommonTypes.Utils;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Repository;
using TalbeVia.Common.Interfaces.Repository.Interfaces;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Составное ограничение (логическое объединение группы подчиненных ограничений)
    /// </summary>
    public class GroupConstraint : Constraint, IGroupConstraint
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IList<IConstraint> subConstraints = new List<IConstraint>();
        private ConstraintGroups groupType;

        /// <summary>
        /// Пустая группа AND; подограничения добавляются через AddSubConstraint.
        /// </summary>
        public GroupConstraint()
            : this(ConstraintGroups.And)
        {
        }

        /// <summary>
        /// The array itself must not be null; null entries inside it are skipped.
        /// </summary>
        public GroupConstraint(ConstraintGroups groupType, params IConstraint[] constraints)
        {
            log.Debug("Конструктор, вход");

            this.groupType = groupType;
            foreach (var constraint in constraints)
            {
                AddSubConstraint(constraint);
            }

            log.Debug("Конструктор, выход");
        }

        public ConstraintGroups GroupType
        {
            get { return this.groupType; }
        }

        /// <summary>
        /// Список ограничений, которые представлены этой группой
        /// </summary>
        public IList<IConstraint> SubConstraints
        {
            get { return subConstraints; }
        }

        /// <summary>
        /// Добавить указанное ограничение в группу
        /// </summary>
        /// <param name="constraint"> ограничение, добавляемое в группу</param>
        public void AddSubConstraint(IConstraint constraint)
        {
            // Null is ignored, and a constraint already in the list, as judged by List.Contains,
            // is not added again.
            if (constraint == null)
                return;
            if (!subConstraints.Contains(constraint))
                subConstraints.Add(constraint);
        }

        internal override void UpdateData(IEntity entity, TalbeVia.Repository.Interfaces.IRepository Repository)
        {
            log.Debug("Метод UpdateData, вход");

            // Each member is cast to Constraint to reach the internal UpdateData; a member of
            // another IConstraint type throws InvalidCastException.
            foreach (Constraint con in subConstraints)
            {
                con.UpdateData(entity, Repository);
            }

            log.Debug("Метод UpdateData, выход");
        }

        public override IConstraint Clone()
        {
            // Deep copy: each member is cloned, so the copy shares no sub-constraints with the
            // original.
            var clone = new GroupConstraint(this.GroupType);
            foreach (var item in this.SubConstraints)
            {
                clone.AddSubConstraint(item.Clone());
            }
            return clone;
        }

        public static IConstraint Combine(params IConstraint[] constraints)
        {
            return Combine(ConstraintGroups.And, constraints);
        }

        public static IConstraint Combine(ConstraintGroups groupOper, params IConstraint[] constraints)
        {
            // отфильтровать Null.
            if (constraints == null || constraints.Length == 0)
                return null;

            // Examples: Combine(Or, a, null, b) gives an OR group of a and b; Combine(a, null)
            // gives a itself; Combine(null, null) gives null.
            var cons = constraints.Where(x => x != null).ToArray();
            if(cons.Length == 0)
                return null;
            if(cons.Length == 1)
                return cons[0];
            return new GroupConstraint(groupOper, cons);
        }
    }
}
