using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace TalbeVia.WebServices.Server.Interfaces
{
   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/BMService/201304")]
   public class CallResultRS
   {
      private NameValue[] outputParametersField;

      private object itemField;

      [XmlElementAttribute("OutputParameters", IsNullable = true)]
      public NameValue[] OutputParameters
      {
         get
         {
            return this.outputParametersField;
         }
         set
         {
            this.outputParametersField = value;
         }
      }

      [XmlElementAttribute("List", typeof(List))]
      [XmlElementAttribute("RowSet", typeof(RowSet))]
      [XmlElementAttribute("Value", typeof(SimpleValue))]
      public object Item
      {
         get
         {
            return this.itemField;
         }
         set
         {
            this.itemField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/BMService/201304")]
   public class List
   {
      private SimpleValue[] valuesField;

      private string reservedField;

      [XmlElementAttribute("Values")]
      public SimpleValue[] Values
      {
         get
         {
            return this.valuesField;
         }
         set
         {
            this.valuesField = value;
         }
      }

      [XmlAttributeAttribute()]
      public string Reserved
      {
         get
         {
            return this.reservedField;
         }
         set
         {
            this.reservedField = value;
         }
      }
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/BMService/201304")]
   public class RowSet
   {
      private Row[] rowsField;

      private int widthField;

      private string nameField;

      [XmlElementAttribute("Rows")]
      public Row[] Rows
      {
         get
         {
            return this.rowsField;
         }
         set
         {
            this.rowsField = value;
         }
      }

      public int Width
      {
         get
         {
            return this.widthField;
         }
         set
         {
            this.widthField = value;
         }
      }

      public string Name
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
   }

   [GeneratedCodeAttribute("wsdl", "4.0.30319.18020")]
   [SerializableAttribute()]
   [DebuggerStepThroughAttribute()]
   [DesignerCategoryAttribute("code")]
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/BMService/201304")]
   public class Row
   {
      private NameValue[] cellsField;

      private int orderNumberField;

      [XmlElementAttribute("Cells")]
      public NameValue[] Cells
      {
         get
         {
            return this.cellsField;
         }
         set
         {
            this.cellsField = value;
         }
      }

      public int OrderNumber
      {
         get
         {
            return this.orderNumberField;
         }
         set
         {
            this.orderNumberField = value;
         }
      }
   }
}
