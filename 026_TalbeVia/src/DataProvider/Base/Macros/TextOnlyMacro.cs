/*
 * Holds one string given at construction and exposes it as a macro value marked as text only.
 */
namespace TalbeVia.DataProvider.Base.Macros
{
    internal class TextOnlyMacro : IMacroValue
    {
        private readonly string text;

        public TextOnlyMacro(string text)
        {
            this.text = text;
        }

        public bool TextOnly => true;

        /// <summary>
        /// Returns the constructor's string unchanged, typed as object.
        /// </summary>
        public object Value => this.text;
    }
}
