/*
 * Defines a vocabulary entry that has versions. It saves children recursively, except for the
 * child lists named in its exclusion list, and it always asks for recursive loading. It also adds
 * a VERSIONS schema built from four of the entity's attributes. MergeVersions sends a merge to the
 * actual version of the object, and a static helper decides whether two IDs stand for the same
 * vocabulary object across versions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.GuiBase;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
    [EntityName("USER"), EntityName("CITIZEN")]
    public class VersionedVocabularyEntry : VocabularyEntry
    {
        protected override ChildSaveMode ChildMode
        {
            get { return ChildSaveMode.Recursive; }
        }

        protected override IList<string> ExcludedListsOnAllChildMode
        {
            get { return _excludedListsOnAllChildMode; }
        }
        
        /// <summary>
        /// Child list names that the base class leaves out when it works in all-child mode; each
        /// instance gets its own list.
        /// </summary>
        private IList<string> _excludedListsOnAllChildMode = new List<string>
                                                                 {
                                                                     "LOGS", "ROLES", "VERSIONS", "ESIGNS",
                                                                     "RIGHTOBJECTS", "RIGHTS", "RIGHTSFULL"
                                                                 };

        public VersionedVocabularyEntry(DataRow objectData)
            : base(objectData)
        {}

        public VersionedVocabularyEntry(long id, string list)
            : base(id, list)
        {}
        
        protected override void FillSchemas(IDictionary<string, ISchemaProvider> schemas)
        {
            base.FillSchemas(schemas);

            var attrs = new List<string> {"VersionN", "Name", "CreateDateTime", "CreatorName" };
            var versionAttrs = new Dictionary<string, AttributeInfo>();
            // Only found attributes take a position, so columns stay contiguous: if Name is
            // missing, VersionN gets 0, CreateDateTime 1 and CreatorName 2.
            int pos = 0;

            foreach (var attr in attrs)
            {
                var member = Entity.GetAttributeView(attr);
                // A missing attribute is logged and skipped rather than failing the whole schema.
                if (member == null)
                {
                    log.WarnFormat("FillSchemas() У сущности {0} не найден атрибут {1}", Entity.Name, attr);
                    continue;
                }

                // The caption is looked up under the key VERSIONS plus the attribute name, and the
                // member's own caption is passed along with it.
                string caption = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "VERSIONS" + attr,
                                                                           member.Caption);

                versionAttrs.Add(attr, new AttributeInfo(caption, DataTypesConverter.ToType(member.Type), null,
                                                         pos++, attr, true, member.DefaultWidth));
            }

            // Plain assignment replaces any VERSIONS schema the base call may have added.
            schemas["VERSIONS"] = new PlainSchemaProvider(versionAttrs);
        }

        protected override void AdjustRequestOptions(IRequestBuilder requestBuilder)
        {
            // OR-ing keeps the options already set on the builder and adds recursive loading.
            requestBuilder.Options |= RequestOptions.RecursiveLoad;
        }

        public void MergeVersions()
        {
            //Если это конечная версия, то выполняем объединение текущей и предыдущей версий.
            if (Attributes.GetString("Actual") == "+")
            {
                BusinessObject.Context.DataSource.MergeVocabularyVersions(ID);
            }
                //В противном случае проверяем есть ли актуальная версия данного объекта и вызываем в ней. 
                //Обычно такого не должно случаться.
            else
            {
                // Among the loaded rows of the container list that share this ObjID, the last one
                // marked actual is taken; it may be null.
                IBusinessObject actualBo = ContainerList.Where("ObjID", Attributes.GetLong("ObjID")).LastOrDefault(
                    bo => bo.Attributes.GetString("Actual") == "+");

                // If no actual version is found, or it is another type, nothing is merged.
                if (actualBo is VersionedVocabularyEntry)
                    ((VersionedVocabularyEntry) actualBo).MergeVersions();
            }
        }

        public static bool CompareByIDWithVersions(long first, long second, string entityName)
        {
            // Equal IDs return at once, without loading either object.
            if (first.Equals(second))
                return true;

             var firstBO = BusinessObject.ObjectManagerInstance.GetBusinessObject(first, entityName);
            var secondBO = BusinessObject.ObjectManagerInstance.GetBusinessObject(second, entityName);

            // If both objects already carry VocabularyObjID, they are compared without any further
            // loading.
            if (firstBO.Attributes.Contains("VocabularyObjID") && secondBO.Attributes.Contains("VocabularyObjID"))
            {
                long firstVocabularyObjID = firstBO.Attributes.GetLong("VocabularyObjID");
                long secondVocabularyObjID = secondBO.Attributes.GetLong("VocabularyObjID");

                return firstVocabularyObjID == secondVocabularyObjID;
            }
            else
            {
                // Otherwise both objects are switched to the default attribute group before
                // VocabularyObjID is read from them.
                firstBO.EnsureMode(GroupAttributes.Default);
                secondBO.EnsureMode(GroupAttributes.Default);

                long firstVocabularyObjID = firstBO.Attributes.GetLong("VocabularyObjID");
                long secondVocabularyObjID = secondBO.Attributes.GetLong("VocabularyObjID");

                return firstVocabularyObjID == secondVocabularyObjID;
            }
        }

        /// <summary>
        /// Shared by all instances; tagged with the declaring type's name.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
