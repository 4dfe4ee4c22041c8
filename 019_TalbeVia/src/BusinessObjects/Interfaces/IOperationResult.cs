using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	///<summary>
	///Результат выполнения серверной операции
	///</summary>
    public interface IOperationResult
    {
    	///<summary>
    	/// Тип ошибки
    	///</summary>
    	MessageType InfoType { get; set; }

    	/// <summary>Текст ошибки</summary>
		string Message { get; set; }

		/// <summary>
		/// Получить результат из резулттата
		/// </summary>
		/// <typeparam name="T">Тип возвращаемого результата</typeparam>
		/// <returns>Результат операции приведённый к типу T</returns>
		T GetResult<T>();

		/// <summary>
		/// Сохранить результат в резулттате
		/// </summary>
		/// <typeparam name="T">Тип результата операции</typeparam>
		/// <param name="data">Результат операции (полученный данными)</param>
		void SetResult<T>(T data);
    }
}
