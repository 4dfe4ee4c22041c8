using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Interfaces
{
	///<summary>
	/// Уведомление
	///</summary>
	public interface INotification : IMessage
	{
		///<summary>
		/// Перемещает в папку 'Архив'
		///</summary>
		void MoveToArchive();

        /// <summary>
        /// Создает проект по уведомлению
        /// </summary>
        /// <returns>Проект уведомления</returns>
        IProject<IInstruction> AsProject();
	}
}
