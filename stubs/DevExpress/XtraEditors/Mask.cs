// Stand-in for the DevExpress library: input mask settings of text editors.
namespace DevExpress.XtraEditors.Mask
{
	public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom }
	public enum AutoCompleteType { Default, None, Strong, Optimistic }

	/// <summary>Mask of a text editor; the editor checks entered text against a RegEx mask.</summary>
	public class MaskProperties
	{
		public MaskType MaskType { get; set; }
		public string EditMask { get; set; } = string.Empty;
		public bool UseMaskAsDisplayFormat { get; set; }
		public bool ShowPlaceHolders { get; set; } = true;
		public AutoCompleteType AutoComplete { get; set; }

		/// <summary>False when the mask is a regular expression that the text does not match.</summary>
		public bool IsMatch(string text)
		{
			if (MaskType != MaskType.RegEx || string.IsNullOrEmpty(EditMask) || string.IsNullOrEmpty(text)) return true;
			return System.Text.RegularExpressions.Regex.IsMatch(text, "^(" + EditMask + ")$");
		}
	}
}
