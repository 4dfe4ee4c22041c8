/*
 * Reshapes the FlexCards card schema so that a set of document cards share one parent entity,
 * COMMON_FIELDS. Patch first builds COMMON_FIELDS in the module and writes the module back. It
 * then looks up each listed card, attaches COMMON_FIELDS as its parent and strips some of its own
 * attributes, references and its CF join. DOCUMENT_1005 is instead rebuilt inside the same module
 * object, which is written back a second time. The repository is asked to update its data once,
 * after every edit.
 */
using System;
using TalbeVia.Repository;
using TalbeVia.Server.Repository;
using RepositoryClass = TalbeVia.Server.Repository.RepositoryClass;
using RepositoryModule = TalbeVia.Server.Repository.RepositoryModule;
using ReferenceAttribute = TalbeVia.Server.Repository.ReferenceAttribute;
using Entity = TalbeVia.Server.Repository.Entity;

namespace TalbeVia.CardConverter.RepositoryPatcher
{
    /// <summary>
    /// Implements IRepositoryPatcher with the single Patch method and holds no fields, so all of
    /// its state lives in locals of Patch.
    /// </summary>
    public class Drasafen : IRepositoryPatcher
    {
        /// <summary>
        /// Needs a FlexCards module in the repository, while each listed card is optional and a
        /// missing one is skipped.
        /// </summary>
        public void Patch(RepositoryClass repository)
        {
            // These names appear both in the COMMON_FIELDS definition and in the removal lists
            // below, so one constant keeps the two in step; CF is used only to name the join each
            // card drops.
            const string COMMON_FIELDS = "COMMON_FIELDS";
            const string COMMENT = "Comment";
            const string WHO_IT_NAME = "WhoItName";
            const string TMP_TXT = "TmpTxt";
            const string POST = "Post";
            const string DEPART = "Depart"; 
            const string VISA = "Visa";
            const string CF = "CF";

            Entity entity;
            // The explicit cast throws InvalidCastException if GetModule returns another module
            // type. If it returns null, the cast yields null and the first AddEntity call throws
            // instead.
            var module = (RepositoryModule) repository.GetModule("FlexCards");

            // The parent entity is defined here; the argument holding DOCUMENT is the one
            // DOCUMENT_1005 later fills with COMMON_FIELDS.
            entity = module.AddEntity(COMMON_FIELDS, false, COMMON_FIELDS, "ccff", null, "DOCUMENT", COMMON_FIELDS, "общие поля", COMMON_FIELDS, false);
            // All six attributes are strings with identical settings apart from name and caption.
            // Comment, Post and Depart carry a caption, while WhoItName, TmpTxt and Visa pass
            // null.
            entity.AddAttribute(COMMENT, DataTypes.String, "ListItem", COMMENT, null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Примечание", "", 0, "", "-1", "0", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute(WHO_IT_NAME, DataTypes.String, "ListItem", WHO_IT_NAME, null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", "0", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute(TMP_TXT, DataTypes.String, "ListItem", TMP_TXT, null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", "0", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute(POST, DataTypes.String, "ListItem", POST, null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Должность исполнителя", "", 0, "", "-1", "0", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute(DEPART, DataTypes.String, "ListItem", DEPART, null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Подразделение исполнителя", "", 0, "", "-1", "0", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute(VISA, DataTypes.String, "ListItem", VISA, null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", "0", 0, DataTypes.Unknown, "-1");
            // Each reference name equals its column name; the targets are MEMBER, VOCSTAMP and
            // NOMENCLATURE. Several cards below drop their own PODPIS, STAMP or WORKNAIM
            // references.
            entity.AddReference("PodpisID", "LinkedFields", "PodpisID", null, false, false, false, false, null, null, null, "Optional", "Optional", "MEMBER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            entity.AddReference("StampID", "LinkedFields", "StampID", null, false, false, false, false, null, null, null, "Optional", "Optional", "VOCSTAMP", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            entity.AddReference("WorkNaimID", "LinkedFields", "WorkNaimID", null, false, false, false, false, null, null, null, "Optional", "Optional", "NOMENCLATURE", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            // COMMON_FIELDS reaches the repository here, before any card lookup, because each
            // SetParents call below names it and is handed the repository along with that name.
            repository.ReplaceModule(module);

            // GetEntity may return null or a non-Entity object, and 'as' turns both into null, so
            // a card absent from the repository is skipped without an exception.
            entity = repository.GetEntity("DOCUMENT_1003") as Entity;
            if (entity != null)
            {
                // Every card below follows this pattern: attach COMMON_FIELDS as parent, then drop
                // members. Some dropped names, such as Comment and TmpTxt here, match attributes
                // COMMON_FIELDS defines; others, like ReceiverName, Author and the DOCSTAT
                // reference, do not appear in it.
                entity.SetParents(COMMON_FIELDS, repository);
                entity.RemoveAttribute(COMMENT);
                entity.RemoveAttribute(TMP_TXT);
                entity.RemoveAttribute("ReceiverName");
                entity.RemoveReference("DOCSTAT");
                entity.RemoveReference("PODPIS");
                entity.RemoveReference("STAMP");
                entity.RemoveReference("WORKNAIM");
                // Each re-parented card in this method drops its CF join, whatever else it keeps.
                entity.RemoveJoin(CF);
                entity.RemoveAttribute("Author");
                entity.RemoveAttribute("OrdNum");
            }

            // Besides Comment and TmpTxt, this card also drops Depart and Post, both of which
            // COMMON_FIELDS defines.
            entity = repository.GetEntity("DOCUMENT_1004") as Entity;
            if (entity != null)
            {
                entity.SetParents(COMMON_FIELDS, repository);
                entity.RemoveAttribute(COMMENT);
                entity.RemoveAttribute(TMP_TXT);
                entity.RemoveAttribute(DEPART);
                entity.RemoveAttribute("Adresat");
                entity.RemoveAttribute(POST);
                entity.RemoveReference("DOCSTAT");
                entity.RemoveReference("DOCSTAT1");
                entity.RemoveReference("STAMP");
                entity.RemoveReference("STAMP0");
                entity.RemoveReference("WORKNAIM");
                entity.RemoveAttribute("NewDocND");
                entity.RemoveAttribute("NewRegDate");
                entity.RemoveAttribute("Sovmestniy");
                entity.RemoveAttribute("TempText");
                entity.RemoveAttribute("WorkNaim0");
                entity.RemoveJoin(CF);
            }

            // Unlike the other cards, DOCUMENT_1005 is not edited in place through the repository.
            // It is removed from the module and added again with the full definition that follows.
            module.RemoveEntity("DOCUMENT_1005");
            // COMMON_FIELDS fills the argument that holds DOCUMENT in the parent's own definition.
            // The comma list names the parent first and this card second, where the parent's
            // definition passes only its own name.
            entity = module.AddEntity("DOCUMENT_1005", false, "VALRITEC_Doverennost", "dov", null, COMMON_FIELDS, "COMMON_FIELDS,DOCUMENT_1005", "Доверенность (SYLETRA)", "VALRITEC_Doverennost", false);
            // The attributes mix DateTime, String and Integer types. Post is declared again here
            // under the same name COMMON_FIELDS uses, even though this card's parent is
            // COMMON_FIELDS.
            entity.AddAttribute("AddDate", DataTypes.DateTime, "ListItem", "AddDate", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Дата подписания нотариусом", "", 0, "", "-1", "0", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("AddDocN", DataTypes.String, "ListItem", "AddDocN", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Рег. номер нотариуса", "", 0, "", "-1", "32", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("FIO", DataTypes.String, "ListItem", "FIO", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", "128", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("Polnomochiya", DataTypes.String, "ListItem", "Polnomochiya", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Полномочия", "", 0, "", "-1", "4000", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute(POST, DataTypes.String, "ListItem", POST, null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", "128", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("Receiver", DataTypes.String, "ListItem", "Receiver", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", "128", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("SrokDeystviya", DataTypes.String, "ListItem", "SrokDeystviya", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Срок действия", "", 0, "", "-1", "256", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("Status", DataTypes.Integer, "ListItem", "Status", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", null, 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("StatusAddDate", DataTypes.DateTime, "ListItem", "StatusAddDate", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", null, 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("StatusAddDocN", DataTypes.String, "ListItem", "StatusAddDocN", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", "32", 0, DataTypes.Unknown, "-1");
            // StatusName reads the Name column through the alias DS. That alias exists only
            // because of the VALRITEC_DoverStatus join added further down, so the two must stay in
            // step.
            entity.AddAttribute("StatusName", DataTypes.String, "ListItem", "Name", "DS", false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", "4", 0, DataTypes.Unknown, "-1");
            entity.AddAttribute("ToDate", DataTypes.DateTime, "ListItem", "ToDate", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, null, "", 0, "", "-1", null, 0, DataTypes.Unknown, "-1");
            // CHEIF, DEP and PARTNER each come in pairs on the same column, and only the 0 variant
            // gets a linked attribute tying that column to the target's ID.
            entity.AddReference("CHEIF", "LinkedFields", "CheifID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            ReferenceAttribute reference;
            // AddReference returns the new ReferenceAttribute, which is kept so the linked
            // attribute can be attached to it.
            reference = entity.AddReference("CHEIF0", "LinkedFields", "CheifID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            reference.AddLinkedAttribute("CheifID", null, "ID", SortModes.None, null, null, 0, null, null, null, "Optional", "Optional", "-1", "-1");
            entity.AddReference("DEP", "LinkedFields", "DepID", null, false, false, false, false, null, null, null, "Optional", "Optional", "DEPARTMENT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            reference = entity.AddReference("DEP0", "LinkedFields", "DepID", null, false, false, false, false, null, null, null, "Optional", "Optional", "DEPARTMENT", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            reference.AddLinkedAttribute("DepID", null, "ID", SortModes.None, null, null, 0, null, null, null, "Optional", "Optional", "-1", "-1");
            entity.AddReference("PARTNER", "LinkedFields", "PartnerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CITIZEN", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            reference = entity.AddReference("PARTNER0", "LinkedFields", "PartnerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CITIZEN", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            reference.AddLinkedAttribute("PartnerID", null, "ID", SortModes.None, null, null, 0, null, null, null, "Optional", "Optional", "-1", "-1");
            // WHO has no plain twin; it exists only in the linked form, pointing WhoID at ID in
            // VOCABULARY.
            reference = entity.AddReference("WHO", "LinkedFields", "WhoID", null, false, false, false, false, null, null, null, "Optional", "Optional", "VOCABULARY", "-1", "0", 0, "", DataTypes.Unknown, "-1");
            reference.AddLinkedAttribute("WhoID", null, "ID", SortModes.None, null, null, 0, null, null, null, "Optional", "Optional", "-1", "-1");
            // The join matches the card's Status value to ID in VALRITEC_DoverStatus under alias
            // DS, which StatusName above depends on.
            entity.AddJoin("VALRITEC_DoverStatus", "DS", "Status", null, "ID", false);
            // The module was already written back once. This second ReplaceModule carries the
            // DOCUMENT_1005 removal and rebuild, made on the same module object after that first
            // write.
            repository.ReplaceModule(module);

            // This card drops Visa and Comment from the shared names, plus WorkNaim1 and the
            // DOCSTAT and WORKNAIM references with their 0 or 1 variants.
            entity = repository.GetEntity("DOCUMENT_1008") as Entity;
            if (entity != null)
            {
                entity.SetParents(COMMON_FIELDS, repository);
                entity.RemoveAttribute(COMMENT);
                entity.RemoveAttribute(VISA);
                entity.RemoveAttribute("WorkNaim1");
                entity.RemoveReference("DOCSTAT");
                entity.RemoveReference("DOCSTAT1");
                entity.RemoveReference("WORKNAIM");
                entity.RemoveReference("WORKNAIM0");
                entity.RemoveJoin(CF);
            }

            // This is the only card that removes members before SetParents: NewRegDate and
            // NewDocND go first, and the rest follow the usual order.
            entity = repository.GetEntity("DOCUMENT_1263") as Entity;
            if (entity != null)
            {
                entity.RemoveAttribute("NewRegDate");
                entity.RemoveAttribute("NewDocND");
                entity.SetParents(COMMON_FIELDS, repository);
                entity.RemoveAttribute(COMMENT);
                entity.RemoveAttribute(DEPART);
                entity.RemoveAttribute(POST);
                entity.RemoveAttribute(VISA);
                entity.RemoveAttribute("WorkNaim1");
                entity.RemoveReference("DOCSTAT");
                entity.RemoveReference("DOCSTAT1");
                entity.RemoveReference("STAMP");
                entity.RemoveReference("STAMP0");
                entity.RemoveReference("WORKNAIM");
                entity.RemoveReference("WORKNAIM0");
                entity.RemoveJoin(CF);
            }

            // DOCUMENT_1513 and DOCUMENT_1514 receive identical steps. None of the attributes they
            // drop, Primechanie and Delo, is among the names COMMON_FIELDS defines.
            entity = repository.GetEntity("DOCUMENT_1513") as Entity;
            if (entity != null)
            {
                entity.SetParents(COMMON_FIELDS, repository);
                entity.RemoveAttribute("Primechanie");
                entity.RemoveAttribute("Delo");
                entity.RemoveReference("DOCSTAT");
                entity.RemoveReference("WORKNAIM");
                entity.RemoveJoin(CF);
            }

            entity = repository.GetEntity("DOCUMENT_1514") as Entity;
            if (entity != null)
            {
                entity.SetParents(COMMON_FIELDS, repository);
                entity.RemoveAttribute("Primechanie");
                entity.RemoveAttribute("Delo");
                entity.RemoveReference("DOCSTAT");
                entity.RemoveReference("WORKNAIM");
                entity.RemoveJoin(CF);
            }

            // WhoIt is removed here; it differs from the WhoItName attribute COMMON_FIELDS adds.
            entity = repository.GetEntity("DOCUMENT_1515") as Entity;
            if (entity != null)
            {
                entity.SetParents(COMMON_FIELDS, repository);
                entity.RemoveAttribute(COMMENT);
                entity.RemoveAttribute("Adresat");
                entity.RemoveAttribute(DEPART);
                entity.RemoveAttribute(POST);
                entity.RemoveAttribute("WhoIt");
                entity.RemoveAttribute("WorkNaim1");
                entity.RemoveReference("DOCSTAT");
                entity.RemoveReference("DOCSTAT1");
                entity.RemoveReference("STAMP");
                entity.RemoveReference("STAMP0");
                entity.RemoveReference("WORKNAIM");
                entity.RemoveReference("WORKNAIM0");
                entity.RemoveJoin(CF);
            }

            // This card gets the shortest list: Depart and Post, the STAMP reference and the CF
            // join.
            entity = repository.GetEntity("DOCUMENT_11519") as Entity;
            if (entity != null)
            {
                entity.SetParents(COMMON_FIELDS, repository);
                entity.RemoveAttribute(DEPART);
                entity.RemoveAttribute(POST);
                entity.RemoveReference("STAMP");
                entity.RemoveJoin(CF);
            }

            // Called once, after both module writes and every card edit. If any earlier call
            // throws, Patch exits before this line and the update never runs.
            repository.UpdateData(true);
        }
    }
}
