using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace TalbeVia.WebServices.Server.Interfaces
{
   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   public class ObjectSignData
   {
      private int objectIDField;

      private byte[] signField;

      public int ObjectID
      {
         get
         {
            return this.objectIDField;
         }
         set
         {
            this.objectIDField = value;
         }
      }

      [XmlElementAttribute(DataType = "base64Binary")]
      public byte[] Sign
      {
         get
         {
            return this.signField;
         }
         set
         {
            this.signField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   public class OperationSignData
   {
      private int objectIDField;

      private int operationTypeIDField;

      private ObjectSignData[] childObjectSignField;

      private byte[] signField;

      public int ObjectID
      {
         get
         {
            return this.objectIDField;
         }
         set
         {
            this.objectIDField = value;
         }
      }

      public int OperationTypeID
      {
         get
         {
            return this.operationTypeIDField;
         }
         set
         {
            this.operationTypeIDField = value;
         }
      }

      [XmlElementAttribute("ChildObjectSign")]
      public ObjectSignData[] ChildObjectSign
      {
         get
         {
            return this.childObjectSignField;
         }
         set
         {
            this.childObjectSignField = value;
         }
      }

      [XmlElementAttribute(DataType = "base64Binary")]
      public byte[] Sign
      {
         get
         {
            return this.signField;
         }
         set
         {
            this.signField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   public class DocumentOperationData
   {
      private int documentIDField;

      private int operationTypeIDField;

      private OperationStatus operationStatusField;

      private OperationSignData operationSignField;

      public int DocumentID
      {
         get
         {
            return this.documentIDField;
         }
         set
         {
            this.documentIDField = value;
         }
      }

      public int OperationTypeID
      {
         get
         {
            return this.operationTypeIDField;
         }
         set
         {
            this.operationTypeIDField = value;
         }
      }

      public OperationStatus OperationStatus
      {
         get
         {
            return this.operationStatusField;
         }
         set
         {
            this.operationStatusField = value;
         }
      }

      public OperationSignData OperationSign
      {
         get
         {
            return this.operationSignField;
         }
         set
         {
            this.operationSignField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   public class ConstraintFilter
   {
      private ConstraintFilterPARAMETER[] pARAMETERSField;

      private int filterIDField;

      [XmlArrayItemAttribute("PARAMETER", IsNullable = false)]
      public ConstraintFilterPARAMETER[] PARAMETERS
      {
         get
         {
            return this.pARAMETERSField;
         }
         set
         {
            this.pARAMETERSField = value;
         }
      }

      [XmlAttributeAttribute()]
      public int FilterID
      {
         get
         {
            return this.filterIDField;
         }
         set
         {
            this.filterIDField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   public class ConstraintFilterPARAMETER
   {
      private string nameField;

      private string valueField;

      [XmlAttributeAttribute()]
      public string name
      {
         get
         {
            return this.nameField;
         }
         set
         {
            this.nameField = value;
         }
      }

      [XmlAttributeAttribute()]
      public string value
      {
         get
         {
            return this.valueField;
         }
         set
         {
            this.valueField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   [XmlIncludeAttribute(typeof(ConstraintComparison))]
   [XmlIncludeAttribute(typeof(ConstraintInQuery))]
   public class ConstraintAttribute
   {
      private string fieldField;

      [XmlAttributeAttribute()]
      public string Field
      {
         get
         {
            return this.fieldField;
         }
         set
         {
            this.fieldField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   public class ConstraintComparison : ConstraintAttribute
   {
      private string valueField;

      [XmlAttributeAttribute()]
      public string Value
      {
         get
         {
            return this.valueField;
         }
         set
         {
            this.valueField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   public class ConstraintInQuery : ConstraintAttribute
   {
      private ConstraintGroups cONSTRAINTSField;

      private string objectFieldField;

      private string objectNameField;

      public ConstraintGroups CONSTRAINTS
      {
         get
         {
            return this.cONSTRAINTSField;
         }
         set
         {
            this.cONSTRAINTSField = value;
         }
      }

      [XmlAttributeAttribute()]
      public string ObjectField
      {
         get
         {
            return this.objectFieldField;
         }
         set
         {
            this.objectFieldField = value;
         }
      }

      [XmlAttributeAttribute()]
      public string ObjectName
      {
         get
         {
            return this.objectNameField;
         }
         set
         {
            this.objectNameField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   [XmlIncludeAttribute(typeof(Constraints))]
   public class ConstraintGroups
   {
      private object[] itemsField;

      private ItemsChoiceType[] itemsElementNameField;

      [XmlElementAttribute("AND", typeof(ConstraintGroups))]
      [XmlElementAttribute("EQUAL", typeof(ConstraintComparison))]
      [XmlElementAttribute("FILTER", typeof(ConstraintFilter))]
      [XmlElementAttribute("GREAT", typeof(ConstraintComparison))]
      [XmlElementAttribute("IN", typeof(ConstraintComparison))]
      [XmlElementAttribute("INQUERY", typeof(ConstraintInQuery))]
      [XmlElementAttribute("ISNOTNULL", typeof(ConstraintAttribute))]
      [XmlElementAttribute("ISNULL", typeof(ConstraintAttribute))]
      [XmlElementAttribute("LESS", typeof(ConstraintComparison))]
      [XmlElementAttribute("LIKE", typeof(ConstraintComparison))]
      [XmlElementAttribute("NOT", typeof(ConstraintGroups))]
      [XmlElementAttribute("NOTEQUAL", typeof(ConstraintComparison))]
      [XmlElementAttribute("NOTGREAT", typeof(ConstraintComparison))]
      [XmlElementAttribute("NOTLESS", typeof(ConstraintComparison))]
      [XmlElementAttribute("OR", typeof(ConstraintGroups))]
      [XmlChoiceIdentifierAttribute("ItemsElementName")]
      public object[] Items
      {
         get
         {
            return this.itemsField;
         }
         set
         {
            this.itemsField = value;
         }
      }

      [XmlElementAttribute("ItemsElementName")]
      [XmlIgnoreAttribute()]
      public ItemsChoiceType[] ItemsElementName
      {
         get
         {
            return this.itemsElementNameField;
         }
         set
         {
            this.itemsElementNameField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   public class Constraints : ConstraintGroups
   {
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Core/data/201008")]
   public class SortedField
   {
      private string propertyNameField;

      private SortOrder orderField;

      public string PropertyName
      {
         get
         {
            return this.propertyNameField;
         }
         set
         {
            this.propertyNameField = value;
         }
      }

      public SortOrder Order
      {
         get
         {
            return this.orderField;
         }
         set
         {
            this.orderField = value;
         }
      }
   }
}
