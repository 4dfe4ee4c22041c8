/*
 * Chainable StringBuilder helpers that pad identifiers with spaces and wrap parts in spaced
 * parentheses. Each method appends to the given builder and returns that same builder, so calls
 * can be chained.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace TalbeVia.DataProvider.Base
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Reviewed.")]
    public static class StringBuilderExtension
    {
        public static StringBuilder AddSpace(this StringBuilder sb)
        {
            sb.Append(" ");
            return sb;
        }

        /// <summary>
        /// Pads both sides of the identifier, so calls with "a" then "b" yield " a  b " with two
        /// spaces between.
        /// </summary>
        public static StringBuilder AddSpace(this StringBuilder sb, string identifier)
        {
            sb.Append(" ");
            sb.Append(identifier);
            sb.Append(" ");
            return sb;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification = "Reviewed.")]
        public static StringBuilder InvolveInBracket(this StringBuilder sb, params object[] parts)
        {
            sb.Append(" ( ");
            foreach (var s in parts)
            {
                if (s != null)
                {
                    sb.Append(s);
                }
            }

            sb.Append(" ) ");
            return sb;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification = "Reviewed.")]
        public static StringBuilder InvolveInBracketSpaced(this StringBuilder sb, params object[] parts)
        {
            // Stays true until the first non-null part, so no separator comes before it and null
            // parts never add spaces.
            bool firset = true;
            sb.Append(" ( ");
            foreach (var s in parts)
            {
                if (s != null)
                {
                    if (firset)
                    {
                        firset = false;
                    }
                    else
                    {
                        sb.Append(" ");
                    }

                    sb.Append(s);
                }
            }

            sb.Append(" ) ");
            return sb;
        }
    }
}
