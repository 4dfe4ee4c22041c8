/*
 * Copies the notes attached to a source object onto a destination object and onto every
 * INSTRUCTION row whose ParentID equals the destination. The constructor stores the two ids and an
 * optional owner filter. Execute first builds the list of target ids, then reads the Text and
 * OWNER of the source's notes. Inside one transaction it creates one NOTE per pair of kept note
 * and target, and commits once after all creates.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;
using System.Reflection;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	public class CopyNotesRequest : WriteRequest
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private long _sourceID;
		private long _destinationID;
		private IList<long> _includeOnlyOwners;

		public CopyNotesRequest(IObjectContainer container, IUserData user, long sourceID, long destinationID,
		                        IList<long> includeOnlyOwners)
			: base(container, user, null, null)
		{
			_sourceID = sourceID;
			_destinationID = destinationID;
			_includeOnlyOwners = includeOnlyOwners;
			// An empty owner list becomes null, so the filter test in Execute treats it the same
			// as no filter and copies notes of every owner.
			if (_includeOnlyOwners != null
				// если задан пустой список владельцев - установить так, чтобы копировани было для всех владельцев
				&& _includeOnlyOwners.Count == 0)
			{
				_includeOnlyOwners = null;
			}
		}

		public override void Execute()
		{
			IServerRepository repo = Container.DataManager.RepositoryManager.CurrentRepository;

			IServerEntity entityInstruct = repo.GetEntity("INSTRUCTION");
			IServerAttribute attrID = entityInstruct.GetAttribute("ID");
			IAttribute attrParentId = entityInstruct.GetReference("ParentID");

			IServerEntity entityNote = repo.GetEntity("NOTE");
			IAttribute attributeObjectNote = entityNote.GetReference("OBJECT");
			IServerAttribute attrId2 = entityNote.GetAttribute("Text");
			IServerReferenceAttribute core_Object_DateType = entityNote.GetReference("OWNER");

			#region получение списка объектов, которым надо скопировать заметки

			//получение ID объектов iRef, кот-ым нужно скопировать заметки
			ReadQuery query = new ReadQuery(entityInstruct, AttributeConstraint.Equal(attrParentId, _destinationID));
			query.AddAttribute(attrID);

			// The children are read under the caller's User, so only rows that this user can read
			// become targets.
			DataTable table = SimpleDataLoader.GetData(Container.DataManager, query, User).DataTable;

			var objList = table.AsEnumerable().Select(
				item => DataSetTools.AsLong(item, "ID")).ToList();

			// добавляем исходный объект, к кот-ому надо будет цеплять заметки
			objList.Add(_destinationID);

			#endregion


			ReadQuery query2 = new ReadQuery(entityNote, AttributeConstraint.Equal(attributeObjectNote, _sourceID));
			query2.AddAttribute(attrId2);
			query2.AddAttribute(core_Object_DateType);

			DataTable table2 = SimpleDataLoader.GetData(Container.DataManager, query2, User).DataTable;

			using (ITransactionEntry trans = Container.DataManager.CreateTransaction())
			{
				foreach (DataRow requestRow in table2.Rows)
				{
				// With an owner filter of {5}, a note owned by 7 is skipped. With a null filter
				// every note is copied.
				if (_includeOnlyOwners == null ||
				    _includeOnlyOwners.Contains(DataSetTools.AsLong(requestRow, "OWNER")))
				{
					foreach (long id in objList)
					{
						// Each copy points OBJECT at the target and keeps the source note's owner
						// and text. Three kept notes and three targets give nine creates.
						var newValues = new System.Collections.Generic.Dictionary<string, object> { { "OBJECT", id }, { "OWNER", requestRow["Owner"] }, { "Text", requestRow["Text"] } };
						var writeQuery = new WriteQuery(entityNote, null);
						writeQuery.SetHints(Hints);
						BuildCreateQuery(writeQuery, entityNote, null, newValues);
						SimpleDataLoader.CreateData(Container.DataManager, writeQuery, trans, User);
					}
				}
				}
				// All creates are committed together here, after the loops have finished.
				Container.DataManager.CommitTransaction(trans);
			}
		}
	}
}
