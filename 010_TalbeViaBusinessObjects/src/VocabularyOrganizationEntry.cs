/*
 * Vocabulary entry that stands for either a bank or an organization and can switch between the
 * two. A nested strategy, chosen by ChangeObjectTypeTo from the type name, supplies the entity
 * name and the ObjectTypeID value and renames the data table between "BANK" and "ORGANIZATION".
 * The constructor picks the first strategy from the row's ObjectName column, and
 * EnsureContainerList adds a container for the vocabulary's MEMBERS relation once per instance.
 */
using System.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
    [EntityName("BANK")]
    [EntityName("ORGANIZATION")]
    public class VocabularyOrganizationEntry : VersionedVocabularyEntry
    {
        /// <summary>
        /// Set only by ChangeObjectTypeTo; while it is null, EntityName falls back to the base
        /// value.
        /// </summary>
        IVocabularyEntryStrategy _strategy;
        public override string EntityName
        {
            get
            {
                if (_strategy != null)
                    return _strategy.EntityName;
                return base.EntityName;
            }
        }
        public VocabularyOrganizationEntry(DataRow objectData)
            : base(objectData)
        {
            _setupContainer = false;
            if (objectData.Table.Columns.Contains("ObjectName"))
            {
                // Compared without case: "Bank" or "BANK" selects the bank strategy, and any other
                // value, empty included, selects the organization strategy; without an ObjectName
                // column no strategy is picked here.
                if (
                    objectData["ObjectName"].ToString().ToLower() ==
                    "BANK".ToLower())
                    ChangeObjectTypeTo("BANK");
                else
                    ChangeObjectTypeTo("ORGANIZATION");
            }

            ExcludedListsOnAllChildMode.Add("CITIZENS");
        }

        /// <summary>
        /// Makes EnsureContainerList add the MEMBERS container on its first call only.
        /// </summary>
        bool _setupContainer;

        void VocabularyOrganizationEntry_Changed(object sender, ViewableEventArgs e)
        {
        }

        /// <summary>
        /// The base call runs first and its result is returned unchanged; the added container does
        /// not affect it.
        /// </summary>
        protected override bool EnsureContainerList(int containersCount, bool canAddObject)
        {
            var res = base.EnsureContainerList(containersCount, canAddObject);
            if (!_setupContainer)
            {
                // добавляем контейнер на участников данного справочника
                var relationToMembers = CommonTools.Cast<IBusinessObject>(VocabulariesList)
                    .Entity.GetChild("MEMBERS");
                AddContainer(VocabulariesList, relationToMembers);
                _setupContainer = true;
            }
            return res;
        }

        /// <summary>
        /// An existing strategy of the matching kind is kept, so repeated calls with the same type
        /// create nothing new. The swap happens before the guards below, so EntityName changes even
        /// when data and attributes are left untouched.
        /// </summary>
        public override void ChangeObjectTypeTo(string newObjectTypeName)
        {
            // Any name other than "bank" in some case, not only "ORGANIZATION", selects
            // OrganizationStrategy.
            if (newObjectTypeName.ToLower() == "BANK".ToLower())
            {
                if (_strategy == null || !(_strategy is BankStrategy))
                {
                    _strategy = new BankStrategy();
                }
            }
            else
            {
                if (_strategy == null || !(_strategy is OrganizationStrategy))
                {
                    _strategy = new OrganizationStrategy();
                }
            }

            if (Attributes == null)
                return;

            if (!Attributes.ContainsKey("ObjectTypeID"))
                return;

            // Example: switching a bank to an organization renames table "BANK" to "ORGANIZATION",
            // then sets ObjectTypeID to 19 unless it already equals 19.
            _strategy.UpdateObjectData(Data);
            _strategy.UpdateObjectAttributes(Attributes);
        }

        /// <summary>
        /// Per-type behaviour: entity name, the ObjectTypeID value to write, and how the DataSet
        /// and attributes are brought in line with that type.
        /// </summary>
        public interface IVocabularyEntryStrategy
        {
            string EntityName { get; }
            int ObjectTypeID { get; }
            void UpdateObjectData(DataSet ds);
            void UpdateObjectAttributes(IAttributeCollection attributes);
        }

        public class BankStrategy : IVocabularyEntryStrategy
        {
            public string EntityName
            {
                get { return "BANK"; }
            }

            public int ObjectTypeID
            {
                get { return 44; }
            }

            public void UpdateObjectData(DataSet ds)
            {
                
                // If a BANK table already exists the DataSet is left as is; otherwise the
                // ORGANIZATION table is renamed in place, keeping its rows and columns.
                if (ds.Tables.Contains(EntityName))
                    return;

                DataTable dt = ds.Tables["ORGANIZATION"];
                dt.TableName = EntityName;
            }

            public void UpdateObjectAttributes(IAttributeCollection attributes)
            {
                if (attributes == null)
                    return;

                // ObjectTypeID is only rewritten when the collection holds an "ObjectTypeID" attribute. The
                // compare goes by string value without case, so "44" and 44 count as equal.
                if (!attributes.Contains("ObjectTypeID"))
                    return;


                if (!CommonUtils.CompareByValue(attributes["ObjectTypeID"], ObjectTypeID, ValueCompareOptions.StringCaseInvariant))
                {
                    attributes["ObjectTypeID"] = ObjectTypeID;
                }
            }
        }

        public class OrganizationStrategy : IVocabularyEntryStrategy
        {
            public string EntityName
            {
                get { return "ORGANIZATION"; }
            }

            public int ObjectTypeID
            {
                get { return 19; }
            }

            /// <summary>
            /// Mirror of the bank case: an existing ORGANIZATION table ends the call, otherwise the
            /// BANK table is renamed.
            /// </summary>
            public void UpdateObjectData(DataSet ds)
            {
                if (ds.Tables.Contains(EntityName))
                    return;

                DataTable dt = ds.Tables["BANK"];
                dt.TableName = EntityName;
            }

            

            public void UpdateObjectAttributes(IAttributeCollection attributes)
            {
                if (attributes == null)
                    return;

                // Same "ObjectTypeID" attribute guard as the bank strategy, so both directions apply only
                // to collections that carry it.
                if (!attributes.Contains("ObjectTypeID"))
                    return;

                if (!CommonUtils.CompareByValue(attributes["ObjectTypeID"], ObjectTypeID, ValueCompareOptions.StringCaseInvariant))
                {
                    attributes["ObjectTypeID"] = ObjectTypeID;
                }
            }
        }
    }
}
