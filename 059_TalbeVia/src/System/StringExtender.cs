/*
 * Extension methods that turn arrays into short diagnostic text; every overload returns <null> for
 * a null array and <empty> for a zero-length one.
 */
using System.Text;

namespace System
{

	public static class StringExtender
	{
		public static string GetText(this string[] strings)
		{
			if (strings == null)
			{
				return "<null>";
			}

			if (strings.Length == 0)
			{
				return "<empty>";
			}

			// Each element is wrapped in brackets and null elements show as <null>, so {"a", null}
			// gives [a][<null>].
			StringBuilder sb = new StringBuilder();
			foreach (string s in strings)
			{
				sb.Append('[');
				sb.Append(s ?? "<null>");
				sb.Append(']');
			}

			return sb.ToString();
		}

		public static string GetText(this byte[] bytes)
		{
			if (bytes == null)
			{
				return "<null>";
			}

			if (bytes.Length == 0)
			{
				return "<empty>";
			}

			// Only the length is reported, never the contents.
			return string.Format("{0} байт", bytes.Length);
		}

		public static string GetText(this int[] ints)
		{
			if (ints == null)
			{
				return "<null>";
			}

			if (ints.Length == 0)
			{
				return "<empty>";
			}

			// A space goes before each number, so {1, 2} gives " 1 2" with a leading space.
			StringBuilder sb = new StringBuilder();
			foreach (int i in ints)
			{
				sb.Append(' ');
				sb.Append(i);
			}

			return sb.ToString();
		}
	}
}
