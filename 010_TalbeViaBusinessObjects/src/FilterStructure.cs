/*
 * Holds one filter condition (column names, comparison, value and the logical group joining it to
 * other conditions) and fills the comparison and group by looking up a numeric id in vocabulary
 * tables. IncludeRelOper reads the "COMPARITIONOPERATIONS" list and IncludeLogOper reads
 * "LOGOPERS". Each takes the matching row's Name text and maps it to an enum through a private
 * switch.
 */
using System;
using System.Data;

using TalbeVia.BusinessObjects.Utils;

using TalbeVia.Repository;


namespace TalbeVia.BusinessObjects
{
	public class FilterStructure
	{
		public string PhysicalName;
		public string DisplayedName;
		public ConstraintOperations RelOperation;
		public object Value;
		public string OperationValue;
		public ConstraintGroups Group;
        public TalbeVia.CommonTypes.OperandType Type;

        public void IncludeRelOper(int id)
        {
            DataTable tbl = TalbeVia.BusinessObjects.Interfaces.IObjectListExtender._GetContent((TalbeVia.BusinessObjects.Interfaces.IObjectList)VocabulariesLists.Instance["COMPARITIONOPERATIONS"]);
            // Matches on NumericID; if no row matches, OperationValue and RelOperation keep
            // whatever values they had.
            DataRow[] rows = DataSetUtils.SelectEqual(tbl, "NumericID", id);

            if (rows.Length > 0)
            {
                // OperationValue keeps the raw Name text, while RelOperation gets the parsed enum.
                this.OperationValue = rows[0]["Name"].ToString();
                this.RelOperation = GetRelOperTypeByString(rows[0]["Name"].ToString());
            }
        }

        public void IncludeLogOper(int id)
        {
            DataTable tbl = TalbeVia.BusinessObjects.Interfaces.IObjectListExtender._GetContent((TalbeVia.BusinessObjects.Interfaces.IObjectList)VocabulariesLists.Instance["LOGOPERS"]);
            // Matches on DatabaseID, not NumericID; no match leaves Group unchanged.
            DataRow[] rows = DataSetUtils.SelectEqual(tbl, "DatabaseID", id);

            if (rows.Length > 0)
                this.Group = GetLogOperTypeByString(rows[0]["Name"].ToString());
        }

        private ConstraintOperations GetRelOperTypeByString(string oper)
        {
            // Upper-casing makes "like" and "Like" both give Like; any unlisted text, such as
            // "<>", falls through to Equal.
            switch (oper.ToUpper())
            {
                case "=":
                    return ConstraintOperations.Equal;
                case ">":
                    return ConstraintOperations.Great;
                case "IS NULL":
                    return ConstraintOperations.IsNull;
                case "<":
                    return ConstraintOperations.Less;
                case "LIKE":
                    return ConstraintOperations.Like;
                case "!=":
                    return ConstraintOperations.NotEqual;
                case ">=":
                    return ConstraintOperations.NotLess;
                case "IS NOT NULL":
                    return ConstraintOperations.IsNotNull;
                case "<=":
                    return ConstraintOperations.NotGreat;
                case "NOT LIKE":
                    return ConstraintOperations.NotLike;
                default:
                    return ConstraintOperations.Equal;
            }
        }

        private ConstraintGroups GetLogOperTypeByString(string oper)
		{
			// Unlike the comparison mapping, this match is case-sensitive, so "or" yields And.
			switch (oper)
			{
				case "OR":
					return ConstraintGroups.Or;
				case "AND":
					return ConstraintGroups.And;
				default:
					return ConstraintGroups.And;
			}
		}
	}
}
