namespace TalbeVia.VisualControls.Utils
{
	/// <summary>
	/// Element of a list of values of a control: object id, shown name and secondary (advanced) text
	/// </summary>
	internal class ControlValueElement
	{
		public ControlValueElement(System.Guid id, string name)
		{
			ID = id;
			Name = name;
		}

		/// <summary>
		/// Object id
		/// </summary>
		public System.Guid ID { get; private set; }

		/// <summary>
		/// Shown text
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Secondary text (auto-search attributes)
		/// </summary>
		public string AdvancedText { get; set; }
	}
}
