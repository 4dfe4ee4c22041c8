/*
 * Derives the lock that a processor's target record needs from the names of the actions it runs.
 * The two public entry points first rule out processors whose action, object ID or entity excludes
 * locking. They then read either the sub-action name or the main action name, climbing the
 * ParentProcessor chain while that name is null. ParseAction maps the name it finds to Shared,
 * Exclusive or None, and GetMaximalLockType combines two such results by keeping the stronger one.
 */
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.CommonTypes;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Maps the action a processor runs to the lock its target record needs. Every path that cannot
    /// name an action, or whose record is absent or not lockable, ends in LockType.None.
    /// </summary>
    public static class RequestExtenders
    {
        /// <summary>
        /// Only this processor's own object ID and entity gate the result, and a null Entity does
        /// not block locking; only an entity reporting IsLockable false does. Once the sub-action
        /// name is missing here, the parents are searched without rechecking their records.
        /// </summary>
        public static LockType GetDefaultLockTypeBySubAction(this IProcessor processor)
        {
            if (processor == null || processor.Action == null || processor.Action.ObjectID == null)
            {
                return LockType.None;
            }

            if (processor.Action.ObjectID.IsEmpty)
            {
                return LockType.None;
            }

            if (processor.Action.Entity != null && !processor.Action.Entity.IsLockable)
            {
                return LockType.None;
            }

            if (processor.Action.SubActionName == null)
            {
                if (processor.ParentProcessor == null)
                {
                    return LockType.None;
                }

                return processor.ParentProcessor.GetLockTypeBySubAction();
            }

            return processor.GetLockTypeBySubAction();
        }

        /// <summary>
        /// Applies the same gates as the sub-action variant, but reads MainActionName and searches
        /// the parent chain for that name instead.
        /// </summary>
        public static LockType GetDefaultLockTypeByAction(this IProcessor processor)
        {
            if (processor == null || processor.Action == null)
            {
                return LockType.None;
            }

            if (processor.Action.ObjectID.IsEmpty)
            {
                return LockType.None;
            }

            if (processor.Action.Entity != null && !processor.Action.Entity.IsLockable)
            {
                return LockType.None;
            }

            if (processor.Action.MainActionName == null)
            {
                if (processor.ParentProcessor == null)
                {
                    return LockType.None;
                }

                return processor.ParentProcessor.GetLockTypeByAction();
            }

            return processor.GetLockTypeByAction();
        }

        /// <summary>
        /// Recurses up ParentProcessor until some processor has an action with a non-null
        /// sub-action name, and the first such name wins. Reaching the root without one gives None.
        /// </summary>
        private static LockType GetLockTypeBySubAction(this IProcessor processor)
        {
            if (processor.Action == null || processor.Action.SubActionName == null)
            {
                if (processor.ParentProcessor == null)
                {
                    return LockType.None;
                }

                return processor.ParentProcessor.GetLockTypeBySubAction();
            }

            return ParseAction(processor.Action.SubActionName);
        }

        private static LockType GetLockTypeByAction(this IProcessor processor)
        {
            if (processor.Action == null || processor.Action.MainActionName == null)
            {
                if (processor.ParentProcessor == null)
                {
                    return LockType.None;
                }

                return processor.ParentProcessor.GetLockTypeByAction();
            }

            return ParseAction(processor.Action.MainActionName);
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "update" or any unlisted name falls through to
        /// default and yields None. For example, "UPDATE" yields Exclusive and "READ" yields
        /// Shared.
        /// </summary>
        private static LockType ParseAction(string actionName)
        {
            switch (actionName)
            {
                case "READ":
                case "LINK":
                case "UNLINK":
                case "SIGN":
                case "COPY":
                case "DISPLAY_ALL_DOCUMENT_INSTRUCTIONS":
                    return LockType.Shared;

                case "DELETE":
                case "UPDATE":
                case "LOCK":
                case "UNLOCK":
                case "CUT":
                case "REREGISTRATION":
                case "ARCHIVE":
                case "DEARCHIVE":
                case "FIXPARTNERVOC":
                case "CLOSEPARTNER":
                    return LockType.Exclusive;

                // Creating actions get no lock, the same result as an unknown name.
                case "CREATE":
                case "NEWPARTNERVOC":
                case "CALL":
                case "NEWVERSION":
                    return LockType.None;

                default:
                    return LockType.None;
            }
        }

        /// <summary>
        /// Exclusive outranks Shared, which outranks anything else. (Shared, Exclusive) gives
        /// Exclusive and (None, Shared) gives Shared; when neither argument is Shared or Exclusive,
        /// type1 is returned unchanged.
        /// </summary>
        public static LockType GetMaximalLockType(LockType type1, LockType type2)
        {
            if (type2 == LockType.Exclusive || type1 == LockType.Exclusive)
            {
                return LockType.Exclusive;
            }

            if (type1 == LockType.Shared || type2 == LockType.Shared)
            {
                return LockType.Shared;
            }

            return type1;
        }
    }
}
