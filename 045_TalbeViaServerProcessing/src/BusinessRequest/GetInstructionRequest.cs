using System.Collections.Generic;
using System.Data;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    // Обработка запроса Instruction/Get
    //
    // Аргументы запроса:
    // O_ID   id поручения 
    // O_Groups группы атрибутов 
    // O_Attributes  атрибуты
    //
    // Результат запроса
    // Строка поручения схемы instruction
    //

    public class GetInstructionRequest : ReadRequest
    {
        /// <summary>
        /// Access is checked against ACCESSBOXVIEW for this instruction id. disableLogging switches
        /// the default logging mode to None.
        /// </summary>
        public GetInstructionRequest(IObjectContainer container, IUserData user, long instructionID,
            GroupAttributes groupAttributes, string[] members, bool disableLogging)
            : base(container, user, "ACCESSBOXVIEW", instructionID)
        {
            this.instructionID = instructionID;
            this.groupAttributes = groupAttributes;
            this.members = members;
            DefaultLoggingMode = disableLogging ? LoggingMode.None : LoggingMode.All;
        }

        private long instructionID;
        private GroupAttributes groupAttributes;
        private string[] members;

        public override void Execute()
        {
            // Выполняем запрос к ДЛ

            // Атрибуты группы
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            IServerEntity instEntity = repository.GetEntity("INSTRUCTION");

            // СТРИМИНГ
            using (var dl = new DisposableList())
            {
                // In non-stream mode this empty set is replaced by the loader result; in stream
                // mode it becomes the extractor's set.
                DataSet result = new DataSet();

                // Поток для результирующего сета
                IStreamDataWriter mainWriter = null;
                DataFieldExtractor mainResultExtractor = null;
                if (ResultSerialization == SerializationMode.STREAM)
                {
                    // определяем stream
                    var bufferedStream = new HybridDoubleStream(MemoryStreamLimit, Container.DataManager.PerformanceMonitor);
                    // Every stream and writer goes into the DisposableList, so it is disposed when
                    // Execute leaves, including on exceptions.
                    dl.Add(bufferedStream);

                    // заменяем вывод запроса - в писатель, а из него - в stream
                    mainWriter = new StreamDataWriter(bufferedStream, instEntity.Name);
                    dl.Add(mainWriter);


                    // выбираем нужный ID из выводимых
                    mainResultExtractor = new DataFieldExtractor(instEntity, new[] { "ID" });
                    // The extractor captures only the ID column of the main rows in stream mode.
                    // Child sub-requests need these keys because the main rows themselves go
                    // straight into the stream.
                    mainWriter.RegisterCallback(instEntity.Name, true, mainResultExtractor);

                    result = mainResultExtractor.DataSet;
                }

                // запрос
                var query = new ReadQuery(instEntity, null);
                ReadRequest.AddLoadingAttributes(query, groupAttributes, members);

                // Запрос по ID
                var iDconstraint = new AttributeConstraint(ConstraintOperations.Equal,
                    instEntity.SingleModelKey, instructionID, false, false);
                // The key constraint matches at most one instruction; an unknown id gives an empty
                // result rather than an error.
                query.AddConstraint(iDconstraint);

                if (mainWriter != null)
                {
                    // запрос идет в writer (паралельно)                    
                    SimpleDataLoader.GetData(Container.DataManager, query, User, mainWriter);
                    // Locking comes after the main load, so the extractor holds only main-entity
                    // IDs and ignores rows written later by child loads.
                    mainResultExtractor.Locked = true; // больше не интересует результат
                }
                else
                {
                    // нормальный запрос
                    result = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
                }

                // ДОГРУЗКА
                IEnumerable<IServerChild> childs = GetLoadingChild(instEntity, groupAttributes, members);

                // Children load after the main query because they are resolved from the parent IDs
                // in result. In stream mode they write into the same writer, so the stream holds
                // the main row followed by child data.
                foreach (IServerChild child in childs)
                {
                    // идем по всем дочерним сущностям
                    if (mainWriter != null)
                    {
                        // подгрузка - либо с писателем
                        ExecSubRequest(instEntity, child, result, mainWriter, null);
                    }
                    else
                    {
                        // либо в запрос
                        ExecSubRequest(instEntity, child, result, null);
                    }
                }

                // выводим результат запроса
                if (mainWriter == null)
                {
                    // вывод данных запроса - через generic                    
                    SetResponse(result);
                }
                else
                {
                    // вывод данных - потока                    
                    Response = mainWriter.GetStream();
                }
            }
        }
    }
}
