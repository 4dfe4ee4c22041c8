using System;
using System.Collections.Generic;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.Processing
{
  /// <summary>
  /// Интерфейс процессора запросов
  /// </summary>
  public interface IProcessor
  {
    /// <summary>
    /// Данные о запрашиваемом действии.
    /// </summary>
    ActionInfo Action { get; set; }

    /// <summary>
    /// Метод, реализующий обработку запроса
    /// </summary>
    /// <param name="request">Структура, содержащая данные о запросе.</param>
    void ProcessRequest(RequestInfo request);


    /// <summary>
    /// Процессор вышестоящего документы. 
    /// </summary>
    IProcessor ParentProcessor { get; }

    /// <summary>
    /// The transaction in which the processor's data operations run. It is assigned by whoever
    /// creates the processor.
    /// </summary>
    TalbeVia.Server.DataLayer.ITransactionEntry Transaction { get; set; }

        /// <summary>
        /// Gives the processor access to the shared server services.
        /// </summary>
        IObjectContainer Container { get; set; }
  
    /// <summary>
    /// Реализуется для поддержки отката сложных операций. Поле должно содержать список обратимых действий, которые должны быть выполнены при откате операции.
    /// </summary>
    IList<Action> AdditionalActions { get; }
  }
}
