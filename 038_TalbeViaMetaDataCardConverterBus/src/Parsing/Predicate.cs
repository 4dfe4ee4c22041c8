namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Parsing
{
	/// <summary>
	/// converted predicate. Постфиксная запись
	/// </summary>
	internal class Predicate
	{
		/// <summary>
		/// Left side of the comparison as read from the text.
		/// </summary>
		public string LeftExpression { get; set; }

		public string RightExpression { get; set; }

		public string LogicalOperator { get; set; }
	}
}
