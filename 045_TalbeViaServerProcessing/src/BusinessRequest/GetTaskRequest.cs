/*
 * Loads one TASK entity row by its key, and optionally its child data, then returns the result
 * either as a stream or as a DataSet. Execute chooses the mode from ResultSerialization. In STREAM
 * mode, rows pass through a writer into a hybrid stream, and an extractor keeps the ID column in a
 * DataSet. Otherwise the loader returns the DataSet directly. In both modes, child sub-requests
 * built from the requested group attributes and members run after the main row, using that
 * DataSet, and the response is then set from either the stream or the DataSet.
 */
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.Repository.Constraints;
using System.Data;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class GetTaskRequest : ReadRequest
    {
        private readonly long _taskID;
        private readonly GroupAttributes _groupAttributes;
        private readonly string[] _members;

        /// <summary>
        /// The task ID goes to the base class along with the string code, and is also kept here for
        /// the key constraint in Execute.
        /// </summary>
        public GetTaskRequest(IObjectContainer container, DataLayer.IUserData user, long taskID, GroupAttributes groupAttributes, string[] members)
            : base(container, user, "VIEWLDTASK", taskID)
        {
            _taskID = taskID;
            _groupAttributes = groupAttributes;
            _members = members;
        }

        public override void Execute()
        {
            var repo = Container.DataManager.RepositoryManager.CurrentRepository;
            var entity = repo.GetEntity("TASK");

            // The stream and writer are added here so they are disposed when the block exits,
            // including when loading throws.
            using (DisposableList toDispose = new DisposableList())
            {
                DataSet ds = new DataSet();

                IStreamDataWriter writer = null;
                DataFieldExtractor extractingReader = null;
                HybridDoubleStream stream;

                if (ResultSerialization == SerializationMode.STREAM)
                {
                    stream = new HybridDoubleStream(MemoryStreamLimit, Container.DataManager.PerformanceMonitor);
                    toDispose.Add(stream);
                    writer = new StreamDataWriter(stream, entity.Name);
                    toDispose.Add(writer);

                    extractingReader = new DataFieldExtractor(entity, new[] { "ID" });

                    writer.RegisterCallback(entity.Name, true, extractingReader);

                    // Replaces the empty DataSet created above so that child sub-requests read the
                    // IDs captured while the main rows stream out.
                    ds = extractingReader.DataSet;
                }

                var query = new ReadQuery(entity, null);
                AddLoadingAttributes(query, _groupAttributes, _members);

                // Limits the query to rows whose single model key equals _taskID.
                AttributeConstraint cons = new AttributeConstraint(ConstraintOperations.Equal, entity.SingleModelKey, _taskID, false, false);

                query.AddConstraint(cons);

                if (writer != null)
                {
                    SimpleDataLoader.GetData(Container.DataManager, query, User, writer);
                    // Locked is set only after the main task rows are written, before the child
                    // sub-requests reuse the same writer.
                    extractingReader.Locked = true;
                }
                else
                {
                    ds = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
                }

                var children = GetLoadingChild(entity, _groupAttributes, _members);
                foreach (var child in children)
                {
                    // In stream mode, children write into the same writer, so their output lands
                    // in the single response stream.
                    if (writer != null)
                        ExecSubRequest(entity, child, ds, writer);
                    else
                        ExecSubRequest(entity, child, ds);
                }

                if (writer != null)
                {
                    Response = writer.GetStream();
                }
                else
                {
                    SetResponse(ds);
                }
            }
        }
    }
}
