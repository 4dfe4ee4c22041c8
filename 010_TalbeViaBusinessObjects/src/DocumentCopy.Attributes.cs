using System;

namespace TalbeVia.BusinessObjects
{
	public partial class DocumentCopy
	{
		/// <summary>Документ, экземпляром которого является копия.</summary>
		public long DocumentID
		{
			get { return Attributes.GetLong("DocumentID"); }
		}

		/// <summary>Родительский экземпляр; пустой у экземпляра верхнего уровня.</summary>
		public Guid ParentID
		{
			get { return Attributes.GetGuid("ParentID"); }
		}

		/// <summary>Учётный номер экземпляра (может иметь вид "номер/всего").</summary>
		public string CopyNumber
		{
			get { return Attributes.GetString("CopyNumber"); }
		}

		public DateTime DateCreate
		{
			get { return Attributes.GetDateTime("DateCreate"); }
		}

		/// <summary>Дата списания; DateTime.MinValue, пока экземпляр не списан.</summary>
		public DateTime DateWriteOff
		{
			get { return Attributes.GetDateTime("DateWriteOff", DateTime.MinValue, DateTime.MinValue); }
		}

		/// <summary>Дата уничтожения; DateTime.MinValue, пока экземпляр не уничтожен.</summary>
		public DateTime DateDestroy
		{
			get { return Attributes.GetDateTime("DateDestroy", DateTime.MinValue, DateTime.MinValue); }
		}

		public string Comments
		{
			get { return Attributes.GetString("Comments"); }
			set { Attributes["Comments"] = value; }
		}
	}
}
