using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Constants;
using log4net;
using IChild = TalbeVia.Repository.IChild;
using ConstraintLoader = TalbeVia.Server.Repository.ConstraintLoader;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using InQueryConstraint = TalbeVia.Server.Repository.Constraints.InQueryConstraint;
using Many2ManyChild = TalbeVia.Server.Repository.Many2ManyChild;

namespace TalbeVia.Server.Processing.BusinessRequest {
    ///<summary>
    ///Запрос на получения количества поручений определенного типа, для пользователя, например, для показа счетчика поручений
    ///</summary>
    public class GetInstructionsCountRequest : ReadRequest {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Тип выдаваемых поручений
        /// </summary>
        private readonly InstructionType instructionType;

        /// <summary>
        /// Id папки, если передается этот атрибут, то поручения в документе из запроса в документации не учитываются
        /// </summary>
        private readonly long folderID;
        /// <summary>
        ///  Id документа, если передается этот атрибут - то поручения в папке из запроса в документации не учитываются
        /// </summary>
        private readonly long documentID;

        private readonly IConstraint constraint;

        /// <summary>
        /// конструктор для GetInstructionsCountRequest, запрос на получение количества поручений
        /// </summary>
        /// <param name="container">контейнер с текущим объектом DataManager</param>
        /// <param name="user">Пользователь - для проверки прав</param>
        /// <param name="instructionType">Типа выдаваемых поручений</param>
        /// <param name="folderID">
        /// Id папки, если передается этот атрибут, то поручения в документе из запроса в документации не учитываются
        /// </param>
        /// <param name="documentID">
        /// Id документа, если передается этот атрибут - то поручения в папке из запроса в документации не учитываются
        /// </param>
        /// <param name="constraint">строковое ограничение в формате XML</param>
        public GetInstructionsCountRequest(IObjectContainer container, IUserData user, InstructionType instructionType, long folderID, long documentID, string constraint) :
            base(container, user, "ACCESSBOXVIEW", null) {
            this.instructionType = instructionType;
            this.folderID = folderID;
            this.documentID = documentID;
            // The XML filter is parsed once, here. ExecSubRequest later binds this same object to
            // the child entity through SetEntity, so the parsed object is changed during Execute.
            this.constraint = ConstraintLoader.LoadXmlConstraints(constraint);
        }

        /// <summary>
        /// см. <see cref="IBusinessRequest.Execute"/>
        /// </summary>
        override public void Execute() {
            IServerEntity entity;
            IServerRepository rep = Container.DataManager.RepositoryManager.CurrentRepository;
            // A value of zero or less means the ID was not given. Passing both a document and a
            // folder is rejected, so exactly one of three parent kinds is chosen: document, folder
            // or current user.
            if (documentID > 0) {
                //Выбор поручений только для выбранного документа
                if (folderID > 0) {
                    //Передали и документ и папку - что то не то
                    throw new ProcessingException("Некорректно переданы параметры (Документ и Папка) в конструктор объекта GetInstructionsListRequest - запроса на получение списка поручений.", log);
                }
                const string constTemplateName = "REGISTEREDDOCUMENT";
                entity = rep.GetEntity(constTemplateName);
            } else if (folderID > 0) {
                //Выбор поручений только для выбранной папки
                const string constTemplateName = "INSTRUCTIONFOLDER";
                entity = rep.GetEntity(constTemplateName);
            } else {
                //Выбор поручений для пользователя - передали user
                const string constTemplateName = "CURRENTUSER";
                entity = rep.GetEntity(constTemplateName);
            }

            // This query loads only the parent rows. Their keys become the IN list that limits the
            // counted instructions.
            ReadQuery q = new ReadQuery(entity, null); //Первоначальный запрос, выбираем список родительских объектов
            AddLoadingAttributes(q, GroupAttributes.ShortAttributes, null); //Грузим только короткие атрибуты
            
                // In user mode neither ID filter applies, so the parent set is whatever the
                // CURRENTUSER entity returns for this user.
                if (folderID > 0) {
                    //Фильтруем по папке
                    AttributeConstraint ac = new AttributeConstraint(ConstraintOperations.Equal, entity.SingleModelKey, folderID, false, false);
                    q.AddConstraint(ac);
                }
                if (documentID > 0) {
                    //Фильтруем по документу
                    AttributeConstraint ac = new AttributeConstraint(ConstraintOperations.Equal, entity.SingleModelKey, documentID, false, false);
                    q.AddConstraint(ac);
                }
            //Особенность работы с GetInstructionsListRequest
            if (GetInstructionsListRequest.SkipObjectConstraint)
            {
                // The flag must be set before ExecSubRequest copies Hints into the count query
                // with SetHints, otherwise the count would not honour it.
                Hints.SkipObjectConstraint = true;
            }
            //Грузим объекты верхнего уровня
            DataSet parentDataSet;
            try {
                parentDataSet = SimpleDataLoader.GetData(Container.DataManager, q, User).Data;
            } catch(Exception ex) {
                throw new ProcessingException(log, ex, "Возникли ошибки при получении объекта типа {0}, запрос GetInstructionsListRequest", entity.Name);
            }
            IServerChild childEntity = null;
            //Грузим поручения для переданной папки, или документа, или пользователя
            //Берем подчиненную сущность в зависимости от типа выдаваемых поручений
            if (folderID > 0 || documentID > 0) { // Если запрашиваем дочерние поручения
                // For a folder or a document, every instruction under INSTRUCTIONS is counted and
                // instructionType plays no part.
                childEntity = entity.GetChild("INSTRUCTIONS");
            } else {
                string childName;
                // Only user mode maps the instruction type to a child relation. A type missing
                // from TypeToChild is denied instead of counting everything.
                if (!InstructionMaps.TypeToChild.TryGetValue(instructionType, out childName)) {
                    throw new OperationDeniedException(log, "Недопустимый тип поручения: {0}", instructionType);
                }
                childEntity = entity.GetChild(childName);
            }

            // Response is the plain row count from GetCount, not a data set.
            Response = ExecSubRequest(entity, childEntity, parentDataSet, -1, -1, GroupAttributes.SkipLongTextAttributes,
                                      null, constraint, null);
        }

        private int ExecSubRequest(IServerEntity parentEntity, IServerChild child, DataSet parentData, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, IConstraint constraint, IRequestContext requestContext) {
            IServerEntity entity = child.Entity;
            ReadQuery subquery = new ReadQuery(child, entity, null, requestContext); //Первоначальный запрос, выбираем список может родительских объектов, а может - связей
            subquery.CalculateCount = true;
            subquery.SetHints(Hints);
            //Для many2many проверяем возвращается ли детабл атрибуты, если есть - добавляем их к запросу
            if (child is Many2ManyChild) {
                IList<IServerDetailAttribute> detailAttributes = ((Many2ManyChild)child).DetailAttributes;
                // Detail attributes and the extra ParentRef filter are added only when the link
                // defines detail attributes.
                if (detailAttributes.Count > 0) {
                    foreach(IServerDetailAttribute detailAttribute in detailAttributes) {
                        subquery.AddAttribute(detailAttribute);
                    }
                    //Фильтр по детальному атрибуту задается только для many2many
                    if (parentData.Tables[parentEntity.Name].Rows.Count > 0) {
                        SetChildDetailRelation(parentEntity, child, subquery, parentData);
                    }
                }
            }
            //Устанавливаем ограничения, пришедшие с клиента
            if (constraint != null) {
                // The client filter is bound to the child entity, so its attribute names are read
                // against the instructions, not the parent.
                constraint.SetEntity(entity); //Устанавливаем сущность
                subquery.AddConstraint(constraint);
            }

            // This must run after the client filter is added. It ends by rewriting
            // query.Constraint as a whole with ReplaceParentID, so any constraint added after this
            // call would not go through that rewrite.
            SetChildRelation(parentEntity, child, subquery, parentData); // Сначала загружаем взаимосвязи в one2many!                
            //Реальный подсчет идет в вызове ниже
            return SimpleDataLoader.GetCount(Container.DataManager, subquery, User);
        }

        /// <summary>
        /// Устанавливает ограничения связи для загрузки детальных атрибутов many2many
        /// </summary>
        /// <param name="parentEntity">Сущность родительского объекта</param>
        /// <param name="childRelation">Сущность детабла</param>
        /// <param name="query">Запрос к детаблу</param>
        /// <param name="parentData">Данные по родительским объектам</param>
        private void SetChildDetailRelation(IEntity parentEntity, IChild childRelation, ReadQuery query, DataSet parentData)
        {
            IAttribute ownerKey = null;
            ArrayList al = new ArrayList();
            AttributeConstraint t;
            {
                // The cast relies on the caller, which only calls this method when the child is a
                // Many2ManyChild.
                ownerKey = ((Many2ManyChild)childRelation).ParentRef.ReferencedField;
            }

            DataTable parenttable = parentData.Tables[parentEntity.Name];
            if (parenttable == null) throw new ProcessingException(log, "Отсутствует родительская таблица '{0}'", childRelation.Owner.Name);
            foreach (DataRow row in parenttable.Rows)
            {
                // Every parent row adds its value, duplicates included. With rows 1209, 1210 and
                // 1211 the filter becomes ParentRef IN (1209, 1210, 1211).
                al.Add(row[ownerKey.Name]);
            }
            t = new AttributeConstraint(ConstraintOperations.In, ((Many2ManyChild)childRelation).ParentRef, al, false, false);
            query.AddConstraint(t);
        }


        /// <summary>
        /// Устанавливает ограничения связи для загрузки один ко многим и many2many
        /// </summary>
        /// <param name="parentEntity">Сущность родительского объекта</param>
        /// <param name="childRelation">Сущность детабла</param>
        /// <param name="query">Запрос к детаблу</param>
        /// <param name="parentData">Данные по родительским объектам</param>
        private void SetChildRelation(IServerEntity parentEntity, IServerChild childRelation, ReadQuery query, DataSet parentData)
        {
            IAttribute ownerKey = null;
            IAttribute childProperty = null;
            InQueryConstraint btwn = null;
            //Назначаем ограничения, установленное в модели для это дочернего класса
            if (childRelation.Constraint != null)
                query.AddConstraint(childRelation.Constraint.Clone());
            //Назначаем сортировку (должно быть сразу после запроса)
            int i = 0;
            foreach (ServerSortEntry entry in childRelation.Sorting)
            {
                // Model sort attributes are inserted at positions 0, 1 and so on, ahead of
                // attributes already in the query, keeping the order the model defines.
                query.InsertAttribute(i, entry.Attribute, entry.SortMode, false);
                i++;
            }
            // Для того, чтобы при рекурсивной загрузке определить идентификаторы дочерних объектов, выполняем ограничения:
            // В запросе на загрузку детабла устанавливается ограничения вида WHERE ASSOCIATION.PROPERTY IN (HEADER.ID)

            if (childRelation is IServerOne2ManyChild) {
                IServerReferenceAttribute ownerReference = ((IServerOne2ManyChild) childRelation).OwnerReference;
                ownerKey = childRelation.Owner.SingleModelKey;
                // Without an owner reference, childProperty stays null. The parent keys are then
                // applied only if the query's constraint is an in-query or in-function constraint.
                if (ownerReference != null) {
                    childProperty = ownerReference.DatabaseAttribute;
                }
            } else if (childRelation is IServerMany2ManyChild) {
                IServerMany2ManyChild relation = (IServerMany2ManyChild)childRelation;
                childProperty = relation.ParentRef;
                ownerKey = relation.ParentRef.ReferencedField;
                // SELECT * FROM DOCUMENT D WHERE (D.DOCUMENTID IN (SELECT RD.DOCSID FROM DOCRIGHTSSETTLERIGHTS RD WHERE (RD.DOCSID IN (1209,1210,1211)) ))
                btwn = new InQueryConstraint(childRelation.Entity.ModelKeys[relation.ParentRef.KeyNumber], relation.LinkEntity, relation.ToRef);
            }
            if (childProperty != null
                || query.Constraint is InQueryConstraint
                || query.Constraint is InFunctionConstraint) {
                DataTable parenttable = parentData.Tables[parentEntity.Name];
                if (parenttable == null) {
                    throw new ProcessingException(log, "Отсутствует родительская таблица '{0}'", childRelation.Owner.Name);
                } else {
                    ArrayList al = new ArrayList();
                    if (ownerKey is IServerReferenceAttribute) { //Фильтруем по внешнему ключу родительского объекта
                        IServerReferenceAttribute ownerRelation = (IServerReferenceAttribute)ownerKey;
                        // When the reference column is not the model key, the referenced model's
                        // primary key is read instead, so the collected values match what the
                        // child column holds.
                        if (!ownerRelation.ColumnIsModelKey && ownerRelation.ReferencedModelPK != null) {
                            ownerKey = ownerRelation.ReferencedModelPK;
                        }
                    }
                    foreach (DataRow row in parenttable.Rows) {
                        // The column must exist in the parent table. The DataRow indexer throws
                        // ArgumentException for an unknown column name.
                        al.Add(row[ownerKey.Name]);
                    }
                    if (childProperty != null) {
                        //Ключи родительских объектов устанавливаются в запросе на выбор детального объекта
                        AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.In, childProperty, al, true, false);
                        //Это если есть еще взаимосвязь к BTWNOWNER
                        // SELECT * FROM DOCUMENT D
                        // WHERE
                        // (D.DOCUMENTID IN
                        //    (SELECT BW.BTWNDOCUMENT FROM BTW_DOCUMENTDOC BW WHERE
                        //        (BW.BTWNOWNER  IN  (1209,1210,1211))))
                        if (btwn == null) { // если нет связанной сущности
                            query.AddConstraint(constraint);
                        } else { // если есть связанная сущность BTWNOWNER (BTW_DOCUMENTDOC)
                            // The key IN list filters the link entity, and the link result in turn
                            // filters the child.
                            btwn.Constraint = constraint;
                            query.AddConstraint(btwn);
                        }
                    }
                    // This runs on every path through the condition above, even when no key filter
                    // was added. It receives the collected parent keys together with the combined
                    // model, client and key constraints.
                    query.Constraint = ReplaceParentID(al, query.Constraint);
                }
            }
        }
    }
}
