/*
 * Sort modes none, ascending and descending, numbered 0 to 2.
 */
namespace TalbeVia.VisualControls.Interfaces
{
    public enum DropDownSortMode
    {
        None = 0,
        Ascending = 1,
        Descending = 2
    }
}
