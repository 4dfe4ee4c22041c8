using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Вспомогательный класс для определения кода типа LoadResult
	/// </summary>
	/// <remarks>
	/// Документирован
	/// </remarks>
	public class LoadResultInterpreter
	{
		/// <summary>
		/// Определяет был ли возвращён код "неудачное завершение"
		/// </summary>
		/// <param name="result">Код результата</param>
		/// <returns>Результат провершки.</returns>
		public static bool IsFailed(LoadResults result)
		{

			// Every code other than Succeed counts as failure, including any intermediate or
			// unknown code.
			return (result != LoadResults.Succeed);

		}

		/// <summary>
		/// Определяет был ли возвращён код "удачное завершение"
		/// </summary>
		/// <param name="result">Код результата</param>
		/// <returns>Результат провершки.</returns>
		public static bool IsSucceed(LoadResults result)
		{
			// Exactly the negation of IsFailed.
			return (result == LoadResults.Succeed);
		}
	}
}
