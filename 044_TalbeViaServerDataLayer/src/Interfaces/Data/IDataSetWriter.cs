using System;

namespace TalbeVia.Server.DataLayer.Interfaces.Data
{
   /// <summary>
   /// Представляет обертку над DataSet-ом, так что все записи выполняются над DataTable-ами, преобразование 
   /// происходит при определенных обстоятельствах, например, когда буфер достигает определенного предела.
   /// </summary>
   public interface IDataSetWriter : IDataWriter
   {
      /// <summary>
      /// Происходит при выполнении сброса буфера в базовый DataSet.
      /// </summary>
      event EventHandler<DataSetWriterEventArgs> Flushed;
   }

}
