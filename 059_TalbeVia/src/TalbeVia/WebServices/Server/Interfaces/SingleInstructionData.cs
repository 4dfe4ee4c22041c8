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
   public class SingleInstructionData : SingleInstructionDataBase
   {
      private int instructionIDField;

      private int parentIDField;

      private bool parentIDFieldSpecified;

      private int orderField;

      private bool orderFieldSpecified;

      private int creatorIDField;

      private string creatorNameField;

      private System.DateTime createDateTimeField;

      private string execAuditorNameField;

      private string initiatorNameField;

      private string receiverNameField;

      private string reportReceiverNameField;

      private string workerNameField;

      private int sendTypeIDField;

      private bool sendTypeIDFieldSpecified;

      private string sentTypeField;

      private int instructionTypeIDField;

      private string instructionTypeField;

      private int instructionStateIDField;

      private int operationIDField;

      private bool operationIDFieldSpecified;

      private string operationField;

      private InstructionState stateField;

      private int versionCountField;

      private bool versionCountFieldSpecified;

      private string instructionResultField;

      private int reportIDField;

      private bool reportIDFieldSpecified;

      private bool viewFlagField;

      private FileInfo[] filesField;

      private SignInfo[] eSignsField;

      private OperationSignInfo[] operationESignsField;

      public int InstructionID
      {
         get
         {
            return this.instructionIDField;
         }
         set
         {
            this.instructionIDField = value;
         }
      }

      public int ParentID
      {
         get
         {
            return this.parentIDField;
         }
         set
         {
            this.parentIDField = value;
         }
      }

      [XmlIgnore]
      public bool ParentIDSpecified
      {
         get
         {
            return this.parentIDFieldSpecified;
         }
         set
         {
            this.parentIDFieldSpecified = value;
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

      [XmlIgnore]
      public bool OrderSpecified
      {
         get
         {
            return this.orderFieldSpecified;
         }
         set
         {
            this.orderFieldSpecified = value;
         }
      }

      public int CreatorID
      {
         get
         {
            return this.creatorIDField;
         }
         set
         {
            this.creatorIDField = value;
         }
      }

      public string CreatorName
      {
         get
         {
            return this.creatorNameField;
         }
         set
         {
            this.creatorNameField = value;
         }
      }

      public System.DateTime CreateDateTime
      {
         get
         {
            return this.createDateTimeField;
         }
         set
         {
            this.createDateTimeField = value;
         }
      }

      public string ExecAuditorName
      {
         get
         {
            return this.execAuditorNameField;
         }
         set
         {
            this.execAuditorNameField = value;
         }
      }

      public string InitiatorName
      {
         get
         {
            return this.initiatorNameField;
         }
         set
         {
            this.initiatorNameField = value;
         }
      }

      public string ReceiverName
      {
         get
         {
            return this.receiverNameField;
         }
         set
         {
            this.receiverNameField = value;
         }
      }

      public string ReportReceiverName
      {
         get
         {
            return this.reportReceiverNameField;
         }
         set
         {
            this.reportReceiverNameField = value;
         }
      }

      public string WorkerName
      {
         get
         {
            return this.workerNameField;
         }
         set
         {
            this.workerNameField = value;
         }
      }

      public int SendTypeID
      {
         get
         {
            return this.sendTypeIDField;
         }
         set
         {
            this.sendTypeIDField = value;
         }
      }

      [XmlIgnore]
      public bool SendTypeIDSpecified
      {
         get
         {
            return this.sendTypeIDFieldSpecified;
         }
         set
         {
            this.sendTypeIDFieldSpecified = value;
         }
      }

      public string SentType
      {
         get
         {
            return this.sentTypeField;
         }
         set
         {
            this.sentTypeField = value;
         }
      }

      public int InstructionTypeID
      {
         get
         {
            return this.instructionTypeIDField;
         }
         set
         {
            this.instructionTypeIDField = value;
         }
      }

      public string InstructionType
      {
         get
         {
            return this.instructionTypeField;
         }
         set
         {
            this.instructionTypeField = value;
         }
      }

      public int InstructionStateID
      {
         get
         {
            return this.instructionStateIDField;
         }
         set
         {
            this.instructionStateIDField = value;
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

      public InstructionState State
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

      public int VersionCount
      {
         get
         {
            return this.versionCountField;
         }
         set
         {
            this.versionCountField = value;
         }
      }

      [XmlIgnore]
      public bool VersionCountSpecified
      {
         get
         {
            return this.versionCountFieldSpecified;
         }
         set
         {
            this.versionCountFieldSpecified = value;
         }
      }

      public string InstructionResult
      {
         get
         {
            return this.instructionResultField;
         }
         set
         {
            this.instructionResultField = value;
         }
      }

      public int ReportID
      {
         get
         {
            return this.reportIDField;
         }
         set
         {
            this.reportIDField = value;
         }
      }

      [XmlIgnore]
      public bool ReportIDSpecified
      {
         get
         {
            return this.reportIDFieldSpecified;
         }
         set
         {
            this.reportIDFieldSpecified = value;
         }
      }

      public bool ViewFlag
      {
         get
         {
            return this.viewFlagField;
         }
         set
         {
            this.viewFlagField = value;
         }
      }

      [XmlElementAttribute("Files")]
      public FileInfo[] Files
      {
         get
         {
            return this.filesField;
         }
         set
         {
            this.filesField = value;
         }
      }

      [XmlElementAttribute("ESigns")]
      public SignInfo[] ESigns
      {
         get
         {
            return this.eSignsField;
         }
         set
         {
            this.eSignsField = value;
         }
      }

      [XmlElementAttribute("OperationESigns")]
      public OperationSignInfo[] OperationESigns
      {
         get
         {
            return this.operationESignsField;
         }
         set
         {
            this.operationESignsField = value;
         }
      }
   }
}
