using System.Runtime.Serialization;

namespace FenreMex.Connect.WCF
{
    /// <summary>
    /// Contains the result of a scan operation
    /// </summary>
    [DataContract(Namespace = Constants.Contract.Namespace)]
    public sealed class ScanResult
    {
        /// <summary>
        /// TRUE if the operation completed successfully
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool Completed { get; set; }
        /// <summary>
        /// Name of the saved file. Null if the operation failed.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string FileName { get; set; }
    }
}
