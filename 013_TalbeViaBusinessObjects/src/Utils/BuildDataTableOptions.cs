using System;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// Flags: values combine with bitwise OR; Default sets only DefinePrimaryKey (1).
	/// </summary>
	[Flags]
	public enum BuildDataTableOptions
	{
		DefinePrimaryKey = 1,
		ModelKeysOnly = 2,
		ListItemMode = 4,
		AppendEntityName = 8,
		Default = DefinePrimaryKey,
		/// <summary>Ключ таблицы - первичные ключи модели</summary>
		PrimaryKey = DefinePrimaryKey,
		/// <summary>Уникальность строк по первичному ключу</summary>
		Unique = DefinePrimaryKey,
		/// <summary>Только атрибуты элемента списка</summary>
		ListMode = ListItemMode,
		/// <summary>Строка одного объекта: атрибуты и имя сущности, без ключа таблицы</summary>
		NoChildren = AppendEntityName
	}
}
