/*
 * Resolves a flexible card for an entity and use case, keeping downloaded card assemblies in a
 * cache folder listed in an XML file. State lives in a lazily created singleton whose constructor
 * reads that XML into the cards dictionary; each CreateCard call first stores the data and
 * repository managers on it, which every server query needs. A cached entry is used until its
 * check time passes, then its version is compared with the server. A miss or a changed version
 * downloads the assembly, writes it to a new file, replaces the entry and rewrites the XML. Object
 * type IDs and the cache path are kept in static fields after first load.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

using log4net;

using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Client.ApiInterfaces;
using System.Windows.Forms;

namespace TalbeVia.FlexibleCard.Loader
{
    public class CardLoader
    {
        private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Constants
        /// <summary>
        /// App setting naming the cache subfolder; the default is Cards, and GetCacheFolder places
        /// it under the local settings root.
        /// </summary>
        private const string CacheFolderKey = "CardAssembliesCacheFolder";
        private const string DefaultCacheFolder = "Cards";

        // Отладочная ГРК.
        private const string CardTypeInDebugModeKey = "CardTypeInDebugMode";

        // Имя файла с описанием кэшированных сборок.
        private const string CardsDescriptionFile = "CardCacheContent.xml";

        // Элементы этого файла.
        private const string CacheElement = "CACHE";
        private const string CardElement = "CARD";

        /// <summary>
        /// Attributes of each CARD element, written by Save and read back by Initialize; name holds
        /// only the file name, resolved against the description file's folder.
        /// </summary>
        private const string EntityNameAttr = "entityName";
        private const string UseCaseAttr = "useCase";
        private const string NameAttr = "name";
        private const string VersionAttr = "version";

        // Нумерация типов объектов со 100 уже зафиксирована и используется во всёй системе
        private const int DefaultCardType = 100;

        /// <summary>
        /// List group passed to GetNamedList when GetObjectTypeID loads the OBJECTTYPES vocabulary.
        /// </summary>
        private const string VocabulariesLists = "VOCABULARIESLIST";
        private const string FlexibleCards = "FLEXIBLECARDS";

        // Элемент в словаре KOS
        private const string FlexibleCardEntity = "FLEXIBLECARD";
        private const string AllAttributesMode = "AllAttributes";
        private const string ListItemMode = "ListItem";
        private const string NoneMode = "None";

        /// <summary>
        /// Attribute names of the FLEXIBLECARD entity that GetCardDataFromServer filters on.
        /// </summary>
        private const string ObjTypeIDAttr = "ObjTypeID";
        private const string UseCaseAttrName = "UseCase";
        private const string ClientVersionAttr = "ClientVersion";

        private const string AssemblyDataSet = "AssemblyDataSet";
        private const string FlexibleCardsTable = "FlexibleCards";
        /// <summary>
        /// Columns requested from the server: Assembly carries the assembly bytes, Version its
        /// version as text.
        /// </summary>
        private const string AssemblyColumn = "Assembly";
        private const string VersionColumn = "Version";

        private const string AssemblyExtension = ".dll";
        #endregion

        #region Static Fields
        /// <summary>
        /// Singleton created on first access to Instance; the static methods reach the cache only
        /// through it.
        /// </summary>
        private static CardLoader instanceRef = null;
        /// <summary>
        /// Case-insensitive map of object type name to ID, filled once by GetObjectTypeID; it stays
        /// null while loading fails, so each call retries the load.
        /// </summary>
        private static Dictionary<string, long> _objectTypes = null;

        /// <summary>
        /// Cache folder path computed on the first GetCacheFolder call and reused afterwards.
        /// </summary>
        private static string _cachePath = null;
        #endregion

        #region Fields
        private IDataManager dataManagerRef = null;

        /// <summary>
        /// In-memory cache keyed by entity name and use case; Initialize fills it from the XML, and
        /// Save writes it back in full.
        /// </summary>
        private Dictionary<CardID, CardEntry> cards;
        #endregion

        #region Properties
        protected static CardLoader Instance
        {
            get
            {
                // The constructor reads the cache description, so the first access to Instance
                // also reads from disk.
                if (instanceRef == null)
                    instanceRef = new CardLoader();
                return instanceRef;
            }
        }

        protected IDataManager DataManager
        {
            get { return dataManagerRef; }
            set { dataManagerRef = value; }
        }

        /// <summary>
        /// Replaced on every CreateCard call together with DataManager; GetCardDataFromServer and
        /// GetCardTypeID read it, so neither may run before that assignment.
        /// </summary>
        protected IRepositoryManager RepositoryManager
        { get; private set; }

        #endregion

        #region Services
        /// <summary>
        /// How long an entry is trusted after its version matched the server, taken from the
        /// FlexibleCardRefreshTime setting, 30 seconds by default; a match at time T skips server
        /// checks until T plus 30 seconds.
        /// </summary>
        private readonly TimeSpan _serverCheckInterval = AppSettingsHelper.GetAppSettingsTimeSpan("FlexibleCardRefreshTime", TimeSpan.FromSeconds(30));
        #endregion

        #region Constructors
        protected CardLoader()
        {
            // The dictionary must exist before Initialize adds the cached entries to it.
            cards = new Dictionary<CardID, CardEntry>();

            Initialize();

            // Заставляем домен смотреть на каталог с ГРК.
            AppDomain.CurrentDomain.SetupInformation.ShadowCopyDirectories = GetCacheFolder();
            AppDomain.CurrentDomain.SetupInformation.ShadowCopyFiles = "true";
        }
        #endregion

        #region CreateCard()
        // Создание ГРК
        // Документ
        internal static IFlexibleCard CreateCard(IEntity entity, string useCase, IDataManager dataManager, IRepositoryManager repositoryManager,  DocumentMode documentMode)
        {
            log.DebugFormat("CreateCard. вход. entity=[{0}], use case=[{1}]",
                entity, useCase);          

            // Ошибка: не задан тип карточки.
            if (entity == null)
            {
                log.Warn("CreateCard, entity == null");
                return null;
            }
         
            // Stores the managers before anything else, since the server queries use the ones from
            // the latest call; this first access to Instance also builds the singleton.
            Instance.DataManager = dataManager;
            Instance.RepositoryManager = repositoryManager;
            

            // Режим отладки (гибкая карточка на диске).
            string entityName = CardTypeInDebugMode();
            // Debug mode applies only when the CardTypeInDebugMode setting equals the entity name;
            // if the debug card fails to load, the normal path below runs.
            if (entityName != null && entity.Name == entityName)
            {
                IFlexibleCard debugCard = LoadDebugCard();
                if (debugCard != null)
                {
                    log.Debug("CreateCard. Debug card returned");
                    return debugCard;
                }

                log.Warn("При загрузке гибкой карточки документа в отладочном режиме произошла ошибка.\nГибкая карточка будет открыта в обычном режиме.");
            }

            // Далее - в нормальном режиме.
            var cardID = new CardID(entity.Name, useCase);
            CardEntry cardEntry;
            // Three cases follow: with no entry the card is downloaded, an entry whose check time
            // is still in the future is used as is, and an expired one has its version compared
            // with the server.
            if (!Instance.cards.TryGetValue(cardID, out cardEntry))
            {
                // Карточка с заданными характеристиками не обнаружена в кэше.
                // Ищем ее на сервере и добавляем если она там есть и она нам подходит.

                log.Debug("CreateCard: карточки в кеше нет, запрашиваем с сервера");
                cardEntry = GetCardFromServer(cardID);
            }
            else if (cardEntry.ServerCheckTime > DateTime.UtcNow)
            {
                // Карточка с заданными характеристиками добавлена в кэш недавно и обращение к серверу
                // не требуется.
                log.Debug("CreateCard: используем карточку из кеша");
            }
            else
            {
                // Карточка с заданными характеристиками добавлена в кэш довольно давно, поэтому
                // хорошо бы проверить, валидная ли сборка. Сделать это напрямую не получится, т.к. Assembly не позволяет
                // выгрузить сборку из памяти, поэтому полагаемся на сравнение версий сборки в кэше и в базе
                // заказчика.
                log.Debug("CreateCard: сравниваем версию карточки с сервером");
                // A null version also comes from any failed query or an unreadable version value,
                // not only from a deleted card, and each of these drops the entry.
                Version serverVersion = GetCardVersionFromServer(cardID);
                // На сервере карточка не обнаружена потому что она была удалена (или изначально подключена как *.cs).
                if (serverVersion == null)
                {
                    // Removes the entry only from the dictionary; the XML description keeps it
                    // until the next Save rewrites the file.
                    Instance.cards.Remove(cardID);
                    return null;
                }

                // Версии совпали, пометка для того, чтобы пока воздерживаться от контактов с сервером.
                if (cardEntry.Version == serverVersion)
                {
                    log.DebugFormat("CreateCard. Versions are the same: entity=[{0}] server=[{1}], cached=[{2}]", entity, serverVersion, cardEntry.Version);
                    // Pushes the next server check forward by the refresh interval.
                    cardEntry.ServerCheckTime = DateTime.UtcNow + Instance._serverCheckInterval;
                }
                // Версии разные - загружаем карточку с сервера.
                else
                {
                    log.DebugFormat("CreateCard. Versions differ: entity=[{0}] server=[{1}], cached=[{2}]", entity, serverVersion, cardEntry.Version);
                    // If writing the new file fails, GetCardFromServer returns the existing
                    // dictionary entry, so the cached version is used.
                    cardEntry = GetCardFromServer(cardID);
                }
            }

            if (cardEntry == null)
                return null;
          
            var result = cardEntry.CreateCard(documentMode);
            // Set after creation so the card holds the mode even when it came from its
            // parameterless constructor.
            if (result != null)
                result.CurrentOperation = documentMode;
            return result;
        }
        #endregion

        #region GetCardVersionFromServer()
        private static Version GetCardVersionFromServer(CardID cardID)
        {
            GroupAttributes mode = GroupAttributes.Technical;
            // Requests only the Version column; GetVersion turns a missing or malformed value into
            // null.
            DataRow dr = GetCardDataFromServer(cardID, mode, new string[] { VersionColumn });
           
            if (dr == null) return null;
           
            return GetVersion(dr);
          
        }//GetCardVersionFromServer()

        #endregion

        #region GetCardFromServer()
        // Загрузка ГРК с сервера
            private static CardEntry GetCardFromServer(CardID cardID)
        {
            log.DebugFormat("GetCardFromServer: cardID {0}", cardID);           
            GroupAttributes mode = GroupAttributes.Technical;

            DataRow dr = null;
            // Requests both the assembly bytes and the version in one query.
            dr = GetCardDataFromServer(cardID, mode, new string[] { AssemblyColumn, VersionColumn });

            if (dr == null)
            {              
                return null;
            }

            byte[] assemblyData = (byte[])GetRowAttribute(dr, AssemblyColumn);           
            // Without a readable version nothing is written and null is returned, so the card is
            // neither cached nor created.
            Version version = GetVersion(dr);
            if (version == null)
            {                
                return null;
            }          

            // Имя, под которым файл будет сохранен в кэше.
            string cachedFileName = cardID.EntityName + cardID.UseCase + DateTime.UtcNow.Millisecond.ToString() + AssemblyExtension;             
            // The file name joins entity name, use case and the current millisecond (0 to 999),
            // e.g. Flex_105, Edit and 37 give Flex_105Edit37.dll; FileMode.Create below overwrites
            // a file that already has that name.
            string cachedFilePath = Path.Combine(GetCacheFolder(), cachedFileName);
            log.InfoFormat("GetCardFromServer: Сохранение карточки: {0}", cachedFilePath);                   

            FileStream cachedFile = null;
            bool isErrors = false;
            try
            {
                cachedFile = new FileStream(cachedFilePath, FileMode.Create, FileAccess.Write);
                cachedFile.Write(assemblyData, 0, assemblyData.Length);
            }
            catch (Exception ex)
            {
                log.Error("GetCardFromServer: не удалось сохранить сборку:", ex);
                isErrors = true;
            }
            finally
            {
                // Closes the stream whether or not the write succeeded, before the file is
                // recorded in the cache.
                if (cachedFile != null)
                    cachedFile.Close();
            }

            // On a write failure the previous entry for this ID is returned, or null if none was
            // cached.
            if (isErrors)
            {
                CardEntry result;
                Instance.cards.TryGetValue(cardID, out result);
                return result;
            }

            // A new entry starts with a check time in the past, so the next CreateCard for this ID
            // compares versions with the server again.
            var resultEntry = new CardEntry(cachedFilePath, version, cardID);

            // Replaces any older entry and rewrites the whole XML description, so a later process
            // finds the new file.
            Instance.cards[cardID] = resultEntry;
            Instance.Save();

            return resultEntry;
        }//GetCardFromServer
        #endregion

        #region CardTypeInDebugMode()
        // Тип документа, отображаемый в режиме отладки.
        public static string CardTypeInDebugMode()
        {
            string cardType;
            try
            {
                // AppSettings returns null for a missing key, which turns debug mode off.
                cardType = ConfigurationManager.AppSettings[CardTypeInDebugModeKey];
            }
            catch (ConfigurationErrorsException)
            {
                log.Debug("Не найден конфигурационный параметр CardDebuggingEnabledKey");
                return null;
            }

            return cardType;
        }//CardTypeInDebugMode()
        #endregion

        #region LoadDebugCard()
        // Режим отладки - гибкая карточка на диске. Подключаем их из файла
        // в каталоге, где размещен лоадер.
        private static IFlexibleCard LoadDebugCard()
        {
            log.Debug("LoadDebugCard. вход");
            // The debug assembly is expected under this fixed file name in the application's
            // startup folder.
            string cardPathName = Path.Combine(Application.StartupPath, "TalbeVia.TemplateCard.dll");
           
            log.DebugFormat("LoadDebugCard. try to load from [{0}]", cardPathName);
            if (!File.Exists(cardPathName))
            {
                log.Error("Не найдена сборка с отладочной ГРК: " + cardPathName);
                return null;
            }

            // Loads by path, unlike the cached cards, which CardEntry loads by assembly identity.
            var loadedAssembly = Assembly.LoadFrom(cardPathName);
            // The assembly must carry an EntityNameAttribute; the first one found is enough to
            // pass the check.
            var entityNameAttrs = loadedAssembly.GetCustomAttributes(typeof(EntityNameAttribute), true);

            EntityNameAttribute entityNameAttr = null;
            foreach (object o in entityNameAttrs)
            {
                entityNameAttr = o as EntityNameAttribute;
                if (entityNameAttr != null)
                    break;
            }

            if (entityNameAttr == null)
            {
                log.Error("Не обнаружен атрибут EntityNameAttribute у сборки: " + cardPathName);
                return null;
            }

            // В сборке может быть несколько реализаций, поэтому не используем Assembly.CreateInstance,
            // Идем по сборке и пытаемся найти ГРК с известными именами базовых классов.
            // Если найдем, выводим сообщение и выходим.
            string cardType = string.Empty;
            int i = 0;
            // Takes the first type whose direct base type name ends with FlexibleCardBase, as
            // CardEntry does.
            foreach (Type type in loadedAssembly.GetTypes())
            {
                if (type.BaseType != null && type.BaseType.FullName.EndsWith("FlexibleCardBase"))// Документарная ГРК
                {
                    if (string.Empty == cardType)
                        cardType = type.FullName;
                    ++i;
                    break;
                }
            }
            if (i > 1)
            {
                log.Error("Несколько отладочных гибких карточек в сборке: " + cardPathName);
                return null;
            }
            if (string.Empty == cardType)
            {
                log.Error("Отладочная гибкая карточка в сборке не найдена: " + cardPathName);
                return null;
            }

            IFlexibleCard debugCard = null;
            // Uses the parameterless constructor; this path returns to CreateCard before
            // CurrentOperation is set.
            debugCard = loadedAssembly.CreateInstance(cardType) as IFlexibleCard;
            return debugCard;
        }//LoadDebugCard()
        #endregion

        #region Initialize(), Save()
        protected void Initialize()
        {
            // Without a description file the cache simply starts empty.
            string path = GetDescrFilePath();

            // Нет описания кэша или ни одной карточки в кэше.
            if (path == string.Empty || !File.Exists(path))
                return;

            XmlReader r = null;
            try
            {
                // With DTD processing prohibited, the file is read only as plain elements and
                // attributes.
                r = new XmlTextReader(path) { DtdProcessing = DtdProcessing.Prohibit };
                r.MoveToNextElement();                      // <CACHE>

                while (r.MoveToNextElement())               // <CARD>...</CARD>
                {
                    string entityName = r.GetAttribute(EntityNameAttr);
                    string useCase = r.GetAttribute(UseCaseAttr);
                    string name = r.GetAttribute(NameAttr);
                    string versionNum = r.GetAttribute(VersionAttr);

                    // Only the stored file name is kept, so cached assemblies are looked up beside
                    // the description file.
                    string assemblyPath = Path.Combine(Path.GetDirectoryName(path), name);

                    // Сохраненная сборка отсутствут.
                    if (!File.Exists(assemblyPath))
                    {
                        // Entries whose file was removed are skipped and drop out of the XML at
                        // the next Save.
                        log.InfoFormat("Initialize. Запомненная сборка отсутсвует: [{0}]", assemblyPath);
                        continue;
                    }

                    Version version;
                    try
                    {
                        version = new Version(versionNum);
                    }
                    catch (Exception ex)
                    {
                        log.Warn("Initialize: versionNum: " + versionNum, ex);
                        continue;
                    }

                    CardID cID = new CardID(entityName, useCase);
                    CardEntry cardEntry = new CardEntry(assemblyPath, version, cID);
                    // A duplicate ID makes Add throw; the outer catch then stops reading and keeps
                    // the entries added so far.
                    cards.Add(cID, cardEntry);
                }
            }
            catch (Exception ex)
            {
                log.Warn("Initialize, ошибка при чтении кэша", ex);
            }
            finally
            {
                if (r != null)
                    r.Close();
            }
        }//Initialize()


        protected void Save()
        {
            string path = GetDescrFilePath();

            XmlTextWriter w = null;
            try
            {
                // Overwrites the description with one CARD element per dictionary entry; errors
                // are logged and not rethrown.
                w = new XmlTextWriter(path, Encoding.UTF8);
                w.Formatting = Formatting.Indented;

                w.WriteStartDocument();

                w.WriteStartElement(CacheElement);

                foreach (var kv in cards)
                {
                    CardID id = kv.Key;
                    CardEntry e = kv.Value;

                    string entityName = id.EntityName;
                    string useCase = id.UseCase;
                    // Stores only the file name, matching how Initialize rebuilds the path.
                    string name = Path.GetFileName(e.AssemblyPath);
                    string version = e.Version.ToString();

                    w.WriteStartElement(CardElement);

                    w.WriteAttributeString(EntityNameAttr, entityName);
                    w.WriteAttributeString(UseCaseAttr, useCase);
                    w.WriteAttributeString(NameAttr, name);
                    w.WriteAttributeString(VersionAttr, version);

                    w.WriteEndElement();
                }

                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();
            }
            catch (Exception ex)
            {
                log.Warn("Метод Save, не удалось сохранить кэш: " + ex.Message);
            }
            finally
            {
                if (w != null)
                    w.Close();
            }
        }//Save()
        #endregion

        #region GetCardDataFromServer()
        /// <summary>
        /// Queries the FLEXIBLECARD entity for the card matching the ID and the running client
        /// version and returns the first row. It returns null when the call fails, the table is
        /// missing or the table has no rows; members picks the columns loaded.
        /// </summary>
        private static DataRow GetCardDataFromServer(CardID cardID, GroupAttributes loadMode, params string[] members)
        {
            IEntity entity = Instance.RepositoryManager.GetEntity(FlexibleCardEntity);

            IAttribute objTypeIDAttr = entity.GetAttribute(ObjTypeIDAttr);
            IAttribute useCaseAttr = entity.GetAttribute(UseCaseAttrName);
            IAttribute isActiveAttr = entity.GetAttribute("IsActive");
            IAttribute clientVersionAttr = entity.GetAttribute(ClientVersionAttr);

            // The client version comes from the assembly containing CommonUtils and must equal the
            // card's ClientVersion exactly.
            var clientVersion = CommonUtils.GetAssemblyVersion(typeof(CommonUtils).Assembly);
            log.DebugFormat("GetCardFromServer. ClientVersion {0}", clientVersion);
            // The object type ID comes from GetCardTypeID, which may itself query the server; all
            // four conditions must hold.
            GroupConstraint constraints = new GroupConstraint(ConstraintGroups.And,
                AttributeConstraint.Equal(objTypeIDAttr, GetCardTypeID(cardID.EntityName)),
                AttributeConstraint.Equal(useCaseAttr, cardID.UseCase),
                //Выбираем только ГРК со статусом активный
                AttributeConstraint.Equal(isActiveAttr, "+"),
                // Получаем карточку, соответсвующую версии приложения-клиента
                AttributeConstraint.Equal(clientVersionAttr, clientVersion.ConvertToQueryFormat()));

            DataSet dsFlexCard;
            try
            {
                // Any exception from the call is caught and treated like an empty reply.
                dsFlexCard = Instance.DataManager.GetObjectsList(
                    entity.Name,
                    0, 
                    1, 
                    loadMode, 
                    members, 
                    constraints.ConstraintSave(), 
                    null);
            }
            catch(Exception e)
            {
                dsFlexCard = null;
            }

            if (dsFlexCard == null)
            {
                log.ErrorFormat("GetCardDataFromServer, data == null; cardID {0}, loadMode {1}", cardID, loadMode);
                return null;
            }

            // The result table is looked up by the entity's name.
            DataTable dtCards = dsFlexCard.Tables[entity.Name];
            if (dtCards == null)
            {
                log.ErrorFormat("GetCardDataFromServer, таблица {0} с данными сборки не найдена; cardID {1}", entity.Name, cardID);
                return null;
            }

            if (dtCards.Rows.Count == 0)
            {
                log.WarnFormat("GetCardDataFromServer, в таблице {0} нет данных (нет активной карточки?); cardID {1}", dtCards.TableName, cardID);
                return null;
            }

            // Only the first row is used if several match.
            return dtCards.Rows[0];
        }//GetCardDataFromServer
        #endregion

        #region GetRowAttribute()
        /// <summary>
        /// Returns null instead of throwing when the row's table lacks the column.
        /// </summary>
        private static Object GetRowAttribute(DataRow dr, string attributeName)
        {
            if (!dr.Table.Columns.Contains(attributeName))
            {
                log.Error("Метод GetRowAttribute, атрибут " + attributeName + " отсутствует");             
                return null;
            }
            return dr[attributeName];
        }//GetRowAttribute()
        #endregion

        #region Other Protected Methods
        // Получение версии. Если версия не определена, то возвращается значение null
        protected static Version GetVersion(DataRow dr)
        {
            Version version = null;
            if (dr == null)
            {
                log.Warn("Метод GetVersion, данные по версии отсутсвуют на сервере");
                return version;
            }

            Object verobj = GetRowAttribute(dr, VersionColumn);

            // Rejects DBNull and any non-string value, so the server must deliver the version as
            // text.
            if (verobj == null || (!(verobj is string)))
            {
                log.Warn("Метод GetVersion, не удалось прочитать номер версии");
                return version;
            }

            try
            {
                version = new Version(verobj.ToString());
            }
            catch
            {
                log.Error("Метод GetVersion, номер версии некорректен");
                return null;
            }

            return version;
        }//GetVersion

        #endregion

        #region GetCacheFolder()
        // Каталог для хранения кэшированных сборок.
        private static string GetCacheFolder()
        {
            string cacheFolder = _cachePath;
            if (cacheFolder != null)
                return cacheFolder;

            // Reads the subfolder name, defaulting to Cards, and places it under the local
            // settings root for the product name and application version.
            cacheFolder = AppSettingsHelper.GetAppSettingsString(CacheFolderKey, DefaultCacheFolder, true);
            cacheFolder = Path.Combine(AppSettingsHelper.GetLocalSettingsRootPath(
                CommonUtils.ProductName,
                CommonUtils.ApplicationVersion),
                cacheFolder);
            
            // Creates the folder so that downloads and the description file have a place to be
            // written.
            if (!Directory.Exists(cacheFolder))
                Directory.CreateDirectory(cacheFolder);

            _cachePath = cacheFolder;
            return cacheFolder;
        }//GetCacheFolder

        #region GetDescrFilePath()
        // Полный путь к файлу с описанием кэшированных сборок.
        private static string GetDescrFilePath()
        {
            string cacheFolder = GetCacheFolder();
            return Path.Combine(cacheFolder, CardsDescriptionFile);
        }//GetDescrFilePath()
        #endregion

        #region GetCardTypeID()
        private static long GetCardTypeID(string entityName)
        {
            // Resolution order: the entity name as an object type name, then a number after the
            // first underscore, then the entity's Type as an object type name, and finally 100.
            long typeId = GetObjectTypeID(entityName);
            if (typeId != -1)
                return typeId;

            //Формат имени гибкой карточки Flex_number
            //Если найден ObjTypeID в имени сущности, то он и возвращается
            int pos = entityName.IndexOf("_");
            long parsedTypeId;
            // For Flex_105 the text after the first underscore is 105 and is returned; Flex_ or
            // A_B_3 fail this test and fall through.
            if (pos >= 0 && entityName.Length > pos + 1 && long.TryParse(entityName.Substring(pos + 1), out parsedTypeId))
            {
                return parsedTypeId;
            }

            var entity = Instance.RepositoryManager.GetEntity(entityName);
            typeId = GetObjectTypeID(entity.Type);
            if (typeId != -1)
                return typeId;

            // Fallback object type used when no other rule yields an ID.
            return DefaultCardType;
        }//GetCardTypeId()
        #endregion

        #region GetObjectTypeID()
        private static long GetObjectTypeID(string objectTypeName)
        {
            // Loads the OBJECTTYPES vocabulary only while the map is empty; a failed load leaves
            // it null and returns -1.
            if (_objectTypes == null)
            {
                DataSet ds = null;
                // The callback only records the data set; an error is logged and leaves ds null.
                DataSetCallback callback = delegate (DataSet data, Exception error, ParseDataOptions options)
                {
                    if (error != null)
                    {
                        log.Error("GetObjectTypeID", error);
                        return;
                    }

                    ds = data;
                };

                Instance.DataManager.GetNamedList(
                    null, VocabulariesLists, "OBJECTTYPES",
                    -1, -1, GroupAttributes.Technical, null, null,
                    GetListOptions.None,
                    callback, true);

                // If the callback has not set ds by the time GetNamedList returns, this check
                // treats the load as failed.
                if (ds == null)
                {
                    log.Error("GetObjectTypeID: data == null, типы объектов не загружены с сервера");
                    return -1;
                }

                var dtObjectTypes = ds.Tables["OBJECTTYPES"];
                if (dtObjectTypes == null)
                {
                    log.Error("GetObjectTypeID: таблица с типами объектов не найдена.");
                    return -1;
                }
                _objectTypes = CreateTypesCache(dtObjectTypes);
            }

            long objectTypeId;
            // -1 signals an unknown name to GetCardTypeID, which then tries its next rule.
            if (!_objectTypes.TryGetValue(objectTypeName, out objectTypeId))
            {
                log.DebugFormat("GetObjectTypeID: в кеше не найден тип {0}", objectTypeName);
                return -1;
            }

         
            return objectTypeId;
        }//GetObjectTypeID
        #endregion

        // Кэширует пары имя-идентификатор для типов объектов
        #region CreateTypesCache()
        private static Dictionary<string, long> CreateTypesCache(DataTable dtObjectTypes)
        {
            // Keys ignore case, so names differing only in case count as duplicates, and the first
            // row's ID is kept.
            Dictionary<string, long> objectTypes = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in dtObjectTypes.Rows)
            {
                long id = DataSetTools.AsLong(row, "ID");
                string name = DataSetTools.AsString(row, "Name");
                if (objectTypes.ContainsKey(name))
                {
                    log.WarnFormat("CreateTypesCache: тип-дубликат {0}", name);
                    continue;
                }

                objectTypes.Add(name, id);
            }

            return objectTypes;
        }
        #endregion
        #endregion
    }//CardLoader
}//TalbeVia.FlexibleCard.Loader
