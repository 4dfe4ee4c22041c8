using System.Collections.Generic;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Правила по которым будут обрабатываться полученные атрибуты
	/// </summary>
	public interface IParseDataSchema
	{
		/// <summary>
		/// Режим по умолчанию
		/// </summary>
		ParseDataOptions DefaultAction { get; }

		/// <summary>
		/// Список правил обработки атрибутов
		/// </summary>
		IDictionary<string, ParseDataOptions> ChildActions { get; }
	}
}
