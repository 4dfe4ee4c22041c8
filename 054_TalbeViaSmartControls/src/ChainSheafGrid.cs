using DevExpress.XtraGrid.Columns;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Грид связок цепочки документа (список CHAINSHEAFS).
	/// </summary>
	public class ChainSheafGrid : ObjectListGridView
	{
		/// <summary>
		/// Колонка роли связки строится на клиенте (Document.BuildChainSheafsTable) и в схеме списка её нет,
		/// поэтому она остаётся; прочие колонки, которых нет в схеме, удаляются.
		/// </summary>
		protected override void ApplySchemaVisibleColumns( ISchemaProvider schema )
		{
			GridColumnCollection columns = Grid.Columns;
			for ( int i = columns.Count - 1; i >= 0; i-- )
			{
				if ( columns[ i ].FieldName != "Role" && !schema.Contains( columns[ i ].FieldName ) )
				{
					columns.RemoveAt( i );
				}
			}
		}
	}
}
