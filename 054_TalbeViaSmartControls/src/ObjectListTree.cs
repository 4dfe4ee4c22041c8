using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Tree;
using TalbeVia.SmartControls.Utils;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Представление, показывающее список объектов деревом: строки связываются по KeyFieldName и ParentFieldName дерева.
	/// </summary>
	public class ObjectListTree : ObjectListView, IObjectListExportView
	{
		private readonly InternalTreeList tree;

		public ObjectListTree()
		{
			tree = new InternalTreeList();
			tree.Dock = DockStyle.Fill;
			tree.KeyFieldName = "ID";
			tree.ParentFieldName = "ParentID";
			tree.FocusedNodeChanged += ( s, e ) => FireSelectedObjectChanged();
			tree.DoubleClick += ( s, e ) => FireItemActivate();
			Controls.Add( tree );
		}

		public TreeList Tree
		{
			get { return tree; }
		}

		public string RootName { get; set; }

		/// <summary>
		/// Схема показа дерева: значки листьев и ветвей и колонки; без неё колонки берутся из схемы списка.
		/// </summary>
		public CustomTreeViewSchema CustomViewSchema { get; set; }

		/// <summary>
		/// Вызывается перед показом меню дерева; истина, если меню относится к узлу дерева.
		/// </summary>
		public bool BeforeShowTreeListMenu()
		{
			return tree.Focused && tree.FocusedNode != null;
		}

		protected override Control ListDataControl
		{
			get { return tree; }
		}

		/// <summary>
		/// Связывает дерево с содержимым показанного списка и применяет схему списка к колонкам.
		/// </summary>
		protected override void DisplayData()
		{
			var list = DisplayedList;
			tree.BeginUpdate();
			tree.DataSource = list == null ? null : list._GetContent();
			var schema = CustomViewSchema != null && CustomViewSchema.ColumnsProperties != null ? CustomViewSchema.ColumnsProperties : list?.Schema;
			if ( schema != null )
			{
				ApplySchemaVisibleColumns( schema );
				ApplySchemaAdvanced( schema );
			}
			tree.EndUpdate();
			base.DisplayData();
		}

		/// <summary>
		/// Убирает из дерева колонки, которых нет в схеме.
		/// </summary>
		protected virtual void ApplySchemaVisibleColumns( ISchemaProvider schema )
		{
			for ( int i = tree.Columns.Count - 1; i >= 0; i-- )
			{
				if ( !schema.Contains( tree.Columns[ i ].FieldName ) )
				{
					tree.Columns.RemoveAt( i );
				}
			}
		}

		/// <summary>
		/// Применяет заголовки, видимость и ширину колонок из схемы.
		/// </summary>
		protected virtual void ApplySchemaAdvanced( ISchemaProvider schema )
		{
			foreach ( var info in schema )
			{
				var column = tree.Columns[ info.Name ];
				if ( column == null )
				{
					continue;
				}
				column.Caption = info.Caption;
				column.Visible = info.Visible;
				if ( info.Width > 0 )
				{
					column.Width = info.Width;
				}
			}
		}

		protected DataRow GetDataRow( TreeListNode node )
		{
			var record = tree.GetDataRecordByNode( node );
			return record as DataRow ?? ( record as DataRowView )?.Row;
		}

		/// <summary>
		/// Объект списка, который показывает узел; null, если узла нет.
		/// </summary>
		protected IDocumentViewDocument CurrentObject( TreeListNode node )
		{
			var row = GetDataRow( node );
			return row == null || DisplayedList == null ? null : DisplayedList[ row ] as IDocumentViewDocument;
		}

		public override IDocumentViewDocument SelectedObject
		{
			get { return CurrentObject( tree.FocusedNode ); }
		}

		public override IViewableObject[] FullSelection
		{
			get
			{
				if ( DisplayedList == null )
				{
					return new IViewableObject[ 0 ];
				}
				return tree.Selection.Cast<TreeListNode>().Select( GetDataRow ).Where( r => r != null )
					.Select( r => DisplayedList[ r ] as IViewableObject ).Where( o => o != null ).ToArray();
			}
		}

		/// <summary>
		/// Печать и выгрузка дерева.
		/// </summary>
		public IExportableListAdapter GetExportableAdapter()
		{
			return new ExportableTreeAdapter( tree );
		}

		/// <summary>
		/// Переименование объекта: начинает правку названия узла в фокусе.
		/// </summary>
		public void RenameObject( object sender, ItemClickEventArgs e )
		{
			if ( tree.FocusedNode == null )
			{
				return;
			}
			tree.OptionsBehavior.Editable = true;
			tree.Focus();
			tree.ShowEditor();
		}

		/// <summary>
		/// Показывает в дереве созданный объект: перечитывает его в список и ставит фокус на его узел.
		/// </summary>
		public void CreateObject( IStorableBusinessObject obj )
		{
			if ( obj == null || DisplayedList == null )
			{
				return;
			}
			DisplayedList.RefreshObjects( obj.ID );
			DisplayData();
			TreeListNode created = null;
			tree.NodesIterator.DoOperation( node =>
			{
				var row = GetDataRow( node );
				if ( created == null && row != null && row.Table.Columns.Contains( tree.KeyFieldName ) && !row.IsNull( tree.KeyFieldName ) && Equals( Convert.ToInt64( row[ tree.KeyFieldName ] ), obj.ID ) )
				{
					created = node;
				}
			} );
			if ( created != null )
			{
				tree.FocusedNode = created;
			}
		}

		public bool IsEmpty()
		{
			return tree.AllNodesCount == 0;
		}

		/// <summary>
		/// Редактор колонки, показывающий названия из ресурсов для значений (элементы - ObjectListGridView.ResourceNames).
		/// </summary>
		protected RepositoryItem CreateRepositoryItem( ArrayList values )
		{
			var item = new RepositoryItemImageComboBox();
			foreach ( ObjectListGridView.ResourceNames value in values )
			{
				item.Items.Add( new ImageComboBoxItem( value.ToString(), value.fieldValue ) );
			}
			return item;
		}
	}
}
