using System.Collections.Generic;
using System.IO;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   /// <summary>
   /// Представляет компонент системы, предоставляющий дополнительный механизм 
   /// для хранения тела документа.
   /// </summary>
   public interface IDocumentServerProvider
   {
      /// <summary>
      /// Копирует тело документа во входной поток.
      /// </summary>
      /// <param name="dataManager">Объект, предоставляющий базовые службы.</param>
      /// <param name="dsDocumentID">Идентификатор документа.</param>
      /// <param name="dsVersionID">Идентификатор версии документа.</param>
      /// <param name="userID">Идентификатор пользователя.</param>
      /// <param name="outputStream">Входной поток</param>
      void GetFileBody(IDataManagerEx dataManager, decimal dsDocumentID, decimal dsVersionID,
                       decimal userID, Stream outputStream);

      /// <summary>
      /// Записывает тело документа из выходного потока.
      /// </summary>
      /// <param name="dataManager">Объект, предоставляющий базовые службы.</param>
      /// <param name="dsDocumentID">Идентификатор документа.</param>
      /// <param name="dsVersionID">Идентификатор версии документа.</param>
      /// <param name="userID">Идентификатор пользователя.</param>
      /// <param name="fileTypeID">Расширение запрашиваемой версии документа.</param>
      /// <param name="fileBody">Выходной поток.</param>
      /// <returns>Признак, когда файл не был сохранен, так как он уже существует. В этом случае можно пересоздать файл и повторить операцию.</returns>
      bool PutFileBody(IDataManagerEx dataManager, decimal dsDocumentID, decimal dsVersionID,
                       decimal userID, decimal fileTypeID, Stream fileBody);

      /// <summary>
      /// Удаляет тело файла версии документа.
      /// </summary>
      /// <param name="dataManager">Объект, предоставляющий базовые службы.</param>
      /// <param name="dsDocumentID">Идентификатор документа.</param>
      /// <param name="dsVersionID">Идентификатор версии документа.</param>
      /// <param name="userID">Идентификатор пользователя.</param>
      void DeleteFileBody(IDataManagerEx dataManager, decimal dsDocumentID, decimal dsVersionID,
                          decimal userID);

      /// <summary>
      /// Запрашивает результат поиска по полнотекстовому индексу файловых версий.
      /// </summary>
      /// <param name="dataManager">Объект, предоставляющий базовые службы.</param>
      /// <param name="text">Искомая строка для поиска.</param>
      /// <param name="userID">Идентификатор пользователя.</param>
      /// <returns>Найденные версии файлов.</returns>
      IEnumerable<DocumentFileVersion> FullTextSearchQuery(IDataManagerEx dataManager, string text, decimal userID);
   }

}
