namespace TalbeVia.Server.Processing
{
	/// <summary>
	/// Константы для исходящей записи данных
	/// </summary>
	public class WriteConstants
	{
		#region Константы упр
		/// <summary>
		/// Values are field and entity names used when writing data. Several names share a value
		/// (DocID, DocumentID and DocumID; CreatorID and FileCreator), so changing one does not
		/// change the others.
		/// </summary>
		public const string Content = "Content";
		/// <summary>
		/// ID создателя. Значение параметра - int
		/// </summary>
		public const string CreatorID = "CreatorRef";
		public const string DataCreateFile = "CreateData";
		/// <summary>
		/// ID документа. Значение параметра - int
		/// </summary>
		public const string DocID = "DocumentID";
		/// <summary>
		/// ID документа. Значение параметра - int
		/// </summary>
		public const string DocumentID = "DocumentID";
		/// <summary>
		/// Номер версии документа
		/// </summary>
		public const string DSVerN = "DSVerN";
		public const string FileCreator = "CreatorRef";
		/// <summary>
		/// Строка для создателя файла
		/// </summary>
		public const string FileCreatorRow = "CreatorID";
		/// <summary>
		/// Внешний ключ для связи с объектом файла
		/// </summary>
		public const string FileID = "FileID";
		public const string FileNumber = "FileNumber";
		public const string FileType = "FileType";
		public const string FileTypeID = "FileTypeID";
		/// <summary>
		/// Параметр структуры данных для записи ID
		/// </summary>
		public const string IDAttr = "ID";
		public const string LocSessionID = "LocSessionID";
		/// <summary>
		/// Параметр для записи наименования объекта
		/// </summary>
		public const string NameFile = "Name";
		public const string ObjectState = "State";
		public const string ObjectType = "ObjectType";
		public const string ObjectTypeV = "ObjectType_ID";
		public const string OrdNum = "OrdNum";
		public const string Size = "Size";
		public const string StatusFile = "StatusFile";
		public const string SubVerN = "SubVerN";
		public const string VerN = "VerN";
		public const string DOCUMENTFILE = "DOCUMENTFILE";
		public const string DOCUMENTVERSION = "VERSION";
		public const string FILE = "FILE";
		public const string FILEVERSIONNUMBER = "FILEVERSIONNUMBER";
		public const string VERSIONBODY = "VERSIONBODY";
		public const string OBJECT = "OBJECT";
		/// <summary>
		/// Numeric object type identifiers compared against the ObjectType field. These are raw
		/// numbers, so they must match the stored data.
		/// </summary>
		public const int ObjectTypeFile = 53;
		public const int ObjectTypeVersion = 21;
		public const string JOURNAL = "JOURNAL";
		public const string RegNumber = "RegistrationNumber";
		public const string CardIDAttr = "CardID";
		public const string USERFORCODING = "USERFORCODING";
		public const string OwnerFlag = "OwnerFlag";
		public const string DocumID = "DocumentID";
		public const string MemberID = "UserID";
		public const string Filter = "FILTER";
		/// <summary>
		/// константа для алиаса
		/// </summary>
		public const string ParentID = "%ParentRequestID%";
		/// <summary>
		/// константа для алиаса
		/// </summary>
		public const string UserID = "%UserID%";
		public const string Parent = "ParentID";
		public const string Owner = "OWNER";
		public const string OwnerID = "OwnerID";
		public const string DOCFOLDER = "DOCUMENTPROJECTFOLDER";
		#endregion
	}
}
