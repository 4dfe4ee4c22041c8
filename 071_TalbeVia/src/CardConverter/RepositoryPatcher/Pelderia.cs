using System;
using TalbeVia.Repository;
using TalbeVia.Server.Repository;
using RepositoryClass = TalbeVia.Server.Repository.RepositoryClass;
using RepositoryModule = TalbeVia.Server.Repository.RepositoryModule;
using ReferenceAttribute = TalbeVia.Server.Repository.ReferenceAttribute;
using Entity = TalbeVia.Server.Repository.Entity;
using LinkedAttribute = TalbeVia.Server.Repository.LinkedAttribute;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic;


namespace TalbeVia.CardConverter.RepositoryPatcher
{
    /// <summary>
    /// Patch step that builds link tables for multi-valued fields and rewires lookup references on
    /// several document types. All lookups here are cast directly and are not null-checked, so
    /// every named entity must exist.
    /// </summary>
    class Pelderia : IRepositoryPatcher
    {
        private const string VisibleIndex = "-1";
        private const string ValueLength = "0";
        private const int KeyNumber = 0;
        private const string AutoSearchIndex = "-1";

        /// <summary>
        /// Defaults to true, which makes Patch run only the older routine and return. Everything
        /// after the early return runs only when this is set to false before Patch is called.
        /// </summary>
        public bool UseOldPatch = true;

        #region IRepositoryPatcher Members

        public void Patch(RepositoryClass repository)
        {
            // The early return skips the final UpdateData call here. Persisting in that path is
            // left to FEFas.
            if (UseOldPatch)
            {
                FixedError.FEFas();
                return;
            }
            Entity item;

            // The new entity is added to the module and then ReplaceModule is called. That call
            // comes before the entity is configured further, so later lookups see it.
            RepositoryModule module = (RepositoryModule)repository.GetModule("FlexCards");
            item = module.AddEntity("GRK_MULTICORR",
                                false,
                                "GRK_MULTICORR",
                                string.Empty, // ParentEntityName
                                null, // ServerView
                                string.Empty, // ServiceEntity
                                string.Empty, // Category
                                "Связка корреспонденты документа", // Представление
                                string.Empty, // RestrictionAttribute
                                false);// SqlView
            repository.ReplaceModule(module);

            // Applied to each newly created link entity right after it is registered.
            FixedError.ResetRightConstraint(item);


            // DocID and CorrID are both name keys, so together they identify one row of the link
            // table. DocID points at the base DOCUMENT type, which lets one table serve several
            // document types.
            item.AddReference("DocID", // Name
                  "ListItem", // ClientEditable
                  "DocID", // AddToSchema
                  null, // KeyType 
                  false, // IsForeignKey
                  false, // IsRestrictView
                  false, // IsReadOnly
                  true, // IsNameKey
                  null, //  AttributeSQLFormatString
                  null, // WordTemplate
                  null, // NameTemplate
                  "Optional", // ReferenceCheckType
                  "Optional", // CascadeDelete
                  "DOCUMENT", // ReferenceEntity
                  "-1", //VisibleIndex
                  "0", //ValueLength
                  0, //TDC
                  "",//TDTable
                  DataTypes.String,
                  "-1");

            item.AddReference("CorrID", // Name
                  "ListItem", // ClientEditable
                  "CorrID", // AddToSchema
                  null, // KeyType 
                  false, // IsForeignKey
                  false, // IsRestrictView
                  false, // IsReadOnly
                  true, // IsNameKey
                  null, //  AttributeSQLFormatString
                  null, // WordTemplate
                  null, // NameTemplate
                  "Optional", // ReferenceCheckType
                  "Optional", // CascadeDelete
                  "MEMBER", // ReferenceEntity
                  "-1", //VisibleIndex
                  "0", //ValueLength
                  0, //TDC
                  "",//TDTable
                  DataTypes.String,
                  "-1");

            // A direct cast: an unknown name gives null and the next call throws
            // NullReferenceException. A non-Entity result throws InvalidCastException.
            item = (Entity)repository.GetEntity("DOCUMENT_1000");

            // Uses the GRK_MULTICORR table defined above. DocID is the side of this document, and
            // CorrID is the MEMBER side.
            item.AddMany2ManyChild("Correspondents", // Name
                       "AllAttributes", // ClientEditable
                       "MEMBER", // ChildEntity
                       string.Empty, // Join
                       "GRK_MULTICORR", // LinkedEntity 
                       "DocID", // MainLinkedAttribute
                       "CorrID"); // DataLinkedAttribute


            // The second GetEntity call returns the same entity again. The list child exposes the
            // rows of the link table directly.
            item = (Entity)repository.GetEntity("DOCUMENT_1000");
            item.AddOne2ManyChild("CORRESPONDENTS_IN_DOCUMENT_1000_LIST", // Name
                  "AllAttributes", // ClientEditable
                 "GRK_MULTICORR",
                  string.Empty,
                  "DocID",
                  false);// LinkedAttribute



            // The old single-valued fields and their display names are dropped before new
            // references are added. Some new fields reuse these names, and adding them first would
            // collide with the existing ones.
            item.RemoveAttribute("Correspondent");
            item.RemoveAttribute("DeliveryType");
            item.RemoveAttribute("Offence");
            item.RemoveAttribute("ControlType");
            item.RemoveAttribute("ControlClerk");
            item.RemoveAttribute("ControlTypeName");
            item.RemoveAttribute("ControlClerkName");
            item.RemoveAttribute("OffenceName");

            // These joins served the removed display attributes. They are removed so that the
            // linked attributes below generate their own.
            item.RemoveJoin("v");
            item.RemoveJoin("v1");
            item.RemoveJoin("v3");

            // Each reference is followed by a LinkedAttribute that shows the Name field of the
            // referenced entity. The reference holds the key, and the linked attribute holds the
            // caption shown on the card.
            ReferenceAttribute attr = item.AddReference("OffenceID", // Name
       "AllAttributes", // ClientEditable
       "Offence", // AddToSchema
       null, // KeyType 
       false, // IsForeignKey
       false, // IsRestrictView
       false, // IsReadOnly
       false, // IsNameKey
       null, //  AttributeSQLFormatString
       null, // WordTemplate
       null, // NameTemplate
       "Optional", // ReferenceCheckType
       "Optional", // CascadeDelete
       "OFFENCES", // ReferenceEntity
       "-1", //VisibleIndex
       "0", //ValueLength
       0, //TDC
       "",//TDTable
       DataTypes.String,
       "-1");

            // The Chars28 slot carries the caption shown on the card.
            LinkedAttribute la = new LinkedAttribute(attr,
                "Offence", // Name
               "AllAttributes", // ClientEditable
                "Name", // DisplayedField
               "Сфера деятельности",//Chars28 
               null, // OriginalName 
               0, // TDC 
               null, // TDTable
                null, // Category
             null, // ClientEncoding
           "Unused", // ClientHTML
              "Unused", // AddToSchema
                "-1",
                "-1");
            // Must be added after its reference exists, because the linked attribute is built from
            // attr.
            item.AddAttribute(la);



            // Replaces the removed ControlType and ControlTypeName pair with a reference to
            // CONTROLTYPE.
            attr = item.AddReference("ControlTypeID", // Name
      "AllAttributes", // ClientEditable
      "ControlType", // AddToSchema
      null, // KeyType 
      false, // IsForeignKey
      false, // IsRestrictView
      false, // IsReadOnly
      false, // IsNameKey
      null, //  AttributeSQLFormatString
      null, // WordTemplate
      null, // NameTemplate
      "Optional", // ReferenceCheckType
      "Optional", // CascadeDelete
      "CONTROLTYPE", // ReferenceEntity
      "-1", //VisibleIndex
      "0", //ValueLength
      0, //TDC
      "",//TDTable
      DataTypes.String,
      "-1");

            la = new LinkedAttribute(attr,
              "ControlType", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Вид контроля",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);



            // ControlClerk now points at USER.
            attr = item.AddReference("ControlClerkID", // Name
      "AllAttributes", // ClientEditable
      "ControlClerk", // AddToSchema
      null, // KeyType 
      false, // IsForeignKey
      false, // IsRestrictView
      false, // IsReadOnly
      false, // IsNameKey
      null, //  AttributeSQLFormatString
      null, // WordTemplate
      null, // NameTemplate
      "Optional", // ReferenceCheckType
      "Optional", // CascadeDelete
      "USER", // ReferenceEntity
      "-1", //VisibleIndex
      "0", //ValueLength
      0, //TDC
      "",//TDTable
      DataTypes.String,
      "-1");

            la = new LinkedAttribute(attr,
              "ControlClerk", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Ответственный исполнитель",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);





            // DOCUMENT_1003 shares the GRK_MULTICORR table with DOCUMENT_1000. Rows are told apart
            // by DocID.
            item = (Entity)repository.GetEntity("DOCUMENT_1003");

            item.AddMany2ManyChild("Correspondents", // Name
                      "AllAttributes", // ClientEditable
                      "MEMBER", // ChildEntity
                      string.Empty, // Join
                      "GRK_MULTICORR", // LinkedEntity 
                      "DocID", // MainLinkedAttribute
                      "CorrID"); // DataLinkedAttribute


            item = (Entity)repository.GetEntity("DOCUMENT_1003");
            item.AddOne2ManyChild("CORRESPONDENTS_IN_DOCUMENT_1003_LIST", // Name
                  "AllAttributes", // ClientEditable
                 "GRK_MULTICORR",
                  string.Empty,
                  "DocID",
                  false);// LinkedAttribute


            // ExecutorName and SignPersonName are removed here, then recreated below as references
            // under the same names.
            item.RemoveAttribute("Adressat");
            item.RemoveAttribute("Executor");
            item.RemoveAttribute("SignPerson");
            item.RemoveAttribute("DeliveryType");
            item.RemoveAttribute("ExecutorName");
            item.RemoveAttribute("SignPersonName");

            item.RemoveJoin("v");
            item.RemoveJoin("v1");


            // The name of the reference is ExecutorName, and the linked attribute is Executor.
            // This is the reverse of the ID and display pattern used on DOCUMENT_1000.
            attr = item.AddReference("ExecutorName", // Name
        "AllAttributes", // ClientEditable
        "Executor", // AddToSchema
        null, // KeyType 
        false, // IsForeignKey
        false, // IsRestrictView
        false, // IsReadOnly
        false, // IsNameKey
        null, //  AttributeSQLFormatString
        null, // WordTemplate
        null, // NameTemplate
        "Optional", // ReferenceCheckType
        "Optional", // CascadeDelete
        "USER", // ReferenceEntity
        "-1", //VisibleIndex
        "0", //ValueLength
        0, //TDC
        "",//TDTable
        DataTypes.String,
        "-1");

            la = new LinkedAttribute(attr,
              "Executor", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Исполнитель",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);


            attr = item.AddReference("SignPersonName", // Name
         "AllAttributes", // ClientEditable
         "SignPerson", // AddToSchema
         null, // KeyType 
         false, // IsForeignKey
         false, // IsRestrictView
         false, // IsReadOnly
         false, // IsNameKey
         null, //  AttributeSQLFormatString
         null, // WordTemplate
         null, // NameTemplate
         "Optional", // ReferenceCheckType
         "Optional", // CascadeDelete
         "USER", // ReferenceEntity
         "-1", //VisibleIndex
         "0", //ValueLength
         0, //TDC
         "",//TDTable
         DataTypes.String,
         "-1");

            la = new LinkedAttribute(attr,
              "SignPerson", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Подписал",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);

            // The module is fetched again after ReplaceModule, so each new entity is added to the
            // current module.
            module = (RepositoryModule)repository.GetModule("FlexCards");
            // Unlike the link tables, this entity has a table, an alias "nd", a server view and
            // the service entity DOCUMENT. It serves as the parent assigned to DOCUMENT_1004
            // below.
            item = module.AddEntity("ABSTRACTNORMDOC",
                                false,
                                "GRK_CSNORMDOC",
                                "nd",
                                "GRK_VIEWCSNORMDOC",
                                "DOCUMENT",
                                "ABSTRACTNORMDOC",
                                "Абстрактный нормативный документ", // Представление
                                string.Empty,// RestrictionAttribute
                                false);// SqlView
            repository.ReplaceModule(module);

            // Remark is a text field with a value length of 1024. Its default is the caption text.
            item.AddAttribute("Remark", // Name
                    DataTypes.Text, // Type
                    "ListItem", // Category
                    "Remark", // OriginalName
                    string.Empty, //Chars28
                    false, //  IsSortedAs
                    false, // IsWholeWord
                    false, // IsUnique
                    null, // SubCategory
                    null, // WordTemplate
                    null, // NameTemplate
                    "Optional", // ClientEditable ClientEditable 
                    "Optional", // AddToSchema AddToSchema
                    SortModes.None,// SortMode
                    "Примечание",//DefaultValue
                    string.Empty, // RelationParams
                    0, // KeyNumber
                    string.Empty, // CheckFunction
                    "-1",
                    "1024",
                    Convert.ToInt32(0), // TDC
                    DataTypes.String, // CryptType
                    "-1");



            item = (Entity)repository.GetEntity("DOCUMENT_1004");

            // After this call DOCUMENT_1004 takes its fields from ABSTRACTNORMDOC. Its own Remark
            // is removed below so the one defined on the parent is used.
            item.SetParents("ABSTRACTNORMDOC", repository);
            item.RemoveAttribute("ControlClerk");
            item.RemoveAttribute("PrepareClerk");
            item.RemoveAttribute("SignClerk");
            item.RemoveAttribute("ControlClerkName");
            item.RemoveAttribute("PrepareClerkName");
            item.RemoveAttribute("SignClerkName");
            item.RemoveAttribute("Remark");

            // These are the three joins that served the three clerk display fields removed above.
            item.RemoveJoin("v");
            item.RemoveJoin("v1");
            item.RemoveJoin("v2");

            attr = item.AddReference("ControlClerkName", // Name
     "AllAttributes", // ClientEditable
     "ControlClerk", // AddToSchema
     null, // KeyType 
     false, // IsForeignKey
     false, // IsRestrictView
     false, // IsReadOnly
     false, // IsNameKey
     null, //  AttributeSQLFormatString
     null, // WordTemplate
     null, // NameTemplate
     "Optional", // ReferenceCheckType
     "Optional", // CascadeDelete
     "USER", // ReferenceEntity
     "-1", //VisibleIndex
     "0", //ValueLength
     0, //TDC
     "",//TDTable
     DataTypes.String,
     "-1");

            la = new LinkedAttribute(attr,
              "ControlClerk", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Контроль",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);


            attr = item.AddReference("SignClerkName", // Name
     "AllAttributes", // ClientEditable
     "SignClerk", // AddToSchema
     null, // KeyType 
     false, // IsForeignKey
     false, // IsRestrictView
     false, // IsReadOnly
     false, // IsNameKey
     null, //  AttributeSQLFormatString
     null, // WordTemplate
     null, // NameTemplate
     "Optional", // ReferenceCheckType
     "Optional", // CascadeDelete
     "USER", // ReferenceEntity
     "-1", //VisibleIndex
     "0", //ValueLength
     0, //TDC
     "",//TDTable
     DataTypes.String,
     "-1");

            la = new LinkedAttribute(attr,
              "SignClerk", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Подписал",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);


            attr = item.AddReference("PrepareClerkName", // Name
     "AllAttributes", // ClientEditable
     "PrepareClerk", // AddToSchema
     null, // KeyType 
     false, // IsForeignKey
     false, // IsRestrictView
     false, // IsReadOnly
     false, // IsNameKey
     null, //  AttributeSQLFormatString
     null, // WordTemplate
     null, // NameTemplate
     "Optional", // ReferenceCheckType
     "Optional", // CascadeDelete
     "USER", // ReferenceEntity
     "-1", //VisibleIndex
     "0", //ValueLength
     0, //TDC
     "",//TDTable
     DataTypes.String,
     "-1");

            la = new LinkedAttribute(attr,
              "PrepareClerk", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Подготовил",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);



            // Only the control fields are reworked here. The other attributes of DOCUMENT_1002 are
            // left as they are.
            item = (Entity)repository.GetEntity("DOCUMENT_1002");

            item.RemoveAttribute("ControlType");
            item.RemoveAttribute("ControlClerk");
            item.RemoveAttribute("ControlTypeName");
            item.RemoveAttribute("ControlClerkName");
            item.RemoveJoin("v1");
            item.RemoveJoin("v3");



            // This reference uses "LinkedFields" for ClientEditable, while the reworked references
            // on DOCUMENT_1000 and DOCUMENT_1003 use "AllAttributes".
            attr = item.AddReference("ControlTypeName", // Name
     "LinkedFields", // ClientEditable
     "ControlType", // AddToSchema
     null, // KeyType 
     false, // IsForeignKey
     false, // IsRestrictView
     false, // IsReadOnly
     false, // IsNameKey
     null, //  AttributeSQLFormatString
     null, // WordTemplate
     null, // NameTemplate
     "Optional", // ReferenceCheckType
     "Optional", // CascadeDelete
     "CONTROLTYPE", // ReferenceEntity
     "-1", //VisibleIndex
     "0", //ValueLength
     0, //TDC
     "",//TDTable
     DataTypes.String,
     "-1");

            la = new LinkedAttribute(attr,
              "ControlType", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Вид контроля",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);


            attr = item.AddReference("ControlClerkName", // Name
     "LinkedFields", // ClientEditable
     "ControlClerk", // AddToSchema
     null, // KeyType 
     false, // IsForeignKey
     false, // IsRestrictView
     false, // IsReadOnly
     false, // IsNameKey
     null, //  AttributeSQLFormatString
     null, // WordTemplate
     null, // NameTemplate
     "Optional", // ReferenceCheckType
     "Optional", // CascadeDelete
     "USER", // ReferenceEntity
     "-1", //VisibleIndex
     "0", //ValueLength
     0, //TDC
     "",//TDTable
     DataTypes.String,
     "-1");

            la = new LinkedAttribute(attr,
              "ControlClerk", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Исполнитель",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);
            
            // This runs unconditionally and does not depend on the null-checked change made to
            // DOCUMENT_1005 by the other patcher.
            item = (Entity)repository.GetEntity("DOCUMENT_1005");

            item.RemoveAttribute("RecievedFrom");
            item.RemoveAttribute("DecisionToCodex");
            item.RemoveAttribute("RecievedFromName");
            item.RemoveAttribute("DecisionToCodexName");

            item.RemoveJoin("v");
            item.RemoveJoin("v1");


            // RecievedFrom is spelled as it stands, because the field is found by that exact name.
            attr = item.AddReference("RecievedFromName", // Name
     "LinkedFields", // ClientEditable
     "RecievedFrom", // AddToSchema
     null, // KeyType 
     false, // IsForeignKey
     false, // IsRestrictView
     false, // IsReadOnly
     false, // IsNameKey
     null, //  AttributeSQLFormatString
     null, // WordTemplate
     null, // NameTemplate
     "Optional", // ReferenceCheckType
     "Optional", // CascadeDelete
     "DEPARTMENT", // ReferenceEntity
     "-1", //VisibleIndex
     "0", //ValueLength
     0, //TDC
     "",//TDTable
     DataTypes.String,
     "-1");

            la = new LinkedAttribute(attr,
              "RecievedFrom", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Получено от",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);


            attr = item.AddReference("DecisionToCodexName", // Name
     "LinkedFields", // ClientEditable
     "DecisionToCodex", // AddToSchema
     null, // KeyType 
     false, // IsForeignKey
     false, // IsRestrictView
     false, // IsReadOnly
     false, // IsNameKey
     null, //  AttributeSQLFormatString
     null, // WordTemplate
     null, // NameTemplate
     "Optional", // ReferenceCheckType
     "Optional", // CascadeDelete
     "CODEXDECISION", // ReferenceEntity
     "-1", //VisibleIndex
     "0", //ValueLength
     0, //TDC
     "",//TDTable
     DataTypes.String,
     "-1");

            la = new LinkedAttribute(attr,
              "DecisionToCodex", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Решение по включению в БД Кодекс",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);
         
            //------------------------------------------------
            module = (RepositoryModule)repository.GetModule("FlexCards");
            // A link table for figurants with the same DocID and CorrID layout as GRK_MULTICORR.
            // CorrID points at MEMBER.
            item = module.AddEntity("GRK_FIGURANTS",
                                false,
                                "GRK_FIGURANTS",
                                string.Empty, // ParentEntityName
                                null, // ServerView
                                string.Empty, // ServiceEntity
                                string.Empty, // Category
                                "Связка фигуранты документа", // Представление
                                string.Empty, // RestrictionAttribute
                                false);// SqlView
            repository.ReplaceModule(module);

            FixedError.ResetRightConstraint(item);


            item.AddReference("DocID", // Name
                  "ListItem", // ClientEditable
                  "DocID", // AddToSchema
                  null, // KeyType 
                  false, // IsForeignKey
                  false, // IsRestrictView
                  false, // IsReadOnly
                  true, // IsNameKey
                  null, //  AttributeSQLFormatString
                  null, // WordTemplate
                  null, // NameTemplate
                  "Optional", // ReferenceCheckType
                  "Optional", // CascadeDelete
                  "DOCUMENT", // ReferenceEntity
                  "-1", //VisibleIndex
                  "0", //ValueLength
                  0, //TDC
                  "",//TDTable
                  DataTypes.String,
                  "-1");

            item.AddReference("CorrID", // Name
                  "ListItem", // ClientEditable
                  "CorrID", // AddToSchema
                  null, // KeyType 
                  false, // IsForeignKey
                  false, // IsRestrictView
                  false, // IsReadOnly
                  true, // IsNameKey
                  null, //  AttributeSQLFormatString
                  null, // WordTemplate
                  null, // NameTemplate
                  "Optional", // ReferenceCheckType
                  "Optional", // CascadeDelete
                  "MEMBER", // ReferenceEntity
                  "-1", //VisibleIndex
                  "0", //ValueLength
                  0, //TDC
                  "",//TDTable
                  DataTypes.String,
                  "-1");

            // Every block from here on uses DOCUMENT_1009. Each repeated GetEntity call returns
            // the same entity.
            item = (Entity)repository.GetEntity("DOCUMENT_1009");

            item.AddMany2ManyChild("figurants", // Name
                       "AllAttributes", // ClientEditable
                       "MEMBER", // ChildEntity
                       string.Empty, // Join
                       "GRK_FIGURANTS", // LinkedEntity 
                       "DocID", // MainLinkedAttribute
                       "CorrID"); // DataLinkedAttribute


            item = (Entity)repository.GetEntity("DOCUMENT_1009");
            item.AddOne2ManyChild("FIGURANTS_IN_DOCUMENT_1009_LIST", // Name
                  "AllAttributes", // ClientEditable
                 "GRK_FIGURANTS",
                  string.Empty,
                  "DocID",
                  false);// LinkedAttribute

            item = (Entity)repository.GetEntity("DOCUMENT_1009");
            // Each list child is tied to its link table by name through DocID. These three tables
            // are added to the module further down.
            item.AddOne2ManyChild("ACTIVITYCATEGORYS_IN_DOCUMENT_1009_LIST", // Name
                "AllAttributes", // ClientEditable
               "GRK_ACTIVITYSORT",
                string.Empty,
                "DocID",
                false);// LinkedAttribute


            item = (Entity)repository.GetEntity("DOCUMENT_1009");
            item.AddOne2ManyChild("MARKETS_IN_DOCUMENT_1009_LIST", // Name
                "AllAttributes", // ClientEditable
               "GRK_MARKETS",
                string.Empty,
                "DocID",
                false);// LinkedAttribute


            item = (Entity)repository.GetEntity("DOCUMENT_1009");
            item.AddOne2ManyChild("INFRINGERMENTS_IN_DOCUMENT_1009_LIST", // Name
                "AllAttributes", // ClientEditable
               "GRK_INFRINGEMENTSORT",
                string.Empty,
                "DocID",
                false);// LinkedAttribute


            //------------------------------------------------
            module = (RepositoryModule)repository.GetModule("FlexCards");
            // In this table CorrID points at ACTIVITYCATEGORY, despite the column name.
            item = module.AddEntity("GRK_ACTIVITYSORT",
                                false,
                                "GRK_ACTIVITYSORT",
                                string.Empty, // ParentEntityName
                                null, // ServerView
                                string.Empty, // ServiceEntity
                                string.Empty, // Category
                                "Связка виды деятельности документа", // Представление
                                string.Empty, // RestrictionAttribute
                                false);// SqlView
            repository.ReplaceModule(module);

            FixedError.ResetRightConstraint(item);


            item.AddReference("DocID", // Name
                  "ListItem", // ClientEditable
                  "DocID", // AddToSchema
                  null, // KeyType 
                  false, // IsForeignKey
                  false, // IsRestrictView
                  false, // IsReadOnly
                  true, // IsNameKey
                  null, //  AttributeSQLFormatString
                  null, // WordTemplate
                  null, // NameTemplate
                  "Optional", // ReferenceCheckType
                  "Optional", // CascadeDelete
                  "DOCUMENT", // ReferenceEntity
                  "-1", //VisibleIndex
                  "0", //ValueLength
                  0, //TDC
                  "",//TDTable
                  DataTypes.String,
                  "-1");

            item.AddReference("CorrID", // Name
                  "ListItem", // ClientEditable
                  "CorrID", // AddToSchema
                  null, // KeyType 
                  false, // IsForeignKey
                  false, // IsRestrictView
                  false, // IsReadOnly
                  true, // IsNameKey
                  null, //  AttributeSQLFormatString
                  null, // WordTemplate
                  null, // NameTemplate
                  "Optional", // ReferenceCheckType
                  "Optional", // CascadeDelete
                  "ACTIVITYCATEGORY", // ReferenceEntity
                  "-1", //VisibleIndex
                  "0", //ValueLength
                  0, //TDC
                  "",//TDTable
                  DataTypes.String,
                  "-1");

            item = (Entity)repository.GetEntity("DOCUMENT_1009");

            item.AddMany2ManyChild("activitysort", // Name
                       "AllAttributes", // ClientEditable
                       "ACTIVITYCATEGORY", // ChildEntity
                       string.Empty, // Join
                       "GRK_ACTIVITYSORT", // LinkedEntity 
                       "DocID", // MainLinkedAttribute
                       "CorrID"); // DataLinkedAttribute


            //------------------------------------------------
            module = (RepositoryModule)repository.GetModule("FlexCards");
            // In this table CorrID points at MARKET.
            item = module.AddEntity("GRK_MARKETS",
                                false,
                                "GRK_MARKETS",
                                string.Empty, // ParentEntityName
                                null, // ServerView
                                string.Empty, // ServiceEntity
                                string.Empty, // Category
                                "Связка рынки документа", // Представление
                                string.Empty, // RestrictionAttribute
                                false);// SqlView
            repository.ReplaceModule(module);

            FixedError.ResetRightConstraint(item);


            item.AddReference("DocID", // Name
                  "ListItem", // ClientEditable
                  "DocID", // AddToSchema
                  null, // KeyType 
                  false, // IsForeignKey
                  false, // IsRestrictView
                  false, // IsReadOnly
                  true, // IsNameKey
                  null, //  AttributeSQLFormatString
                  null, // WordTemplate
                  null, // NameTemplate
                  "Optional", // ReferenceCheckType
                  "Optional", // CascadeDelete
                  "DOCUMENT", // ReferenceEntity
                  "-1", //VisibleIndex
                  "0", //ValueLength
                  0, //TDC
                  "",//TDTable
                  DataTypes.String,
                  "-1");

            item.AddReference("CorrID", // Name
                  "ListItem", // ClientEditable
                  "CorrID", // AddToSchema
                  null, // KeyType 
                  false, // IsForeignKey
                  false, // IsRestrictView
                  false, // IsReadOnly
                  true, // IsNameKey
                  null, //  AttributeSQLFormatString
                  null, // WordTemplate
                  null, // NameTemplate
                  "Optional", // ReferenceCheckType
                  "Optional", // CascadeDelete
                  "MARKET", // ReferenceEntity
                  "-1", //VisibleIndex
                  "0", //ValueLength
                  0, //TDC
                  "",//TDTable
                  DataTypes.String,
                  "-1");

            item = (Entity)repository.GetEntity("DOCUMENT_1009");

            item.AddMany2ManyChild("markets", // Name
                       "AllAttributes", // ClientEditable
                       "MARKET", // ChildEntity
                       string.Empty, // Join
                       "GRK_MARKETS", // LinkedEntity 
                       "DocID", // MainLinkedAttribute
                       "CorrID"); // DataLinkedAttribute

            //------------------------------------------------

            module = (RepositoryModule)repository.GetModule("FlexCards");
            // In this table CorrID points at LAW.
            item = module.AddEntity("GRK_INFRINGEMENTSORT",
                                false,
                                "GRK_INFRINGEMENTSORT",
                                string.Empty, // ParentEntityName
                                null, // ServerView
                                string.Empty, // ServiceEntity
                                string.Empty, // Category
                                "Связка виды нарушений документа", // Представление
                                string.Empty, // RestrictionAttribute
                                false);// SqlView
            repository.ReplaceModule(module);

            FixedError.ResetRightConstraint(item);


            item.AddReference("DocID", // Name
                  "ListItem", // ClientEditable
                  "DocID", // AddToSchema
                  null, // KeyType 
                  false, // IsForeignKey
                  false, // IsRestrictView
                  false, // IsReadOnly
                  true, // IsNameKey
                  null, //  AttributeSQLFormatString
                  null, // WordTemplate
                  null, // NameTemplate
                  "Optional", // ReferenceCheckType
                  "Optional", // CascadeDelete
                  "DOCUMENT", // ReferenceEntity
                  "-1", //VisibleIndex
                  "0", //ValueLength
                  0, //TDC
                  "",//TDTable
                  DataTypes.String,
                  "-1");

            item.AddReference("CorrID", // Name
                  "ListItem", // ClientEditable
                  "CorrID", // AddToSchema
                  null, // KeyType 
                  false, // IsForeignKey
                  false, // IsRestrictView
                  false, // IsReadOnly
                  true, // IsNameKey
                  null, //  AttributeSQLFormatString
                  null, // WordTemplate
                  null, // NameTemplate
                  "Optional", // ReferenceCheckType
                  "Optional", // CascadeDelete
                  "LAW", // ReferenceEntity
                  "-1", //VisibleIndex
                  "0", //ValueLength
                  0, //TDC
                  "",//TDTable
                  DataTypes.String,
                  "-1");

            item = (Entity)repository.GetEntity("DOCUMENT_1009");

            item.AddMany2ManyChild("infringementsort", // Name
                       "AllAttributes", // ClientEditable
                       "LAW", // ChildEntity
                       string.Empty, // Join
                       "GRK_INFRINGEMENTSORT", // LinkedEntity 
                       "DocID", // MainLinkedAttribute
                       "CorrID"); // DataLinkedAttribute

            //------------------------------------------------

            item.RemoveAttribute("ActivitySort");
            // The entity here is still DOCUMENT_1009 from the last lookup. Its old single-valued
            // fields are dropped now that the link tables carry those values.
            item.RemoveAttribute("ConsiderationResult");
            item.RemoveAttribute("Figurants");
            item.RemoveAttribute("InfringementSort");
            item.RemoveAttribute("Markets");
            item.RemoveAttribute("Subdivision");
            item.RemoveAttribute("ConsiderationResultName");
            item.RemoveAttribute("SubdivisionName");


            // These joins served the removed ConsiderationResultName and SubdivisionName.
            item.RemoveJoin("v");
            item.RemoveJoin("r");

            attr = item.AddReference("ConsiderationResultName", // Name
     "LinkedFields", // ClientEditable
     "ConsiderationResult", // AddToSchema
     null, // KeyType 
     false, // IsForeignKey
     false, // IsRestrictView
     false, // IsReadOnly
     false, // IsNameKey
     null, //  AttributeSQLFormatString
     null, // WordTemplate
     null, // NameTemplate
     "Optional", // ReferenceCheckType
     "Optional", // CascadeDelete
     "RESULT", // ReferenceEntity
     "-1", //VisibleIndex
     "0", //ValueLength
     0, //TDC
     "",//TDTable
     DataTypes.String,
     "-1");

            // This linked attribute shows the ConsiderationResult field of RESULT, while the
            // others show Name.
            la = new LinkedAttribute(attr,
              "ConsiderationResult", // Name
             "AllAttributes", // ClientEditable
              "ConsiderationResult", // DisplayedField
             "Результат рассмотрения",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);


            attr = item.AddReference("SubdivisionName", // Name
     "LinkedFields", // ClientEditable
     "Subdivision", // AddToSchema
     null, // KeyType 
     false, // IsForeignKey
     false, // IsRestrictView
     false, // IsReadOnly
     false, // IsNameKey
     null, //  AttributeSQLFormatString
     null, // WordTemplate
     null, // NameTemplate
     "Optional", // ReferenceCheckType
     "Optional", // CascadeDelete
     "DEPARTMENT", // ReferenceEntity
     "-1", //VisibleIndex
     "0", //ValueLength
     0, //TDC
     "",//TDTable
     DataTypes.String,
     "-1");

            // Subdivision points at DEPARTMENT, like RecievedFrom on DOCUMENT_1005.
            la = new LinkedAttribute(attr,
              "Subdivision", // Name
             "AllAttributes", // ClientEditable
              "Name", // DisplayedField
             "Подразделение",//Chars28 
             null, // OriginalName 
             0, // TDC 
             null, // TDTable
              null, // Category
           null, // ClientEncoding
         "Unused", // ClientHTML
            "Unused", // AddToSchema
              "-1",
              "-1");
            item.AddAttribute(la);

            //------------------------------------------------

            repository.UpdateData(true);

        }


        #endregion

    }
}
