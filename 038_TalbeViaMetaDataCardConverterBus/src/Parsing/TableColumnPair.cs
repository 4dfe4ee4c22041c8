/*
 * Holds a table name and a column name together as one pair.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Parsing
{
    class TableColumnPair
    {
        public string Table {get; set; }
        public string Column {get; set; }
    }
}
