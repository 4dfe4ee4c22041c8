using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
    /// Информация о получателе сообщения
	/// </summary>
	public interface IReceiverInfo
	{
        /// <summary>
        /// Id получателя сообщения
		/// </summary>
        long ID { get; }

		/// <summary>
        /// Имя получателя сообщения
		/// </summary>
        string Name { get; }

		/// <summary>
        /// ФИО получателя сообщения 
		/// </summary>
        string FullName { get; }

        /// <summary>
        /// Тип получателя сообщения
        /// </summary>
        string ObjectType { get; }

        /// <summary> Имена всех словарей, в которых участвует объект</summary>
        IList<string> VocabularyListNames { get; }

	}
}
