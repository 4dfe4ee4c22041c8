using System.Collections.Generic;
using System.Runtime.Serialization;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.CommonTypes.ServerTypes
{
    /// <summary>
    /// Результат службного вызова объекта
    /// </summary>
    [DataContract]
    [KnownType(typeof(System.Data.DataSet))]
    [KnownType(typeof(List<System.DateTime>))]
    [KnownType(typeof(List<long>))]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(List<double>))]
    public sealed class CallResult : ILightData
    {
        /// <summary>
        /// Возвращаемое значение
        /// </summary>
        [DataMember]
        public object ReturnValue;

        /// <summary>
        /// Выходные параметры
        /// </summary>
        [DataMember]
        public IDictionary<string, object> OutParameters;

        /// <summary>
        /// Возвращает результат метода, извлеченный из <see cref="CallResult"/>.
        /// </summary>
        /// <returns>Результат метода из службного вызова объекта</returns>
        public CallMethodResult ToMethodResult()
        {
            // Copies the references to ReturnValue and OutParameters without cloning them, so
            // changes to the dictionary show up through both objects.
            return new CallMethodResult
                       {
                           ReturnValue = ReturnValue,
                           OutParameters = OutParameters
                       };
        }

        /// <summary>
        /// Создает из результата метода <see cref="CallResult"/>.
        /// </summary>
        /// <param name="result">Результат метода для преобразования в службный вызов объекта</param>
        /// <returns>Службный вызов объекта</returns>
        public static CallResult FromMethodResult(CallMethodResult result)
        {
            // A null input gives null rather than an empty result, so callers must check the
            // return value.
            if (result == null)
            {
                return null;
            }
            return new CallResult
                       {
                           ReturnValue = result.ReturnValue,
                           OutParameters = result.OutParameters
                       };
        }
    }
}
