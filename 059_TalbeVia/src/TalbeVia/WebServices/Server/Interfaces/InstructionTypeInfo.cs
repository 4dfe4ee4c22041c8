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
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/Instructions/data/201008")]
   public class InstructionTypeInfo
   {
      private int idField;

      private string nameField;

      private int operationIDField;

      private bool operationIDFieldSpecified;

      private string operationField;

      private string textField;

      private bool reportFlagField;

      private bool useControlField;

      public int ID
      {
         get
         {
            return this.idField;
         }
         set
         {
            this.idField = value;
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

      public int OperationID
      {
         get
         {
            return this.operationIDField;
         }
         set
         {
            this.operationIDField = value;
         }
      }

      [XmlIgnore]
      public bool OperationIDSpecified
      {
         get
         {
            return this.operationIDFieldSpecified;
         }
         set
         {
            this.operationIDFieldSpecified = value;
         }
      }

      public string Operation
      {
         get
         {
            return this.operationField;
         }
         set
         {
            this.operationField = value;
         }
      }

      public string Text
      {
         get
         {
            return this.textField;
         }
         set
         {
            this.textField = value;
         }
      }

      public bool ReportFlag
      {
         get
         {
            return this.reportFlagField;
         }
         set
         {
            this.reportFlagField = value;
         }
      }

      public bool UseControl
      {
         get
         {
            return this.useControlField;
         }
         set
         {
            this.useControlField = value;
         }
      }
   }
}
