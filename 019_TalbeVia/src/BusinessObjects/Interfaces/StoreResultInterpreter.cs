using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Вспомогательный класс для определения кода типа StoreResult
	/// </summary>
	/// <remarks>
	/// Документирован
	/// </remarks>
	public class StoreResultInterpreter
	{
		/// <summary>
		/// Определяет был ли возвращён код "неудачное завершение"
		/// </summary>
		/// <param name="result">Код результата</param>
		/// <returns>Результат провершки.</returns>
		public static bool IsFailed(StoreResult result)
		{

            // Every code other than Succeed counts as failure.
            return (result != StoreResult.Succeed);
		
		}

		/// <summary>
		/// Определяет был ли возвращён код "удачное завершение"
		/// </summary>
		/// <param name="result">Код результата</param>
		/// <returns>Результат провершки.</returns>
		public static bool IsSucceed(StoreResult result)
		{
			// Exactly the negation of IsFailed.
			return (result == StoreResult.Succeed);
		}
	}
}
