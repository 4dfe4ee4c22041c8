/*
 * Links two instructions as parent and child under a link type, and answers which end of a link is
 * the source or the target for a given instruction ID. Create builds a fresh row from the
 * repository entity, while GetInstance fetches an existing link through ObjectManager by the
 * parent and child UIDs.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

using TalbeVia.Repository;

using log4net;

using Locale = TalbeVia.BusinessObjects.TalbeviaStrings;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Связка документов, категорий и групп категорий с учетом зон видимости
    /// </summary>
    [EntityName(ConstEntityNames.InstructionSheaf)]
    public class InstructionSheaf : ViewableObject
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public InstructionSheaf(DataRow objectData)
            : base(objectData)
        {
            log.Debug("Конструктор, принимающий строку данных");
        }

        /// <summary>
        /// Builds a table from the InstructionSheaf repository entity, fills ParentID, ChildID and
        /// the type's "ID" attribute into a new row, and wraps that row; NewRow itself does not add
        /// the row to the table.
        /// </summary>
        public static InstructionSheaf Create(Instruction parent, Instruction child, InstructionSheafType sheafType)
        {
            var entityInstructionSheaf = SessionContext.CurrentContext.RepositoryManager.GetEntity(ConstEntityNames.InstructionSheaf);

            var tableInstructionSheaf = BusinessObject.BuildTable(ConstEntityNames.InstructionSheaf, entityInstructionSheaf, 0);

            var rowInstructionSheaf = tableInstructionSheaf.NewRow();

            rowInstructionSheaf.SetRowValue(ConstAttributeNames.ParentID, parent.ID);
            rowInstructionSheaf.SetRowValue(ConstAttributeNames.ChildID, child.ID);
            rowInstructionSheaf.SetRowValue(ConstAttributeNames.InstructionSheafType, sheafType.Attributes.GetLong("ID"));

            return new InstructionSheaf(rowInstructionSheaf);
        }

        /// <summary>
        /// The key order is parent UID, then child UID; swapping the arguments looks up a different
        /// key.
        /// </summary>
        public static InstructionSheaf GetInstance(Instruction parent, Instruction child)
        {
            return (InstructionSheaf)ObjectManager.Instance.GetBusinessObject(
                new CompoundKey(new Guid[] { parent.UID, child.UID }),
                ConstEntityNames.InstructionSheaf
                );
        }

        /// <summary>
        /// Returns the opposite end: the parent when the given ID is the child, and otherwise the
        /// child, including when the ID matches neither end.
        /// </summary>
        public Document GetTargetInstruction(Guid sourceInstructionID)
        {
            if (Attributes.GetGuid(ConstAttributeNames.ChildID) == sourceInstructionID)
                return GetReference(ConstAttributeNames.ParentID) as Document;

            return GetReference(ConstAttributeNames.ChildID) as Document;
        }

        /// <summary>
        /// Returns the child if the given ID equals ChildID; any other ID, whether it matches the
        /// parent or not, yields the parent.
        /// </summary>
        public Document GetSourceInstruction(Guid sourceInstructionID)
        {
            if (Attributes.GetGuid(ConstAttributeNames.ChildID) == sourceInstructionID)
                return GetReference(ConstAttributeNames.ChildID) as Document;

            return GetReference(ConstAttributeNames.ParentID) as Document;
        }

        /// <summary>
        /// Only a match with ChildID gives false; an ID that is neither end of the link still gives
        /// true.
        /// </summary>
        public bool IsParentInstruaction(Guid instructionID)
        {
            if (Attributes.GetGuid(ConstAttributeNames.ChildID) == instructionID)
                return false;

            return true;
        }

        /// <summary>
        /// Serves only this object's own entity type; any other entity name gets null.
        /// </summary>
        protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
        {
            if (entityName != ObjectType)
                return null;

            return VocabulariesLists.Instance[childName].Cast<IModifiableRuntimeObjectList>(true);
        }


    }
}
