namespace TalbeVia.WebServices.Server.Interfaces {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.ru/ContentServer/BMService/201304")]
    public class CallResult {
        
        private NameValue[] outputParametersField;
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("OutputParameters", IsNullable=true)]
        public NameValue[] OutputParameters {
            get {
                return this.outputParametersField;
            }
            set {
                this.outputParametersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("List", typeof(List))]
        [System.Xml.Serialization.XmlElementAttribute("Table", typeof(Table))]
        [System.Xml.Serialization.XmlElementAttribute("Value", typeof(SimpleValue))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.ru/ContentServer/BMService/201304")]
    public class Table {
        
        private ColumnHeader[] columnsField;
        
        private Record[] recordsField;
        
        private string nameField;
        
        [System.Xml.Serialization.XmlElementAttribute("Columns")]
        public ColumnHeader[] Columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Records")]
        public Record[] Records {
            get {
                return this.recordsField;
            }
            set {
                this.recordsField = value;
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.ru/ContentServer/BMService/201304")]
    public class ColumnHeader {
        
        private string columnNameField;
        
        private Type typeField;
        
        private int orderNumberField;
        
        public string ColumnName {
            get {
                return this.columnNameField;
            }
            set {
                this.columnNameField = value;
            }
        }
        
        public Type Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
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

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.ru/ContentServer/BMService/201304")]
    public class Record {
        
        private SimpleValue[] valuesField;
        
        private int orderNumberField;
        
        [System.Xml.Serialization.XmlElementAttribute("Values")]
        public SimpleValue[] Values {
            get {
                return this.valuesField;
            }
            set {
                this.valuesField = value;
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

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.ru/ContentServer/BMService/201304")]
    public class ObjectDataRS {
        
        private NameValue[] attributesField;
        
        private RowSet[] listsField;
        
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
        public RowSet[] Lists {
            get {
                return this.listsField;
            }
            set {
                this.listsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.talbevia.ru/ContentServer/BMService/201304")]
    public class GlobalUID {
        
        private string hexField;
        
        private string reservedField;
        
        public string Hex {
            get {
                return this.hexField;
            }
            set {
                this.hexField = value;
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
}
