using System.Text;

namespace System.Text
{
	/// <summary>
	/// Extension methods for the <see cref="StringBuilder"/> type.
	/// </summary>
    public static class StringBuilderExtentions
    {
        /// <summary>
        /// clear string
        /// </summary>
        /// <param name="sb"></param>
        public static void Clear(this StringBuilder sb)
        {
            // Null-safe clear, and it does nothing when the builder is already empty.
            if (sb!=null && sb.Length > 0)
            {
                sb.Remove(0, sb.Length);
            }
        }
    }
}
