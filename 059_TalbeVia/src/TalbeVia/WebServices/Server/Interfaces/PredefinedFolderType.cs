namespace TalbeVia.WebServices.Server.Interfaces
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    public enum PredefinedFolderType {
        INBOX,
        InWork,
        LeftOver,
        Notices,
        Outbox,
        Overdue,
        Pending,
        Prepared,
        Sent,
        Archived,
        Trash,
    }
}
