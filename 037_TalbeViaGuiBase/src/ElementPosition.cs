/*
 * Declares a position enumeration with three values: none, suffix or prefix, with None as zero.
 */
namespace TalbeVia.GuiBase
{
    public enum ElementPosition
    {
        None = 0,
        Suffix = 1,
        Prefix = 2
    }
}
