using System;
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using System.Data;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Statistics;
using TalbeVia.Common.Interfaces.CommonTypes;

namespace Talbevia.Client.CommonTypes.Connection
{
    using System.IO;
    using TalbeVia.Common.Interfaces;
    using TalbeVia.Common.Interfaces.Discovery;
    using TalbeVia.Repository;
    /// <summary>
    /// Интерфейс расширенного сервера
    /// </summary>
    public interface IDorvaDorExtension:
        IDorvaDor,
        ICoreService,
        IRepositoryServer,
        IAuthorization,
        IDiscovery
    {
        /// <summary>
        /// Получить данные списка объектов
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectType">Тип объекта: <see cref="StructureInfo.DataClassName" /></param>
        /// <param name="startPosition">Позиция для начала заполнения</param>
        /// <param name="itemCount">Количество загружаемых элементов списка</param>
        /// <param name="groupAttributes">Режим группировки запроса</param>
        /// <param name="members">Список дополнительных запрашиваемых полей</param>
        /// <param name="constraint">Строка условия поиска</param>
        /// <param name = "childModes">Вид загрузки вложенных данных для объекта</param>
        /// <param name="options">Набор опций</param>
        /// <returns>DataSet с данными списка</returns>
        DataSet GetObjectsListData(Guid sessionGuid, String objectType,
            Int32 startPosition, Int32 itemCount, GroupAttributes groupAttributes,
            String[] members, String constraint, 
            Dictionary<string, ChildLoadMode> childModes, GetListOptions options);

        /// <summary>
        /// Получить содержимое файла
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="fileID">идентификатор файла</param>
        /// <returns>содержимое файла</returns>
        Byte[] GetFileContent(Guid sessionGuid, Int32 fileID);

        /// <summary>
        /// Получить документ в виде временного файла
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="fileID">идентификатор файла</param>
        /// <returns>Поток для чтения из файла</returns>
        Stream GetFileTempStream(Guid sessionGuid, Int32 fileID);
        /// <summary>
        /// Процессировать запрос с передачей ответа в виде сгрупированного XML документа
        /// </summary>
        /// <param name="requestXml">XML строка запроса</param>
        /// <param name="requestGuid">Идентификатор запроса</param>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <returns>Гплученный XML документ</returns>
        ProcessRequestResult ProcessRequestAdv(string requestXml, Guid sessionGuid, Guid requestGuid);

        /// <summary>
        /// Получить список документов в формате XML
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="journalID">Идентификатор папки документов</param>
        /// <param name="startPosition">Позиция для начала заполнения</param>
        /// <param name="itemCount">Количество загружаемых элементов списка</param>
        /// <param name="isSearchFolder">Строка условия поиска является полным текстом для поиска</param>
        /// <param name="groupAttributes">Режим группировки запроса</param>
        /// <param name="members">Список дополнительных запрашиваемых полей</param>
        /// <param name="constraint">Строка условия поиска</param>
        /// <param name="docType">Тип документов</param>
        /// <returns>Строка с данными о документаx</returns>
        String GetDocumentsListAsString(Guid sessionGuid, Int32 journalID,
            Int32 startPosition, Int32 itemCount, Boolean isSearchFolder, 
            GroupAttributes groupAttributes, String[] members,String constraint, 
            DocumentType docType);

        /// <summary>
        /// Получить список документов в формате <see cref="DataSet" />
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="journalID">Идентификатор папки документов</param>
        /// <param name="startPosition">Позиция для начала заполнения</param>
        /// <param name="itemCount">Количество загружаемых элементов списка</param>
        /// <param name="isSearchFolder">Строка условия поиска является полным текстом для поиска</param>
        /// <param name="skipFullTextSearch">Пропускать полнотекстовый поиск</param>
        /// <param name="groupAttributes">Режим группировки запроса</param>
        /// <param name="members">Список дополнительных запрашиваемых полей</param>
        /// <param name="constraint">Строка условия поиска</param>
        /// <param name="docType">Тип документов</param>
        /// <returns>DataSet с данными документов</returns>
        DataSet GetDocumentsListData(Guid sessionGuid, Int32 journalID,
            Int32 startPosition, Int32 itemCount, Boolean isSearchFolder, Boolean skipFullTextSearch,
            GroupAttributes groupAttributes, String[] members, String constraint, DocumentType docType);

        /// <summary>
        /// Получить данные именнованного списка
        /// </summary>
        /// <param name="sessionID">Идентификатор сессии</param>
        /// <param name="containerID">Идентификатор контейнера</param>
        /// <param name="containerType">Тип контейнера: <see cref="MainObjectInfo.DataClassName" /></param>
        /// <param name="listName">Имя списка</param>
        /// <param name="skip">Количество элементов между началом списка и первым элементом с которого начинается вывод</param>
        /// <param name="count">Количество выводимых элементов</param>
        /// <param name="listMode">Режим группировки запроса</param>
        /// <param name="additionalMembers">Список дополнительных запрашиваемых полей</param>
        /// <param name="listConstraint">Строка условия поиска</param>
        /// <param name="options">Параметры списка</param>
        /// <returns>DataSet с результирующими данными</returns>
        DataSet GetNamedListData(Guid sessionID, CompoundKey containerID, String containerType /*set on server*/,
            string listName, Int32 skip, Int32 count, GroupAttributes listMode,
            String[] additionalMembers, String listConstraint, GetListOptions options);

        /// <summary>
        /// Получить данные об указаниях
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionType">Тип указания</param>
        /// <param name="startPosition">Позиция для начала заполнения</param>
        /// <param name="itemCount">Количество загружаемых элементов списка</param>
        /// <param name="groupAttributes">Режим группировки запроса</param>
        /// <param name="members">Список дополнительных запрашиваемых полей</param>
        /// <param name="constraint">Строка условия поиска</param>
        /// <param name="disableLogging">Отключить логирование. Не требует ввода sessionGuid.</param>
        /// <returns>DataSet с данными указаний</returns>
        DataSet GetInstructionsListData(Guid sessionGuid,
            InstructionType instructionType, Int32 startPosition, Int32 itemCount,
            GroupAttributes groupAttributes, String[] members, String constraint, Boolean disableLogging);

        /// <summary>
        /// Получить данные указаний в папке
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="folderID">Идентификатор папки указаний</param>
        /// <param name="startPosition">Позиция для начала заполнения</param>
        /// <param name="itemCount">Количество загружаемых элементов списка</param>
        /// <param name="groupAttributes">Режим группировки запроса</param>
        /// <param name="members">Список дополнительных запрашиваемых полей</param>
        /// <param name="constraint">Строка условия поиска</param>
        /// <param name="disableLogging">Отключить логирование. Не требует ввода sessionGuid.</param>
        /// <returns>DataSet с данными списка указаний</returns>
        DataSet GetInstructionsListData(Guid sessionGuid, Int32 folderID,
            Int32 startPosition, Int32 itemCount, GroupAttributes groupAttributes,
            String[] members, String constraint, Boolean disableLogging);

        /// <summary>
        /// Получить данные указаний заданного вида в папке
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionType">Тип указания</param>
        /// <param name="folderID">Идентификатор папки указаний</param>
        /// <param name="startPosition">Позиция для начала заполнения</param>
        /// <param name="itemCount">Количество загружаемых элементов списка</param>
        /// <param name="groupAttributes">Режим группировки запроса</param>
        /// <param name="members">Список дополнительных запрашиваемых полей</param>
        /// <param name="constraint">Строка условия поиска</param>
        /// <param name="disableLogging">Отключить логирование. Не требует ввода sessionGuid.</param>
        /// <returns>DataSet с данными списка указаний</returns>
        DataSet GetInstructionsListData(Guid sessionGuid,
            InstructionType instructionType, Int32 folderID, Int32 startPosition,
            Int32 itemCount, GroupAttributes groupAttributes, String[] members,
            String constraint, Boolean disableLogging);

        /// <summary>
        /// Получить указания в формате XML
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionType">Тип указания</param>
        /// <param name="startPosition">Позиция для начала заполнения</param>
        /// <param name="itemCount">Количество загружаемых элементов списка</param>
        /// <param name="groupAttributes">Режим группировки запроса</param>
        /// <param name="members">Список дополнительных запрашиваемых полей</param>
        /// <param name="constraint">Строка условия поиска</param>
        /// <param name="disableLogging">Отключить логирование. Не требует ввода sessionGuid.</param>
        /// <returns>Список указаний в формате XML</returns>
        String GetInstructionsListAsString(Guid sessionGuid,
            InstructionType instructionType, Int32 startPosition, Int32 itemCount,
            GroupAttributes groupAttributes, String[] members, String constraint, Boolean disableLogging);

        /// <summary>
        /// Получить список указаний в формате XML
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="folderID">Идентификатор папки указаний</param>
        /// <param name="startPosition">Позиция для начала заполнения</param>
        /// <param name="itemCount">Количество загружаемых элементов списка</param>
        /// <param name="groupAttributes">Режим группировки запроса</param>
        /// <param name="members">Список дополнительных запрашиваемых полей</param>
        /// <param name="constraint">Строка условия поиска</param>
        /// <param name="disableLogging">Отключить логирование. Не требует ввода sessionGuid.</param>
        /// <returns>Список указаний в формате XML</returns>
        String GetInstructionsListAsString(Guid sessionGuid, 
            Int32 folderID, Int32 startPosition, Int32 itemCount,
            GroupAttributes groupAttributes, String[] members, String constraint, Boolean disableLogging);

        /// <summary>
        /// Получить указания в формате XML
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionType">Тип указания</param>
        /// <param name="folderID">Идентификатор папки указаний</param>
        /// <param name="startPosition">Позиция для начала заполнения</param>
        /// <param name="itemCount">Количество загружаемых элементов списка</param>
        /// <param name="groupAttributes">Режим группировки запроса</param>
        /// <param name="members">Список дополнительных запрашиваемых полей</param>
        /// <param name="constraint">Строка условия поиска</param>
        /// <param name="disableLogging">Отключить логирование. Не требует ввода sessionGuid.</param>
        /// <returns>Список указаний в формате XML</returns>
        String GetInstructionsListAsString(Guid sessionGuid,
            InstructionType instructionType, Int32 folderID, Int32 startPosition, Int32 itemCount,
            GroupAttributes groupAttributes, String[] members, String constraint, Boolean disableLogging);

        /// <summary>
        /// Получить данные указаний в формате <see cref="DataSet" />
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionIds">Массив идентификаторов указаний</param>
        /// <returns>DataSet указаний с данными факта и подразделения контрагента</returns>
        DataSet GetInstructionsTreeData(Guid sessionGuid, Int64[] instructionIds);

        /// <summary>
        /// Захватить файл и добавить в него версию с определённым содержимым (без блокировки)
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии</param>
        /// <param name="fileId">Идентификатор файла</param>
        /// <param name="content">Содержимое новой версии файла</param>
        /// <returns>Идентификатор новой версии файла</returns>
        Int64 AddVersionToFileAdv(Guid sessionId, Int32 fileId, Byte[]content);

        /// <summary>
        /// Добавить файл с определённым содержимым к документу
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии</param>
        /// <param name="documentId">Идентификатор документа, к которому добавляется файл</param>
        /// <param name="fileTypeId">Идентификатор типа файла</param>
        /// <param name="name">Имя файла</param>
        /// <param name="content">Содержимое файла</param>
        /// <returns>Идентификатор приложения</returns>
        Int64 AddFileToDocumentAdv(Guid sessionId, Int32 documentId, Int32 fileTypeId, string name, Byte[] content);

        #region Отчеты

        /// <summary>
        /// Подготовить отчет по предствленным данным
        /// </summary>
        /// <param name="request">Набор данных</param>
        /// <returns>Идентификатор отчета</returns>
        ReportResponse PrepareReport(BeginPreparingReportRequest request);

        #endregion
       
    }
}
