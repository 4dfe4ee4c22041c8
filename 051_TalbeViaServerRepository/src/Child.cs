using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;

using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using System.Collections.ObjectModel;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.Repository
{
	/// <summary>
	/// Класс, реализующий дочернее отношение на уровне сервера.
	/// </summary>
	public abstract class Child: DataMember, IServerChild
	{
		protected Child( Entity owner, string name, string group
			, string entity, string viewOperation
			, bool aggregation, bool isModifying, PreloadMode preload
            , GroupAttributes defaultMode
			)
			: base( owner, name, group )
		{
			log.Debug( "Конструктор, вход owner='" + owner.Name + "' name='" + name + "'" );
			
			childEntityName = entity;
			viewOperationName = viewOperation;
			this.aggregation = aggregation;
			IsModifying = isModifying;
			Preload = preload;
            DefaultLoadMode = defaultMode;

			// Both read-only views wrap the same sorting list, so they reflect later rebuilds
			// without being recreated.
			_sortingBaseRO = new ReadOnlyListCast<SortEntry, ServerSortEntry>( sorting );
			_sortingRO = sorting.AsReadOnly();
			
			log.Debug( "Конструктор, выход" );
		}
		
		private IServerEntity childEntity;
		private string childEntityName;
		private IOperationRight viewOperationRight;
		private string viewOperationName;
		private Constraint constraint;
		private bool aggregation;
		private ReadOnlyListCast<SortEntry, ServerSortEntry> _sortingBaseRO;
		private ReadOnlyCollection<ServerSortEntry> _sortingRO;
		
		private List<ServerSortEntry> sorting = new List<ServerSortEntry>();
		private List<SortEntrySource> sortingSource = new List<SortEntrySource>();
		
		public IList<ServerSortEntry> Sorting
		{
			get
			{
				return _sortingRO;
			}
		}
		
		IServerEntity IServerChild.Owner
		{
			get { return Owner; }
		}
		
		public override string Caption
		{
			get
			{
				// The relation's own caption wins when it is set. Otherwise the child entity's
				// caption is used.
				return this.Entity != null ? StringUtils.GetValue( base.Caption, Entity.Caption ) : "";
			}
		}

		public virtual bool Aggregation
		{
			get
			{
				return aggregation;
			}
		}
		
		IEntity IChild.Entity
		{
			get { return childEntity; }
		}
		
		public IServerEntity Entity
		{
			get {return childEntity;}
		}
		
		public IOperationRight ViewOperationRight 
		{
			get {return viewOperationRight;}
		}
		
		public IConstraint Constraint 
		{
			get {return constraint;}
			set
			{
				// A value that is not a Constraint is stored as null.
				constraint = value as Constraint;
			}
		}
		
		IList<SortEntry> IChild.Sorting 
		{
			get {return _sortingBaseRO;}
		}
		
		public bool IsModifying { get; private set; }
		
		public PreloadMode Preload { get; private set; }

        public GroupAttributes DefaultLoadMode { get; private set; }

		internal void AddSorting( string attribute, SortModes sortMode )
		{
			log.Debug( "Метод AddSorting, вход" );
			
			var se = new SortEntrySource();
			se.SortMode = sortMode;
			se.attribute = attribute;
			sortingSource.Add( se );
			
			log.Debug( "Метод AddSorting, выход" );
		}
		
		private class SortEntrySource
		{
			public SortModes SortMode;
			public string attribute;
		}
		
		protected override bool _UpdateData( IServerRepository repository )
		{
			log.Debug( "Метод UpdateData, вход" );
			
			base._UpdateData( repository );
			
			// The child entity is resolved by name only here, so Entity and Caption stay null or
			// empty until UpdateData runs.
			childEntity = repository.GetEntity( childEntityName );
			if ( childEntity == null )
				throw new RepositoryException( "Не удалось найти сущность '" + childEntityName
				                              + "' для дочернего отношения '" + Name + "' сущности '" + Owner.Name + "'", log );
			
			// Sort entries are rebuilt from the stored sources on each update. Clearing first
			// stops a repeated update from doubling them, and an unknown attribute name throws.
			sorting.Clear();
			foreach ( var se in sortingSource )
			{
				var attr = childEntity.GetAttribute( se.attribute );
				if ( attr == null )
					throw new RepositoryException( "Не удалось найти поле сортировки '" + se.attribute
					                              + "' для дочернего отношения '" + Name + "' сущности '" + Owner.Name + "'", log );

				sorting.Add( new ServerSortEntry( attr, se.SortMode ) );
			}

			// An empty right name means no view right is required. A named right must exist in the
			// repository.
			if ( !String.IsNullOrEmpty( viewOperationName ) && !repository.Rights.ContainsKey( viewOperationName ) )
				throw new RepositoryException( "Не удалось найти право '" + viewOperationName
				                              + "' на просмотр дочернего отношения '" + Name + "' сущности '" + Owner.Name + "'", log );
			
			viewOperationRight = String.IsNullOrEmpty( viewOperationName ) ? null
				: repository.Rights[ viewOperationName ];
			
			if ( constraint != null )
				constraint.UpdateData( childEntity, repository );
							
			log.Debug( "Метод UpdateData, выход" );
			return true;
		}

		internal string InternalCaption
		{
			get { return base.Caption; }
			set { SetCaption( value ); }
		}
		
		const string ManyChildSeparator = ",";
		
		/// <summary>
		/// Получает список дочерних объектов типа к много-ко-многим из входного потока и
		/// помещает их в переданный массив. Для дочернего отношения "возможно родительский".
		/// </summary>
		/// <param name="value">Входной список.</param>
		/// <returns>Массив в который положили дочерние объекты.</returns>
		public static List<long> GetManyGuidChildList( string value )
		{
			// Восстанавливаем дочерний массив, пришедший от клиента или получившийся от просмотра сущности
			if ( String.IsNullOrEmpty( value ) )
				return null;
			
			// Empty entries are dropped, so "1,,2," gives [1, 2]. The whole value must be
			// non-empty, or null is returned rather than an empty list.
			var s = value.Split( new [] { ManyChildSeparator }, StringSplitOptions.RemoveEmptyEntries );

			return s.Select( s1 => CommonUtils.ConvertToLong( s1 ) ).ToList();
		}
		
		/// <summary>
		/// Получает список дочерних объектов типа к много-ко-многим и формирует строку для сообщения.
		/// </summary>
		/// <param name="list">Список.</param>
		/// <returns>Строка.</returns>
		public static string GetManyChildString(IEnumerable<long> list)
		{
			// Null writes as an empty string, and GetManyGuidChildList reads that back as null.
			if (list == null)
				return string.Empty;
			
			var r = new StringBuilder();
			foreach (var child in list)
			{
				if (r.Length > 0)
					r.Append(ManyChildSeparator);
				r.Append(child);
			}
			return r.ToString();
		}
	  
		/// <summary>
		/// Получает список дочерних объектов типа к много-к-одному и формирует строку для сообщения.
		/// </summary>
		/// <param name="_list">Список.</param>
		/// <param name="str">Строка с кэшем эллементов</param>
		/// <returns>Строка.</returns>
		public static string GetOneChildString(IEnumerable<CompoundKey> _list, string str)
		{
			if (_list == null)
				return string.Empty;
			// A List argument is sorted in place, so the caller's list is reordered. Other
			// sequences are copied first.
			var list = _list as List<CompoundKey> ?? _list.ToList();
			list.Sort();
			
			// The capacity guess allows about 20 characters per key plus the cache text. It only
			// sizes the buffer, so longer keys are still fine.
			var r = new StringBuilder(list.Count * 20 + (str ?? string.Empty).Length + 10);
			
			for ( int i = 0; i <= list.Count - 1; i ++ )
			{
				if (i != 0)
					r.Append(",");
				r.Append(list[i]);
			}
			// The separator is written even when the list is empty or str is null. Keys 3 and 5
			// with str "<x/>" give "3,5,<x/>", and an empty list gives ",<x/>". The parser drops
			// the trailing comma because empty entries are removed.
			r.Append(",");
			r.Append(str);

			return r.ToString();
		}
		
		/// <summary>
		/// Получает список дочерних объектов типа к много-к-одному из входного потока и
		/// помещает их в переданную таблицу. Для дочернего отношения "возможно родительский".
		/// </summary>
		/// <param name="value">Входной список.</param>
		/// <param name="tbl">Параметр дезеарелизации.</param>
		/// <returns>Массив в который положили дочерние объекты.</returns>
		public static List<CompoundKey> GetOneGuidChildList(string value, out System.Data.DataTable tbl)
		{
			// tbl is assigned before any early return, so callers get a non-null table even when
			// null is returned.
			tbl = new System.Data.DataTable();
			// Восстанавливаем дочерний массив, пришедший от клиента или получившийся от просмотра сущности
			if (string.IsNullOrEmpty(value))
				return null;

			// Ищем признак "таблицы кэша" в строке, он же признак конца строки с ключами.
			var indexOfCache = value.IndexOf('<'); 
			
			// Строка без ключей считается некорректной
			if (indexOfCache == 0)
				return null; 
			
			string keysString;
			string xmlString;
			
			if (indexOfCache > 0) //Попали на разделитель
			{
				keysString = value.Substring(0, indexOfCache);
				xmlString = value.Substring(indexOfCache);
			}
			else // нету кеша
			{
				keysString = value;
				xmlString = null;
			}

			var s = keysString.Split(new [] { ManyChildSeparator }, StringSplitOptions.RemoveEmptyEntries);
			var list = new List<CompoundKey>(s.Length);

			foreach (var s1 in s)
			{
				list.Add( CompoundKey.Parse( s1 ) );
			}

			if (xmlString != null)
			{
				var stringReader = new System.IO.StringReader(xmlString); 
				// DTDs are refused and no resolver is set, so client XML cannot pull in external
				// entities while ReadXml parses it.
				var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
				var ds = new System.Data.DataSet();
				using (var xmlReader = XmlReader.Create(stringReader, settings))
					ds.ReadXml(xmlReader);
				// If the XML holds no table, tbl stays the empty table created at the start, not
				// null.
				if (ds.Tables.Count > 0)
					tbl = ds.Tables[0];
				
				list.Sort();
			}
			else
			{
				// Keys are sorted in both branches, so the returned order does not depend on
				// client order. GetOneChildString sorts the same way before writing.
				list.Sort();
				
				// Это значит, пришли только id каких-то объектов нет необходимости загружать объекты с сервера
				tbl.Columns.Add("ID", typeof(Guid));
				// Заполняем их в кэш возможно родительского 
				for (int i = 0; i < list.Count; i++)
					tbl.Rows.Add(CommonUtils.ConvertTo<Guid>(list[i]));
				
				// AcceptChanges marks the built rows as unchanged, so they do not look like
				// pending additions.
				tbl.AcceptChanges();
			}

			return list;
		}
		
		/// <summary>
		/// Пустой список
		/// </summary>
		private static readonly List<Guid> emptyList = new List<Guid>();
		
		private static readonly ILog log = LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );
	}
}
