namespace TalbeVia.WebServices.Server.Interfaces {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/BMService/201304")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ObjectData {
        
        private NameValue[] attributesField;
        
        private Table[] listsField;
        
        [System.Xml.Serialization.XmlElementAttribute("Attributes")]
        public NameValue[] Attributes {
            get {
                return this.attributesField;
            }
            set {
                this.attributesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Lists")]
        public Table[] Lists {
            get {
                return this.listsField;
            }
            set {
                this.listsField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/BMService/201304")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class NameValue {
        
        private string nameField;
        
        private SimpleValue valueField;
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public SimpleValue Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/BMService/201304")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SimpleValue {
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("GlobalUID", typeof(GlobalUID))]
        [System.Xml.Serialization.XmlElementAttribute("String", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("DateTime", typeof(System.DateTime))]
        [System.Xml.Serialization.XmlElementAttribute("Long", typeof(long))]
        [System.Xml.Serialization.XmlElementAttribute("Binary", typeof(Binary))]
        [System.Xml.Serialization.XmlElementAttribute("Decimal", typeof(decimal))]
        [System.Xml.Serialization.XmlElementAttribute("Double", typeof(double))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/BMService/201304")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Binary {
        
        private byte[] dataField;
        
        private string reservedField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Reserved {
            get {
                return this.reservedField;
            }
            set {
                this.reservedField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FolderStatistic {
        
        private int folderIDField;
        
        private int totalItemsField;
        
        private int unreadItemsField;
        
        public int FolderID {
            get {
                return this.folderIDField;
            }
            set {
                this.folderIDField = value;
            }
        }
        
        public int TotalItems {
            get {
                return this.totalItemsField;
            }
            set {
                this.totalItemsField = value;
            }
        }
        
        public int UnreadItems {
            get {
                return this.unreadItemsField;
            }
            set {
                this.unreadItemsField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OrderInfo {
        
        private int instructionIDField;
        
        private int orderNumberField;
        
        public int InstructionID {
            get {
                return this.instructionIDField;
            }
            set {
                this.instructionIDField = value;
            }
        }
        
        public int OrderNumber {
            get {
                return this.orderNumberField;
            }
            set {
                this.orderNumberField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateReportData))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ReportInfo))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReportDataBase {
        
        private bool confidentialField;
        
        private int receiverIDField;
        
        private string textField;
        
        private string subjectField;
        
        private int eRCIDField;
        
        private bool eRCIDFieldSpecified;
        
        private string commentsField;
        
        private int documentCopyIDField;
        
        private bool documentCopyIDFieldSpecified;
        
        private System.DateTime executionDateField;
        
        private bool executionDateFieldSpecified;
        
        private Markant[] markantField;
        
        public bool Confidential {
            get {
                return this.confidentialField;
            }
            set {
                this.confidentialField = value;
            }
        }
        
        public int ReceiverID {
            get {
                return this.receiverIDField;
            }
            set {
                this.receiverIDField = value;
            }
        }
        
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        public string Subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public int ERCID {
            get {
                return this.eRCIDField;
            }
            set {
                this.eRCIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ERCIDSpecified {
            get {
                return this.eRCIDFieldSpecified;
            }
            set {
                this.eRCIDFieldSpecified = value;
            }
        }
        
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        public int DocumentCopyID {
            get {
                return this.documentCopyIDField;
            }
            set {
                this.documentCopyIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DocumentCopyIDSpecified {
            get {
                return this.documentCopyIDFieldSpecified;
            }
            set {
                this.documentCopyIDFieldSpecified = value;
            }
        }
        
        public System.DateTime ExecutionDate {
            get {
                return this.executionDateField;
            }
            set {
                this.executionDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExecutionDateSpecified {
            get {
                return this.executionDateFieldSpecified;
            }
            set {
                this.executionDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Markant")]
        public Markant[] Markant {
            get {
                return this.markantField;
            }
            set {
                this.markantField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Core/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Markant {
        
        private int userIDField;
        
        private int keyIDField;
        
        private byte[] markant1Field;
        
        public int UserID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
            }
        }
        
        public int KeyID {
            get {
                return this.keyIDField;
            }
            set {
                this.keyIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Markant", DataType="base64Binary")]
        public byte[] Markant1 {
            get {
                return this.markant1Field;
            }
            set {
                this.markant1Field = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReportInfo : ReportDataBase {
        
        private int reportIDField;
        
        private int instructionIDField;
        
        private int creatorIDField;
        
        private string creatorNameField;
        
        private System.DateTime createDateTimeField;
        
        private string receiverNameField;
        
        private int reportStateIDField;
        
        private string reportStateField;
        
        private DocumentInfo attachedDocumentField;
        
        private int baseERCIDField;
        
        private bool baseERCIDFieldSpecified;
        
        private DocumentInfo baseDocumentField;
        
        private FileInfo[] filesField;
        
        private SignInfo[] eSignsField;
        
        private OperationSignInfo[] operationESignsField;
        
        public int ReportID {
            get {
                return this.reportIDField;
            }
            set {
                this.reportIDField = value;
            }
        }
        
        public int InstructionID {
            get {
                return this.instructionIDField;
            }
            set {
                this.instructionIDField = value;
            }
        }
        
        public int CreatorID {
            get {
                return this.creatorIDField;
            }
            set {
                this.creatorIDField = value;
            }
        }
        
        public string CreatorName {
            get {
                return this.creatorNameField;
            }
            set {
                this.creatorNameField = value;
            }
        }
        
        public System.DateTime CreateDateTime {
            get {
                return this.createDateTimeField;
            }
            set {
                this.createDateTimeField = value;
            }
        }
        
        public string ReceiverName {
            get {
                return this.receiverNameField;
            }
            set {
                this.receiverNameField = value;
            }
        }
        
        public int ReportStateID {
            get {
                return this.reportStateIDField;
            }
            set {
                this.reportStateIDField = value;
            }
        }
        
        public string ReportState {
            get {
                return this.reportStateField;
            }
            set {
                this.reportStateField = value;
            }
        }
        
        public DocumentInfo AttachedDocument {
            get {
                return this.attachedDocumentField;
            }
            set {
                this.attachedDocumentField = value;
            }
        }
        
        public int BaseERCID {
            get {
                return this.baseERCIDField;
            }
            set {
                this.baseERCIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BaseERCIDSpecified {
            get {
                return this.baseERCIDFieldSpecified;
            }
            set {
                this.baseERCIDFieldSpecified = value;
            }
        }
        
        public DocumentInfo BaseDocument {
            get {
                return this.baseDocumentField;
            }
            set {
                this.baseDocumentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Files")]
        public FileInfo[] Files {
            get {
                return this.filesField;
            }
            set {
                this.filesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ESigns")]
        public SignInfo[] ESigns {
            get {
                return this.eSignsField;
            }
            set {
                this.eSignsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("OperationESigns")]
        public OperationSignInfo[] OperationESigns {
            get {
                return this.operationESignsField;
            }
            set {
                this.operationESignsField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Core/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DocumentInfo {
        
        private int documentIDField;
        
        private int cardIDField;
        
        private System.DateTime registrationDateField;
        
        private bool registrationDateFieldSpecified;
        
        private string registrationNumberField;
        
        private string nameField;
        
        private int journalIDField;
        
        private System.DateTime createdDateField;
        
        private System.DateTime lastModifiedDateField;
        
        public int DocumentID {
            get {
                return this.documentIDField;
            }
            set {
                this.documentIDField = value;
            }
        }
        
        public int CardID {
            get {
                return this.cardIDField;
            }
            set {
                this.cardIDField = value;
            }
        }
        
        public System.DateTime RegistrationDate {
            get {
                return this.registrationDateField;
            }
            set {
                this.registrationDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RegistrationDateSpecified {
            get {
                return this.registrationDateFieldSpecified;
            }
            set {
                this.registrationDateFieldSpecified = value;
            }
        }
        
        public string RegistrationNumber {
            get {
                return this.registrationNumberField;
            }
            set {
                this.registrationNumberField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public int JournalID {
            get {
                return this.journalIDField;
            }
            set {
                this.journalIDField = value;
            }
        }
        
        public System.DateTime CreatedDate {
            get {
                return this.createdDateField;
            }
            set {
                this.createdDateField = value;
            }
        }

        public System.DateTime LastModifiedDate {
            get {
                return this.lastModifiedDateField;
            }
            set {
                this.lastModifiedDateField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Core/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FileInfo {
        
        private int fileVersionIDField;
        
        private bool confidentialField;
        
        private string nameField;
        
        private string extensionField;
        
        private int sizeField;
        
        private System.DateTime createdDateField;
        
        private int minorVersionField;
        
        private bool minorVersionFieldSpecified;
        
        private int majorVersionField;
        
        private bool majorVersionFieldSpecified;
        
        private Markant[] markantField;
        
        private SignInfo[] eSignField;
        
        public int FileVersionID {
            get {
                return this.fileVersionIDField;
            }
            set {
                this.fileVersionIDField = value;
            }
        }
        
        public bool Confidential {
            get {
                return this.confidentialField;
            }
            set {
                this.confidentialField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string Extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        public int Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }
        
        public System.DateTime CreatedDate {
            get {
                return this.createdDateField;
            }
            set {
                this.createdDateField = value;
            }
        }

        public int MinorVersion {
            get {
                return this.minorVersionField;
            }
            set {
                this.minorVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinorVersionSpecified {
            get {
                return this.minorVersionFieldSpecified;
            }
            set {
                this.minorVersionFieldSpecified = value;
            }
        }
        
        public int MajorVersion {
            get {
                return this.majorVersionField;
            }
            set {
                this.majorVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MajorVersionSpecified {
            get {
                return this.majorVersionFieldSpecified;
            }
            set {
                this.majorVersionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Markant")]
        public Markant[] Markant {
            get {
                return this.markantField;
            }
            set {
                this.markantField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ESign")]
        public SignInfo[] ESign {
            get {
                return this.eSignField;
            }
            set {
                this.eSignField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OperationSignInfo))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Core/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignInfo {
        
        private int operationIDField;
        
        private string operationNameField;
        
        private int operationTypeIDField;
        
        private int objectIDField;
        
        private int objectTypeIDField;        
                
        private string objectTypeNameField;

        private int userIDField;
        
        private int physicalUserIDField;
        
        private bool physicalUserIDFieldSpecified;
        
        private string userSIDField;
        
        private int keyIDField;
        
        private bool keyIDFieldSpecified;
        
        private System.DateTime signDateField;
        
        private int versionField;
        
        private bool versionFieldSpecified;
        
        private byte[] signBodyField;
        
        public int OperationID {
            get {
                return this.operationIDField;
            }
            set {
                this.operationIDField = value;
            }
        }
        
        public string OperationName {
            get {
                return this.operationNameField;
            }
            set {
                this.operationNameField = value;
            }
        }
        
        public int OperationTypeID {
            get {
                return this.operationTypeIDField;
            }
            set {
                this.operationTypeIDField = value;
            }
        }
        
        public int ObjectID {
            get {
                return this.objectIDField;
            }
            set {
                this.objectIDField = value;
            }
        }
        
        public int ObjectTypeID {
            get {
                return this.objectTypeIDField;
            }
            set {
                this.objectTypeIDField = value;
            }
        }
        
        public string ObjectTypeName {
            get {
                return this.objectTypeNameField;
            }
            set {
                this.objectTypeNameField = value;
            }
        }

        public int UserID {
            get {
                return this.userIDField;
            }
            set {
                this.userIDField = value;
            }
        }
        
        public int PhysicalUserID {
            get {
                return this.physicalUserIDField;
            }
            set {
                this.physicalUserIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PhysicalUserIDSpecified {
            get {
                return this.physicalUserIDFieldSpecified;
            }
            set {
                this.physicalUserIDFieldSpecified = value;
            }
        }
        
        public string UserSID {
            get {
                return this.userSIDField;
            }
            set {
                this.userSIDField = value;
            }
        }
        
        public int KeyID {
            get {
                return this.keyIDField;
            }
            set {
                this.keyIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KeyIDSpecified {
            get {
                return this.keyIDFieldSpecified;
            }
            set {
                this.keyIDFieldSpecified = value;
            }
        }
        
        public System.DateTime SignDate {
            get {
                return this.signDateField;
            }
            set {
                this.signDateField = value;
            }
        }
        
        public int Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VersionSpecified {
            get {
                return this.versionFieldSpecified;
            }
            set {
                this.versionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] SignBody {
            get {
                return this.signBodyField;
            }
            set {
                this.signBodyField = value;
            }
        }

    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Core/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OperationSignInfo : SignInfo {
        
        private SignInfo[] childObjectSignField;
        
        [System.Xml.Serialization.XmlElementAttribute("ChildObjectSign")]
        public SignInfo[] ChildObjectSign {
            get {
                return this.childObjectSignField;
            }
            set {
                this.childObjectSignField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class UpdateReportData : ReportDataBase {

        private bool exactFileListField;

        private int[] fileVersionField;
        
        private InstructionSign eSignField;

        public bool ExactFileList {
            get {
                return this.exactFileListField;
            }
            set {
                this.exactFileListField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("FileVersion")]
        public int[] FileVersion {
            get {
                return this.fileVersionField;
            }
            set {
                this.fileVersionField = value;
            }
        }

        public InstructionSign ESign {
            get {
                return this.eSignField;
            }
            set {
                this.eSignField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SendInstructionSign))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class InstructionSign {
        
        private int versionField;
        
        private int operationTypeIDField;
        
        private byte[] instructionSign1Field;
        
        private byte[] operationSignField;
        
        public int Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        public int OperationTypeID {
            get {
                return this.operationTypeIDField;
            }
            set {
                this.operationTypeIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("InstructionSign", DataType="base64Binary")]
        public byte[] InstructionSign1 {
            get {
                return this.instructionSign1Field;
            }
            set {
                this.instructionSign1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] OperationSign {
            get {
                return this.operationSignField;
            }
            set {
                this.operationSignField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SendInstructionSign : InstructionSign {
        
        private int instructionIDField;
        
        public int InstructionID {
            get {
                return this.instructionIDField;
            }
            set {
                this.instructionIDField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class UpdateInstructionData {
        
        private int instructionTypeIDField;
        
        private int eRCIDField;
        
        private bool eRCIDFieldSpecified;
        
        private int documentCopyIDField;
        
        private bool documentCopyIDFieldSpecified;
        
        private SendType sendTypeField;
        
        private bool reportToExecutiveField;
        
        private int priorityIDField;
        
        private UpdateSingleInstructionData mainInstructionField;
        
        private UpdateSingleInstructionData[] coExecutorInstructionField;
        
        public int InstructionTypeID {
            get {
                return this.instructionTypeIDField;
            }
            set {
                this.instructionTypeIDField = value;
            }
        }
        
        public int ERCID {
            get {
                return this.eRCIDField;
            }
            set {
                this.eRCIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ERCIDSpecified {
            get {
                return this.eRCIDFieldSpecified;
            }
            set {
                this.eRCIDFieldSpecified = value;
            }
        }
        
        public int DocumentCopyID {
            get {
                return this.documentCopyIDField;
            }
            set {
                this.documentCopyIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DocumentCopyIDSpecified {
            get {
                return this.documentCopyIDFieldSpecified;
            }
            set {
                this.documentCopyIDFieldSpecified = value;
            }
        }
        
        public SendType SendType {
            get {
                return this.sendTypeField;
            }
            set {
                this.sendTypeField = value;
            }
        }
        
        public bool ReportToExecutive {
            get {
                return this.reportToExecutiveField;
            }
            set {
                this.reportToExecutiveField = value;
            }
        }
        
        public int PriorityID {
            get {
                return this.priorityIDField;
            }
            set {
                this.priorityIDField = value;
            }
        }
        
        public UpdateSingleInstructionData MainInstruction {
            get {
                return this.mainInstructionField;
            }
            set {
                this.mainInstructionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CoExecutorInstruction")]
        public UpdateSingleInstructionData[] CoExecutorInstruction {
            get {
                return this.coExecutorInstructionField;
            }
            set {
                this.coExecutorInstructionField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SingleInstructionData))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateSingleInstructionData))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SingleInstructionDataBase {
        
        private bool confidentialField;
        
        private string commentsField;
        
        private int execAuditorIDField;
        
        private bool execAuditorIDFieldSpecified;
        
        private int initiatorIDField;
        
        private bool initiatorIDFieldSpecified;
        
        private int receiverIDField;
        
        private System.DateTime startDateField;
        
        private bool startDateFieldSpecified;
        
        private System.DateTime executionDateField;
        
        private bool executionDateFieldSpecified;
        
        private int execIntervalField;
        
        private bool execIntervalFieldSpecified;
        
        private int reportReceiverIDField;
        
        private bool reportReceiverIDFieldSpecified;
        
        private string textField;
        
        private string subjectField;
        
        private int workerIDField;
        
        private bool workerIDFieldSpecified;
        
        private Markant[] markantField;
        
        public bool Confidential {
            get {
                return this.confidentialField;
            }
            set {
                this.confidentialField = value;
            }
        }
        
        public string Comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        public int ExecAuditorID {
            get {
                return this.execAuditorIDField;
            }
            set {
                this.execAuditorIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExecAuditorIDSpecified {
            get {
                return this.execAuditorIDFieldSpecified;
            }
            set {
                this.execAuditorIDFieldSpecified = value;
            }
        }
        
        public int InitiatorID {
            get {
                return this.initiatorIDField;
            }
            set {
                this.initiatorIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InitiatorIDSpecified {
            get {
                return this.initiatorIDFieldSpecified;
            }
            set {
                this.initiatorIDFieldSpecified = value;
            }
        }
        
        public int ReceiverID {
            get {
                return this.receiverIDField;
            }
            set {
                this.receiverIDField = value;
            }
        }
        
        public System.DateTime StartDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartDateSpecified {
            get {
                return this.startDateFieldSpecified;
            }
            set {
                this.startDateFieldSpecified = value;
            }
        }
        
        public System.DateTime ExecutionDate {
            get {
                return this.executionDateField;
            }
            set {
                this.executionDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExecutionDateSpecified {
            get {
                return this.executionDateFieldSpecified;
            }
            set {
                this.executionDateFieldSpecified = value;
            }
        }
        
        public int ExecInterval {
            get {
                return this.execIntervalField;
            }
            set {
                this.execIntervalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExecIntervalSpecified {
            get {
                return this.execIntervalFieldSpecified;
            }
            set {
                this.execIntervalFieldSpecified = value;
            }
        }
        
        public int ReportReceiverID {
            get {
                return this.reportReceiverIDField;
            }
            set {
                this.reportReceiverIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReportReceiverIDSpecified {
            get {
                return this.reportReceiverIDFieldSpecified;
            }
            set {
                this.reportReceiverIDFieldSpecified = value;
            }
        }
        
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        public string Subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
            }
        }
        
        public int WorkerID {
            get {
                return this.workerIDField;
            }
            set {
                this.workerIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WorkerIDSpecified {
            get {
                return this.workerIDFieldSpecified;
            }
            set {
                this.workerIDFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Markant")]
        public Markant[] Markant {
            get {
                return this.markantField;
            }
            set {
                this.markantField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.example/ContentServer/Instructions/data/201008")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class UpdateSingleInstructionData : SingleInstructionDataBase {
        
        private bool exactFileListField;
        
        private int[] fileVersionField;
        
        private InstructionSign eSignField;
        
        public bool ExactFileList {
            get {
                return this.exactFileListField;
            }
            set {
                this.exactFileListField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("FileVersion")]
        public int[] FileVersion {
            get {
                return this.fileVersionField;
            }
            set {
                this.fileVersionField = value;
            }
        }
        
        public InstructionSign ESign {
            get {
                return this.eSignField;
            }
            set {
                this.eSignField = value;
            }
        }
    }
}
