namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    using System.Collections.Generic;

    /// <summary>
    /// Set of names (attribute names, field paths) a card has taken; a derived card starts from a
    /// copy of its parent's set.
    /// </summary>
    public sealed class Set : HashSet<string>
    {
        public Set()
        {
        }

        public Set(Set other) : base(other)
        {
        }
    }
}
