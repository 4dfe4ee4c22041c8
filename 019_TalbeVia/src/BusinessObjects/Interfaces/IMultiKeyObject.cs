using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Объект с несколькими ключами
	/// </summary>
    public interface IMultiKeyObject
    {
		/// <summary>
		/// Имена ключей
		/// </summary>
		string[] KeyNames { get; }

		/// <summary>
		/// Ключ объекта
		/// </summary>
		CompoundKey ModelKey { get; }
    }
}
