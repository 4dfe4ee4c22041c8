/*
 * Declares an editable runtime object list that exposes its content table, deleted objects and
 * object state. It brackets edits with BeginChange and EndChange and raises Loading, AddedToList
 * and DeletedFromList through matching Fire methods. Rows are added as a DataRow with a parent
 * list name, while removal takes a business object.
 */
using System.Data;
using TalbeVia.BusinessObjects.DataLayer;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using System;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils
{
	public interface IModifiableRuntimeObjectList : IModifiableList, IRuntimeObjectList, IObjectListContent
	{
		
		bool HasDeletedObjects { get; }
		bool HasSubscribers { get; }
		
		/// <summary>
		/// The new modifier hides the inherited GetDeletedObjects with one typed as an
		/// IBusinessObject array.
		/// </summary>
		new IBusinessObject[] GetDeletedObjects ();

		ObjectState State { get; set; }


		void BeginChange (bool manualEdit);
		void EndChange (bool manualEdit);
		void ListObjectChanged ();
		void setID (long objectID);
		event EventHandler<LoadingEventArgs> Loading;
		void FireListLoading (GroupAttributes loadMode, ILoadOptions options);


		event EventHandler<ListModifyEventArgs> AddedToList;
		void FireAddedToList (CompoundKey objectKey);

		event EventHandler<ListModifyEventArgs> DeletedFromList;
		void FireDeletedFromList(CompoundKey objectKey);

        bool AddObject(DataRow obj, string parentList);
        bool RemoveObject(IBusinessObject obj);
    }
}
