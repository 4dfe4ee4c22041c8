using System;
using System.Reflection;

using log4net;

using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.Exceptions;


namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// Исключение - перехвата управления
    /// Если данное исключение возникает в ProcessRequest,
    /// механизм обработки заменяет текущий запрос
    /// на запрос данного исключения.
    /// Можно использовать для доработки требований,
    /// если они требуют мощных изменений
    /// и влияют на большое количество запросов
    /// </summary>
   public sealed class TransferRequestException : LoggedException
   {
       private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

       private IRequest _request;

       /// <summary>
       /// A null request makes the constructor throw InvalidOperationException, so Request is never
       /// null on a constructed instance.
       /// </summary>
       public TransferRequestException(IRequest request)
           : base(ErrorSeverity.Info, "Запрос передал управление", log)
       {
           if (request == null)
           {
               throw new InvalidOperationException("Запрос не передан в параметрах");
           }
           this._request = request;
       }

       public IRequest Request
       {
           get { return _request; }
       }

   }
}
