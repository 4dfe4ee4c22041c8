/*
 * Holds an identifier, names and a receiver type for a document recipient, filled either from a
 * DataRow or from explicit values. Missing names fall back along a chain: the row constructor
 * copies FullName into an empty Name, the Name getter falls back to Surname and the FullName
 * getter falls back to Name, storing each result. Equality and hashing rest on the Guid alone.
 * Derived views are built on demand: vocabulary lists for the type, a cached ReceiverInfo wrapper
 * and a one-row DataTable reused between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Класс для представления безразлицы между получетелем документа (может быть как юзером, так и подразделением) и самим подразделением
    /// </summary>
    public class SubjectInfo : IRecieverInfo
    {
        /// <summary>
        /// Stays 0 when the row has no ID column or the Guid constructor is used.
        /// </summary>
        long _lid;
        private Guid id;
        private string name;
        private string surname;
        private string fullName;
        private string type;

        public SubjectInfo(DataRow row): this(row, null) { }
        ReceiverInfo _receiver = null;

        UserInfoTable userInfoTable = null;

        public SubjectInfo(DataRow row, string _type)
        {
            DataColumnCollection columns = row.Table.Columns;

            if (columns.Contains("ID"))
            {
                _lid = DataSetTools.AsLong(row, "ID");
            }
            // The Guid is derived from the long ID, so a row without ID still gets the Guid made
            // from 0.
            id = CommonTools.ConvertTo<Guid>(LongID);

            // Values such as DBNull fail the string test and become empty strings, so the fields
            // are never null here.
            name = (columns.Contains("Name") && row["Name"] is string) ? row["Name"].ToString() : string.Empty;
            surname = (columns.Contains("Surname") && row["Surname"] is string) ? row["Surname"].ToString() : string.Empty;

            fullName = (columns.Contains("FullName") && row["FullName"] is string) ? row["FullName"].ToString() : string.Empty;
            if (name == string.Empty) name = fullName;
           
            // An explicit type argument wins over the ReceiverType column; if neither exists the
            // type is empty.
            type = (_type!=null 
                ? _type 
                : (columns.Contains("ReceiverType") && row["ReceiverType"] is string) 
                    ? row["ReceiverType"].ToString() 
                    : string.Empty);
        }
        /// <summary>
        /// Null or empty arguments become empty strings; LongID is left at 0 and Surname is always
        /// empty.
        /// </summary>
        public SubjectInfo(Guid _id, string _name, string _fullname, string _type)
        {
            id = _id;

            name = string.IsNullOrEmpty(_name) ? string.Empty : _name;
            fullName = string.IsNullOrEmpty(_fullname) ? string.Empty : _fullname;
            type = string.IsNullOrEmpty(_type) ? string.Empty : _type;

            surname = string.Empty;
        }

        public Guid ID
        {
            get
            {
                return id;
            }
        }

        public string Name
        {
            get
            {
                // The fallback is written back into the field, so later reads and RowInfo see the
                // surname.
                if (string.IsNullOrEmpty(name))
                    name = surname;
                return name;
            }
        }

        public string FullName
        {
            get
            {
                // Goes through Name, so an empty full name can end up as the surname.
                if (string.IsNullOrEmpty(fullName))
                    fullName = Name;
                return fullName;
            }
        }

        public string AdvancedText
        {
            // The long passed in is converted back from ID, not taken from LongID.
            get { return AutoSearch.AutoSearchAttributesHelper.GetAdvancedText(CommonUtils.ConvertToLong(ID), Name, TypeVocabulariesLists); }
        }

        public string Type
        {
            get { return type; }
        }

        public IList<IObjectList> TypeVocabulariesLists
        {
            get
            {
                // A new list is built on each read from the vocabulary names for the current Type.
                List<IObjectList> res = new List<IObjectList>();
                foreach (string listName in ReceiverInfo.TypeToVocabularyListNames(Type)) 
                {
                    res.Add(VocabulariesLists.Instance[listName]);
                }
                return res;
            }
        }

        public override bool Equals(object obj) 
        {
            // Only the Guid is compared; names and type are ignored, and objects of other types
            // are never equal.
            if (obj is SubjectInfo)
                return id.Equals(((SubjectInfo)obj).ID);
            else return false;
        }

        public override int GetHashCode()
        {
            return GuidHelper.ConvertToInt(id);
        }


        private class UserInfoTable : DataTable
        {
            public const string NameFieldCheck = "CheckBox";
            public UserInfoTable() { columnsAdd(); }
            public UserInfoTable(string tableName) : base(tableName) { columnsAdd(); }
            private void columnsAdd()
            {
                // ID is typed as Guid; Name, FullName and Surname are added without a type and so
                // hold strings.
                Columns.Add("ID", Guid.Empty.GetType());
                Columns.Add("Name");
                Columns.Add("FullName");
                Columns.Add("Surname");
                Columns.Add(UserInfoTable.NameFieldCheck, typeof(bool));
            }
        }

        public IReceiverInfo AsReceiverInfo
        {
            get 
            {
                // Created once and reused, so every call returns the same wrapper.
                if (_receiver == null)
                    _receiver = new ReceiverInfo(this);
                return _receiver; 
            }
        }


        public DataRow RowInfo
        {
            get 
            {
                // The table and its single row are made on the first call; later calls reuse row
                // 0, so every returned row is the same object, overwritten on each read.
                DataRow row = null;
                if (userInfoTable == null)
                {
                    userInfoTable = new UserInfoTable();
                    row = userInfoTable.NewRow();
                    userInfoTable.Rows.Add(row);
                }
                else
                    row = userInfoTable.Rows[0];
                // The raw fields are copied, not the getters, so name fallbacks appear only if
                // Name or FullName was read first.
                row["ID"] = id;
                row["Name"] = name;
                row["FullName"] = fullName;
                row["Surname"] = surname; ;
                // The check box is set on every read, undoing any change made to the returned row.
                row["CheckBox"] = true;
                return row;
            }
        }

        public long LongID
        {
            get { return _lid; }
        }
    }
}
