/*
 * Builds one column description from a metadata row read through an IDataRecord and attaches it to
 * its table. The constructor looks up the owning table and any referenced table in
 * Processor.tablesByID, so that dictionary must be filled before any column is built. It then
 * registers the column with its owner and maps the row's DataType text to a DataTypes value,
 * reading Length only for the string kinds.
 */
using System;
using System.Reflection;
using System.Data;
using TalbeVia.Repository;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    public class Column
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Column(IDataRecord reader)
        {
            Name = reader.GetString(reader.GetOrdinal("Name"));
            // Upper-case copy of Name, used in the log messages below.
            UName = Name.ToUpper();
            var cMeaning = reader.GetOrdinal("DisplayLabel");
            if (!reader.IsDBNull(cMeaning)) Caption = reader.GetString(cMeaning);
            ID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ID")));
            TableID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("TableID")));
            // Only the exact text "+" marks a primary key; any other value gives false.
            PKey = reader.GetString(reader.GetOrdinal("PKey")) == "+";

            // Without a known owner the constructor returns here, leaving ReferenceTo,
            // RepoDataType and Length at their defaults and the column attached to no table.
            if (Processor.tablesByID.ContainsKey(TableID))
            { Owner = Processor.tablesByID[TableID]; }
            else
            { log.Error("Не найдена таблица с ID = " + TableID + " для колонки '" + UName + "'"); return; }

            var cRefTable = reader.GetOrdinal("RefTableID");
            if (!reader.IsDBNull(cRefTable))
            {
                decimal RefTableID = Convert.ToDecimal(reader.GetValue(cRefTable));
                // An unknown referenced table is only logged; ReferenceTo stays null and the
                // column is still registered.
                if (Processor.tablesByID.ContainsKey(RefTableID))
                { ReferenceTo = Processor.tablesByID[RefTableID]; }
                else
                { log.Info("Не найдена таблица с ID = " + RefTableID + ", на которую ссылается колонка '" + UName + "'"); }
            }

            // Registration happens before the type is parsed, so a column with an unrecognised
            // type still appears in its table.
            Owner.AddColumn(this);

            string DataType = reader.GetString(reader.GetOrdinal("DataType"));
            switch (DataType)
            {
                case "Integer":
                    RepoDataType = DataTypes.Integer;
                    break;

                case "String":
                    RepoDataType = DataTypes.String;
                    // Length is read only for the two string kinds; every other type keeps 0.
                    Length       = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("Length")));
                    break;

                case "Date":
                    RepoDataType = DataTypes.Date;
                    break;

                case "Time":
                    RepoDataType = DataTypes.Time;
                    break;

                case "Float":
                    RepoDataType = DataTypes.Float;
                    break;

                case "DateTime":
                    RepoDataType = DataTypes.DateTime;
                    break;

                case "Multi line string":
                    RepoDataType = DataTypes.Text;
                    Length       = Convert.ToInt32(reader.GetValue(reader.GetOrdinal("Length")));
                    break;

                default:
                    log.Error("Неизвестный тип данных '" + DataType + "'");
                    RepoDataType = DataTypes.Unknown;
                    break;
            }
        }

        public string UName { get; private set;}
        public string Name  { get; private set; }
        public string Caption  { get; private set; }
        public decimal ID { get; private set; }
        public decimal TableID { get; private set; }
        public Table Owner { get; private set; }
        public Table ReferenceTo { get; set; }
        public DataTypes RepoDataType { get; private set; }
        public int Length { get; private set; }
        public bool PKey { get; private set; }
    }
}
