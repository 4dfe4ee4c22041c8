using System;

namespace TalbeVia.Server.DataLayer.Interfaces.x86
{
	/// <summary>
	/// Информация для параметров построения отчета
	/// </summary>
	public class MakeReportInfo
	{
		/// <summary>
		/// Храниться путь к каталогу где находяться шаблоны
		/// </summary>
		public String TemplateDir { get; set; }

		/// <summary>
		/// Там пишется лог после построения отчетов
		/// </summary>
		public String LogPath { get; set; }
	}
}
