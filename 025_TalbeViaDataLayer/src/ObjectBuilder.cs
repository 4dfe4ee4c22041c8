/*
 * Builds an XML request tree with one builder per object element, where the entity description
 * decides which references and children may be nested. Attribute values are written through the
 * indexer, and stream values are handed to the shared RequestBuilder, which returns the name
 * stored in the attribute. CreateReference, CreateChild and CreateNext append new elements and
 * return new builders over them, and the inner-object paths also register the new builder with the
 * RequestBuilder. A constraint assigned to a builder is written only when FlushConstraints runs.
 * Every builder created from another passes on the same RequestBuilder, so they share its
 * processed-object set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;

namespace TalbeVia.DataLayer;

/// <summary>
/// Построитель объектов
/// </summary>
public class ObjectBuilder : IObjectBuilder
{
    #region Индексатор

    /// <summary>
    /// Задает значение атрибута
    /// </summary>
    /// <param name="attributeName"></param>
    /// <returns></returns>
    public object? this[string attributeName]
    {
        // Write-only indexer: each assignment sets or overwrites one XML attribute on the object
        // element.
        set
        {
            _log.Debug("Свойство this[string], set");
            switch (value)
            {
                case StreamSource source:
                {
                    // A stream is not inlined: the RequestBuilder attaches it and the attribute
                    // receives the returned file name.
                    string fileName = _rbuilder.AttachStream(source);
                    _objectElem.SetAttribute(attributeName, fileName);
                    return;
                }
                default:
                {
                    // A null value still produces the attribute, with an empty string as its
                    // value, rather than removing it.
                    var attrData = string.Empty;
                    switch (value)
                    {
                        case null:
                            break;
                        case DateTime dateTime:
                            // Dates go through CommonUtils.DateToString instead of ToString, so
                            // their text does not follow the current culture's default format.
                            attrData = CommonUtils.DateToString(dateTime);
                            break;
                        default:
                            attrData = value.ToString();
                            break;
                    }
                    _objectElem.SetAttribute(attributeName, attrData);
                    return;
                }
            }
        }
    }
    #endregion

    #region Методы IObjectBuilder

    /// <summary>
    /// Создаёт и возвращает следующий внутренний объект с тем же типом, что и текущий
    /// </summary>
    /// <returns>Построитель внутреннего объекта для следующей ссылки данного объекта</returns>
    public IObjectBuilder CreateNext()
    {
        _log.Debug($"Метод {nameof(CreateNext)}, вход");
        IObjectBuilder result;
        // _child is set only for builders made by CreateChild(IChild). For those, the next object
        // is an element named after the child's entity, nested inside this element and registered
        // with the RequestBuilder.
        if (_child != null)
        {
            result = CreateInner(ObjectElement.OwnerDocument, _child.Entity, ObjectElement);
        }
        else
        {
            // Otherwise a sibling element with the same local name and entity is appended to the
            // parent. This requires ObjectElement to have a parent, and this builder is not
            // registered with the RequestBuilder.
            XmlDocument doc = ObjectElement.OwnerDocument;
            XmlElement xmlNode = doc.CreateElement(ObjectElement.LocalName);
            ObjectElement.ParentNode.AppendChild(xmlNode);
            result = new ObjectBuilder(RBuilder, xmlNode, Entity);
        }
        _log.Debug($"Метод {nameof(CreateNext)}, выход");
        return result;
    }

    /// <summary>
    /// Добавляет ссылку на внутренний объект у обрабатываемого
    /// </summary>
    /// <param name="relationName"></param>
    /// <returns>Построитель во внутренний объект</returns>
    public IObjectBuilder CreateReference(string relationName)
    {
        _log.Debug($"Метод {nameof(CreateReference)}, вход");
        // The relation must be a reference of this entity, otherwise a general Exception is
        // thrown. The new element is named after the relation, not the referenced entity, and its
        // builder is not registered with the RequestBuilder.
        IReferenceAttribute? reference = Entity.GetReference(relationName);
        if (reference == null)
        {
            _log.Debug($"Метод {nameof(CreateReference)}, ссылка {relationName} не существует");
            throw new Exception($"Ссылка {relationName} не существует");
        }
        IEntity childEntity = reference.Entity;
        XmlDocument doc = ObjectElement.OwnerDocument;
        XmlElement xmlNode = doc.CreateElement(relationName);
        ObjectElement.AppendChild(xmlNode);
        _log.Debug($"Метод {nameof(CreateReference)}, выход");
        return new ObjectBuilder(RBuilder, xmlNode, childEntity);
    }

    /// <summary>
    /// Создаёт и возвращает построитель для объекта, соответствующего ссылке
    /// </summary>
    /// <param name="childName">Наименование ссылки, по которой будет создаваться объект</param>
    /// <returns>Построитель объекта для указанной ссылки</returns>
    public IObjectBuilder CreateChild(string childName)
    {
        _log.Debug($"Метод {nameof(CreateChild)}, вход");
        IChild? child = Entity.GetChild(childName);
        if (child == null)
        {
            _log.Debug($"Метод {nameof(CreateChild)}, потомка {childName} не существует");
            throw new Exception($"Потомка {childName} не существует");
        }
        // Lookup by name takes the inner path, producing two levels. Example: for child "Items"
        // whose entity is "Item", the result is <Items><Item/></Items> under this element, and the
        // returned builder is for the registered Item element.
        return CreateChild(child, true);
    }

    /// <summary>
    /// Создаёт и возвращает построитель для объекта, соответствующего ссылке
    /// </summary>
    /// <param name="child"></param>
    /// <returns>Построитель объекта для указанной ссылки</returns>
    public IObjectBuilder CreateChild(IChild? child)
    {
        _log.Debug($"Метод {nameof(CreateChild)}, вход");
        if (child == null)
        {
            _log.Debug($"Метод {nameof(CreateChild)}, передан пустой параметр child");
            throw new ArgumentNullException("В метод передан null в параметре child.");
        }
        // This overload returns a builder over the child-name element itself, with no entity. Its
        // CreateNext later adds the inner entity elements one at a time.
        return CreateChild(child, false);
    }

    /// <summary>
    /// Устанавливает и возвращает ограничение на данный объект
    /// </summary>
    public TalbeVia.Repository.IConstraint Constraint
    {
        // Only stored here; null means no constraint, and nothing reaches the XML until
        // FlushConstraints.
        get => _constraint;
        set => _constraint = value;
    }
    #endregion

    #region Свойства IObjectBuilder

    /// <summary>
    /// Возвращает значение атрибута loadMode
    /// </summary>
    public string LoadMode
    {
        get
        {
            _log.Debug($"Свойство {nameof(LoadMode)}, get");
            // Reading requires the attribute to exist, because only the setter creates it;
            // otherwise the indexer yields null and dereferencing it throws.
            return ObjectElement.Attributes["loadMode"].Value;
        }
        set
        {
            _log.Debug($"Свойство {nameof(LoadMode)}, set");
            if (!_objectElem.HasAttribute("loadMode"))
            {
                XmlAttribute attr = _objectElem.OwnerDocument.CreateAttribute("loadMode");
                _objectElem.Attributes.Append(attr);
            }
            ObjectElement.Attributes["loadMode"].Value = value;
        }
    }

    /// <summary>
    /// Тип объекта
    /// </summary>
    public string ObjectType
    {
        get
        {
            _log.Debug($"Свойство {nameof(ObjectType)}, get");
            // Unlike the other getters, this one adds an empty objectType attribute when it is
            // absent, so the first read changes the element and returns an empty string.
            if (!_objectElem.HasAttribute("objectType"))
            {
                XmlAttribute attr = _objectElem.OwnerDocument.CreateAttribute("objectType");
                _objectElem.Attributes.Append(attr);
            }
            return ObjectElement.Attributes["objectType"].Value;
        }
    }

    /// <summary>
    /// Возвращает или задает наименование таблицы (класса) для этого объекта
    /// </summary>
    public string TableName
    {
        get
        {
            _log.Debug($"Свойство {nameof(TableName)}, get");
            // Same precondition as LoadMode: the attribute must already exist.
            return ObjectElement.Attributes["tableName"].Value;
        }
        set
        {
            _log.Debug($"Свойство {nameof(TableName)}, set");
            if (!_objectElem.HasAttribute("tableName"))
            {
                XmlAttribute attr = _objectElem.OwnerDocument.CreateAttribute("tableName");
                _objectElem.Attributes.Append(attr);
            }
            ObjectElement.Attributes["tableName"].Value = value;
        }
    }
    #endregion

    #region Свойства

    /// <summary>
    /// Обрабатываемый объект
    /// </summary>
    protected XmlElement ObjectElement => _objectElem;

    /// <summary>
    /// Null for builders created from an IChild, since that constructor sets no entity.
    /// </summary>
    private IEntity Entity => _entity;

    private RequestBuilder RBuilder => _rbuilder;
    #endregion

    /// <summary>
    /// The entity is resolved from the element's local name. If the manager finds none, a
    /// LoggedException is thrown and the builder is not created.
    /// </summary>
    internal ObjectBuilder(IRepositoryManager manager, RequestBuilder requestBuilder, XmlElement xmlObject)
    {
        _log.Debug($"Конструктор, вход");
        _objectElem = xmlObject;
        _entity = manager.GetEntity(xmlObject.LocalName) ??
                  throw new LoggedException($"Не удалось найти сущность '{xmlObject.LocalName}'!", _log);
        _rbuilder = requestBuilder;
        _log.Debug($"Конструктор, выход");
    }

    /// <summary>
    /// The caller supplies the entity, and nothing checks it against the element name.
    /// </summary>
    internal ObjectBuilder(RequestBuilder requestBuilder, XmlElement xmlObject, IEntity objectEntity)
    {
        _log.Debug($"Конструктор");
        _objectElem = xmlObject;
        _entity = objectEntity;
        _rbuilder = requestBuilder;
    }

    /// <summary>
    /// Used only by CreateChild with createInner false. It leaves _entity null and records the
    /// child so that CreateNext knows which entity to nest.
    /// </summary>
    private ObjectBuilder(RequestBuilder requestBuilder, XmlElement xmlObject, IChild child)
    {
        _log.Debug($"Конструктор");
        _objectElem = xmlObject;
        _child = child;
        _rbuilder = requestBuilder;
    }

    #region Переменные

    private readonly XmlElement _objectElem;

    private readonly IEntity? _entity;
    private readonly IChild? _child;

    private readonly RequestBuilder _rbuilder;

    /// <summary>
    /// The only mutable field, set through the Constraint property.
    /// </summary>
    private TalbeVia.Repository.IConstraint? _constraint;

    private static log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    #endregion

    internal void FlushConstraints()
    {
        // сохраняем ограничения
        if (Constraint != null)
        {
            // The CONSTRAINTS node is added under the parent of the object element, not inside it,
            // and is then filled from the constraint tree.
            XmlNode? constraints = XmlUtils.AddChild(RBuilder.RequestDocument, _objectElem.ParentNode, "CONSTRAINTS", _log);
            ConstraintSaver.ConstraintSave(RBuilder.RequestDocument, constraints, Constraint);
        }
    }

    private IObjectBuilder CreateInner(XmlDocument doc, IEntity childEntity, XmlElement xmlNode)
    {
        // The inner element is named after the entity, nested in the given node, and registered,
        // so the RequestBuilder can track every object created this way.
        XmlElement el = doc.CreateElement(childEntity.Name);
        xmlNode.AppendChild(el);
        ObjectBuilder result = new(RBuilder, el, childEntity);
        RBuilder.AddObjectBuilder(result);
        return result;
    }

    private IObjectBuilder CreateChild(IChild child, bool createInner)
    {
        _log.Debug($"Метод {nameof(CreateChild)}, вход");
        XmlDocument doc = ObjectElement.OwnerDocument;
        // The outer element takes the child relation's name. In the inner case, the entity element
        // is nested below it.
        XmlElement xmlNode = doc.CreateElement(child.Name);
        this.ObjectElement.AppendChild(xmlNode);
        IObjectBuilder builder;
        var rbuilder = _rbuilder;
        if (createInner)
        {
            IEntity childEntity = child.Entity;
            builder = CreateInner(doc, childEntity, xmlNode);
        }
        else
        {
            // This builder carries the IChild instead of an entity, so it serves only as a
            // container until CreateNext adds the objects.
            builder = new ObjectBuilder(rbuilder, xmlNode, child);
        }
        _log.Debug($"Метод {nameof(CreateChild)}, выход");
        return builder;
    }

    /// <summary>
    /// Набор уже обработанных объектов
    /// </summary>
    public HashSet<BusinessObjectKey> ProcessedObjects => _rbuilder.ProcessedObjects;
}
