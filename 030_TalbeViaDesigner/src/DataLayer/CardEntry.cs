/*
 * Holds the description of one configurable card (ID, object type, display label, XML and assembly
 * payloads, versions, active flag and view type) and resolves its object type from a repository
 * entity name. Setting EntityName is the main path: it asks the current repository of
 * ObjectManager.Instance for the entity, gets the card type id from CardLoader and fills
 * ObjectTypeID and, when empty, DisplayLabel. An ObjectTypeID already set by the constructor or
 * SetObjectTypeID is kept, so the lookup only runs while the id is still -1. ViewType can be
 * assigned only once, and the string constants give the attribute names used when a card is
 * written as XML.
 */
using System;
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using System.Windows.Forms; // Application
using System.ComponentModel;
using TalbeVia.Common.Interfaces.CommonTypes;

namespace TalbeVia.Designer.DataLayer
{
    public class CardEntry
    {
        /// <summary>
        /// Fixes the object type up front, so a later EntityName assignment keeps this id and skips
        /// the repository lookup.
        /// </summary>
        public CardEntry(int ObjectTypeId)
        {
            ObjectTypeID = ObjectTypeId;
        }

        /// <summary>
        /// пустой конструктор, для того чтобы программа могла решить, какая карта ей нужна
        /// </summary>
        public CardEntry()
        {
        }

        #region PublicATTs
        public Guid ID = GuidHelper.GetGuid(-1);
        /// <summary>
        /// -1 means the type is not yet known; GetObjectTypeID treats any other value as final.
        /// </summary>
        public int ObjectTypeID = -1;
        public string DisplayLabel = string.Empty;
        public byte[] XmlCode = new byte[0];
        public byte[] AssemblyCode = new byte[0];
        public Version AssemblyVersion = new Version("0.0.0.0");
        public string AssemblyVersionTemplate
        {
            get
            {
                if (string.IsNullOrEmpty(Application.ProductVersion))
                {
                    return "1.0.*";
                }
                else
                {
                    Version appVersion = new Version(Application.ProductVersion);

                    string minor = appVersion.Minor.ToString();
                    string major = appVersion.Major.ToString();

                    return major + "." + minor + ".*";
                }
            }
            set {}
        }
        /// <summary>
        /// Версия клиента в которой создана эта карта
        /// </summary>
        public Version ClientVersion = new Version("0.0.0.0");

        private string entityName = string.Empty;
        /// <summary>
        /// Имя сущности(типа документа) к которой относится данная объектная карточка
        /// </summary>
        public string EntityName
        {
            get
            {
                return entityName;
            }
            // The id is resolved before the name is stored, so if the lookup throws, entityName
            // keeps its old value.
            set
            {
                ObjectTypeID = GetObjectTypeID(value);
                entityName = value;
            }
        }
        public bool IsActive = false;

        private TypeOfView _viewType = TypeOfView.Undefined;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Write-once: only the first assignment of a value other than Undefined takes effect,
        /// later assignments are ignored. Assigning Undefined leaves the property open to a later
        /// value.
        /// </summary>
        public TypeOfView ViewType
        {
            get
            {
                return _viewType;
            }
            set 
            {
                if (_viewType == TypeOfView.Undefined)
                {
                    _viewType = value;
                }
            }
        }

        public string ViewTypeString
        {
            get
            {
                return ViewTypeToString(_viewType);
            }
        }

        #endregion PublicATTs

        #region PublicMETs
        #region PublicStatMETs
        /// <summary>
        /// Returns the repository entity with this name, or null when the current repository has
        /// none.
        /// </summary>
        public static IEntity CheckEntityName(string entityName)
        {
            IEntity entity =
                ObjectManager.Instance.RepositoryManager.CurrentRepository.GetEntity(entityName);

            if (entity == null)
            {
                return null;
            }

            return entity;
        }
        #endregion PublicStatMETs
        #endregion PublicMETs
        #region XML-attributes Names
        public const string IDColumnName = "ID";
        public const string ObjTypeAttrName = "ObjTypeID";
        public const string UseCaseAttrName = "UseCase";
        public const string IsActiveAttrName = "IsActive";
        /// <summary>
        /// IsActive is written to the IsActive attribute as "+" for true and "-" for false.
        /// </summary>
        public const string ActiveAttrValue = "+";
        public const string NotActiveAttrValue = "-";
        public const string DisplayLabelAttrName = "DisplayLabel";
        public const string XmlCodeAttrName = "Code";
        public const string AssemblyVersionAttrName = "Version";
        public const string AssemblyCodeAttrName = "Assembly";
        public const string AssemblyClientVersionAttrName = "ClientVersion";
        #endregion XML-attributes Names

        /// <summary>
        /// Предназначен для использования при релоаде
        /// </summary>
        /// <param name="objectTypeId"></param>
        public void SetObjectTypeID(int objectTypeId)
        {
            ObjectTypeID = objectTypeId;
        }

        #region Privates
        /// <summary>
        /// Throws ApplicationException when the entity is unknown. If CardLoader fails, the error
        /// is logged and rethrown.
        /// </summary>
        private int GetObjectTypeID(string nameOfEntity)
        {
            // An id set earlier wins, so the entity name is not checked against the repository in
            // that case.
            if (ObjectTypeID != -1)
            {
                return ObjectTypeID;
            }

            // An unknown name throws instead of returning -1, so EntityName never ends up with an
            // unresolved id from a failed lookup.
            IEntity entity = CheckEntityName(nameOfEntity);
            if (entity == null)
                throw new ApplicationException("Не удалось найти тип документа '" + nameOfEntity + "'");
            int id = 0;
            try
            {
                // Any loader failure is logged here and rethrown unchanged, leaving the caller to
                // handle it.
                id = CardLoader.GetCardTypeID(entity.Name, entity.Type);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка пр получении id сущности", ex);
                throw;
            }

            if (ObjectTypeID != -1 && ObjectTypeID != id)
            {
                throw new ApplicationException(
                    "Имя репозиторной сущности и тип объекта должны быть согласованы!" + Environment.NewLine +
                    "Имя репозиторной сущности: '" + nameOfEntity + "'" + Environment.NewLine +
                    "Тип объекта: '" + ObjectTypeID + "'");
            }

            // Only a blank label is replaced, so a label set before EntityName survives; the
            // default embeds the resolved id.
            if (DisplayLabel == string.Empty)
                DisplayLabel =
                    "Гибкая карточка для типа документа " + id.ToString();
            return id;
        }
        #endregion Privates

        /// <summary>
        /// Превратить в строку описание типа окна просмотра объекта
        /// </summary>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public static string ViewTypeToString(TypeOfView viewType)
        {
            // Undefined, ListItem and any other value fall to the default text meaning "not
            // defined".
            switch (viewType)
            {
                case TypeOfView.ReadWrite:
                    return "Окно просмотра и редактирования";
                case TypeOfView.ReadOnly:
                    return "Окно предварительного просмотра";
                case TypeOfView.Web:
                    return "Web-интерфейс";
                default:
                    return "Не определен";
            }
        }

        /// <summary>
        /// Типы окон просмотра, для которых могут быть созданы гибкие карточки.
        /// </summary>
        public enum TypeOfView
        {
            Undefined,
            /// <summary>
            /// Окно Документа (Universal view)
            /// </summary>
            ReadWrite,
            /// <summary>
            /// Окно предварительного просмотра
            /// </summary>
            ReadOnly,
            Web,
            /// <summary>
            /// Чтение карточек для списка (без содержимого карточек)
            /// </summary>
            ListItem,
        }
    }
}
