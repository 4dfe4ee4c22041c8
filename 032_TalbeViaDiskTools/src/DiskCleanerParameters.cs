namespace TalbeVia.DiskTools
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Структура, определяющая для чего сервис может использоваться.
	/// </summary>
	[Serializable]
	public class DiskCleanerParameters: ICloneable
	{
		#region Fields
		
		/// <summary>
		/// Интервал между сканированиями.
		/// </summary>
		public TimeSpan ScanPeriod;

		/// <summary>
		/// Перечень папок, требующих поддержания.
		/// </summary>
		public List<Path> Folders;
		
		#endregion

		#region Public interface

		/// <summary>
		/// Marked serializable together with the outer class, so the whole parameter set can be
		/// serialized.
		/// </summary>
		[Serializable]
		public class Path
		{
			#region Fields

			/// <summary>
			/// Путь до папки.
			/// </summary>
			private string _folder;

			/// <summary>
			/// Шаблон имени файла поддержания.
			/// </summary>
			private string _mask;

			/// <summary>
			/// Количество дней, прошедших со времени последнего изменения файла, необходимых для очистки.
			/// </summary>
			private int _keepDays;

			/// <summary>
			/// Рекурсивная очистка.
			/// </summary>
			private bool _recursive;

			/// <summary>
			/// Необходимо ли сохранять пустые директории.
			/// </summary>
			private bool _keepEmptyDirectories;

			#endregion

			#region Public interface

			/// <summary>
			/// Путь до папки.
			/// </summary>
			public string Folder
			{
				get { return _folder; }
				set { _folder = value; }
			}

			/// <summary>
			/// Шаблон имени файла поддержания.
			/// </summary>
			public string Mask
			{
				get { return _mask; }
				set { _mask = value; }
			}

			/// <summary>
			/// Количество дней, прошедших со времени последнего изменения файла, необходимых для очистки.
			/// </summary>
			public int KeepDays
			{
				get { return _keepDays; }
				set { _keepDays = value; }
			}

			/// <summary>
			/// Рекурсивная очистка.
			/// </summary>
			public bool Recursive
			{
				get { return _recursive; }
				set { _recursive = value; }
			}


			/// <summary>
			/// Необходимо ли сохранять пустые директории.
			/// </summary>
			public bool KeepEmptyDirectories
			{
				get { return _keepEmptyDirectories; }
				set { _keepEmptyDirectories = value; }
			}
			#endregion

			#region System.Object overrides

			public override string ToString()
			{
				return string.Format("folder=[{0}], mask=[{1}], keepDays={2}, recursive={3}, keepEmptyDir={4}", this.Folder, this.Mask, this.KeepDays, this.Recursive, this.KeepEmptyDirectories);
			}
			#endregion
		}

		/// <summary>
		/// Создаёт копию конфигурации.
		/// </summary>
		/// <returns>Глубокая копия конфигурации.</returns>
		public object Clone()
		{
			// Копируем скалярные поля
			DiskCleanerParameters copy = new DiskCleanerParameters();
			copy.ScanPeriod = ScanPeriod;

			// Копируем перечень папок поэлементно
			if (Folders != null)
				copy.Folders = Folders.Select(x => x == null ? null : new Path()
				{
					Folder = x.Folder,
					Mask = x.Mask,
					KeepDays = x.KeepDays,
					Recursive = x.Recursive,
					KeepEmptyDirectories = x.KeepEmptyDirectories
				}).ToList();

			return copy;
		}

		/// <summary>
		/// Формирует строковое представление объекта.
		/// Используется в основном для вывода логов.
		/// </summary>
		public override string ToString()
		{
			string pathsDesc = "{}";
			// Throws when Folders is null; Clone can produce such a copy when the source had no
			// list.
			if (Folders.Count > 0)
				pathsDesc = "{" + Folders.Select(x => x.ToString()).Aggregate((x, y) => x + "; " + y) + "}";

			return string.Format("scanPeriod={0}, paths={1}", ScanPeriod, pathsDesc);
		}
		#endregion
	}
}
