/*
 * Pairs an attribute with the mode to sort it by; both fields are readonly and set only in the
 * constructor.
 */
namespace TalbeVia.Repository
{
    public class SortEntry
    {
        public readonly IAttribute Attribute;
        public readonly SortModes SortMode;
        public SortEntry(IAttribute Attribute, SortModes SortMode)
        {
            this.Attribute = Attribute;
            this.SortMode = SortMode;
        }
    }
}
