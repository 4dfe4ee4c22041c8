using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Результат выполнения запроса
    /// </summary>
    [Serializable]
    [KnownType(typeof(SaveObjectResult))]
    [KnownType(typeof(LockingResult))]
    public class ProcessRequestResult
    {
        /// <summary>
        /// Предоставленные данные, просто DataSet
        /// </summary>
        public DataSet[] AllData { get; set; }

        /// <summary>
        /// Предоставленные данные <see cref="ILightData"/>
        /// </summary>
        public IDictionary<CompoundKey, ILightData>[] LightData { get; set; }

        /// <summary>
        /// Количество элементов в таблицах
        /// </summary>
        public IDictionary<TableID, int> Counts { get; set; }

        /// <summary>
        /// Состояние выполнения запроса
        /// </summary>
        public RequestStates State { get; set; }
    }
}
