// Stand-in for the DevExpress library: validation rules checked per control, errors shown by an ErrorProvider.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.DXErrorProvider
{
	public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2, User3, User4, User5, User6, User7, User8, User9 }
	public enum ValidationMode { Auto, Manual }

	/// <summary>A check of a control's value.</summary>
	public abstract class ValidationRule
	{
		public string ErrorText { get; set; } = string.Empty;
		public ErrorType ErrorType { get; set; } = ErrorType.Default;

		public abstract bool Validate(Control control, object value);
	}

	/// <summary>Checks controls against their rules and marks the invalid ones.</summary>
	public class DXValidationProvider : Component, ISupportInitialize
	{
		private readonly Dictionary<Control, ValidationRule> _rules = new Dictionary<Control, ValidationRule>();
		/// <summary>
		/// This stub shows errors with a plain WinForms ErrorProvider next to the control, set
		/// never to blink, rather than through the DevExpress editors' own error display.
		/// </summary>
		private readonly ErrorProvider _errors = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
		private ValidationMode _mode;

		public DXValidationProvider() { }
		public DXValidationProvider(IContainer container) { container?.Add(this); }

		public ValidationMode ValidationMode { get { return _mode; } set { _mode = value; } }

		public void SetValidationRule(Control control, ValidationRule rule)
		{
			if (control == null) return;
			if (rule == null) { _rules.Remove(control); _errors.SetError(control, string.Empty); return; }
			if (!_rules.ContainsKey(control)) control.Validating += (s, e) => { if (_mode == ValidationMode.Auto) Validate(control); };
			_rules[control] = rule;
		}


		public void SetIconAlignment(Control control, ErrorIconAlignment alignment) { _errors.SetIconAlignment(control, alignment); }

		/// <summary>True when every control passes its rule; the failing ones get their error text.</summary>
		public bool Validate()
		{
			bool valid = true;
			foreach (var control in _rules.Keys) valid &= Validate(control);
			return valid;
		}

		public bool Validate(Control control)
		{
			ValidationRule rule;
			if (!_rules.TryGetValue(control, out rule)) return true;
			var edit = control as BaseEdit;
			bool valid = rule.Validate(control, edit != null ? edit.EditValue : control.Text);
			_errors.SetError(control, valid ? string.Empty : rule.ErrorText);
			return valid;
		}


		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}
}
