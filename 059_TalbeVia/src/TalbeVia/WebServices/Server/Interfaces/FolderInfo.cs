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
   public class FolderInfo
   {
      private int idField;

      private string nameField;

      private int parentFolderIDField;

      private FolderType typeField;

      private string commentsField;

      private string creatorField;

      private System.DateTime createdDateTimeField;

      private bool enabledField;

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

      public int ParentFolderID
      {
         get
         {
            return this.parentFolderIDField;
         }
         set
         {
            this.parentFolderIDField = value;
         }
      }

      public FolderType Type
      {
         get
         {
            return this.typeField;
         }
         set
         {
            this.typeField = value;
         }
      }

      public string Comments
      {
         get
         {
            return this.commentsField;
         }
         set
         {
            this.commentsField = value;
         }
      }

      public string Creator
      {
         get
         {
            return this.creatorField;
         }
         set
         {
            this.creatorField = value;
         }
      }

      public System.DateTime CreatedDateTime
      {
         get
         {
            return this.createdDateTimeField;
         }
         set
         {
            this.createdDateTimeField = value;
         }
      }

      public bool Enabled
      {
         get
         {
            return this.enabledField;
         }
         set
         {
            this.enabledField = value;
         }
      }
   }
}
