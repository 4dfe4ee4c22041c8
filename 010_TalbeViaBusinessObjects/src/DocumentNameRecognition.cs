/*
 * Loads the registered documents whose registration number matches a pattern and whose state is
 * below Deleted. It exposes the result both as an object list and as a raw DataTable. The
 * parameterless Load builds a load schema and an AND constraint, then passes both to the
 * overridden Load. That override first runs the base load synchronously, and only when the object
 * ends up in the SourceListReference state does it request the named "DOCUMENTS" list; the
 * received data set then goes through ProcessData to the base ReceiveData.
 */
using System;
using System.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
    [EntityNameAttribute("DOCUMENTNAMERECOGNITION")]
    public class DocumentNameRecognition : ObjectListSupplierEx, ISyncLoadable, IMultiKeyObject
    {
        public enum DocNameRecognizeResult
        {
            Successful,
            NotFound,
            Cancel,
            /// <summary>
            /// Ошибка распознавания: документ существует.
            /// </summary>
            ErrorDocumentExist,
        }


        /// <summary>
        /// The pattern is kept unchanged and later used as the value of the Like condition on
        /// RegistrationNumber.
        /// </summary>
        public DocumentNameRecognition( string regNumPattern)
            : base(PseudoID)
        {
            RegNumPattern = regNumPattern;
        }


        public SimpleObjectList DocumentsList
        {
            get
            {
                // Because of the as cast, this yields null when the "DOCUMENTS" member is not a
                // SimpleObjectList.
                return base["DOCUMENTS"] as SimpleObjectList;
            }
        }


        public DataTable DocumentsListData
        {
            get
            {
                // Unlike DocumentsList, this direct cast throws when the member is not an
                // IObjectList.
                return ((IObjectList)base["DOCUMENTS"])._GetContent();
            }
        }


        public string RegNumPattern
        {
            get; private set;
        }

        /// <summary>
        /// Every read generates a new identifier, so each instance gets its own key.
        /// </summary>
        private static long PseudoID
        {
            get
            {
                return GuidGen.NewGuid();
            }
        }


        public void Load()
        {
            LoadSchema loadSchema = new LoadSchema(
                "DOCUMENTNAMERECOGNITION", GroupAttributes.CommonAttributes, (string[])null, null, null, null);

            var entity = SessionContext.CurrentContext.RepositoryManager.GetEntity("REGISTEREDDOCUMENT");
            var constraint = new Repository.GroupConstraint(Repository.ConstraintGroups.And);
            var attrRegNum = entity.GetAttribute("RegistrationNumber");
            var constraintRegNum = new Repository.AttributeConstraint(Repository.ConstraintOperations.Like, attrRegNum, RegNumPattern, false, false);
            constraint.AddSubConstraint(constraintRegNum);

            var attrState = entity.GetAttribute("State");
            // Keeps only documents whose State value is less than Deleted.
            var constraintState = new Repository.AttributeConstraint(
                Repository.ConstraintOperations.Less,
                attrState,
                (int)ObjectState.Deleted,
                true,
                false
                );
            constraint.AddSubConstraint(constraintState);

            // Passes sync as false, with no callback or state.
            Load(loadSchema, constraint, false, null, null);
        }


        public override void Load(
            ILoadSchema loadSchema,
            Repository.IConstraint constraint,
            bool sync,
            System.EventHandler<AsyncLoadEventArgs> asyncCallback,
            object asyncState
            )
        {
            // The base load always runs synchronously, whatever sync is, so State is settled
            // before the check below.
            base.Load(
                loadSchema,
                constraint,
               true,
               null,
               null
               );
                
            if (State == ObjectState.SourceListReference)
            {
                LoadAsync(sync, c => DataSource.GetNamedList(null, loadSchema.Entity.Name, "DOCUMENTS", -1, -1, loadSchema.EntityGroup,
                         loadSchema.EntityMembersName, Repository.ConstraintSaver.ConstraintSave(constraint), GetListOptions.None, ProcessData,
                         sync), ProcessData,
                         asyncCallback,
                         asyncState
                         );
            }
            else
            {
                // Nothing is fetched here; only the callback is signalled.
                CallAsync(asyncCallback, asyncState, null, true);
            }
        }


        protected void ProcessData(DataSet objectData, Exception exception, ParseDataOptions options = default(ParseDataOptions))
        {
            // The data set or exception is handed to the base class as received.
            base.ReceiveData(objectData, exception, options);
        }


    }
}
