/*
 * Applies fixed metadata changes to the repository held by RGenRepositoryManager.InternalInstance.
 * Each public FE method creates entities in the FlexCards module, moves shared fields from
 * existing document entities onto new base entities, and rebuilds references as ReferenceAttribute
 * plus LinkedAttribute pairs. New entities follow one order: fetch the module with GetModule, call
 * AddEntity, write the module back with ReplaceModule, then look entities up by name with
 * GetEntity for further edits. Where an entity gets back a name it just lost, the removal comes
 * first. Each of the five FE methods calls UpdateData(true) once its edits are in place, and the
 * three small helpers at the end wrap single attribute or entity changes.
 */
using System;
using System.Data;

using TalbeVia.Common.OracleDataAccess;
using TalbeVia.Common.HandBookInterfaces;
using TalbeVia.Common.HandBookInterfaces.DataReader;
using TalbeVia.Common.HandBookInterfaces.DataWriter;
using TalbeVia.Common.Interfaces.Data.Enumerations;
using TalbeVia.Common.Interfaces.Data.Helpers;
using TalbeVia.Common.Interfaces.Data.Helpers.ColumnAttributes;
using TalbeVia.Common.Interfaces.Forms;
using TalbeVia.Common.Interfaces.Navigation;
using TalbeVia.Common.Utility;
using TalbeVia.Server.Repository;
using HB = TalbeVia.Server.Repository.Constants.HandBook;
using Attribute = TalbeVia.Server.Repository.Attribute;
using RepositoryModule = TalbeVia.Server.Repository.RepositoryModule;
using LinkedAttribute = TalbeVia.Server.Repository.LinkedAttribute;
using ReferenceAttribute = TalbeVia.Server.Repository.ReferenceAttribute;
using AttributeBuilder = TalbeVia.Server.Repository.ServerRepositoryExtensions;
using Constraint = TalbeVia.Repository.Constraint;
using Devart.Data.Oracle;
using TalbeVia.Server.Repository.SqlStoring.Factory;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using RI = TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    /// <summary>
    /// Groups static repository-edit routines and keeps no instance state. Every FE method reaches
    /// the repository through the RGenRepositoryManager.InternalInstance singleton rather than
    /// through parameters, while the three helpers at the end act only on the object passed in.
    /// </summary>
    public class FixedError
    {
        private const string AutoSearchIndex = "-1";
        private const string VisibleIndex = "-1";
        private const string ValueLength = "0";

        private const int KeyNumber = 0;

        /// <summary>
        /// Builds a chain of base entities: COMMONFIELDS on DOCUMENT, APPEALERC on DOCUMENT_105,
        /// and COMMONOUTERC on COMMONFIELDS. DOCUMENT_105 and DOCUMENT_2007 to DOCUMENT_2010 are
        /// reparented onto these bases, and DOCUMENT_2006 to DOCUMENT_2010 lose attributes,
        /// references and joins that the bases now declare. It then turns DOCUMENT_2010's single
        /// TESTTEXTWITHSELECT reference into a many-to-many collection through the new
        /// GRK_TESTTEXTDOCUMENT entity.
        /// </summary>
        public static void FEKazn()
        {
            Server.Repository.Entity entity;
            // The hard cast throws InvalidCastException if GetModule returns something other than
            // the server RepositoryModule type; every later re-fetch of FlexCards in this file
            // uses the same cast.
            RepositoryModule gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            // The sixth argument holds an existing entity name and the seventh lists it
            // comma-joined with the new name. Here they are DOCUMENT and just COMMONFIELDS, while
            // APPEALERC passes DOCUMENT_105 with "DOCUMENT_105,APPEALERC" and COMMONOUTERC passes
            // COMMONFIELDS with "COMMONFIELDS,COMMONOUTERC".
            entity = gen.AddEntity("COMMONFIELDS", false, "GRK_COMMONFIELDS", String.Empty, null, "DOCUMENT", "COMMONFIELDS", "Общие поля ГРК",String.Empty, false);
            // Notice and FLOATFIELD are declared once here on COMMONFIELDS. Further down,
            // DOCUMENT_2006, DOCUMENT_2007, DOCUMENT_2008, DOCUMENT_2009 and DOCUMENT_2010 each
            // drop their own Notice, and DOCUMENT_2010 also drops FLOATFIELD.
            entity.AddAttribute("Notice", DataTypes.Text, "ListItem", "Notice", "GRK_COMMONFIELDS", false, false, false, null, null, null,  "Optional", "Optional", SortModes.None, "Примечание",String.Empty, 0, String.Empty, "-1", "512", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("FLOATFIELD", DataTypes.Float, "ListItem", "FLOATFIELD", "GRK_COMMONFIELDS", false, false, false, null, null, null,  "Optional", "Optional", SortModes.None, "Тестовое вещественное поле",String.Empty, 0, String.Empty, "-1", "0", 0, DataTypes.Unknown, "-1");
            // Writes the edited module back. In every AddEntity block in this file the module is
            // replaced before the new entity is fetched by name with GetEntity, as at the
            // COMMONFIELDS lookup below.
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);


            // DOCUMENT_105 is reparented onto COMMONFIELDS before APPEALERC is created on
            // DOCUMENT_105 and DOCUMENT_2007 is placed under APPEALERC. The resulting chain runs
            // COMMONFIELDS, DOCUMENT_105, APPEALERC, DOCUMENT_2007.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_105");
            entity.SetParents("COMMONFIELDS", RGenRepositoryManager.InternalInstance.Repository);

            // DOCUMENT_2006 only gets removals: Notice, the REGION and REGION0 references, and the
            // join aliased c. These are the same items DOCUMENT_2009 drops after its SetParents
            // call.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_2006");
            entity.RemoveAttribute("Notice");
            entity.RemoveReference("REGION");
            entity.RemoveReference("REGION0");
            entity.RemoveJoin("c");


            // COMMONFIELDS is fetched by name after its module was replaced. The RegionID
            // reference added here is the one place this method re-creates a region link after
            // removing REGION from the documents.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("COMMONFIELDS");
            // Every reference in this file has the same two-step shape. AddReference returns the
            // ReferenceAttribute for the key column, here RegionID targeting GRK_REGIONVOC. A
            // LinkedAttribute then wraps it with the Name column under the name Region, and the
            // wrapper is attached through the explicit AddAttribute call that follows.
            ReferenceAttribute referenceAttribute = entity.AddReference("RegionID", "AllAttributes", "RegionID", null, false, false, false, false, null, null, null,  "Optional", "Optional", "GRK_REGIONVOC", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            LinkedAttribute linkedAttribute = new LinkedAttribute(referenceAttribute, "Region", "AllAttributes", "Name", "Регион", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);

            // gen is re-read with GetModule before each new entity instead of reusing the object
            // that the previous ReplaceModule wrote back.
            gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            entity = gen.AddEntity("APPEALERC", false, "GRK_APPEALERC", String.Empty, null, "DOCUMENT_105", "DOCUMENT_105,APPEALERC", "Жалобы и обращения граждан",String.Empty, false);
            entity.AddAttribute("Repeat", DataTypes.String, "ListItem", "Repeat", "GRK_APPEALERC", false, false, false, null, null, null,  "Optional", "Optional", SortModes.None, "Повторное",String.Empty, 0, String.Empty, "-1", "1", 0,DataTypes.Unknown, "-1");
            entity.AddAttribute("Previous", DataTypes.Text, "ListItem", "Previous", "GRK_APPEALERC", false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Предыдущие обращения", String.Empty, 0, String.Empty, "-1", "512", 0, DataTypes.Unknown, "-1");
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);

            // DOCUMENT_2007 moves under APPEALERC and then sheds Notice, the APPEAL, REGION,
            // SOCSTATUS and SUBJECT references with their 0-suffixed twins, and joins aa and c.
            // Appeal and SocStatus links are re-created on APPEALERC below, and the region link
            // sits on COMMONFIELDS.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_2007");
            entity.SetParents("APPEALERC", RGenRepositoryManager.InternalInstance.Repository);

            entity.RemoveAttribute("Notice");
            entity.RemoveReference("APPEAL");
            entity.RemoveReference("APPEAL0");
            entity.RemoveReference("REGION");
            entity.RemoveReference("REGION0");
            entity.RemoveReference("SOCSTATUS");
            entity.RemoveReference("SOCSTATUS0");
            entity.RemoveReference("SUBJECT");
            entity.RemoveReference("SUBJECT0");
            entity.RemoveJoin("aa");
            entity.RemoveJoin("c");

            // APPEALERC receives AppealID targeting GRK_APPEALVOC and SocStatusID targeting
            // GRK_SOCIALSTATUSVOC. referenceAttribute and linkedAttribute are reused for each
            // pair, so each AddAttribute must run before the next AddReference overwrites them.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("APPEALERC");
            referenceAttribute = entity.AddReference("AppealID", "AllAttributes", "AppealID", null, false, false, false, false, null, null, null,  "Optional", "Optional", "GRK_APPEALVOC", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "Appeal", "AllAttributes", "Name", "Вид обращения", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);
            referenceAttribute = entity.AddReference("SocStatusID", "AllAttributes", "SocStatusID", null, false, false, false, false, null, null, null, "Optional", "Optional", "GRK_SOCIALSTATUSVOC", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "SocStatus", "AllAttributes", "Name", "Соц. Положение", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);


            gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            // COMMONOUTERC builds on COMMONFIELDS, so the chain becomes COMMONFIELDS then
            // COMMONOUTERC. DOCUMENT_2008, DOCUMENT_2009 and DOCUMENT_2010 are placed under it by
            // SetParents below.
            entity = gen.AddEntity("COMMONOUTERC", false, "GRK_COMMONOUTERC", String.Empty, null, "COMMONFIELDS", "COMMONFIELDS,COMMONOUTERC", "Общие поля ГРК", String.Empty, false);
            entity.AddAttribute("Notification", DataTypes.String, "ListItem", "Notification", "GRK_COMMONOUTERC", false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Уведомление", String.Empty, 0, String.Empty, "-1", "1", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("Massa", DataTypes.String, "ListItem", "Massa", "GRK_COMMONOUTERC", false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Масса", String.Empty, 0, String.Empty, "-1", "32", 0, DataTypes.Unknown, "-1");
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);

            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_2008");

            entity.SetParents("COMMONOUTERC", RGenRepositoryManager.InternalInstance.Repository);

            // DOCUMENT_2008 drops fields now declared on COMMONOUTERC (Massa, Notification, the
            // MAKER and SIGNER references) and on COMMONFIELDS (Notice, REGION), plus joins c and
            // jj. Only REGION is removed here, not REGION0.
            entity.RemoveAttribute("Massa");
            entity.RemoveAttribute("Notice");
            entity.RemoveAttribute("Notification");
            entity.RemoveJoin("c");
            entity.RemoveJoin("jj");
            entity.RemoveReference("MAKER");
            entity.RemoveReference("MAKER0");
            entity.RemoveReference("SIGNER");
            entity.RemoveReference("SIGNER0");
            entity.RemoveReference("REGION");

            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("COMMONOUTERC");

            // Maker and Signer both target the USER entity and take the place of the MAKER and
            // SIGNER references removed from DOCUMENT_2008.
            referenceAttribute = entity.AddReference("MakerID", "AllAttributes", "MakerID", null, false, false, false, false, null, null, null,  "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "Maker", "AllAttributes", "Name", "Исполнитель", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);
            referenceAttribute = entity.AddReference("SignerID", "AllAttributes", "SignerID", null, false, false, false, false, null, null, null,  "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "Signer", "AllAttributes", "Name", "Подписал", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);

            // DOCUMENT_2009 also goes under COMMONOUTERC and loses Notice, Notification, both
            // REGION references, and joins c and jj.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_2009");

            entity.SetParents("COMMONOUTERC", RGenRepositoryManager.InternalInstance.Repository);

            entity.RemoveAttribute("Notice");
            entity.RemoveAttribute("Notification");
            entity.RemoveReference("REGION");
            entity.RemoveReference("REGION0");
            entity.RemoveJoin("c");
            entity.RemoveJoin("jj");

            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_2010");
            entity.SetParents("COMMONOUTERC", RGenRepositoryManager.InternalInstance.Repository);

            // RootJoin is set to null on DOCUMENT_2010 right after reparenting; none of the other
            // reparented documents has this step.
            entity.RootJoin = null;

            entity.RemoveAttribute("Notice");
            entity.RemoveAttribute("FLOATFIELD");
            entity.RemoveReference("REGION");
            entity.RemoveJoin("jj");

        // добавление связки
            gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            // GRK_TESTTEXTDOCUMENT passes empty strings where the chained entities pass a base
            // name and a path. It serves only as the link entity for the collection added to
            // DOCUMENT_2010 below.
            entity = gen.AddEntity("GRK_TESTTEXTDOCUMENT", false, "GRK_TESTTEXTDOCUMENT", String.Empty, null, String.Empty, String.Empty, "Связка для тестовых целей", String.Empty, false);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);

            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("GRK_TESTTEXTDOCUMENT");

            // The reference names declared here, DocumentID and VocabularyID, are the exact
            // strings AddMany2ManyChild passes as its last two arguments below, so renaming either
            // one means changing both places. Only VocabularyID passes true as the fourth boolean.
            entity.AddReference("DocumentID", String.Empty, "IDDoc", "GRK_TESTTEXTDOCUMENT", false, false, false, false, String.Empty, String.Empty, String.Empty, "Optional", "Optional", "DOCUMENT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            entity.AddReference("VocabularyID", "", "IDVoc", null, false, false, false, true, null, null, null, "Optional", "Optional", "TESTTEXTWITHSELECT", "-1", "0", 0, "", DataTypes.Unknown, "-1");


            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_2010");

            // DOCUMENT_2010's single-valued TESTTEXTWITHSELECTID attribute and TESTTEXTWITHSELECT
            // reference are removed. They are replaced by the TESTTEXTWITHSELECTS collection,
            // which runs through GRK_TESTTEXTDOCUMENT from DocumentID to VocabularyID.
            entity.RemoveAttribute("TESTTEXTWITHSELECTID");
            entity.RemoveReference("TESTTEXTWITHSELECT");

            entity.AddMany2ManyChild("TESTTEXTWITHSELECTS", "AllAttributes", "TESTTEXTWITHSELECT", "", "GRK_TESTTEXTDOCUMENT", "DocumentID", "VocabularyID");


            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("COMMONFIELDS");

            // COMMONFIELDS gets a TESTTEXTWITHSELECTID reference under LinkedFields instead of
            // AllAttributes. Its linked attribute uses Optional roles and an empty second
            // argument, where the other linked attributes in this method pass Unused and
            // AllAttributes.
            referenceAttribute = entity.AddReference("TESTTEXTWITHSELECTID", "LinkedFields", "TESTTEXTWITHSELECTID", null, false, false, false, false, null, null, null,   "Optional", "Optional", "TESTTEXTWITHSELECT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "TESTTEXTWITHSELECT", "", "Name", "Тестовое поле для выбора", null, 0, null, null, null, "Optional", "Optional", "-1", "-1");
            entity.AddAttribute(linkedAttribute);


            // UpdateData(true) runs before the role change on the next line. That line reads from
            // entity, which still holds COMMONFIELDS. The as cast yields null if
            // TESTTEXTWITHSELECT is missing or of another type, and the property set then throws
            // NullReferenceException.
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);
            (entity.GetAttribute("TESTTEXTWITHSELECT") as TalbeVia.Server.Repository.LinkedAttribute).RoleForAttribute = new AttributeRole("Optional", "Optional");
            
            }

        /// <summary>
        /// Creates five link entities, GRK_MULTICORR, GRK_FIGURANTS, GRK_ACTIVITYSORT, GRK_MARKETS
        /// and GRK_INFRINGEMENTSORT, each a pair of DocID and CorrID references, plus the
        /// ABSTRACTNORMDOC base. It wires the links into DOCUMENT_1000, DOCUMENT_1003 and
        /// DOCUMENT_1009 as many-to-many collections and one-to-many lists, and reparents
        /// DOCUMENT_1004. It also rebuilds old lookup attributes on DOCUMENT_1000, 1002, 1003,
        /// 1004, 1005 and 1009 as reference-plus-linked pairs.
        /// </summary>
        public static void FEFas()
        {
            Server.Repository.Entity entity;
            RepositoryModule gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            entity = gen.AddEntity("GRK_MULTICORR", false, "GRK_MULTICORR", String.Empty, null, String.Empty, String.Empty, "Связка корреспонденты документа", String.Empty, false);

            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);
            // RightConstraint is reset on the local entity object after ReplaceModule. This is the
            // same assignment ResetRightConstraint performs, and the other four link entities
            // repeat it.
            entity.RightConstraint = Constraint.EmptyConstraint;

            // DocID targets DOCUMENT and CorrID targets MEMBER, both with the fourth boolean true;
            // the AddMany2ManyChild calls below refer to them by these names.
            entity.AddReference("DocID", "ListItem", "DocID", null, false, false, false, true, null, null, null,  "Optional", "Optional", "DOCUMENT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            entity.AddReference("CorrID", "ListItem", "CorrID", null, false, false, false, true, null, null, null, "Optional", "Optional", "MEMBER", "-1", "0", 0, "", DataTypes.Unknown, "-1");

            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1000");

            // Correspondents reaches MEMBER through GRK_MULTICORR, with DocID on the document side
            // and CorrID on the member side.
            entity.AddMany2ManyChild("Correspondents", "AllAttributes", "MEMBER", "", "GRK_MULTICORR", "DocID", "CorrID");


            // DOCUMENT_1000 is looked up again by name, though entity already holds it. A second
            // child is added over the same link entity, this time as a one-to-many list on DocID
            // with the final flag false.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1000");

            entity.AddOne2ManyChild("CORRESPONDENTS_IN_DOCUMENT_1000_LIST", "AllAttributes", "GRK_MULTICORR", "", "DocID", false);

            // The old plain and Name attributes are removed before the pairs below reuse the names
            // Offence, ControlType and ControlClerk; joins v, v1 and v3 are dropped along with
            // them.
            entity.RemoveAttribute("Correspondent");
            entity.RemoveAttribute("DeliveryType");
            entity.RemoveAttribute("Offence");
            entity.RemoveAttribute("ControlType");
            entity.RemoveAttribute("ControlClerk");
            entity.RemoveAttribute("ControlTypeName");
            entity.RemoveAttribute("ControlClerkName");
            entity.RemoveAttribute("OffenceName");

            entity.RemoveJoin("v");
            entity.RemoveJoin("v1");
            entity.RemoveJoin("v3");

            // Reference names take an ID suffix, such as OffenceID, while the column argument
            // keeps the old attribute name, such as Offence. The targets are OFFENCES, CONTROLTYPE
            // and USER.
            ReferenceAttribute referenceAttribute = entity.AddReference("OffenceID", "AllAttributes", "Offence", null, false, false, false, false, null, null, null, "Optional", "Optional", "OFFENCES", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            LinkedAttribute linkedAttribute = new LinkedAttribute(referenceAttribute, "Offence", "AllAttributes", "Name", "Сфера деятельности", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);
            referenceAttribute = entity.AddReference("ControlTypeID", "AllAttributes", "ControlType", null, false, false, false, false, null, null, null,  "Optional", "Optional", "CONTROLTYPE", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "ControlType", "AllAttributes", "Name", "Вид контроля", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);
            referenceAttribute = entity.AddReference("ControlClerkID", "AllAttributes", "ControlClerk", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "ControlClerk", "AllAttributes", "Name", "Ответственный исполнитель", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);

            // DOCUMENT_1003 gets the same Correspondents collection and list over GRK_MULTICORR as
            // DOCUMENT_1000, with its own list name.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1003");

            entity.AddMany2ManyChild("Correspondents", "AllAttributes", "MEMBER", "", "GRK_MULTICORR", "DocID", "CorrID");


            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1003");

            entity.AddOne2ManyChild("CORRESPONDENTS_IN_DOCUMENT_1003_LIST", "AllAttributes", "GRK_MULTICORR", "", "DocID", false);

            entity.RemoveAttribute("Adressat");
            entity.RemoveAttribute("Executor");
            entity.RemoveAttribute("SignPerson");
            entity.RemoveAttribute("DeliveryType");
            entity.RemoveAttribute("ExecutorName");
            entity.RemoveAttribute("SignPersonName");

            entity.RemoveJoin("v");
            entity.RemoveJoin("v1");

            // Here the reference itself takes the just-removed name ExecutorName, and the linked
            // attribute is Executor. SignPersonName below follows the same pattern, and both
            // target USER.
            referenceAttribute = entity.AddReference("ExecutorName", "AllAttributes", "Executor", null, false, false, false, false, null, null, null,  "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "Executor", "AllAttributes", "Name", "Исполнитель", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);

            referenceAttribute = entity.AddReference("SignPersonName", "AllAttributes", "SignPerson", null, false, false, false, false, null, null, null,  "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "SignPerson", "AllAttributes", "Name", "Подписал", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);

            gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            // ABSTRACTNORMDOC builds on DOCUMENT. It is the only new entity in this method with a
            // non-empty fourth argument, nd, and a non-null fifth argument, GRK_VIEWCSNORMDOC.
            entity = gen.AddEntity("ABSTRACTNORMDOC", false, "GRK_CSNORMDOC", "nd", "GRK_VIEWCSNORMDOC", "DOCUMENT", "ABSTRACTNORMDOC",
                                   "Абстрактный нормативный документ", String.Empty, false);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);

            // Remark is declared on the base, and DOCUMENT_1004 drops its own Remark once it is
            // reparented below.
            entity.AddAttribute("Remark", DataTypes.Text, "ListItem", "Remark", String.Empty, false, false, false, null, null, null,
                                "Optional", "Optional", SortModes.None, "Примечание", String.Empty, 0, String.Empty, "-1", "1024", 0, DataTypes.Unknown,
                                "-1");


            // DOCUMENT_1004 moves onto ABSTRACTNORMDOC and loses its clerk attributes, Remark, and
            // joins v, v1 and v2. The three clerk references are then rebuilt, each targeting
            // USER.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1004");

            entity.SetParents("ABSTRACTNORMDOC", RGenRepositoryManager.InternalInstance.Repository);


            entity.RemoveAttribute("ControlClerk");
            entity.RemoveAttribute("PrepareClerk");
            entity.RemoveAttribute("SignClerk");
            entity.RemoveAttribute("ControlClerkName");
            entity.RemoveAttribute("PrepareClerkName");
            entity.RemoveAttribute("SignClerkName");
            entity.RemoveAttribute("Remark");

            entity.RemoveJoin("v");
            entity.RemoveJoin("v1");
            entity.RemoveJoin("v2");



            referenceAttribute = entity.AddReference("ControlClerkName", "AllAttributes", "ControlClerk", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "ControlClerk", "AllAttributes", "Name", "Контроль", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);
            referenceAttribute = entity.AddReference("SignClerkName", "AllAttributes", "SignClerk", null, false, false, false, false, null, null, null,  "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "SignClerk", "AllAttributes", "Name", "Подписал", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);
            referenceAttribute = entity.AddReference("PrepareClerkName", "AllAttributes", "PrepareClerk", null, false, false, false, false, null, null, null,  "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "PrepareClerk", "AllAttributes", "Name", "Подготовил", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);


            // DOCUMENT_1002 keeps its parent. Its rebuilt references use the LinkedFields group
            // instead of AllAttributes, while their linked attributes keep AllAttributes.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1002");

            entity.RemoveAttribute("ControlType");
            entity.RemoveAttribute("ControlClerk");
            entity.RemoveAttribute("ControlTypeName");
            entity.RemoveAttribute("ControlClerkName");

            entity.RemoveJoin("v1");
            entity.RemoveJoin("v3");

            referenceAttribute = entity.AddReference("ControlTypeName", "LinkedFields", "ControlType", null, false, false, false, false, null, null, null,  "Optional", "Optional", "CONTROLTYPE", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "ControlType", "AllAttributes", "Name", "Вид контроля", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);

            referenceAttribute = entity.AddReference("ControlClerkName", "LinkedFields", "ControlClerk", null, false, false, false, false, null, null, null,  "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "ControlClerk", "AllAttributes", "Name", "Исполнитель", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);


            // DOCUMENT_1005 rebuilds RecievedFrom against DEPARTMENT and DecisionToCodex against
            // CODEXDECISION, after removing the old attributes and joins v and v1.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1005");

            entity.RemoveAttribute("RecievedFrom");
            entity.RemoveAttribute("DecisionToCodex");
            entity.RemoveAttribute("RecievedFromName");
            entity.RemoveAttribute("DecisionToCodexName");

            entity.RemoveJoin("v");
            entity.RemoveJoin("v1");


            referenceAttribute = entity.AddReference("RecievedFromName", "LinkedFields", "RecievedFrom", null, false, false, false, false, null, null, null, "Optional", "Optional", "DEPARTMENT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "RecievedFrom", "AllAttributes", "Name", "Получено от", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);



            referenceAttribute = entity.AddReference("DecisionToCodexName", "LinkedFields", "DecisionToCodex", null, false, false, false, false, null, null, null, "Optional", "Optional", "CODEXDECISION", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "DecisionToCodex", "AllAttributes", "Name", "Решение по включению в БД Кодекс", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);


            gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            // GRK_FIGURANTS repeats the GRK_MULTICORR shape, with DocID targeting DOCUMENT and
            // CorrID targeting MEMBER, and backs the figurants collection on DOCUMENT_1009.
            entity = gen.AddEntity("GRK_FIGURANTS", false, "GRK_FIGURANTS", String.Empty, null, String.Empty, String.Empty, "Связка фигуранты документа", String.Empty, false);

            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);
            entity.RightConstraint = Constraint.EmptyConstraint;

            entity.AddReference("DocID", "ListItem", "DocID", null, false, false, false, true, null, null, null,  "Optional", "Optional", "DOCUMENT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            entity.AddReference("CorrID", "ListItem", "CorrID", null, false, false, false, true, null, null, null, "Optional", "Optional", "MEMBER", "-1", "0",
                                0, "", DataTypes.Unknown, "-1");

            // DOCUMENT_1009 is fetched by name before each child is added. It ends up with four
            // one-to-many lists and four many-to-many collections, one of each per link entity.
            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1009");

            entity.AddMany2ManyChild("figurants", "AllAttributes", "MEMBER", "", "GRK_FIGURANTS", "DocID", "CorrID");

            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1009");

            entity.AddOne2ManyChild("FIGURANTS_IN_DOCUMENT_1009_LIST", "AllAttributes", "GRK_FIGURANTS", "", "DocID", false);


            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1009");

            // The lists over GRK_ACTIVITYSORT, GRK_MARKETS and GRK_INFRINGEMENTSORT name link
            // entities that this method creates only further down, all before the final
            // UpdateData(true).
            entity.AddOne2ManyChild("ACTIVITYCATEGORYS_IN_DOCUMENT_1009_LIST", "AllAttributes", "GRK_ACTIVITYSORT", "", "DocID", false);

            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1009");

            entity.AddOne2ManyChild("MARKETS_IN_DOCUMENT_1009_LIST", "AllAttributes", "GRK_MARKETS", "", "DocID", false);


            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1009");

            entity.AddOne2ManyChild("INFRINGERMENTS_IN_DOCUMENT_1009_LIST", "AllAttributes", "GRK_INFRINGEMENTSORT", "", "DocID", false);

            gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            // Each of the next three link entities keeps the reference name CorrID for its second
            // side, even though it targets ACTIVITYCATEGORY, MARKET or LAW. The matching
            // AddMany2ManyChild call passes DocID and CorrID, so the names must stay in step.
            entity = gen.AddEntity("GRK_ACTIVITYSORT", false, "GRK_ACTIVITYSORT", String.Empty, null, String.Empty, String.Empty, "Связка виды деятельности документа", String.Empty, false);

            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);
            entity.RightConstraint = Constraint.EmptyConstraint;

            entity.AddReference("DocID", "ListItem", "DocID", null, false, false, false, true, null, null, null,  "Optional", "Optional", "DOCUMENT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            entity.AddReference("CorrID", "ListItem", "CorrID", null, false, false, false, true, null, null, null, "Optional", "Optional", "ACTIVITYCATEGORY", "-1",
                                "0", 0, "", DataTypes.Unknown, "-1");

            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1009");

            entity.AddMany2ManyChild("activitysort", "AllAttributes", "ACTIVITYCATEGORY", "", "GRK_ACTIVITYSORT", "DocID", "CorrID");


            gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            entity = gen.AddEntity("GRK_MARKETS", false, "GRK_MARKETS", String.Empty, null, String.Empty, String.Empty, "Связка рынки документа", String.Empty, false);

            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);
            entity.RightConstraint = Constraint.EmptyConstraint;

            entity.AddReference("DocID", "ListItem", "DocID", null, false, false, false, true, null, null, null,  "Optional", "Optional", "DOCUMENT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            entity.AddReference("CorrID", "ListItem", "CorrID", null, false, false, false, true, null, null, null, "Optional", "Optional", "MARKET", "-1", "0", 0,
                                "", DataTypes.Unknown, "-1");

            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1009");

            entity.AddMany2ManyChild("markets", "AllAttributes", "MARKET", "", "GRK_MARKETS", "DocID", "CorrID");

            gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            entity = gen.AddEntity("GRK_INFRINGEMENTSORT", false, "GRK_INFRINGEMENTSORT", String.Empty, null, String.Empty, String.Empty,
                                   "Связка виды нарушений документа", String.Empty, false);

            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);
            entity.RightConstraint = Constraint.EmptyConstraint;

            entity.AddReference("DocID", "ListItem", "DocID", null, false, false, false, true, null, null, null,  "Optional", "Optional", "DOCUMENT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            entity.AddReference("CorrID", "ListItem", "CorrID", null, false, false, false, true, null, null, null, "Optional", "Optional", "LAW", "-1", "0", 0, "",
                                DataTypes.Unknown, "-1");

            entity = (Server.Repository.Entity)RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1009");

            entity.AddMany2ManyChild("infringementsort", "AllAttributes", "LAW", "", "GRK_INFRINGEMENTSORT", "DocID", "CorrID");


            // Removes the plain attributes named after the four collections and the two lookups
            // rebuilt below, together with joins v and r.
            entity.RemoveAttribute("ActivitySort");
            entity.RemoveAttribute("ConsiderationResult");
            entity.RemoveAttribute("Figurants");
            entity.RemoveAttribute("InfringementSort");
            entity.RemoveAttribute("Markets");
            entity.RemoveAttribute("Subdivision");
            entity.RemoveAttribute("ConsiderationResultName");
            entity.RemoveAttribute("SubdivisionName");

            entity.RemoveJoin("v");
            entity.RemoveJoin("r");


            referenceAttribute = entity.AddReference("ConsiderationResultName", "LinkedFields", "ConsiderationResult", null, false, false, false, false, null, null, null, "Optional", "Optional", "RESULT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            // The fourth LinkedAttribute argument is ConsiderationResult here, where every other
            // linked attribute in this file passes Name.
            linkedAttribute = new LinkedAttribute(referenceAttribute, "ConsiderationResult", "AllAttributes", "ConsiderationResult", "Результат рассмотрения", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);

            referenceAttribute = entity.AddReference("SubdivisionName", "LinkedFields", "Subdivision", null, false, false, false, false, null, null, null,  "Optional", "Optional", "DEPARTMENT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            linkedAttribute = new LinkedAttribute(referenceAttribute, "Subdivision", "AllAttributes", "Name", "Подразделение", null, 0, null, null, null, "Unused", "Unused", "-1", "-1");
            entity.AddAttribute(linkedAttribute);

            // A single UpdateData(true) covers all the edits made in this method.
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);

        }

        /// <summary>
        /// Creates PAT_VOCADD with ID and NameOL attributes. It then removes and re-adds four
        /// vocabulary view entities so that each joins PAT_VOCADD under the alias addVoc and reads
        /// extra columns through that alias.
        /// </summary>
        public static void FEGpv()
        {
            Server.Repository.Entity entity;
            RepositoryModule gen = (RepositoryModule)RGenRepositoryManager.InternalInstance.Repository.GetModule("FlexCards");
            entity = gen.AddEntity("PAT_VOCADD", false, "PAT_VOCADD", String.Empty, null, String.Empty, String.Empty, "Дополнительные поля для справочников", String.Empty, false);

            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);


            // ID is the only attribute in this file that passes true for both of the first two
            // booleans and sorts ascending; NameOL has no caption.
            entity.AddAttribute("ID", DataTypes.Long, "Minimal", "ID", String.Empty, true, true, false, null, null, null, "Optional", "Optional", SortModes.Ascending, null, String.Empty, 0, String.Empty, "-1", "0", 0, DataTypes.Unknown, "-1");

            entity.AddAttribute("NameOL", DataTypes.String, "Minimal", "NameOL", String.Empty, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, String.Empty, 0, String.Empty, "-1", "0", 0, DataTypes.Unknown, "-1");
            entity.RightConstraint = Constraint.EmptyConstraint;

            // Each view entity is removed and added again under the same name. The module is
            // replaced before joins and attributes go onto the new object, and all four views
            // follow this sequence.
            gen.RemoveEntity("PAT_VIEWCOUNTRIES");
            // Countries and Regions join addVoc to alias obj, while MKTU and OIS join it to alias
            // dict. Regions passes no alias as its fourth AddEntity argument; the other three pass
            // dict.
            entity = gen.AddEntity("PAT_VIEWCOUNTRIES", false, "PAT_COUNTRIES", "dict", null, "VOCABULARY", "PAT_VIEWCOUNTRIES", "Классификатор стран", "PAT_VIEWCOUNTRIES", false);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);
            entity.AddJoin("PAT_VOCADD", "addVoc", "ID", "obj", "ID", true);
            entity.AddAttribute("NameOL", DataTypes.String, "ListItem", "NameOL", "addVoc", false, false, false, null, null, null, "Unused", "Unused", SortModes.None, "Наименование на языке оригинала", String.Empty, 0, String.Empty, "-1", "128", 0, DataTypes.Unknown, "-1");
            entity.RightConstraint = Constraint.EmptyConstraint;

            gen.RemoveEntity("PAT_VIEWMKTU");
            entity = gen.AddEntity("PAT_VIEWMKTU", false, "PAT_MKTU", "dict", null, "VOCABULARY", "PAT_VIEWMKTU", "Классы международной классификации товаров и услуг(МКТУ)", "PAT_VIEWMKTU", false);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);
            entity.AddJoin("PAT_VOCADD", "addVoc", "ID", "dict", "ID", true);
            entity.AddAttribute("LongName", DataTypes.String, "ListItem", "LongNameMKTU", "addVoc", false, false, false, null, null, null, "Unused", "Unused", SortModes.None, "Наименование", String.Empty, 0, String.Empty, "-1", "1024", 0, DataTypes.Unknown, "-1");
            // The format string is a SQL CASE with %Column% in place of the TypeIDMKTU column from
            // addVoc. A value of 0 yields the first label, while 1 or any other value yields the
            // second. NULL also falls to the second label, because NULL never equals 0.
            entity.AddAttribute("Type", DataTypes.String, "ListItem", "TypeIDMKTU", "addVoc", false, false, false, null, null, null, "Unused", "Unused", SortModes.None, "Код раздела", String.Empty, 0, "case %Column% when 0 then 'Товары' else 'Услуги' end", "-1", "128", 0, DataTypes.Unknown, "-1");
            entity.RightConstraint = Constraint.EmptyConstraint;

            gen.RemoveEntity("PAT_VIEWOIS");
            entity = gen.AddEntity("PAT_VIEWOIS", false, "PAT_OIS", "dict", null, "VOCABULARY", "PAT_VIEWOIS", "Виды ОИС", "PAT_VIEWOIS", false);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);
            entity.AddJoin("PAT_VOCADD", "addVoc", "ID", "dict", "ID", true);
            // The PAT_PART join refers to the addVoc alias from the join above, so it has to come
            // after it. PartName then reads Name through the alias part.
            entity.AddJoin("PAT_PART", "part", "PartIDOIS", "addVoc", "ID", true);
            entity.AddAttribute("IDPart", DataTypes.Long, "ListItem", "PartIDOIS", "addVoc", false, false, false, null, null, null, "Unused", "Unused", SortModes.None, "Идентификатор раздела", String.Empty, 0, String.Empty, "-1", "0", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("PartName", DataTypes.String, "ListItem", "Name", "part", false, false, false, null, null, null, "Unused", "Unused", SortModes.None, "Раздел", String.Empty, 0, String.Empty, "-1", "128", 0, DataTypes.Unknown, "-1");
            entity.RightConstraint = Constraint.EmptyConstraint;

            gen.RemoveEntity("PAT_VIEWREGIONS");
            entity = gen.AddEntity("PAT_VIEWREGIONS", false, "PAT_REGIONS", String.Empty, null, "VOCABULARY", "PAT_VIEWREGIONS", "Классификатор областей", "PAT_VIEWREGIONS", false);
            RGenRepositoryManager.InternalInstance.Repository.ReplaceModule(gen);
            entity.AddJoin("PAT_VOCADD", "addVoc", "ID", "obj", "ID", true);
            entity.AddAttribute("NameOL", DataTypes.String, "ListItem", "NameOL", "addVoc", false, false, false, null, null, null, "Unused", "Unused", SortModes.None, "Наименование на языке оригинала", String.Empty, 0, String.Empty, "-1", "128", 0, DataTypes.Unknown, "-1");
            entity.RightConstraint = Constraint.EmptyConstraint;

            // One UpdateData(true) runs after all four views have been rebuilt.
            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);
        }

        /// <summary>
        /// Adds DatabaseID and ID to DOCUMENT_108, both on column ERCID. The as cast means a
        /// missing or differently typed entity is skipped, while UpdateData(true) still runs.
        /// </summary>
        public static void FENss()
        {
            Server.Repository.Entity parent = RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_108") as Server.Repository.Entity;

            if (parent != null)
            {
                parent.AddAttribute("DatabaseID", DataTypes.Long, String.Empty, "ERCID", String.Empty, false, true, false, null, null, null, "Unused", "Unused", SortModes.None, String.Empty, String.Empty, 0, String.Empty, "-1", "0", 0, DataTypes.Unknown, "-1");
                // ID carries %ParentID% in two slots and ServerOnly roles, while DatabaseID is
                // Unused with an empty group. FERao adds the same pair but gives DatabaseID the
                // Minimal group.
                parent.AddAttribute("ID", DataTypes.Long, "Minimal", "ERCID", String.Empty, true, false, false, null, "%ParentID%", "%ParentID%",  "ServerOnly", "ServerOnly", SortModes.None, String.Empty, String.Empty, 0, String.Empty, "-1", "0", 0, DataTypes.Unknown,"-1");
            }

            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);
        }

        /// <summary>
        /// Applies four independent, null-guarded edits. It adds the DatabaseID and ID pair to
        /// DOCUMENT_108 and removes its ERC reference, qualifies a column in DOCUMENT_116's
        /// FundName format string, types DOCUMENT_1005's Period as String, and removes Name from
        /// RAO_OBJECTS. A missing entity or attribute skips only its own edit, and UpdateData(true)
        /// runs in every case.
        /// </summary>
        public static void FERao()
        {

            Server.Repository.Entity parent = RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_108") as Server.Repository.Entity;

            if (parent != null)
            {
                parent.AddAttribute("DatabaseID", DataTypes.Long, "Minimal", "ERCID", String.Empty, false, true, false, null, null, null, "Unused", "Unused", SortModes.None, String.Empty, String.Empty, 0, String.Empty, "-1", "0", 0, DataTypes.Unknown, "-1");
                parent.AddAttribute("ID", DataTypes.Long, "Minimal", "ERCID", String.Empty, true, false, false, null, "%ParentID%", "%ParentID%", "ServerOnly", "ServerOnly", SortModes.None, String.Empty, String.Empty, 0, String.Empty, "-1", "0", 0, DataTypes.Unknown, "-1");

                parent.RemoveReference("ERC");
            }

            parent = RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_116") as Server.Repository.Entity;

            if (parent != null)
            {
                RI::IServerAttribute fundName = parent.GetAttribute("FundName");

                if (fundName != null)
                {
                    // Only the quoted token is qualified: a string containing "AddIndex" becomes
                    // "FUND.voc"."AddIndex", and a string with no match is written back unchanged.
                    // The result still contains "AddIndex", so a second run prefixes it again,
                    // giving "FUND.voc"."FUND.voc"."AddIndex". A null SQLFormatString makes
                    // Replace throw NullReferenceException.
                    SetSQLFormatString(fundName, fundName.SQLFormatString.Replace("\"AddIndex\"", "\"FUND.voc\".\"AddIndex\""));
                }

            }

            parent = RGenRepositoryManager.InternalInstance.Repository.GetEntity("DOCUMENT_1005") as Server.Repository.Entity;

            if (parent != null)
            {
                TalbeVia.Repository.IAttribute period = parent.GetAttribute("Period");

                if (period != null)
                {
                    // Period is switched to DataTypes.String on the object returned by
                    // GetAttribute, before the UpdateData(true) at the end of this method.
                    SetAttributeType(period, DataTypes.String);
                }
            }

            parent = RGenRepositoryManager.InternalInstance.Repository.GetEntity("RAO_OBJECTS") as Server.Repository.Entity;

            if (parent != null)
            {
                parent.RemoveAttribute("Name");
            }

            RGenRepositoryManager.InternalInstance.Repository.UpdateData(true);
        }

        /// <summary>
        /// Delegates to ServerRepositoryExtensions through the AttributeBuilder alias; FERao calls
        /// it with the rewritten FundName string.
        /// </summary>
        public static void SetSQLFormatString(TalbeVia.Repository.IAttribute attr, string value)
        {
            AttributeBuilder.SetSQLFormatString(attr, value);
        }

        /// <summary>
        /// This is a hard cast to TalbeVia.Server.Repository.Attribute, through the alias. Any other
        /// IAttribute implementation throws InvalidCastException before the type is changed.
        /// </summary>
        public static void SetAttributeType(TalbeVia.Repository.IAttribute attr, DataTypes type)
        {
            Attribute serverAttribute = (Attribute)attr;

            serverAttribute.Type = type;
        }

        /// <summary>
        /// Sets Constraint.EmptyConstraint, the same assignment FEFas and FEGpv make inline on
        /// their new entities.
        /// </summary>
        public static void ResetRightConstraint(Server.Repository.Entity entity)
        {
            entity.RightConstraint = Constraint.EmptyConstraint;
        }

    }
}
