/*
 * Represents a vocabulary tree node as an object list: rows are turned into node objects through
 * the shared business object factory, its own list name maps to the modifiable list, and lock
 * status updates only log a warning.
 */
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
    [EntityName("VOCABULARYTREENODE")]
    public class VocabularyTreeNode : ObjectList
    {
        public virtual int OperType
        {
            get { return this.Attr<int>("OperTypeID", true); }
        }

        protected override string ListName
        {
            get { return "NODES"; }
        }

        public override IBusinessObject this[DataRow objectData]
        {
            get
            {
                // Rows this list does not contain yield null, so the factory is never called for
                // them.
                if (!Contains(objectData))
                    return null;
                var obj = Base.BusinessObject.Factory.GetBusinessObject(objectData, "VOCABULARYTREENODE");
                return obj;
            }
        }

        public override IRuntimeObjectList this[string listName]
        {
            // Only this node's own Name returns the modifiable list; other names go to the base
            // lookup.
            get { return listName == Name ? ModifiableList : base[listName]; }
        }

        public VocabularyTreeNode(DataRow objectData)
            : base(objectData)
        {
        }

        public VocabularyTreeNode(long objectID)
            : base(objectID)
        {
        }


        public override void UpdateLockStatus()
        {
            // Nothing besides the warning happens, so lock status stays unchanged.
            log.Warn("UpdateLockStatus: недопустимая операция для элемента дерева справочников");
        }

        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

}
