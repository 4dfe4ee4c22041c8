/*
 * Loads the signature rows of the OBJECTESIGN entity attached to one file. Execute builds a single
 * query with the requested attribute group and members. It adds the caller's optional XML
 * constraint and an equality filter on the Object attribute set to the file ID, then loads the
 * data set. Child groups are filled through ExecSubRequest, and the result is returned either as a
 * stream or as a serialized string.
 */
namespace TalbeVia.Server.Processing {
    using System;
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


    public sealed class GetFileSignsListRequest: ReadRequest {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        private readonly long _fileID;
        private readonly GroupAttributes _loadMode;
        private readonly string[] _additionalMembers;
        private readonly IConstraint _constraint;

        /// <summary>
        /// Passes null as the name argument to the base; the constraint string is parsed here, and
        /// Execute skips it when the result is null.
        /// </summary>
        public GetFileSignsListRequest(IObjectContainer container, IUserData user, long fileID, GroupAttributes groupAttributes, string[] members, string constraint)
            : base(container, user, null, fileID) {

            _fileID = fileID;

            _loadMode = groupAttributes;
            _additionalMembers = members;
            _constraint = ConstraintLoader.LoadXmlConstraints(constraint);
        }

        public override void Execute() {

            var rep = this.Container.DataManager.RepositoryManager.CurrentRepository;
            string entityName1 = "OBJECTESIGN";
            var en1 = rep.GetEntity(entityName1);

            var query1 = new ReadQuery(en1, null);
            
            ReadRequest.AddLoadingAttributes(query1, _loadMode, _additionalMembers);

            // The caller's constraint is bound to the entity before being added, and it is always
            // combined with the file filter below.
            if(_constraint != null) {
                _constraint.SetEntity(en1);
                query1.AddConstraint(_constraint);
            }
            
            var attrObject = en1.GetAttribute("Object");
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, attrObject, _fileID, false);
            query1.AddConstraint(constraint);

            DataSet dataSet;
            try {
                // Any load failure is wrapped in ProcessingException together with the original
                // exception.
                dataSet = SimpleDataLoader.GetData(this.Container.DataManager, query1, User).Data;
            }
            catch(Exception e) {
                throw new ProcessingException("Возникли ошибки при получении списка подписей файла", e, log);
            }

            var groups = GetLoadingChild(en1, _loadMode, _additionalMembers);
            // Each child group selected by the load mode and members is loaded into the same data
            // set.
            foreach(var s in groups) {
                
                ExecSubRequest(en1, s, dataSet);
            }

            // STREAM mode hands back the StreamDataWriter's stream. Other modes store the
            // serialized data set, and Response is left unset when the data set is null.
            if(this.ResultSerialization == SerializationMode.STREAM) {
                using(var ms = new HybridDoubleStream(this.MemoryStreamLimit, this.Container.DataManager.PerformanceMonitor)) {
                    using(var swriter = new StreamDataWriter(ms, en1.Name)) {
                        swriter.Append(dataSet);
                        this.Response = swriter.GetStream();
                    }
                }
            } else {
                if(dataSet != null)
                    this.Response = DataSerializer.SerializeDataSet(dataSet, true);
            }
        }

    }

}
