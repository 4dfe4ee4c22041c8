namespace TalbeVia.CommonTypes.Workflow
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>wait kind base class</summary>
    [DataContract]
    [KnownType(typeof(WaitReportData))]
    [KnownType(typeof(ObjectWaitData))]
    public class ServerWaitData
    {
    }        
}
namespace TalbeVia.CommonTypes.Workflow
{
    using System.Runtime.Serialization;

    /// <summary>object wait kind attr.</summary>
    [DataContract]
    public class ObjectWaitData : ServerWaitData
    {
        /// <summary>uniq obj id</summary>
        [DataMember]
        public long ObjectID { get; set; }        
    }
}
namespace TalbeVia.CommonTypes.Workflow
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// bookmarks for waits
    /// </summary>
    [DataContract]
    public class WaitRecordKey 
    {
        /// <summary>
        /// Together with BookmarkID this identifies one wait; UnregisterWait takes the same key,
        /// and UnregisterAll matches on this value alone.
        /// </summary>
        [DataMember]
        public Guid InstanceID{get;set;}

        /// <summary>
        /// Bookmark resumed when the awaited object appears.
        /// </summary>
        [DataMember]
        public Guid BookmarkID{get;set;}
    }
}
namespace TalbeVia.CommonTypes.Workflow
{
    using System.Runtime.Serialization;

    /// <summary>
    /// helper class to link work report object appearance with running wf instama
    /// </summary>
    [DataContract]
    public class WaitReportData : ServerWaitData
    {
        /// <summary>
        /// Links the awaited work report to the wait; the base ServerWaitData lists this type as a
        /// KnownType so WCF can deserialize it when sent as ServerWaitData.
        /// </summary>
        [DataMember]
        public long InstructionID { get; set; }
    }
}
