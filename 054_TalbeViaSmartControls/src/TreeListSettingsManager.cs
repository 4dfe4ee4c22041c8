namespace TalbeVia.SmartControls
{
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Windows.Forms;
	using DevExpress.XtraTreeList;
	using DevExpress.XtraTreeList.Columns;
	using GuiBase;
	using log4net;

	/// <summary>
	/// Сохранение и чтение настроек колонок дерева: видимые колонки и их порядок, ширины, сортировка.
	/// В узле конфигурации записи разделяются ';', имя от значения '=' (например "Name=120;Date=80").
	/// </summary>
	public static class TreeListSettingsManager
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private const char ExternalSeparator = ';';
		private const char InternalSeparator = '=';
		private const string Widths = "TreeListWidths";
		private const string Visible = "TreeListVisible";
		private const string Sorting = "TreeListSorting";

		/// <summary>
		/// Настройки колонок дерева
		/// </summary>
		public sealed class TreeListSettings
		{
			/// <param name="visibleFields">Видимые колонки в порядке отображения</param>
			/// <param name="columnWidths">Ширины колонок</param>
			/// <param name="sortedColumns">Сортировка колонок в порядке ее применения</param>
			public TreeListSettings(string[] visibleFields, Tuple<string, int>[] columnWidths, Tuple<string, SortOrder>[] sortedColumns)
			{
				VisibleFields = visibleFields;
				ColumnWidths = columnWidths;
				SortedColumns = sortedColumns;
			}

			public string[] VisibleFields { get; private set; }
			public Tuple<string, int>[] ColumnWidths { get; private set; }
			public Tuple<string, SortOrder>[] SortedColumns { get; private set; }
		}

		/// <summary>
		/// Читает настройки дерева из узла конфигурации пользователя; null, если они не сохранены или не читаются
		/// </summary>
		public static TreeListSettings GetTreeListSettings(string configurationNode)
		{
			var visible = ConfigurationHelper.UserConfig.GetConfigurationString(configurationNode, Visible, string.Empty);
			if (string.IsNullOrEmpty(visible))
				return null;
			try
			{
				var widths = Pairs(ConfigurationHelper.UserConfig.GetConfigurationString(configurationNode, Widths, string.Empty))
					.Select(x => Tuple.Create(x[0], int.Parse(x[1]))).ToArray();
				var sorting = Pairs(ConfigurationHelper.UserConfig.GetConfigurationString(configurationNode, Sorting, string.Empty))
					.Select(x => Tuple.Create(x[0], (SortOrder)Enum.Parse(typeof(SortOrder), x[1]))).ToArray();
				return new TreeListSettings(visible.Split(ExternalSeparator), widths, sorting);
			}
			catch (Exception exception)
			{
				log.Error("Ошибка при чтении настроек дерева", exception);
			}
			return null;
		}

		/// <summary>
		/// Записывает текущие настройки колонок дерева в узел конфигурации пользователя
		/// </summary>
		public static void SetTreeListSettings(string configurationNode, TreeList treeList)
		{
			var columns = treeList.Columns.Cast<TreeListColumn>().ToList();
			var visible = columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).Select(c => c.FieldName);
			var widths = columns.Select(c => c.FieldName + InternalSeparator + c.Width);
			var sorting = columns.Where(c => c.SortOrder != SortOrder.None).OrderBy(c => c.SortIndex).Select(c => c.FieldName + InternalSeparator + c.SortOrder);
			ConfigurationHelper.UserConfig.SetConfigurationString(configurationNode, Visible, string.Join(ExternalSeparator.ToString(), visible));
			ConfigurationHelper.UserConfig.SetConfigurationString(configurationNode, Widths, string.Join(ExternalSeparator.ToString(), widths));
			ConfigurationHelper.UserConfig.SetConfigurationString(configurationNode, Sorting, string.Join(ExternalSeparator.ToString(), sorting));
		}

		/// <summary>
		/// Показывает только перечисленные колонки в их порядке, задает ширины и сортировку; отсутствующие в дереве поля пропускаются
		/// </summary>
		public static void ApplyTreeListSettings(TreeList treeList, TreeListSettings settings)
		{
			foreach (TreeListColumn column in treeList.Columns)
				column.Visible = false;
			foreach (var width in settings.ColumnWidths)
			{
				var column = treeList.Columns.ColumnByFieldName(width.Item1);
				if (column != null)
					column.Width = width.Item2;
			}
			var index = 0;
			foreach (var field in settings.VisibleFields)
			{
				var column = treeList.Columns.ColumnByFieldName(field);
				if (column != null)
					column.VisibleIndex = index++;
			}
			index = 0;
			foreach (var sort in settings.SortedColumns)
			{
				var column = treeList.Columns.ColumnByFieldName(sort.Item1);
				if (column != null)
				{
					column.SortOrder = sort.Item2;
					column.SortIndex = sort.Item2 == SortOrder.None ? -1 : index++;
				}
			}
		}

		private static string[][] Pairs(string value)
		{
			return string.IsNullOrEmpty(value)
				? new string[0][]
				: value.Split(ExternalSeparator).Select(x => x.Split(InternalSeparator)).ToArray();
		}
	}
}
