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
   [XmlTypeAttribute(Namespace = "http://schemas.vendor.example/ContentServer/BMService/201304")]
   public class DocOperationInfo
   {
      private long operationIDField;

      private long documentIDField;

      private long operationTypeIDField;

      private long userIDField;

      private string userNameField;

      private DocOperationState stateField;

      private int orderField;

      private OperationSignInfo signField;

      public long OperationID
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

      public long DocumentID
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

      public long OperationTypeID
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

      public long UserID
      {
         get
         {
            return this.userIDField;
         }
         set
         {
            this.userIDField = value;
         }
      }

      public string UserName
      {
         get
         {
            return this.userNameField;
         }
         set
         {
            this.userNameField = value;
         }
      }

      public DocOperationState State
      {
         get
         {
            return this.stateField;
         }
         set
         {
            this.stateField = value;
         }
      }

      public int Order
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

      public OperationSignInfo Sign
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
}
