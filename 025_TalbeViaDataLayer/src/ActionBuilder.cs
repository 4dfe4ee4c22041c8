using System;
using System.Linq;
using System.Reflection;
using System.Xml;

using log4net;

using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;

namespace TalbeVia.DataLayer
{
    /// <summary>
    /// Класс инкапсулирует создание и редактирование действия
    /// </summary>
    public sealed class ActionBuilder : IActionBuilder
    {
        /// <summary>
        /// Действие
        /// </summary>
        private XmlElement actionElem;

        /// <summary>
        /// Конструктор объекта действия
        /// </summary>
        private ObjectBuilder objectBuilder;

        /// <summary>
        /// Объект инкапсулирует создание и изменение действия - возвращает название действия
        /// </summary>
        public string Action
        {
            get
            {
                log.Debug("Свойство Action, get");
                return actionElem.Name;
            }
        }

        /// <summary>
        /// Возвращает имя набора данных
        /// </summary>
        public string DataSetName
        {
            get
            {
                log.Debug("Свойство DataSetName, get");
                // Read this only after the attribute exists; the indexer returns null for a
                // missing attribute, so the getter throws NullReferenceException.
                return actionElem.Attributes["outputDataName"].Value;
            }
            set
            {
                log.Debug("Свойство DataSetName, set");
                // Наличие атрибута outputDataName
                if (!actionElem.HasAttribute("outputDataName"))
                {
                    // The attribute is created by the action's own document, because a node from
                    // another document cannot be appended.
                    XmlAttribute att = actionElem.OwnerDocument.CreateAttribute("outputDataName");
                    actionElem.Attributes.Append(att);
                }
                actionElem.Attributes["outputDataName"].Value = value;
            }
        }

        /// <summary>
        /// ID возвращаемого объекта
        /// </summary>
        public Guid ObjectID
        {
            get
            {
                log.Debug("Свойство ObjectID, get");
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Возвращает объект
        /// </summary>
        public IObjectBuilder ObjectNode
        {
            get
            {
                log.Debug("Свойство ObjectNode, get");
                // Null when the action was wrapped from a server response.
                return objectBuilder;
            }
        }

        /// <summary>
        /// Тип объекта
        /// </summary>
        public string ObjectType
        {
            get
            {
                log.Debug("Свойство  ObjectType, get");
                // The objectType attribute must already be on the element, or this throws
                // NullReferenceException.
                return actionElem.Attributes["objectType"].Value;
            }
        }

        /// <summary>
        /// Xml-элемент, связанный с действием
        /// </summary>
        protected XmlElement ActionElement
        {
            get
            {
                log.Debug("Свойство ActionElement, get");
                return actionElem;
            }
        }

        /// <summary>
        /// Идентификатор операции
        /// </summary>
        public Guid OperationID
        {
            set
            {
                // Свойства OperationID, Notes и EDS относятся только к действию SIGN
                if (actionElem.Name != "SIGN")
                {
                    // Only an element named exactly "SIGN" passes; the name comparison is
                    // case-sensitive.
                    throw new InvalidDataException("Данный параметр допустим только для действия подписания!", log);
                }

                XmlUtils.AddAttribute(
                    actionElem.OwnerDocument,
                    actionElem,
                    "operationID",
                    value.ToString(),
                    log
                    );
            }
        }

        /// <summary>
        /// Электронная подпись
        /// </summary>
        public string EDS
        {
            set
            {
                if (actionElem.Name != "SIGN")
                {
                    throw new InvalidDataException("Данный параметр допустим только для действия подписания!", log);
                }

                XmlUtils.AddAttribute(
                    actionElem.OwnerDocument,
                    actionElem,
                    "operationESign",
                    value,
                    log
                    );
            }
        }

        /// <summary>
        /// Notes - замечания
        /// </summary>
        public string Notes
        {
            set
            {
                if (actionElem.Name != "SIGN")
                {
                    throw new InvalidDataException("Данный параметр допустим только для действия подписания!", log);
                }

                XmlUtils.AddAttribute(
                    actionElem.OwnerDocument,
                    actionElem,
                    "operationNotes",
                    value,
                    log
                    );
            }
        }

        /// <summary>
        /// Добавляет информацию о ранее подписанном объекте
        /// </summary>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="signature">Подпись объекта</param>
        public void AddObjectSignature(Guid objectID, byte[] signature)
        {
            if (actionElem.Name != "SIGN")
            {
                throw new InvalidDataException("Данный параметр допустим только для действия подписания!", log);
            }

            // Each call appends a new OBJECTESIGN child, so signing the same object twice gives
            // two entries.
            XmlNode eSignNode = XmlUtils.AddChild(actionElem.OwnerDocument, actionElem, "OBJECTESIGN", log);
            XmlUtils.AddAttribute(actionElem.OwnerDocument, eSignNode, "objectID", objectID.ToString(), log);
            // A null signature makes Convert.ToBase64String throw ArgumentNullException; an empty
            // array gives an empty attribute value.
            XmlUtils.AddAttribute(actionElem.OwnerDocument, eSignNode, "objectESign", Convert.ToBase64String(signature), log);
        }

        /// <summary>
        /// Конструктор - создает действие
        /// </summary>
        /// <param name="manager">Для создания конструктора объектов</param>
        /// <param name="requestBuilder">Для регистрации конструктора объектов</param>
        /// <param name="actionNode">Действие</param>
        /// <param name="objectName">Имя объекта</param>
         internal ActionBuilder(IRepositoryManager manager,
                                RequestBuilder requestBuilder,
                                XmlElement actionNode,
                                string objectName)
        {
            log.Debug("Конструктор");

            // Основной объект
            XmlElement objectNode = actionNode.OwnerDocument.CreateElement(objectName);
            // The object element is the action's child in the same document, and it is in the tree
            // before ObjectBuilder receives it.
            actionNode.AppendChild(objectNode);

            // Создать объект
            actionElem = actionNode;
            // The object's element name comes from objectName; CreateElement above throws
            // XmlException if it is not a valid XML name.
            objectBuilder = new ObjectBuilder(manager, requestBuilder, objectNode);
            // The request builder keeps this object builder, so the object takes part in the
            // request with the other objects.
            requestBuilder.AddObjectBuilder(objectBuilder);
        }

        /// <summary>
        /// Конструктор используемый для вернувшегося с сервера действия
        /// В этом случае конструктор объекта не создается
        /// </summary>
        /// <param name="actionNode">XmlElement для которого создается конструктор</param>
        internal ActionBuilder(XmlElement actionNode)
        {
            log.Debug("Конструктор");

            // This form leaves objectBuilder null, so ObjectNode returns null for actions that
            // came back from the server.
            actionElem = actionNode;
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
