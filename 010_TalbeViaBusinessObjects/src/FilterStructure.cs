using System;
using System.Data;

using TalbeVia.BusinessObjects.Utils;

using TalbeVia.Repository;


namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// One condition of a search filter; the comparison and joining operator are filled from lookup
	/// lists by identifier.
	/// </summary>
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
            DataRow[] rows = DataSetUtils.SelectEqual(tbl, "NumericID", id);

            // When no row matches the identifier, OperationValue and RelOperation keep their
            // previous values.
            if (rows.Length > 0)
            {
                // OperationValue keeps the list's text as stored, while RelOperation holds its
                // parsed form.
                this.OperationValue = rows[0]["Name"].ToString();
                this.RelOperation = GetRelOperTypeByString(rows[0]["Name"].ToString());
            }
        }

        public void IncludeLogOper(int id)
        {
            DataTable tbl = TalbeVia.BusinessObjects.Interfaces.IObjectListExtender._GetContent((TalbeVia.BusinessObjects.Interfaces.IObjectList)VocabulariesLists.Instance["LOGOPERS"]);
            // The joining operator is looked up by DatabaseID, while the comparison uses
            // NumericID.
            DataRow[] rows = DataSetUtils.SelectEqual(tbl, "DatabaseID", id);

            // With no matching row, Group is left unchanged.
            if (rows.Length > 0)
                this.Group = GetLogOperTypeByString(rows[0]["Name"].ToString());
        }

        private ConstraintOperations GetRelOperTypeByString(string oper)
        {
            // Matching is case-insensitive here, so "like" maps to LIKE; any unknown text falls
            // back to EQUAL.
            switch (oper.ToUpper())
            {
                case "=":
                    return ConstraintOperations.EQUAL;
                case ">":
                    return ConstraintOperations.GREATER;
                case "IS NULL":
                    return ConstraintOperations.IS_NULL;
                case "<":
                    return ConstraintOperations.LESS;
                case "LIKE":
                    return ConstraintOperations.LIKE;
                case "!=":
                    return ConstraintOperations.NOT_EQUAL;
                case ">=":
                    return ConstraintOperations.GREATER_OR_EQUAL;
                case "IS NOT NULL":
                    return ConstraintOperations.NOT_NULL;
                case "<=":
                    return ConstraintOperations.LESS_OR_EQUAL;
                case "NOT LIKE":
                    return ConstraintOperations.NOT_LIKE;
                default:
                    return ConstraintOperations.EQUAL;
            }
        }

        private ConstraintGroups GetLogOperTypeByString(string oper)
		{
			// Unlike the comparison lookup, this match is case-sensitive; anything but exact "OR"
			// yields AND.
			switch (oper)
			{
				case "OR":
					return ConstraintGroups.OR;
				case "AND":
					return ConstraintGroups.AND;
				default:
					return ConstraintGroups.AND;
			}
		}
	}
}
