namespace TalbeVia.Repository
{
    using System;
    using System.Collections.Generic;
    using TalbeVia.Repository.Interfaces;

    /// <summary>
    /// Ci limitu tvaru Attr1 = Value1 AND Attr2 = Value2 .... 
    /// </summary>
    public class Constraint : IConstraint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Constraint"/> class.
        /// </summary>
        protected Constraint()
        {
        }

        #region IConstraint Members

        /// <summary>
        /// Constraints without any condition
        /// </summary>
        /// <value></value>
        public static IConstraint EmptyConstraint
        {
            get { return ConstrConstants.Empty; }
        }

        /// <summary>
        /// Sets the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public virtual void SetEntity(IEntity entity)
        {
            // Entity must not be null, since its Repository is read before any override of
            // UpdateData runs.
            UpdateData(entity, entity.Repository);
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="Repository">The repository.</param>
        internal virtual void UpdateData(IEntity entity, TalbeVia.Repository.Interfaces.IRepository Repository)
        {
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public virtual IConstraint Clone()
        {
            // Clone is not supported on the base class; only subclasses that override it can be
            // cloned.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creates the model key constraint.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public static Constraint CreateModelKeyConstraint(TalbeVia.CommonTypes.CompoundKey id, IEntity entity)
        {
            // The number of model keys decides the form: one key gives a single equality, several
            // give an AND group with one equality per key position.
            IList<IAttribute> attrs = entity.ModelKeys;
            if (attrs.Count == 1)
            {
                // A single key compares against the whole id converted to long.
                return AttributeConstraint.Equal(attrs[0], (long)id);
            }
            // An entity with no model keys gives null rather than an empty constraint.
            if (attrs.Count == 0) return null;
            else
            {
                GroupConstraint groupC = new GroupConstraint();
                int i = 0;
                foreach (IAttribute attr in attrs)
                {
                    // Keys pair with id components by position, so the order of ModelKeys must
                    // match the component order of the compound key; for example, keys A, B and id
                    // (5, 7) give A = 5 AND B = 7.
                    groupC.AddSubConstraint(AttributeConstraint.Equal(attr, id.At(i)));
                    i++;
                }
                return groupC;
            }
        }
        #endregion
    }
}
