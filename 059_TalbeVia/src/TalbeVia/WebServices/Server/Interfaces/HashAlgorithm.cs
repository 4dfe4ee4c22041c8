namespace TalbeVia.WebServices.Server.Interfaces
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Utils/data/201105")]
    public enum HashAlgorithm {
        None,
        SHA1,
        MD5,
    }
}
