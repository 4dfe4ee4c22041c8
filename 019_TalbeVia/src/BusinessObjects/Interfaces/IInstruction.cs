using System;
using System.Collections.Generic;

using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Инструкция
	/// </summary>
    public interface IInstruction : IMessage
    {
		/// <summary>
		/// Создать отчет по отпраленной инструкции
		/// </summary>
		/// <returns>Отчет</returns>
		IReport CreateReport();

		/// <summary>
		/// Получить отчёт по инструкции
		/// </summary>
		/// <returns>Отчёт по инструкции</returns>
		/// <exception cref="NotFoundException">Отчёт не найден</exception>
		IReport GetReport();

		/// <summary>
		/// Перенаправить инструкцию
		/// </summary>
		/// <param name="instructionType">Тип инструкции</param>
		/// <returns>Перенаправленная инструкция</returns>
		/// <exception cref="ParameterOutOfRangeException"><see cref="instructionType"/> не является типом инструкции или
		/// инструкция не является проектом </exception>
		/// <exception cref="NotSupportedException">Инструкция не отправлена</exception>
		IProject<IInstruction> Redirect(IBusinessObject instructionType);

		/// <summary>
		/// Создает проект инструкции по типу апосля
		/// </summary>
		/// <returns>Проект инструкции</returns>
		IProject<IInstruction> AsProject();

		/// <summary>
		/// Проверяющий исполнение
		/// </summary>
		IBusinessObject ExecAuditor { get; set;}

		/// <summary>
		/// Отчитываться перед проверяющим? [false по дефолту] 
		/// Если true - инструкция делается проектом, адресат также получает право на создание отчета.
		/// </summary>
		bool ReportToExecutive { get; set;}

		/// <summary>
		/// Получатель отчётов [Если ReportToExecutive==false]
		/// </summary>
		IBusinessObject ReportReceiver { get; set;}

		/// <summary>
		/// Дата начала исполнениия поручения
		/// </summary>
		DateTime ExecutionBegin { get; set; }

		/// <summary>
		/// Дата исполнения поручения
		/// </summary>
		DateTime ExecutionEnd { get; set; }

        ///<summary>
        /// Список файлов отчетной папки документа
        ///</summary>
        IList<IInstructionLink> Sheafs { get; set; }        
    }
}
