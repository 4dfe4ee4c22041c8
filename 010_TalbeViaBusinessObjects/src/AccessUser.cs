/*
 * Manages USERFORCODING links between a document and a user, each link carrying an owner flag,
 * through the session data source's many-to-many create and delete calls. A flag is changed by
 * deleting the link and creating it again. Deletion can also remove the user's row from an already
 * loaded list. AccessUserObject is an in-memory record of a user's ID, name and access flag. It is
 * built either from a loaded user list, querying the flag per user, or from the
 * SENDINGUSERSGROUPUSER vocabulary. Equality and hashing use only Id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Base;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.Repository;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Base.XmlSerialization;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Interfaces.Data;
using System.Collections.Specialized;
using TalbeVia.Common.Interfaces.CommonTypes;

namespace TalbeVia.BusinessObjects
{
	[EntityName("USERFORCODING")]
	public class AccessUser : ViewableObject
	{
		public AccessUser(DataRow objectData)
			: base(objectData)
		{
		}
		public AccessUser(long objectID)
			: base(objectID)
		{
		}

		/// <summary>
		/// Creates the link with DocumentID, UserID and OwnerFlag passed as strings; key is stored
		/// exactly as given.
		/// </summary>
		public static void AddAccessUser(long docId, long userId, string key)
		{
			NameValueCollection userValues = new NameValueCollection();
			userValues.Add("DocumentID", docId.ToString());
			userValues.Add("UserID", userId.ToString());
			userValues.Add("OwnerFlag", key);
			SessionContext.CurrentContext.DataSource.CreateMany2Many("USERFORCODING", userValues);
		}

		/// <summary>
		/// Removes the link identified by DocumentID and UserID. When data is given, it also
		/// deletes the first content row whose DatabaseID equals userId. AcceptChanges then makes
		/// that row disappear instead of staying in the Deleted state.
		/// </summary>
		public static void DeleteAccessUser(long docId, long userId, IObjectList data)
		{
			NameValueCollection userValues = new NameValueCollection();
			userValues.Add("DocumentID", docId.ToString());
			userValues.Add("UserID", userId.ToString());
			SessionContext.CurrentContext.DataSource.DeleteMany2Many("USERFORCODING", userValues);
			if (data != null)
			{
				var content = data._GetContent();
				var rows = content.SelectEqual("DatabaseID", userId);
				if (rows.Length > 0)
				{
					rows[0].Delete();
					content.AcceptChanges();
				}
			}
		}

		/// <summary>
		/// Replaces the flag by deleting and re-adding the link. A list passed as data loses the
		/// user's row and does not get it back.
		/// </summary>
		public static void UpdateOwnerFlag(long docId, long userId, IObjectList data, string key)
		{
			DeleteAccessUser(docId, userId, data);
			AddAccessUser(docId, userId, key);
		}

		/// <summary>
		/// Returns the OwnerFlag text of the first link matching both document and user, or "" when
		/// the result is null or has no rows.
		/// </summary>
		public static string GetOwnerFlag(long docId, long userId)
		{
			IAttribute attrDoc = SessionContext.CurrentContext.RepositoryManager.GetAttribute("USERFORCODING", "DocumentID");
			AttributeConstraint attrConstraintDoc = new AttributeConstraint(ConstraintOperations.Equal, attrDoc, docId, false, true);
			IAttribute attrUser = SessionContext.CurrentContext.RepositoryManager.GetAttribute("USERFORCODING", "UserID");
			AttributeConstraint attrConstraintUser = new AttributeConstraint(ConstraintOperations.Equal, attrUser, userId, false, true);
			GroupConstraint groupConstraint = new GroupConstraint(ConstraintGroups.And, attrConstraintDoc, attrConstraintUser);
			DataSet set = SessionContext.CurrentContext.DataSource.GetObjectsList("USERFORCODING", -1, -1, GroupAttributes.FieldsOrder, new[] { "DocumentID", "UserID" }, groupConstraint.ConstraintSave());
			if ((set != null) && (set.Tables.Count > 0) && (set.Tables[0].Rows.Count > 0))
			{
				return set.Tables[0].Rows[0]["OwnerFlag"].ToString();
			}
			return "";
		}

		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}

	/// <summary>
	/// Client-side record of one user's access to a document.
	/// </summary>
	public class AccessUserObject
	{
		#region Сущность, представляющая собой данные информации пользователя

		public int Id { get; private set; }
		public string Name { get; private set; }
		public bool HasRightsAccess { get; set; }
		public bool HasChanges { get; set; }

		public AccessUserObject(int id, string name, bool ownerFlag)
		{
			Id = id;
			Name = name;
			HasRightsAccess = ownerFlag;
			HasChanges = false;
		}

		/// <summary>
		/// Issues one GetOwnerFlag query per object in data, so the cost grows with the list size;
		/// each flag string is converted with CommonUtils.ConvertToBool.
		/// </summary>
		public static List<AccessUserObject> GetAccessList(IObjectList data, int docId)
		{
			List<AccessUserObject> bosList = new List<AccessUserObject>();
			foreach (var bo in data)
			{
				int id = bo.Attributes.GetInt("ID");
				string name = bo.Attributes.GetString("Name");
				string owner = AccessUser.GetOwnerFlag(docId, id);
				bosList.Add(new AccessUserObject(id, name, CommonUtils.ConvertToBool(owner)));
			}
			return bosList;
		}

		/// <summary>
		/// Builds records for the users whose ParentID equals groupId, or returns an empty list
		/// when there are none. Every user gets HasRightsAccess set to true.
		/// </summary>
		public static List<AccessUserObject> GetAccessList(Guid groupId)
		{
			DataTable dataList = VocabulariesLists.Instance["SENDINGUSERSGROUPUSER"]._GetContent();
			DataRow[] dataRows = dataList.SelectEqual("ParentID", groupId);

			List<AccessUserObject> bosList = new List<AccessUserObject>();
			if (dataRows.Length == 0)
				return bosList;
			DataTable dataTable = dataRows.CopyToDataTable();
			foreach (DataRow row in dataTable.Rows)
			{
				int id = CommonUtils.ConvertTo<int>(row["ID"]);
				string name = row["Name"].ToString();
				bosList.Add(new AccessUserObject(id, name, true));
			}
			return bosList;

		}
		#endregion

		#region Переопределённые методы класса Object

		/// <summary>
		/// The hash is Id, in line with Equals. Two records for the same Id with different names
		/// therefore count as one entry in a set or dictionary.
		/// </summary>
		public override int GetHashCode()
		{
			return Id; 
		}

		public override bool Equals(object obj)
		{
			AccessUserObject bo = obj as AccessUserObject;
			return bo != null && Id.Equals(bo.Id);
		}

		public override string ToString()
		{
			return Name;
		}
		#endregion
	}
}
