/*
 * Wraps a list so it can serve as a dictionary key that compares the list element by element
 * instead of by reference.
 */
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Base
{
    public class ListKey
    {
        public static object GetKey<T>(IList<T> list)
        {
            return new Key<T>(list);
        }

        private class Key<T>
        {
            private readonly IList<T> _members;

            public Key(IList<T> members)
            {
                // A null list is treated as empty, so a key built from null equals one built from
                // an empty list.
                _members = members ?? new T[0];
            }

            public override int GetHashCode()
            {
                // The hash is only the count, so [1,2] and [3,4] both hash to 2, and Equals then
                // tells them apart.
                return _members.Count;
            }

            public override bool Equals(object obj)
            {
                var other = obj as Key<T>;
                if (other == null) return false;
                if (other._members.Count != _members.Count) return false;
                for (int i = 0; i < _members.Count; i++)
                {
                    // Elements are compared in order with the default comparer, so [1,2] is not
                    // equal to [2,1].
                    if (!EqualityComparer<T>.Default.Equals(_members[i], other._members[i])) return false;
                }
                return true;
            }
        }
    }
}
