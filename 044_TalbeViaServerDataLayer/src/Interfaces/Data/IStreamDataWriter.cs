using System;
using System.Data;
using System.IO;

namespace TalbeVia.Server.DataLayer.Interfaces.Data
{
   /// <summary>
   /// Представляет "писателя" данных, данные пишутся в указанный поток.
   /// </summary>
   public interface IStreamDataWriter : IDataWriter, IDisposable
   {
      /// <summary>
      /// Добавляет данные в DataSet.
      /// </summary>
      /// <param name="data">Данные для добавления.</param>
      void Append(DataSet data);

      /// <summary>
      /// The stream the data is written to.
      /// </summary>
      Stream GetStream();
   }

}
