/*
 * Keeps bars in a dictionary keyed by integer id, so each bar can be found by id, by name or by
 * enumeration. Callers either give an id or let the collection assign the next free one, which is
 * one more than the largest id in use. Dispose only empties the dictionary and does not dispose
 * the bars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.GuiBase
{
    public class BarCollection : IEnumerable<IBar>, IDisposable
    {
        public void Add(int id, IBar bar)
        {
            Bars.Add(id, bar);
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate id, but the generated id is always one more than
        /// the current maximum and so is never taken.
        /// </summary>
        public void Add(IBar bar)
        {
            Bars.Add(GetNextId(), bar);
        }

        public void AddRange(List<IBar> bars)
        {
            foreach (var bar in bars)
            {
                Add(GetNextId(), bar);
            }
        }

        /// <summary>
        /// An empty collection starts at 0; with keys {0, 5} the next id is 6, so gaps left by
        /// explicit ids are not reused.
        /// </summary>
        private int GetNextId()
        {
            return Bars.Count == 0 ? 0 : Bars.Keys.Max() + 1;
        }

        public IBar this[int id]
        {
            get
            {
                // Throws KeyNotFoundException for an unknown id; callers can check with Contains
                // first.
                return Bars[id];
            }
        }

        public IBar this[string name]
        {
            // Returns the first bar whose Name matches exactly, or null when there is none.
            get { return Bars.Values.Where(bar => bar.Name == name).FirstOrDefault(); }
        }

        public bool Contains(int id)
        {
            return Bars.ContainsKey(id);
        }

        #region Fields and Props

        private readonly Dictionary<int, IBar> _bars = new Dictionary<int, IBar>();

        private Dictionary<int, IBar> Bars
        {
            get { return _bars; }
        }

        #endregion

        #region IEnumerable<IBar> Members

        public IEnumerator<IBar> GetEnumerator()
        {
            return Bars.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            _bars.Clear();
        }

        #endregion
    }
}
