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
   public class InstructionInfo
   {
      private int instructionIDField;

      private InstructionKind kindField;

      private int eRCIDField;

      private bool eRCIDFieldSpecified;

      private int documentCopyIDField;

      private bool documentCopyIDFieldSpecified;

      private SendType sendTypeField;

      private bool reportToExecutiveField;

      private int priorityIDField;

      private string priorityNameField;

      private DocumentInfo attachedDocumentField;
      private SingleInstructionData[] instructionField;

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

      public InstructionKind Kind
      {
         get
         {
            return this.kindField;
         }
         set
         {
            this.kindField = value;
         }
      }

      public int ERCID
      {
         get
         {
            return this.eRCIDField;
         }
         set
         {
            this.eRCIDField = value;
         }
      }

      [XmlIgnore]
      public bool ERCIDSpecified
      {
         get
         {
            return this.eRCIDFieldSpecified;
         }
         set
         {
            this.eRCIDFieldSpecified = value;
         }
      }

      public int DocumentCopyID
      {
         get
         {
            return this.documentCopyIDField;
         }
         set
         {
            this.documentCopyIDField = value;
         }
      }

      [XmlIgnore]
      public bool DocumentCopyIDSpecified
      {
         get
         {
            return this.documentCopyIDFieldSpecified;
         }
         set
         {
            this.documentCopyIDFieldSpecified = value;
         }
      }

      public SendType SendType
      {
         get
         {
            return this.sendTypeField;
         }
         set
         {
            this.sendTypeField = value;
         }
      }

      public bool ReportToExecutive
      {
         get
         {
            return this.reportToExecutiveField;
         }
         set
         {
            this.reportToExecutiveField = value;
         }
      }

      public int PriorityID
      {
         get
         {
            return this.priorityIDField;
         }
         set
         {
            this.priorityIDField = value;
         }
      }

      public string PriorityName
      {
         get
         {
            return this.priorityNameField;
         }
         set
         {
            this.priorityNameField = value;
         }
      }

      public DocumentInfo AttachedDocument
      {
         get
         {
            return this.attachedDocumentField;
         }
         set
         {
            this.attachedDocumentField = value;
         }
      }

      [XmlElementAttribute("Instruction")]
      public SingleInstructionData[] Instruction
      {
         get
         {
            return this.instructionField;
         }
         set
         {
            this.instructionField = value;
         }
      }
   }
}
