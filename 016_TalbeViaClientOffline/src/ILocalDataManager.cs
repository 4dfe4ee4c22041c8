using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Data manager backed by the local store. Callers must dispose it.
    /// </summary>
    public interface ILocalDataManager : IDataManager, IDisposable
    {
        bool IsLocalObject(CompoundKey objectID, string objectType, CompoundKey containerID, string containerType, string listName);
        IRequestObjects ParseRequest(string request);
        void SaveObject(CompoundKey id, string type, IAttributeCollection data);
        void SaveNamedList(CompoundKey objectID, string objectType, IObjectList list);
        void DeleteObjectLocally(CompoundKey objectID, string objectType);

        /// <summary>
        /// Stores the server connection data, including the password and token.
        /// </summary>
        void SaveServerData(string serverUrl, string aasServerUrl, string login, string password,
                            bool windowsAuthentication, byte[] token);
        IServerData GetServerData();
        /// <summary>
        /// Path used for repository updates.
        /// </summary>
        string RepositoryUpdatePath { get; }
        /// <summary>
        /// Регистрирует получение идентификаторов объектов сервера из ответа сервера.
        /// </summary>
        /// <param name="request">Запрос, при выполнении которого возращены идентификаторы</param>
        /// <param name="map">Соответствие локальных идентификаторов идентификаторам, возращённым сервером.
        /// Для списковых объектов идентификаторы - это идентификаторы записей в БД!</param>
        void UpdateObjectIds(RequestData request, Dictionary<CompoundKey, CompoundKey> map);
    }
}
