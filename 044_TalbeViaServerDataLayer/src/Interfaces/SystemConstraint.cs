/*
 * Supplies two shared constraint instances, Blocking and Ignoring, each created once when the
 * class is initialized and returned unchanged on every access.
 */
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer.Interfaces
{
    /// <summary>
    /// Stores and provides pre-defined system constraints
    /// </summary>
    public static class SystemConstraint
    {
        /// <summary>
        /// The subclass is private, so outside code cannot create more instances of it; the two
        /// objects are built identically and differ only in identity.
        /// </summary>
        private class SpecConstraint : Constraint
        {
            public SpecConstraint()
            {
            }
        }

        public static IConstraint Blocking
        {
            get
            {
                return _blocking;
            }
        }

        public static IConstraint Ignoring
        {
            get
            {
                return _ignoring;
            }
        }

        private static readonly IConstraint _blocking = new SpecConstraint();
        private static readonly IConstraint _ignoring = new SpecConstraint();

    }
}
