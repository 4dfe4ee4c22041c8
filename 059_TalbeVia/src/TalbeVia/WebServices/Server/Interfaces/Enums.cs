namespace TalbeVia.WebServices.Server.Interfaces
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    public enum SendType {
        Fan,
        FanWithExecutive,
        Chain,
        ChainWithExecutive,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    public enum InstructionKind {
        Message,
        Task,
        Report,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    public enum InstructionState {
        Unknown,
        Project,
        Active,
        InWork,
        Completed,
        Deleted,
        Accepted,
        Read,
        Canceled,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    public enum OpenMode {
        All,
        Files,
        Documents,
        ESigns,
        CoExecutors,
        Report,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/BMService/201304")]
    public enum InstructionType {
        None,
        Inbox,
        Sent,
        Drafts,
        UnderControl,
        ExecutionControl,
        Deleted,
        SentArchived,
        AntiControl,
        ExecutionControlArchived,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/BMService/201304")]
    public enum JournalType {
        All,
        REGISTERED,
        CONSOLIDATED,
        ABSTRACT,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/BMService/201304")]
    public enum Type {
        STRING,
        LONG,
        DOUBLE,
        DECIMAL,
        DATE,
        GUID,
        BINARY,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Core/data/201008")]
    public enum OperationStatus {
        Approve,
        Reject,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.vendor.example/ContentServer/Core/data/201008", IncludeInSchema=false)]
    public enum ItemsChoiceType {
        AND,
        EQUAL,
        FILTER,
        GREAT,
        IN,
        INQUERY,
        ISNOTNULL,
        ISNULL,
        LESS,
        LIKE,
        NOT,
        NOTEQUAL,
        NOTGREAT,
        NOTLESS,
        OR,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Core/data/201008")]
    public enum SortOrder {
        Ascending,
        Descending,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    public enum ReadItemType {
        Instructions,
        Reports,
        All,
    }
}
