/*
 * Looks up a DefaultSorting/ subsection of the application configuration and returns its
 * SortingColumns text, or an empty string if absent.
 */
using System.Configuration;

namespace TalbeVia.GuiBase
{
	public sealed class DefaultSortingHelper: ConfigurationSection
	{
		[ConfigurationProperty("Name")]
		public string Name
		{
			get { return (string)this["Name"]; }
		}

		[ConfigurationProperty("SortingColumns")]
		public string SortingColumns
		{
			get { return (string)this["SortingColumns"]; }
		}

		internal static string Load(string subsection)
		{
			// The as cast gives null if the section has another handler type.
			var section = ConfigurationManager.GetSection("DefaultSorting/" + subsection) as DefaultSortingHelper;
			if (section == null || string.IsNullOrEmpty(section.SortingColumns))
			{
				return string.Empty;
			}
			return section.SortingColumns;
		}

	}
}
