/*
 * Finds named controls under a root control, reads the values of two kinds of input control as
 * name/string pairs, and writes those pairs through a settings manager. Each value is keyed by the
 * configuration node, the displayed instruction's type ID and the control name. SetupControls must
 * run first so that _controls is filled. Snapshot can optionally freeze the current values; Save
 * then writes that frozen list, or reads the controls at save time if no snapshot exists. The
 * public constructor creates its own InstructionSettingsManager, while the internal one accepts
 * any manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.SmartControls.Interfaces;
using log4net;
using System.Reflection;

namespace TalbeVia.SmartControls.InstructionSmartControls.InstructionSettings
{
	public class InstructionControlValuesStoreHelper
	{
		/// <summary>
		/// Depth limit for SieveChildControls; a call deeper than this returns null, and the caller
		/// adds nothing from that branch.
		/// </summary>
		private const int MaxRecursionLevel = 100;
		private List<Control> _controls;
		private List<ControlValue> _snapshot;

		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private IInstructionSettingsManager _settingsManager;
		private IInstructionFormDataProvider _provider;
		private string _node;

		/// <summary>
		/// Returns null for any other control type, so SnapshotInternal skips it. For example, an
		/// advanced input box with RightValue 5 and RightText "kg" gives "5|kg".
		/// </summary>
		private InstructionControlValuesStoreHelper.ControlValue ObtainControlSettings(Control control)
		{
			ControlValue value = null;
			if (control is LDAdvancedInputBox)
			{
				var box = control as LDAdvancedInputBox;
				value = new ControlValue {ControlName = box.Name, SettingsValue = string.Format("{0}|{1}", box.RightValue, box.RightText)};
			}
			else if (control is InstrReceiversControl)
			{
				var box = control as InstrReceiversControl;
				value = new ControlValue {ControlName = box.Name, SettingsValue = box.Values};
			}
			return value;
		}

		/// <summary>
		/// Works in two passes: the first matches direct children by name, and the second recurses
		/// into each child with only the names still missing. It stops early once every name is
		/// found. For example, with names {A, B}, where A is a direct child and B is a grandchild,
		/// the first pass adds A and the recursion then looks only for B.
		/// </summary>
		internal List<Control> SieveChildControls(Control root, List<string> controlNames, int level)
		{
			if (level > MaxRecursionLevel)
			{
				return null;
			}
			var foundControls = new List<Control>();
			// Works on a copy so that removing found names never changes the caller's list, which
			// the first loop still checks.
			var toFindControls = new List<string>(controlNames);
			for (var i = 0; i < root.Controls.Count; i++)
			{
				Control control = root.Controls[i];
				if (controlNames.Contains(control.Name))
				{
					foundControls.Add(control);
					toFindControls.Remove(control.Name);
				}
			}
			for (var i = 0; i < root.Controls.Count; i++)
			{
				Control control = root.Controls[i];
				if (toFindControls.Count > 0)
				{
					List<Control> ctl = SieveChildControls(control, toFindControls, level + 1);
					// Null means the depth limit was hit in that subtree.
					if (ctl != null)
					{
						foundControls.AddRange(ctl);
						foreach (Control controlTmp in ctl)
						{
							toFindControls.Remove(controlTmp.Name);
						}
						if (toFindControls.Count == 0) break;
					}
				}
			}
			return foundControls;
		}

		internal List<ControlValue> SnapshotInternal()
		{
			var res = new List<ControlValue>();
			foreach (Control control in _controls)
			{
				ControlValue value = ObtainControlSettings(control);
				if (value != null)
				{
					res.Add(value);
				}
			}
			return res;
		}

		public void SetupControls(Control root, IList<string> controlNames)
		{
			_controls = SieveChildControls(root, new List<string>(controlNames), 0);
			if (_controls == null)
			{
				_log.WarnFormat("Не удалось найти требуемые контролы для сохранения, возможно настройки не будут сохранены");
				_controls = new List<Control>();
			}
		}

		public void Snapshot()
		{
			_snapshot = SnapshotInternal();
		}

		public void Save()
		{
			if (_settingsManager == null)
			{
				throw new InvalidOperationException("Менеджер настроек поручений не определен");
			}
			// Without a prior Snapshot, the live control values at the moment of saving are
			// written.
			List<ControlValue> list = _snapshot ?? SnapshotInternal();
			foreach(ControlValue value in list)
			{
				_settingsManager.SetInstructionLastValueSettings(_node, _provider.DisplayedInstructionObject.InstructionTypeID.ToString(), value.ControlName, value.SettingsValue);
			}
		}

		internal InstructionControlValuesStoreHelper(string configNode, IInstructionFormDataProvider provider, IInstructionSettingsManager settingsManager)
		{
			_node = configNode;
			_provider = provider;
			_settingsManager = settingsManager;
		}

		/// <summary>
		/// The null passed on is replaced right away, so this path always has a manager.
		/// </summary>
		public InstructionControlValuesStoreHelper(string configNode, IInstructionFormDataProvider provider) : this(configNode, provider, null)
		{
			_settingsManager = new InstructionSettingsManager();
		}

		public class ControlValue
		{
			public string ControlName { get; set; }
			public string SettingsValue { get; set; }
		}

		internal class StoreValueEventArgs : EventArgs
		{
			public ControlValue Value { get; set; }
		}

		internal delegate void Store(ControlValue value);
	}
}
