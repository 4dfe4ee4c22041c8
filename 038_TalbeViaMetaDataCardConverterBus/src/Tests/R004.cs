/*
 * Checks each database-backed method in the repository against the stored routines and parameters
 * in the database schema, and returns every mismatch as an error TestResult. For each
 * DatabaseMethod, Check strips the procedure name down to its bare routine name and looks it up.
 * It then checks every database parameter of that routine for existence, direction, data type and
 * position in the repository. Last, it confirms that the method's extra repository parameters
 * exist in the database. The test needs the database schema and the repository but not the
 * metadata.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.Repository.Methods;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
    public sealed class R004 : IMetadataTest
    {
        private static readonly ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public const string ID = "R004";
        /// <summary>
        /// ID and Category are also exposed through the explicit interface members below.
        /// </summary>
        public const TestCategory Category = TestCategory.RepositoryBasic;

        #region IMetadataTest Members

        string IMetadataTest.ID
        {
            get { return ID; }
        }

        TestCategory IMetadataTest.Category
        {
            get { return Category; }
        }
        public bool RequireDatabaseSchema
        {
            get { return true; }
        }

        public bool RequireMetadata
        {
            get { return false; }
        }

        public bool RequireRepository
        {
            get { return true; }
        }

        /// <summary>
        /// Compares case-insensitively, so "inout" gives InputOutput. Any unrecognised text maps to
        /// ReturnValue.
        /// </summary>
        private ParameterDirection GetParamDirection(String dir)
        {
            switch (dir.ToUpper())
            {
                case "IN":
                case "INPUT":
                    return ParameterDirection.Input;
                case "INPUTOUTPUT":
                case "INOUT":
                    return ParameterDirection.InputOutput;
                case "OUT":
                case "OUTPUT":
                    return ParameterDirection.Output;

            }
            return ParameterDirection.ReturnValue;
        }

        /// <summary>
        /// Only "integer" is renamed, to "INT"; every other name is upper-cased, for example
        /// "varchar" becomes "VARCHAR", before DataTypesConverter.Parse.
        /// </summary>
        private String ParamToRepoTypeName(String paramTypeName)
        {
            switch (paramTypeName.ToLower())
            {
                case "integer": return "INT";
            }

            return paramTypeName.ToUpper();
        }

        public IList<TestResult> Check(TestContext context)
        {
            var Result = new List<TestResult>();

            // With CaseSensitive false, the DataTable.Select filters below compare names
            // case-insensitively.
            context.DatabaseSchema.DBParameter.CaseSensitive = false;
            context.DatabaseSchema.DBRoutine.CaseSensitive = false;

            foreach (var entity in context.Repository.Entities)
            {
                foreach (var methodpair in entity.Methods)
                {
                    // Methods that are not DatabaseMethod instances are logged at debug level and
                    // skipped.
                    var method = methodpair.Value as DatabaseMethod;
                    if (method == null)
                    {
                        log.DebugFormat("Skip non-db method: {0}.{1}", entity.Name, methodpair.Key);
                        continue;
                    }

                    // "dbo.[My Proc]" has its last dot at index 3 and leaves "[My Proc]", which
                    // becomes "MyProc"; a name with no dot gives -1+1=0 and keeps the whole
                    // string. Embedded spaces are removed as well.
                    var procsep = method.ProcedureName.LastIndexOf('.');
                    var proc = method.ProcedureName.Substring(procsep + 1).Replace(" ", string.Empty).Replace("[", string.Empty).Replace("]", string.Empty);

                    log.DebugFormat("Check method: {0}.{1}. SP name: {2}", method.Owner.Name, method.Name, proc);

                    // Single quotes are doubled so the name fits inside a quoted DataTable filter
                    // literal.
                    var procrows = context.DatabaseSchema.DBRoutine.Select(String.Format("RoutineName = '{0}'", proc.Replace("'", "''")));
                    if (procrows.Length == 0)
                    {
                        Result.Add(TestResult.MethodTestResult(ID, Severity.Error, String.Empty, String.Empty, entity.Name, methodpair.Key, "Не найден метод в базе данных", methodpair.Key));
                        continue;
                    }
                    // Several matches are reported, but checking goes on using the first matching
                    // row.
                    if (procrows.Length > 1)
                    {
                        Result.Add(TestResult.MethodTestResult(ID, Severity.Error, String.Empty, String.Empty, entity.Name, methodpair.Key, "Найдено более одного метода в базе данных", methodpair.Key));
                    }

                    var procrow = (Schemas.DatabaseSchema.DBRoutineRow)procrows[0];

                    // Parameters are selected by the chosen routine's qualified name, so only that
                    // routine's rows are checked.
                    foreach (var paramrow in (Schemas.DatabaseSchema.DBParameterRow[])context.DatabaseSchema.DBParameter.Select(String.Format("RoutineQName = '{0}'", procrow.RoutineQName.Replace("'", "''"))))
                    {
                        var dbparam = method.GetDatabaseParameter(paramrow.ParameterName);

                        if (dbparam == null)
                        {
                            Result.Add(TestResult.MethodTestResult(ID, Severity.Error, String.Empty, String.Empty, entity.Name, methodpair.Key, "Не найден параметр в репозитории", paramrow.ParameterName));
                            continue;
                        }

                        // The database direction text is mapped through GetParamDirection before
                        // it is compared.
                        if (dbparam.Direction != GetParamDirection(paramrow.Direction))
                        {
                            Result.Add(TestResult.MethodTestResult(ID, Severity.Error, String.Empty, String.Empty, entity.Name, methodpair.Key, "Не совпадает направление параметра в репозитории и базе данных", paramrow.ParameterName));
                        }

                        if (dbparam.DataType.DataType != DataTypesConverter.Parse(ParamToRepoTypeName(paramrow.DataTypeName)))
                        {
                            Result.Add(TestResult.MethodTestResult(ID, Severity.Error, String.Empty, String.Empty, entity.Name, methodpair.Key, "Не совпадает тип данных параметра в репозитории и базе данных", paramrow.ParameterName));
                        }

                        // Repository Order is compared directly with the database Position value.
                        if (dbparam.Order != paramrow.Position)
                        {
                            Result.Add(TestResult.MethodTestResult(ID, Severity.Error, String.Empty, String.Empty, entity.Name, methodpair.Key, "Не совпадает позиция параметра в репозитории и базе данных", paramrow.ParameterName));
                        }
                    }

                    // The reverse check: each extra parameter declared in the repository must
                    // exist on the database routine.
                    foreach (IDatabaseParameter param in method.ExtraDatabaseParameters)
                    {
                        var paramTable = context.DatabaseSchema.DBParameter;
                        paramTable.CaseSensitive = false;
                        var paramrows = (Schemas.DatabaseSchema.DBParameterRow[])paramTable.Select(
                            String.Format("RoutineQName = '{0}'  AND ParameterName = '{1}'", procrow.RoutineQName.Replace("'", "''"), param.Name.Replace("'", "''")));
                        // A null or empty selection counts as a missing parameter.
                        var paramrow = paramrows != null && paramrows.Length > 0 ? paramrows[0] : null;

                        if (paramrow == null)
                        {
                            Result.Add(TestResult.MethodTestResult(ID, Severity.Error, String.Empty, String.Empty, entity.Name, methodpair.Key, "Не найден параметр в базе данных", param.Name));
                        }
                    }
                }
            }
            // An empty list means every checked method matched the schema.
            return Result;
        }
        #endregion
    }
}
