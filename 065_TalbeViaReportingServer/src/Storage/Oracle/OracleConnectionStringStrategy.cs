/*
 * Rebinds every data connection of a FastReport report to a Devart Oracle connection using the
 * supplied string. Connections already of the Devart type only receive the new string. Any other
 * connection is replaced by a new Devart connection with the same name, which takes over its
 * tables and queries. Parameter types that belonged to OLE DB or ODBC connections are translated
 * to Devart Oracle types, going through the common ADO.NET DbType.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Reflection;
using Devart.Data;
using Devart.Data.Oracle;
using FastReport;
using FastReport.Data;
using FastReport.Utils;
using TalbeVia.Reporting.Server.ReportRendering;
using log4net;

namespace TalbeVia.Reporting.Server.Storage.Oracle
{
    public class OracleConnectionStringStrategy : IFastReportConnectionStringStrategy
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void Apply(Report report, string connectionString, int? timeout)
        {
            log.Debug("Разбираем строку подключения Oracle-отчета");

            for (int i = 0; i < report.Dictionary.Connections.Count; i++)
            {
                DataConnectionBase oldConn = report.Dictionary.Connections[i];
                log.DebugFormat("Строка подключения({0}): {1}", i, oldConn.ConnectionString);

                // Already the target type, so the object stays in place and its tables keep their
                // parameter types.
                if (oldConn is OracleDevartDataConnection)
                {
                    log.Debug("Отчет использует плагин OracleDevartDataConnection, в подмене соединения нет необходимости");
                    oldConn.ConnectionString = connectionString;
                    continue;
                }

                // Copying the old name keeps the replacement under the same name in the
                // dictionary.
                OracleDevartDataConnection conn = new OracleDevartDataConnection { ConnectionString = connectionString, Name = oldConn.Name };

                // Перенос таблиц и запросов из исходного датасорса
                FRCollectionBase dest = new FRCollectionBase();
                oldConn.Tables.CopyTo(dest);

                foreach (Base t in dest)
                {
                    if (t is TableDataSource)
                    {
                        var ds = t as TableDataSource;
                        foreach (CommandParameter p in ds.Parameters)
                        {
                            // The stored DataType is an integer from the old connection's provider
                            // enum, for example an OleDbType value, and is rewritten as an
                            // OracleDbType value.
                            p.DataType = GetParameterType(p.DataType, oldConn.GetParameterType());
                        }
                    }

                    conn.Tables.Add(t);
                }

                // Вставка и удаление
                report.Dictionary.Connections.Insert(i, conn);
                // Inserting at i shifts the old connection to i+1, and removing it brings the new
                // one back to i. The count is unchanged and the loop moves on to the next original
                // connection.
                report.Dictionary.Connections.Remove(oldConn);
            }
        }

        private int GetParameterType(int parameter, Type dbType)
        {
            if (dbType == typeof (OleDbType))
            {
                return (int) GetFromOleTypes((OleDbType) parameter);
            }
            if (dbType == typeof (OdbcType))
            {
                return (int) GetFromOdbcTypes((OdbcType) parameter);
            }

            // Types from any other provider enum are passed through unchanged.
            return parameter;
        }

        private OracleDbType GetFromOdbcTypes(OdbcType odbcType)
        {
            // The provider parameter is built only so that ADO.NET derives the matching DbType.
            // OracleParameter then derives its OracleDbType from that DbType.
            var odbcParameter = new OdbcParameter("dummy", odbcType);
            var oraParameter = new OracleParameter {DbType = odbcParameter.DbType};
            log.DebugFormat("ODBC-тип {0} сконвертирован в Devart-тип {1}", odbcType, oraParameter.OracleDbType);
            return oraParameter.OracleDbType;
        }

        private OracleDbType GetFromOleTypes(OleDbType oleDbType)
        {
            var oleDbParameter = new OleDbParameter("dummy", oleDbType);
            var oraParameter = new OracleParameter {DbType = oleDbParameter.DbType};
            log.DebugFormat("OLEDB-тип {0} сконвертирован в Devart-тип {1}", oleDbType, oraParameter.OracleDbType);
            return oraParameter.OracleDbType;
        }
    }
}
