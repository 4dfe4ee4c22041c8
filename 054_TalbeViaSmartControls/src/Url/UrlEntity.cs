/*
 * Wraps a business object so that a link can be built for it, and turns a link back into a wrapped
 * object. The static TryGet overloads run as a chain: a URL string is split by a parser into an
 * alias and an id. The alias is mapped to an object type, and the id is resolved to a business
 * object. The object is then offered to each concrete entity type in a fixed order. On the
 * instance side, CanGetUrl decides whether a link may exist, and TryGetUrl and GetUrl build it
 * from the alias and the UID. The clipboard text wraps that URL. Derived types can override the
 * alias, name, id, description and clipboard part.
 */
using System;
using System.Reflection;
using System.Data;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.SmartControls.Url.Entities;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Base;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.SmartControls.Url
{
    public class UrlEntity : IUrlEntity
    {
        #region Constructors

        /// <summary>
        /// The stored object is the single source for the ID, UID and object type that the members
        /// below read.
        /// </summary>
        protected UrlEntity(IBusinessObject businessObject)
        {
            _businessObject = businessObject;
        }
        #endregion
        #region Public members
        /// <summary>
        /// Static so that any IUrlEntity can be checked. A link is refused for an id of zero or
        /// below, or for an object in the WaitingRemove state. The entity's business object is
        /// dereferenced without a null check, so it must be present.
        /// </summary>
        public static bool CanGetUrl(IUrlEntity urlEntity)
        {
            if (urlEntity.GetId() <= 0)
            {
                return false;
            }
            
            var businessObject = urlEntity.GetBusinessObject();
            if (businessObject.State == ObjectState.WaitingRemove)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Matching ignores case. NOTIFICATION, INSTRUCTION and REPORT all map to INSTRUCTION, and
        /// the other known aliases map to their uppercase form. Anything unknown, including null,
        /// comes back unchanged: "task" gives "TASK", and "foo" gives "foo".
        /// </summary>
        public static string GetBusinessObjectTypeByAlias(string alias)
        {
            var comparer = StringComparer.OrdinalIgnoreCase;

            if (comparer.Compare("DOCUMENT", alias) == 0)
            {
                return "DOCUMENT";
            }

            if (comparer.Compare("DOCUMENTFILE", alias) == 0)
            {
                return "DOCUMENTFILE";
            }

            if (comparer.Compare("NOTIFICATION", alias) == 0)
            {
                return "INSTRUCTION";
            }

            if (comparer.Compare("INSTRUCTION", alias) == 0)
            {
                return "INSTRUCTION";
            }

            if (comparer.Compare("REPORT", alias) == 0)
            {
                return "INSTRUCTION";
            }

            if (comparer.Compare("TASK", alias) == 0)
            {
                return "TASK";
            }

            if (comparer.Compare("USER", alias) == 0)
            {
                return "USER";
            }

            if (comparer.Compare("CITIZEN", alias) == 0)
            {
                return "CITIZEN";
            }

            if (comparer.Compare("ORGANIZATION", alias) == 0)
            {
                return "ORGANIZATION";
            }

            return alias;
        }

        /// <summary>
        /// The first factory that accepts the object wins, so the order of these checks decides
        /// which entity type is returned when more than one would accept it. A null object returns
        /// false.
        /// </summary>
        public static bool TryGet(IBusinessObject businessObject, out UrlEntity urlEntity)
        {
            urlEntity = null;

            if (businessObject == null)
            {
                return false;
            }

            if (DocumentUrlEntity.TryCreate(businessObject, out DocumentUrlEntity documentUrlEntity))
            {
                urlEntity = documentUrlEntity;
                return true;
            }

            if (DocumentFileUrlEntity.TryCreate(businessObject, out DocumentFileUrlEntity documentFileUrlEntity))
            {
                urlEntity = documentFileUrlEntity;
                return true;
            }

            if (NotificationUrlEntity.TryCreate(businessObject, out NotificationUrlEntity notificationUrlEntity))
            {
                urlEntity = notificationUrlEntity;
                return true;
            }

            if (InstructionUrlEntity.TryCreate(businessObject, out InstructionUrlEntity instructionUrlEntity))
            {
                urlEntity = instructionUrlEntity;
                return true;
            }

            if (ReportUrlEntity.TryCreate(businessObject, out ReportUrlEntity reportUrlEntity))
            {
                urlEntity = reportUrlEntity;
                return true;
            }

            if (TaskUrlEntity.TryCreate(businessObject, out TaskUrlEntity taskUrlEntity))
            {
                urlEntity = taskUrlEntity;
                return true;
            }

            if (UserUrlEntity.TryCreate(businessObject, out UserUrlEntity userUrlEntity))
            {
                urlEntity = userUrlEntity;
                return true;
            }

            if (CitizenUrlEntity.TryCreate(businessObject, out CitizenUrlEntity citizenUrlEntity))
            {
                urlEntity = citizenUrlEntity;
                return true;
            }

            if (OrganizationUrlEntity.TryCreate(businessObject, out OrganizationUrlEntity organizationUrlEntity))
            {
                urlEntity = organizationUrlEntity;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The id is read first as a long, and then as a Guid that GuidHelper can convert to a
        /// long. A Guid that cannot be converted is looked up by its UID attribute instead. For
        /// example, "42" loads object 42. Text that is neither a number nor a Guid leaves the Guid
        /// empty and returns false.
        /// </summary>
        public static bool TryGet(string alias, string id, IObjectManager objectManager, out UrlEntity urlEntity)
        {
            urlEntity = null;
            
            string objectType = GetBusinessObjectTypeByAlias(alias);
            long businessObjectId;
            Guid businessObjectUid;
            IBusinessObject businessObject = null;
            if (Int64.TryParse(id, out businessObjectId) ||
                Guid.TryParse(id, out businessObjectUid) && GuidHelper.TryGuidToLong(businessObjectUid, out businessObjectId))
            {
                // The object manager has to implement IBusinessObjectFactory, or this cast throws.
                businessObject = ((IBusinessObjectFactory)objectManager).GetBusinessObject((CompoundKey)businessObjectId, objectType);
            }
            else if (businessObjectUid != Guid.Empty)
            {
                // Queries the data source for objects of this type whose UID equals the parsed
                // Guid. Only the first row of the first table is used.
                DataSet ds = SessionContext.CurrentContext.DataSource.GetObjectsList(objectType, -1, 1,
                    GroupAttributes.NativeAttributes, null, ConstraintSaver.ConstraintSave(AttributeConstraint.Equal("UID", businessObjectUid)),null);
                if (ds != null)
                {
                    // Disposes the DataSet once the row has been handed to the factory. If no row
                    // is found, businessObject stays null and the final TryGet returns false.
                    using (ds)
                    {
                        if (ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
                        {
                            businessObject = ((IBusinessObjectFactory)objectManager).GetBusinessObject(ds.Tables[0].Rows[0], objectType);
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            return TryGet(businessObject, out urlEntity);
        }

        /// <summary>
        /// If the parser rejects the URL, urlEntity is set to null and the method returns false.
        /// </summary>
        private static bool TryGet(string url, IUrlParser urlParser, IObjectManager objectManager, out UrlEntity urlEntity)
        {
            if (urlParser.TryParse(url, out string alias, out string id))
            {
                return TryGet(alias, id, objectManager, out urlEntity);
            }

            urlEntity = null;
            return false;
        }

        /// <summary>
        /// Uses a fresh UrlParser for each call and the shared ObjectManager.Instance.
        /// </summary>
        public static bool TryGet(string url, out UrlEntity urlEntity)
        {
            return TryGet(url, GetDefaultUrlParser(), GetDefaultObjectManager(), out urlEntity);
        }
        #endregion
        #region IUrlEntity Members

        /// <summary>
        /// The base class never denies access, and derived types may override this.
        /// </summary>
        public virtual bool AccessIsDenied()
        {
            return false;
        }

        public virtual string GetAlias()
        {
            return _businessObject.ObjectType;
        }

        public IBusinessObject GetBusinessObject()
        {
            return _businessObject;
        }

        public bool CanGetUrl()
        {
            return CanGetUrl(this);
        }

        /// <summary>
        /// GetUrl is evaluated before the description is checked, so this throws
        /// OperationDeniedException whenever CanGetUrl is false. When the part is empty or
        /// whitespace, the shorter message without a target is used. The URL follows a blank line
        /// in both forms.
        /// </summary>
        public string GetClipboardMessage()
        {
            string description = GetClipboardMessagePart();
            string url = GetUrl();
            if (string.IsNullOrWhiteSpace(description))
            {
                return string.Format("Ссылка скопирована в буфер обмена.{0}{0}{1}",
                    Environment.NewLine, url);
            }
            return string.Format("Ссылка на {2} скопирована в буфер обмена.{0}{0}{1}",
                Environment.NewLine, url, description);
        }

        /// <summary>
        /// For example, a name of "TASK" and an id of 15 give "TASK[15]".
        /// </summary>
        public virtual string GetDescription()
        {
            return string.Format("{0}[{1}]", GetName(), GetId());
        }

        public virtual long GetId()
        {
            return _businessObject.Attributes.GetLong("ID");
        }

        public virtual string GetName()
        {
            return _businessObject.ObjectType;
        }

        /// <summary>
        /// When the link is refused, the OperationDeniedException is given the class logger along
        /// with the object's name and id.
        /// </summary>
        public string GetUrl(IUrlParser urlParser)
        {
            string url;

            if (!TryGetUrl(urlParser, out url))
            {
                throw new OperationDeniedException(__log,
                    "Формирование ссылки для бизнес-объекта [{0}] с идентификатором [{1}] запрещено.",
                    GetName(), GetId());
            }

            return url;
        }

        public string GetUrl()
        {
            return GetUrl(GetDefaultUrlParser());
        }

        /// <summary>
        /// The URL carries the alias and the UID, not the numeric ID. Resolving it back therefore
        /// goes through the Guid branch of TryGet.
        /// </summary>
        public bool TryGetUrl(IUrlParser urlParser, out string url)
        {
            if (CanGetUrl())
            {
                string alias = GetAlias();
                Guid id = GetUID();
                url = urlParser.CreateUrl(alias, id);
                return true;
            }

            url = null;
            return false;
        }

        public bool TryGetUrl(out string url)
        {
            return TryGetUrl(GetDefaultUrlParser(), out url);
        }
        #endregion

        #region Protected members
        /// <summary>
        /// Returning empty here selects the generic clipboard message.
        /// </summary>
        protected virtual string GetClipboardMessagePart()
        {
            return string.Empty;
        }
        #endregion

        #region Private members
        private static IObjectManager GetDefaultObjectManager()
        {
            return ObjectManager.Instance;
        }

        private static IUrlParser GetDefaultUrlParser()
        {
            return new UrlParser();
        }

        
        private Guid GetUID()
        {
            return _businessObject.Attributes.GetGuid("UID");
        }
        #endregion

        /// <summary>
        /// Does nothing for a null object or one in the WaitingAddOrCopy state. Otherwise it asks
        /// the object to load the given attribute group.
        /// </summary>
        protected static void EnsureModeSafe(IBusinessObject businessObject, GroupAttributes mode)
        {
            if (businessObject != null && businessObject.State != ObjectState.WaitingAddOrCopy)
            {
                businessObject.EnsureMode(mode);
            }
        }
        
        #region Members
        /// <summary>
        /// Shared by all instances and passed to OperationDeniedException when a link is refused.
        /// </summary>
        private static readonly ILog __log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IBusinessObject _businessObject;
        #endregion
    }
}
