namespace TalbeVia.Designer.Host.Controls {
	/// <summary>
	/// Язык текста в редакторе кода (для подсветки синтаксиса)
	/// </summary>
	public enum CodeLanguage {
		CSharp,
		Xml
	}
}
