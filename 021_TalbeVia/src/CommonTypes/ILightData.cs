/*
 * ILightData is a serializable base type. It registers SaveObjectResult and LockingResult as known
 * types, so either can be carried where the base type is declared. LockingResult wraps one
 * LockResults outcome, fixed at construction.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace TalbeVia.CommonTypes
{
    [MessageContract, KnownType(typeof(SaveObjectResult)), KnownType(typeof(LockingResult))]
	[System.Serializable]
    public class ILightData
    {
    }

	[System.Serializable]
    public class LockingResult : ILightData
    {
        private readonly LockResults _result;

        /// <summary>
        /// Despite the name, this returns the whole outcome rather than a bool. Callers compare it
        /// against LockResults.Success.
        /// </summary>
        public LockResults Success
        {
            get { return _result; }
        }

        public enum LockResults
        {
            Success,
            UnknownFailure,
            InProgress,
            /// <summary>
            /// Объект уже заблокирован другим пользователем.
            /// </summary>
            OtherLockExists,
        }

        public LockingResult(LockResults result)
        {
            _result = result;
        }

        /// <summary>
        /// Returns the enum member name, for example "OtherLockExists".
        /// </summary>
        public override string ToString()
        {
            return _result.ToString();
        }
    }
}
