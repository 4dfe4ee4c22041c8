/*
 * Describes a macro value: the object itself plus a text-only flag.
 */
namespace TalbeVia.DataProvider.Base.Macros
{
    internal interface IMacroValue
    {
        bool TextOnly { get; }

        object Value { get; }
    }
}
