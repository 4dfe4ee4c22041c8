using System;
using System.Drawing;
using DevExpress.XtraGrid.Views.Grid;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// События грида на типах из SmartControlsTypesEnums: фильтр корреспондентов и выделение строк жирным.
	/// </summary>
	public partial class ObjectListGridView
	{
		/// <summary>
		/// Пользователь выбрал другой фильтр корреспондентов.
		/// </summary>
		internal event EventHandler<CorrespondentFilterEventArgs> CorrespondentFilterChanged;

		/// <summary>
		/// Выбранный фильтр корреспондентов.
		/// </summary>
		internal CorrespondentFilter CorrespondentFilter
		{
			get { return rbClosedOrganizations.Checked ? CorrespondentFilter.Closed : CorrespondentFilter.Active; }
		}

		/// <summary>
		/// Запрос, выделять ли строку жирным шрифтом.
		/// </summary>
		public event ValidateBoldHandler ValidateBold;

		partial void OnRowStyle( RowStyleEventArgs e )
		{
			var handler = ValidateBold;
			if ( handler == null )
			{
				return;
			}
			var args = new ValidateBoldEventArgs( false, gridView.GetDataRow( e.RowHandle ), ObjectType );
			handler( this, args );
			if ( args.isBold )
			{
				e.Appearance.Font = new Font( grid.Font, FontStyle.Bold );
			}
		}

		partial void OnCorrespondentFilterChanged()
		{
			CorrespondentFilterChanged?.Invoke( this, new CorrespondentFilterEventArgs( CorrespondentFilter ) );
		}
	}
}
