using System;

namespace TalbeVia.Common.Client.ExternalApi
{
    /// <summary>
    /// Constants for External API
    /// </summary>
    public static class ExtApiConstants
    {
        #region Constants

        /// <summary>
        /// Timeout predicate for plugin execution. 
        /// TimeSpan object should contain invariant string representation of the predicate value.
        /// </summary>
        public const string ApiOperationTimeout = "ApiOperationTimeout";

        /// <summary>
        /// Timeout predicate for plugin sequential API reconnect attempts. 
        /// TimeSpan object should contain invariant settings string representation.
        /// </summary>
        public const string ApiReconnectTimeout = "ApiReconnectTimeout";

        /// <summary>
        /// Timeout predicate for plugin reconnect attempt to API (time between first and second attempt). 
        /// TimeSpan object should contain invariant settings string representation.
        /// </summary>
        public const string ApiConnectTimeout = "ApiConnectTimeout";
        #endregion Constants

        /// <summary>
        /// External API service WCF contract constants.
        /// </summary>
        public static class Contract
        {
            /// <summary>
            /// Gets the namespace URI.
            /// </summary>
            /// <value>The namespace.</value>
            public const string Namespace = "TalbeVia.Common.Client.ExternalApi";
            /// <summary>
            /// Gets the name of the contract as specified in configurations.
            /// </summary>
            /// <value>The name.</value>
            public const string Name = "IClientExtApi";
            /// <summary>
            /// Gets the name of the contract as specified in configurations.
            /// </summary>
            /// <value>The name.</value>
            public const string ConfigurationName = Namespace + "." + Name;
        }
    }
}
