// Stand-in for the DevExpress library: spell checker over word-list dictionaries, with a suggestion menu on the checked text box.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraSpellChecker.Native;

namespace DevExpress.XtraSpellChecker
{
	public enum SpellCheckMode { OnDemand, AsYouType }

	/// <summary>A set of known words.</summary>
	public abstract class SpellCheckerDictionaryBase
	{
		private readonly HashSet<string> _words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public string DictionaryPath { get; set; }
		public string AlphabetPath { get; set; }
		public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
		public bool Loaded { get; private set; }

		public bool Contains(string word) { return _words.Contains(word); }

		public IEnumerable<string> Words { get { return _words; } }

		public void AddWord(string word) { if (!string.IsNullOrEmpty(word)) _words.Add(word); }

		public void AddWords(IEnumerable<string> words) { foreach (var w in words) AddWord(w); }

		public void Clear() { _words.Clear(); }

		/// <summary>Reads the words of DictionaryPath (one a line, "word/flags" allowed, an optional count first).</summary>
		public virtual void Load()
		{
			_words.Clear();
			if (!string.IsNullOrEmpty(DictionaryPath) && File.Exists(DictionaryPath))
				foreach (var line in File.ReadLines(DictionaryPath, DictionaryEncoding))
				{
					var word = line.Split('/')[0].Trim();
					if (word.Length > 0 && !word.All(char.IsDigit)) _words.Add(word);
				}
			Loaded = true;
		}

		protected virtual Encoding DictionaryEncoding { get { return Encoding.UTF8; } }
	}

	/// <summary>A user's word list, saved back to its file when words are added.</summary>
	public class SpellCheckerCustomDictionary : SpellCheckerDictionaryBase
	{
		public SpellCheckerCustomDictionary() { }
		public SpellCheckerCustomDictionary(string dictionaryPath, CultureInfo culture) { DictionaryPath = dictionaryPath; Culture = culture; }

		public void Save()
		{
			if (!string.IsNullOrEmpty(DictionaryPath)) File.WriteAllLines(DictionaryPath, Words.OrderBy(w => w), Encoding.UTF8);
		}
	}

	/// <summary>An OpenOffice (hunspell) dictionary: the .dic word list; affix rules (GrammarPath) are not applied.</summary>
	public class SpellCheckerOpenOfficeDictionary : SpellCheckerDictionaryBase
	{
		public string GrammarPath { get; set; }

		/// <summary>The .aff file names the .dic encoding (SET line).</summary>
		protected override Encoding DictionaryEncoding
		{
			get
			{
				if (string.IsNullOrEmpty(GrammarPath) || !File.Exists(GrammarPath)) return Encoding.UTF8;
				var set = File.ReadLines(GrammarPath).FirstOrDefault(l => l.StartsWith("SET ", StringComparison.Ordinal));
				try { return set != null ? Encoding.GetEncoding(set.Substring(4).Trim()) : Encoding.UTF8; }
				catch (ArgumentException) { return Encoding.UTF8; }
			}
		}
	}

	public class DictionaryCollection : CollectionBase
	{
		public SpellCheckerDictionaryBase this[int index] { get { return (SpellCheckerDictionaryBase)List[index]; } }
		public int Add(SpellCheckerDictionaryBase dictionary) { return List.Add(dictionary); }
		public void AddRange(IEnumerable dictionaries) { foreach (SpellCheckerDictionaryBase d in dictionaries) List.Add(d); }
		public void Remove(SpellCheckerDictionaryBase dictionary) { List.Remove(dictionary); }
	}

	/// <summary>Dictionaries shared by several spell checkers.</summary>
	public class SharedDictionaryStorage : Component
	{
		public DictionaryCollection Dictionaries { get; } = new DictionaryCollection();
	}

	public class CheckAsYouTypeOptions
	{
		public int SuggestionCount { get; set; } = 5;
	}

	public class OptionsSpelling
	{
	}

	/// <summary>Finds words of a text that no dictionary knows and offers close words in the text box's context menu.</summary>
	public class SpellChecker : Component
	{
		private static readonly Regex WordPattern = new Regex(@"\p{L}+", RegexOptions.Compiled);
		private readonly HashSet<Control> _menuControls = new HashSet<Control>();
		private readonly HashSet<Control> _checkedControls = new HashSet<Control>();

		public SpellChecker() { }
		public SpellChecker(IContainer container) { container?.Add(this); }

		public DictionaryCollection Dictionaries { get; } = new DictionaryCollection();
		public SpellCheckMode SpellCheckMode { get; set; }
		public CheckAsYouTypeOptions CheckAsYouTypeOptions { get; } = new CheckAsYouTypeOptions();
		public OptionsSpelling OptionsSpelling { get; } = new OptionsSpelling();
		public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

		/// <summary>The misspelled words found by the last check.</summary>
		public List<string> Errors { get; } = new List<string>();

		public bool IsCorrect(string word)
		{
			if (Dictionaries.Count == 0 || word.Length < 2) return true;
			foreach (SpellCheckerDictionaryBase d in Dictionaries) if (d.Contains(word)) return true;
			return false;
		}

		/// <summary>Known words that differ from the word by one letter (changed, missing, extra or swapped).</summary>
		public List<string> GetSuggestions(string word)
		{
			var result = new List<string>();
			foreach (SpellCheckerDictionaryBase d in Dictionaries)
				foreach (var candidate in d.Words)
				{
					if (result.Count >= CheckAsYouTypeOptions.SuggestionCount) return result;
					if (Math.Abs(candidate.Length - word.Length) <= 1 && Distance(word, candidate) <= 1 && !result.Contains(candidate)) result.Add(candidate);
				}
			return result;
		}

		public void Check(string text)
		{
			Errors.Clear();
			if (!CanCheck() || string.IsNullOrEmpty(text)) return;
			foreach (Match m in WordPattern.Matches(text)) if (!IsCorrect(m.Value)) Errors.Add(m.Value);
		}

		/// <summary>Checks the control's text; in AsYouType mode again after each change.</summary>
		public void Check(Control control)
		{
			// No spelling dialog opens and no misspelled word is underlined; the result is only
			// the Errors list, unlike DevExpress, which shows its spelling form on demand and
			// underlines errors as you type.
			if (control == null) return;
			Check(control.Text);
			if (SpellCheckMode == SpellCheckMode.AsYouType && _checkedControls.Add(control))
				control.TextChanged += (s, e) => Check(control.Text);
		}

		public void SetShowSpellCheckMenu(Control control, bool show)
		{
			var box = SpellCheckTextBoxBaseFinderManager.Default.GetTextBox(control);
			if (box == null || !show || !_menuControls.Add(box)) return;
			var menu = new ContextMenuStrip();
			menu.Opening += (s, e) => FillMenu(menu, box);
			box.ContextMenuStrip = menu;
		}

		/// <summary>
		/// The body is empty and the options are ignored, unlike DevExpress, which applies them to
		/// that control's checking; OptionsSpelling also holds no settings here.
		/// </summary>
		public void SetSpellCheckerOptions(Control control, OptionsSpelling options) { }

		protected virtual bool CanCheck() { return Dictionaries.Count > 0; }

		private void FillMenu(ContextMenuStrip menu, TextBoxBase box)
		{
			// The menu offers only suggestions plus Cut, Copy and Paste, with no entries to ignore
			// a word or add it to a dictionary as DevExpress's menu has.
			menu.Items.Clear();
			int start = box.SelectionStart;
			var match = WordPattern.Matches(box.Text).Cast<Match>().FirstOrDefault(m => m.Index <= start && start <= m.Index + m.Length);
			if (match != null && !IsCorrect(match.Value))
				foreach (var suggestion in GetSuggestions(match.Value))
				{
					var word = suggestion;
					menu.Items.Add(word, null, (s, e) => { box.Select(match.Index, match.Length); box.SelectedText = word; });
				}
			if (menu.Items.Count > 0) menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add("Cut", null, (s, e) => box.Cut());
			menu.Items.Add("Copy", null, (s, e) => box.Copy());
			menu.Items.Add("Paste", null, (s, e) => box.Paste());
		}

		private static int Distance(string a, string b)
		{
			var d = new int[a.Length + 1, b.Length + 1];
			for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
			for (int j = 0; j <= b.Length; j++) d[0, j] = j;
			for (int i = 1; i <= a.Length; i++)
				for (int j = 1; j <= b.Length; j++)
				{
					int cost = char.ToLowerInvariant(a[i - 1]) == char.ToLowerInvariant(b[j - 1]) ? 0 : 1;
					d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
					if (i > 1 && j > 1 && a[i - 1] == b[j - 2] && a[i - 2] == b[j - 1]) d[i, j] = Math.Min(d[i, j], d[i - 2, j - 2] + 1);
				}
			return d[a.Length, b.Length];
		}
	}
}

namespace DevExpress.XtraSpellChecker.Native
{
	/// <summary>Gives the text box of a control of a given type.</summary>
	public abstract class TextBoxFinderBase
	{
		public abstract TextBoxBase GetTextBoxInstance(Control editControl);
	}

	public class TextEditTextBoxFinder : TextBoxFinderBase
	{
		public override TextBoxBase GetTextBoxInstance(Control editControl) { return (editControl as DevExpress.XtraEditors.TextEdit)?.MaskBox; }
	}

	public class MemoEditTextBoxFinder : TextEditTextBoxFinder
	{
	}

	/// <summary>Reads and writes the text of a checked control.</summary>
	public class SimpleTextEditTextController
	{
	}

	/// <summary>Maps control types to helper types.</summary>
	public class ClassRegistry
	{
		private readonly Dictionary<Type, Type> _classes = new Dictionary<Type, Type>();

		public void RegisterClass(Type controlType, Type helperType) { _classes[controlType] = helperType; }

		internal Type Find(Type controlType)
		{
			for (var t = controlType; t != null; t = t.BaseType)
			{
				Type helper;
				if (_classes.TryGetValue(t, out helper)) return helper;
			}
			return null;
		}
	}

	public class SpellCheckTextControllersManager : ClassRegistry
	{
		public static SpellCheckTextControllersManager Default { get; } = new SpellCheckTextControllersManager();
	}

	public class SpellCheckTextBoxBaseFinderManager : ClassRegistry
	{
		public static SpellCheckTextBoxBaseFinderManager Default { get; } = new SpellCheckTextBoxBaseFinderManager();

		/// <summary>The control itself when it is a text box, else what the finder registered for its type gives.</summary>
		public TextBoxBase GetTextBox(Control control)
		{
			var box = control as TextBoxBase;
			if (box != null) return box;
			var finderType = Find(control.GetType()) ?? (control is DevExpress.XtraEditors.TextEdit ? typeof(TextEditTextBoxFinder) : null);
			return finderType == null ? null : ((TextBoxFinderBase)Activator.CreateInstance(finderType)).GetTextBoxInstance(control);
		}
	}
}

namespace DevExpress.XtraSpellChecker.Forms
{
	/// <summary>Spelling dialog (namespace imported by callers).</summary>
	public class SpellingFormBase : Form
	{
	}
}
