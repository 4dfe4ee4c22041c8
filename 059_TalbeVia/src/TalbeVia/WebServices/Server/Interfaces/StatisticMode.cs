namespace TalbeVia.WebServices.Server.Interfaces
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    public enum StatisticMode {
        // The contract's modes are not known from the code (GetFolderStatistic does not read them);
        // the serializer needs one member to describe the type.
        None,
    }
}
