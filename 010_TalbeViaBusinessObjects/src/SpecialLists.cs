/*
 * Gives typed access to named object lists on the SPECIALLISTS entity, and each property fetches
 * its list from the base indexer by list name. Callers reach the shared instance through the
 * object manager rather than constructing one. Object creation is hooked so that any TaskInfo
 * built for these lists starts with the assigned task state.
 */
using System.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Search;
using TalbeVia.Common.Interfaces.CommonTypes.EntityDescription;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Client.Interfaces.DataPolicy;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.BusinessObjects.IDL;
using System.Linq;
using TalbeVia.Common.Client.Vocabulary;
using log4net;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Section;
using TalbeVia.Common.Media;
using TalbeVia.Common.Transformation;
using TalbeVia.BusinessObjects.Interfaces.IDL;
using TalbeVia.Utilities.Bindings;
using TalbeVia.CommonTypes.NamedItems;
using TalbeVia.CommonTypes.Transformations;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.BusinessObjects
{
    [EntityName("SPECIALLISTS")]
    public class SpecialLists : ObjectListSupplierEx, ISpecialLists
    {
        /// <summary>
        /// Calls GuidGen.NewGuid on every read, so each construction gets a fresh id.
        /// </summary>
        static long PseudoID
        {
            get { return GuidGen.NewGuid(); }
        }

        internal SpecialLists() : base(PseudoID)
        {
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Resolves through ObjectManager's IObjectManager view; the constructor is internal, so
        /// outside code obtains the lists here.
        /// </summary>
        public static ISpecialLists Instance
        {
            get { return ((IObjectManager)ObjectManager.Instance).SpecialLists; }
        }

        public IObjectList DeletedDocuments
        {
            get
            {
                return this["DELETEDDOCUMENTS"];
            }
        }

        public IObjectList CurrentlyEditedFiles
        {
            get
            {
                return this["CURRENTLYEDITEDFILES"];
            }
        }

        public IModifiableList<ITask> TaskProjects
        {
            get
            {
                // Casts the generic PROJECTTASKS list to a modifiable ITask list.
                return CommonTools.Cast<IModifiableList<ITask>>(this["PROJECTTASKS"]);
            }
        }

        public IObjectList ActiveWorkflows
        {
            get
            {
                // Returns null instead of indexing when the entity description has no
                // ACTIVEWORKFLOWS child.
                if (Entity.GetChild("ACTIVEWORKFLOWS") == null)
                    return null;
                return this["ACTIVEWORKFLOWS"];
            }
        }

        protected override StorableObject CreateObjectInstance(string listName, DataRow data)
        {
            // The base builds the object; only TaskInfo results are changed afterwards, and all
            // other objects are returned as built.
            var sobject = base.CreateObjectInstance(listName, data);
            var tinfo = sobject as TaskInfo;
            if (tinfo != null)
            {
                tinfo.SetReference("TASKSTATE", TaskInfo.GetTaskState(TaskState.ASSIGNED));
            }
            return sobject;
        }
    }
}
