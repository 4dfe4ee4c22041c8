/*
 * Lists document shortcuts and document projects for one folder, or across all folders, as one
 * data set. Execute builds one ReadQuery for DOCUMENTSHORTCUT and one for DOCUMENTPROJECT. Both
 * get the same requested attributes, the same optional caller constraint, the same folder filter
 * and the same paging. It loads both and merges the second result into the first. Child groups are
 * then loaded into the merged set through ExecSubRequest, and the set is written either to a
 * stream or to a serialized string, depending on ResultSerialization.
 */
namespace TalbeVia.Server.Processing.BusinessRequest {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using System.Xml.Serialization;
    using log4net;
    using TalbeVia.CommonTypes.Attributes;
    using TalbeVia.CommonTypes.Exceptions;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.CommonTypes.Streaming;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Server.Constants;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Data;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.Repository;
    using TalbeVia.Server.Repository.Constraints;
    using TalbeVia.Server.Repository.Interfaces;
    using TalbeVia.Repository;
    using ConstraintLoader = TalbeVia.Server.Repository.ConstraintLoader;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

    //запрашивает список документов (закладок и проектов), которые лежат в заданной папке
    //если папка не задана, то грузит все документы
    public class GetFolderDocumentsListRequest : ReadRequest {
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        private long folderID;
        private int startPosition;
        private int itemCount;

        private GroupAttributes groupAttributes;
        private string[] members;
        /// <summary>
        /// Parsed once from the constructor's XML string and reused for both queries; null means no
        /// extra filter.
        /// </summary>
        private IConstraint constraint;

        public GetFolderDocumentsListRequest(IObjectContainer container, IUserData user,
            long folderID, int startPosition, int itemCount,
            GroupAttributes groupAttributes, string[] members, string constraint)
            : base(container, user, "SHORTCUTLIST", folderID) {
            this.folderID = folderID;
            this.startPosition = startPosition;
            this.itemCount = itemCount;

            this.groupAttributes = groupAttributes;
            this.members = members;
            this.constraint = ConstraintLoader.LoadXmlConstraints(constraint);
        }

        public override void Execute() {
            IServerEntity en1 = null;

            //считываем закладки на документы
            IServerRepository rep = this.Container.DataManager.RepositoryManager.CurrentRepository;

            en1 = rep.GetEntity("DOCUMENTSHORTCUT");

            ReadQuery query1 = new ReadQuery(en1, null);
            
            // Columns come from the requested attribute group plus the explicitly named members.
            ReadRequest.AddLoadingAttributes(query1, groupAttributes, members);

            if (constraint != null) {
                // The same constraint object is rebound to each entity before it is added, so this
                // call must precede AddConstraint; it is repeated for the project query below.
                constraint.SetEntity(en1);
                query1.AddConstraint(constraint);
            }

            // Any value other than -1, including 0, adds an equality filter on ContainerID.
            if (folderID != -1) {
                IAttribute attrContainer = en1.GetAttribute("ContainerID");
                AttributeConstraint constraint1 = new AttributeConstraint(ConstraintOperations.Equal, attrContainer, folderID, false, false);
                query1.AddConstraint(constraint1);
            }

            // Paging is applied to each query on its own. With startPosition 0 and itemCount 20,
            // up to 20 shortcuts and 20 projects are loaded, so the merged set can hold up to 40
            // rows.
            query1.CalculateCount = false;
            query1.StartFrom = this.startPosition;
            query1.Count = this.itemCount;

            DataSet dataSet1 = null;
            try {
                dataSet1 = SimpleDataLoader.GetData(this.Container.DataManager, query1, User).Data;
            } catch (Exception e) {                
                throw new ProcessingException(log, e, "Возникли ошибки при получении списка журналов, запрос GetDocumentsListRequest");
            }

            ////считываем проекты документов
            string entityName = "DOCUMENTPROJECT";
            en1 = rep.GetEntity(entityName);

            // A fresh query for projects; the shortcut result is already held in dataSet1.
            query1 = new ReadQuery(en1, null);

            ReadRequest.AddLoadingAttributes(query1, groupAttributes, members);

            if (constraint != null) {
                constraint.SetEntity(en1);
                query1.AddConstraint(constraint);
            }

            if (folderID != -1) {
                IAttribute attrContainer = en1.GetAttribute("ContainerID");
                AttributeConstraint constraint1 = new AttributeConstraint(ConstraintOperations.Equal, attrContainer, folderID, false, false);
                query1.AddConstraint(constraint1);
            }

            query1.CalculateCount = false;
            query1.StartFrom = this.startPosition;
            query1.Count = this.itemCount;

            DataSet dataSet2 = null;
            try {
                dataSet2 = SimpleDataLoader.GetData(this.Container.DataManager, query1, User).Data;
            } catch (Exception e) {
                throw new ProcessingException(log, e, "Возникли ошибки при получении списка журналов, запрос GetDocumentsListRequest");
            }

            // Project rows are merged into the shortcut data set, which is the one used for
            // sub-requests and output.
            dataSet1.Merge(dataSet2);

            IEnumerable<IServerChild> groups = GetLoadingChild(en1, groupAttributes, members);

            foreach (IServerChild s in groups) {
                this.ExecSubRequest(en1, s, dataSet1);
            }

            // STREAM mode writes the merged set through StreamDataWriter into a
            // HybridDoubleStream. Other modes store a serialized string, which is skipped when
            // dataSet1 is null.
            if (ResultSerialization == SerializationMode.STREAM) {
                using (HybridDoubleStream ms = new HybridDoubleStream(this.MemoryStreamLimit, this.Container.DataManager.PerformanceMonitor)) {
                    using (StreamDataWriter swriter = new StreamDataWriter(ms, en1.Name)) {
                        swriter.Append(dataSet1);
                        this.Response = swriter.GetStream();
                    }
                }
            } else {
                if (dataSet1 != null)
                    this.Response = DataSerializer.SerializeDataSet(dataSet1, true);
            }
        }
    }
}
