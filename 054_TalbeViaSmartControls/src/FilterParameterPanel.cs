/*
 * Builds one labelled text box per filter parameter and raises events from the apply, repeal and
 * cancel buttons for the host to handle. ShowPanel must run first: it fills the editors and their
 * data types, keyed by parameter physical name. ValidateParameterValues, GetParametersValues and
 * ClearParamValues then work on those editors. Collapsing hides the parameter area, resizes the
 * panel and raises PanelExpandCollapseEvent so the host can relayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonTypes;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Панель значений параметров фильтра над гридом списка: по полю на параметр и кнопки применить, сбросить, снять.
	/// </summary>
	public class FilterParameterPanel : UserControl
	{
		private readonly Button btnExpand = new Button();
		private readonly Button btnApply = new Button();
		private readonly Button btnRepeal = new Button();
		private readonly Button btnCancel = new Button();
		private readonly FlowLayoutPanel pnlParameters = new FlowLayoutPanel();
		private readonly FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
		/// <summary>
		/// Editors and data types share the parameter physical name as key. ValidateParameterValues
		/// reads _types with each editor's key, so both dictionaries are filled together.
		/// </summary>
		private readonly Dictionary<string, TextBox> _editors = new Dictionary<string, TextBox>();
		private readonly Dictionary<string, DataType> _types = new Dictionary<string, DataType>();
		private bool _isCollapsed;

		public event EventHandler ApplyFilterEvent;
		public event EventHandler RepealFilterEvent;
		public event EventHandler CancelFilterEvent;
		public event EventHandler PanelExpandCollapseEvent;

		public FilterParameterPanel()
		{
			btnExpand.Text = "-";
			btnExpand.Width = 24;
			btnApply.Text = TalbeViaResourceManager.Instance.GetString( "FormsGroup", "btnApplyFilter", "btnApplyFilter" );
			btnRepeal.Text = TalbeViaResourceManager.Instance.GetString( "FormsGroup", "btnRepealFilter", "btnRepealFilter" );
			btnCancel.Text = TalbeViaResourceManager.Instance.GetString( "FormsGroup", "btnCancelFilter", "btnCancelFilter" );
			btnExpand.Click += ( s, e ) => SetCollapsed( !_isCollapsed );
			btnApply.Click += ( s, e ) => ApplyFilterEvent?.Invoke( this, e );
			btnRepeal.Click += ( s, e ) => RepealFilterEvent?.Invoke( this, e );
			btnCancel.Click += ( s, e ) => CancelFilterEvent?.Invoke( this, e );
			pnlButtons.Dock = DockStyle.Bottom;
			pnlButtons.AutoSize = true;
			pnlButtons.Controls.AddRange( new Control[] { btnExpand, btnApply, btnRepeal, btnCancel } );
			pnlParameters.Dock = DockStyle.Fill;
			pnlParameters.AutoScroll = true;
			Controls.Add( pnlParameters );
			Controls.Add( pnlButtons );
		}

		/// <summary>
		/// Свёрнута ли панель (видны только кнопки).
		/// </summary>
		public bool IsCollapsed
		{
			get { return _isCollapsed; }
		}

		/// <summary>
		/// The height is recomputed before the event fires, so a handler already sees the new
		/// height.
		/// </summary>
		private void SetCollapsed( bool collapsed )
		{
			_isCollapsed = collapsed;
			pnlParameters.Visible = !collapsed;
			btnExpand.Text = collapsed ? "+" : "-";
			RefreshControls();
			PanelExpandCollapseEvent?.Invoke( this, EventArgs.Empty );
		}

		/// <summary>
		/// Показывает поля параметров фильтра с заданными значениями.
		/// </summary>
		public void ShowPanel( Filter filter, bool inExpandedMode, List<FilterParameterStructure> values, bool isSearchFolder )
		{
			pnlParameters.Controls.Clear();
			_editors.Clear();
			_types.Clear();
			if ( filter != null )
			{
				foreach ( var parameter in filter.Parameters )
				{
					var editor = new TextBox { Width = 150 };
					// values must not be null while the filter has parameters. An entry is matched
					// by ParameterName equal to the parameter's physical name, and a null
					// ParameterValue shows as an empty box.
					var value = values.FirstOrDefault( v => v.ParameterName == parameter.PhysicalName );
					editor.Text = value.ParameterValue ?? string.Empty;
					pnlParameters.Controls.Add( new Label { Text = parameter.DisplayLabel, AutoSize = true } );
					pnlParameters.Controls.Add( editor );
					// A second parameter with the same physical name replaces the dictionary
					// entries, so only its editor is validated and returned, though both boxes
					// stay on the panel.
					_editors[ parameter.PhysicalName ] = editor;
					_types[ parameter.PhysicalName ] = parameter.TypeDatabaseID;
				}
			}
			btnCancel.Visible = !isSearchFolder;
			Visible = true;
			// Going through SetCollapsed makes the height and the button sign match the requested
			// mode and tells the host.
			SetCollapsed( !inExpandedMode );
		}

		public void HidePanel()
		{
			Visible = false;
		}

		/// <summary>
		/// Проверяет, что значения числовых параметров - числа, а параметров-дат - даты (пустое поле допустимо);
		/// поле с неверным значением получает фокус.
		/// </summary>
		public bool ValidateParameterValues()
		{
			foreach ( var pair in _editors )
			{
				var value = pair.Value.Text.Trim();
				if ( value.Length == 0 )
				{
					continue;
				}
				decimal number;
				DateTime date;
				var type = _types[ pair.Key ];
				// Integer parameters are parsed as decimal, so "12.5" passes and "abc" fails. Date
				// and Time accept anything DateTime.TryParse reads in the current culture, and
				// other types are never rejected. The first failing editor gets focus.
				bool valid = type == DataType.Integer ? decimal.TryParse( value, out number )
					: type == DataType.Date || type == DataType.Time ? DateTime.TryParse( value, out date )
					: true;
				if ( !valid )
				{
					pair.Value.Focus();
					return false;
				}
			}
			return true;
		}

		public List<FilterParameterStructure> GetParametersValues()
		{
			// Values are returned as typed, untrimmed, one per editor, including empty ones.
			return _editors.Select( p => new FilterParameterStructure( p.Key, p.Value.Text ) ).ToList();
		}

		public void ClearParamValues()
		{
			foreach ( var editor in _editors.Values )
			{
				editor.Text = string.Empty;
			}
		}

		public void SaveSettings( string node )
		{
			if ( !string.IsNullOrEmpty( node ) )
			{
				ConfigurationHelper.UserConfig.SetConfigurationBool( node, "FilterParameterPanelCollapsed", _isCollapsed );
			}
		}

		public void GetSettings( string node )
		{
			if ( !string.IsNullOrEmpty( node ) )
			{
				_isCollapsed = ConfigurationHelper.UserConfig.GetConfigurationBool( node, "FilterParameterPanelCollapsed", false );
			}
		}

		/// <summary>
		/// Подгоняет высоту панели под её содержимое.
		/// </summary>
		public void RefreshControls()
		{
			// For example, a 30-pixel button row with parameters preferring 80 pixels gives 110
			// expanded and 30 collapsed.
			Height = pnlButtons.Height + ( _isCollapsed ? 0 : pnlParameters.PreferredSize.Height );
		}
	}
}
