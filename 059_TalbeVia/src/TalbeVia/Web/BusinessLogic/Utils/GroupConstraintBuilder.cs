/*
 * Builds a tree of query constraints for one entity and serializes it to XML. A builder wraps a
 * root AND or OR group, and attribute names are resolved against the builder's entity through
 * WebRepositoryManager. Nested groups are separate builders whose group object is attached to the
 * parent, so constraints added to a child afterwards still show in the parent's tree.
 */
using TalbeVia.Repository;

namespace TalbeVia.Web.BusinessLogic.Utils
{
	public class GroupConstraintBuilder
	{
		private string _entityName;
		private GroupConstraint _constraint;

		public static GroupConstraintBuilder CreateGroupOR(string entityName, params IConstraint[] subConstraints)
		{
			return new GroupConstraintBuilder(ConstraintGroups.Or, entityName, subConstraints);
		}

		public static GroupConstraintBuilder CreateGroupAND(string entityName, params IConstraint[] subConstraints)
		{
			return new GroupConstraintBuilder(ConstraintGroups.And, entityName, subConstraints);
		}

		public GroupConstraint GroupConstraint
		{
			get { return _constraint; }
		}

		/// <summary>
		/// A group with exactly one sub-constraint collapses to that sub-constraint; an empty or
		/// larger group is returned as itself. ConstraintXML and ToString serialize this again on
		/// each call.
		/// </summary>
		public IConstraint Constraint
		{
			get
			{
				if (_constraint.SubConstraints.Count == 1)
				{
					foreach (IConstraint subConstraint in _constraint.SubConstraints)
					{
						return subConstraint;
					}
				}

				return _constraint;
			}
		}
		
		public string ConstraintXML
		{
			get { return ConstraintSaver.ConstraintSave(Constraint); }
		}

		private GroupConstraintBuilder(ConstraintGroups logic, string entityName, params IConstraint[] subConstraints)
		{
			_entityName = entityName;
			_constraint = new GroupConstraint(logic);
			AddConstraint(subConstraints);
		}

		public IAttribute this[string attributeName]
		{
			get { return WebRepositoryManager.GetAttribute(_entityName, attributeName); }
		}

		public IConstraint CreateConstraint(string attributeName, ConstraintOperations logic, object value)
		{
			return new AttributeConstraint(logic, this[attributeName], value);
		}

		public void AddConstraint(params IConstraint[] subConstraints)
		{
			foreach (IConstraint subConstraint in subConstraints)
			{
				_constraint.AddSubConstraint(subConstraint);
			}
		}

		/// <summary>
		/// The child's Constraint is read at this moment. An empty or multi-member child attaches
		/// its group object, but a child with exactly one constraint attaches only that constraint,
		/// so later additions to that child would not reach this builder.
		/// </summary>
		public IConstraint AddConstraint(GroupConstraintBuilder constraint)
		{
			AddConstraint(constraint.Constraint);
			return constraint.Constraint;
		}

		public IConstraint AddEqualConstraint(string attributeName, object value)
		{
			return AddConstraint(attributeName, ConstraintOperations.Equal, value);
		}

		public IConstraint AddConstraint(string attributeName, ConstraintOperations logic, object value)
		{
			IConstraint constraint = CreateConstraint(attributeName, logic, value);
			AddConstraint(constraint);
			return constraint;
		}

		/// <summary>
		/// Adds an IN-query: this entity's attribute must match values of the relation entity's
		/// attribute, taken from rows selected by relationConstraint.
		/// </summary>
		public InQueryConstraint AddRelationConstraint(string attributeName, string relationEntityName, string relationAttributeName, IConstraint relationConstraint)
		{
			IEntity relationEntity = WebRepositoryManager.GetEntity(relationEntityName);
			IAttribute relationAttribute = WebRepositoryManager.GetAttribute(relationEntityName, relationAttributeName);
			InQueryConstraint relationInQuery = new InQueryConstraint(this[attributeName], relationEntity, relationAttribute);
			relationInQuery.Constraint = relationConstraint;
			AddConstraint(relationInQuery);
			return relationInQuery;
		}

		/// <summary>
		/// The new child is empty when attached, so its group object is linked in and the returned
		/// builder can keep filling it.
		/// </summary>
		public GroupConstraintBuilder AddGroupAND()
		{
			GroupConstraintBuilder result = CreateGroupAND(_entityName);
			AddConstraint(result);
			return result;
		}

		public GroupConstraintBuilder AddGroupOR()
		{
			GroupConstraintBuilder result = CreateGroupOR(_entityName);
			AddConstraint(result);
			return result;
		}


		public override string ToString()
		{
			return ConstraintXML;
		}
	}
}
