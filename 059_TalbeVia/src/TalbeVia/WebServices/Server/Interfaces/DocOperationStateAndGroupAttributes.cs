namespace TalbeVia.WebServices.Server.Interfaces
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/BMService/201304")]
    public enum DocOperationState {
        Executing,
        Signed,
        Marked,
        Denied,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/BMService/201304")]
    public enum GroupAttributes {
        Full,
        AllAttributes,
        ListSync,
        ListItem,
        Minimal,
        Unused,
        None,
    }
}
