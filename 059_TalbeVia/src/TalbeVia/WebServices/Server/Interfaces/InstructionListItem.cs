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
   public class InstructionListItem
   {
      private int instructionIDField;

      private InstructionKind kindField;

      private int instructionTypeIDField;

      private string instructionTypeNameField;

      private InstructionState stateField;

      private int priorityIDField;

      private string priorityNameField;

      private System.DateTime sentDateTimeField;

      private bool sentDateTimeFieldSpecified;

      private System.DateTime createDateTimeField;

      private int eRCIDField;

      private bool eRCIDFieldSpecified;

      private int creatorIDField;

      private string creatorNameField;

      private int receiverIDField;

      private string receiverNameField;

      private string subjectField;

      private int resultIDField;

      private bool resultIDFieldSpecified;

      private string resultNameField;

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

      public string InstructionTypeName
      {
         get
         {
            return this.instructionTypeNameField;
         }
         set
         {
            this.instructionTypeNameField = value;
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

      public System.DateTime SentDateTime
      {
         get
         {
            return this.sentDateTimeField;
         }
         set
         {
            this.sentDateTimeField = value;
         }
      }

      [XmlIgnore]
      public bool SentDateTimeSpecified
      {
         get
         {
            return this.sentDateTimeFieldSpecified;
         }
         set
         {
            this.sentDateTimeFieldSpecified = value;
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

      public int ReceiverID
      {
         get
         {
            return this.receiverIDField;
         }
         set
         {
            this.receiverIDField = value;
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

      public string Subject
      {
         get
         {
            return this.subjectField;
         }
         set
         {
            this.subjectField = value;
         }
      }

      public int ResultID
      {
         get
         {
            return this.resultIDField;
         }
         set
         {
            this.resultIDField = value;
         }
      }

      [XmlIgnore]
      public bool ResultIDSpecified
      {
         get
         {
            return this.resultIDFieldSpecified;
         }
         set
         {
            this.resultIDFieldSpecified = value;
         }
      }

      public string ResultName
      {
         get
         {
            return this.resultNameField;
         }
         set
         {
            this.resultNameField = value;
         }
      }
   }
}
