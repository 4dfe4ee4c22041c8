/*
 * Turns a registration-number template into one SQL string expression, ready to be placed in a
 * statement that creates the number. The template comes either from the NumberTemplate attribute
 * of the JOURNAL row whose ID matches, or from a value typed by the user. Build splits a journal
 * template on '+' and handles each token in turn. Tokens are checked against the WriteConstants
 * markers, then opened by CheckDiscloseToken and Disclose, and handed to ParseSqlSelect or
 * ParseSqlRunFunction. The output opens and closes a single-quoted literal, and each ~N~ breaks
 * out of it to concatenate the repository's sequence expression for
 * REGISTEREDDOCUMENT.RegistrationNumber.
 */
using System;
using System.Data;
using System.Text;
using System.Xml.Serialization;
using System.Reflection;
using log4net;

using TalbeVia.DataProvider.Interface;

using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Constraints;

using TalbeVia.Repository;
using TalbeVia.CommonTypes.Exceptions;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing
{
    public static class RegNumberBuilder
    {
        /// <summary>
        /// Markers and macro names for template tokens; each prefix and suffix pair is matched
        /// whole against one '+'-separated token.
        /// </summary>
        internal class WriteConstants
        {
            // Идентификатор
            public const string IDAttr = "ID";
            /// <summary>
            /// Journal attribute holding the template, and also the column name read back from the
            /// result table.
            /// </summary>
            public const string NumberTemplate = "NumberTemplate";
            /// <summary>
            /// A literal or SQL argument that itself contains '+' is cut at that point, because the
            /// split happens before any token is parsed.
            /// </summary>
            public const char RegNumberTokensDelimiter = '+';
            /// <summary>
            /// ParseSqlSelect joins the parts after the third back together, so commas are allowed
            /// inside a WHERE condition.
            /// </summary>
            public const char SqlParametersDelimiter = ',';
            // Текущий номер
            public const string Num = "~N~";

            // Тип токена - строка
            public const string StringMark = "'";
            /// <summary>
            /// SQL string concatenation, used to splice the sequence expression between the closing
            /// and reopening quote.
            /// </summary>
            public const string Concatenation = " || ";

            // Тип токена - результат выполнения SQL-запроса
            // Строковый результат
            public const string SqlSelectPrefix1 = "SQL(";
            public const string SqlSelectSuffix1 = ")";

            // Строковый SQL-результат
            public const string SqlSelectPrefix2 = @"'@sql.SelectString(";
            public const string SqlSelectSuffix2 = @")'";

            // Числовой SQL-результат
            public const string SqlSelectPrefix3 = @"'@sql.SelectInteger(";
            public const string SqlSelectSuffix3 = @")'";

            // Строковый (наверное) результат выполнения хранимой процедуры/функции на сервере БД
            public const string SqlRunFunctionPrefix = @"'@sql.RunFunction(";
            public const string SqlRunFunctionSuffix = @")'";
            
            // Тип токена - макрос
            public const string MacroDay = "%DAY%";
            public const string MacroMonth = "%MONTH%";
            public const string MacroMonthName = "%MONTHNAME%";
            public const string MacroYear = "%YEAR%";
            public const string MacroYearShort = "%YEARSHORT%";

            public const string CurrentOperation = "%CURRENTOPERATION%";
            public const string CurrentOperationMainParam = "%CURRENTOPERATION.MAINPARAM%";
            public const string CurrentOperationMainParamID = "%CURRENTOPERATION.MAINPARAM.ID%";
            public const string CurrentOperationSession = "%CURRENTOPERATION.SESSION%";
            public const string CurrentOperationOperType = "%CURRENTOPERATION.OPERTYPE%";
            public const string CurrentOperationOperTypeID = "%CURRENTOPERATION.OPERTYPE.ID%";
            public const string CurrentOperationOperTypeName = "%CURRENTOPERATION.OPERTYPE.NAME%";
            public const string CurrentOperationOperTypeDisplayLabel = "%CURRENTOPERATION.OPERTYPE.DISPLAYLABEL%";
            public const string FilterIntervalFromDate = "%FILTERINTERVAL.FROMDATE%";
            public const string FilterIntervalToDate = "%FILTERINTERVAL.TODATE%";
            public const string Session = "%SESSION%";
            public const string SessionID = "%SESSION.ID%";
            public const string SessionUserID = "%SESSION.USERID%";
            public const string SessionUserName = "%SESSION.USERNAME%";
            public const string SessionPhysicalUserID = "%SESSION.PHYSICALUSERID%";
            public const string SessionAccessID = "%SESSION.ACCESSID%";
            public const string SessionDepartmentID = "%SESSION.DEPARTMENTID%";

            /// <summary>
            /// Алиас для доступа к параметрам подключения.
            /// </summary>
            public const string Sql = "%SQL%";
            /// <summary>
            /// Логин, под которым TalbeVia работает с БД.
            /// </summary>
            public const string SqlLoginName = "%SQL.LOGINNAME%";
            /// <summary>
            /// Пароль, под которым TalbeVia работает с БД.
            /// </summary>
            public const string SqlLoginPassword = "%SQL.LOGINPASSWORD%";
        }

        /// <summary>
        /// Logger named after RegNumberBuilder; ProcessingException also receives it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Loads the journal's template and turns each token into its piece of the literal. For
        /// example, template 'ABC-'+~N~ gives "'" then "'ABC-" then "'ABC-' || EXPR || '" and
        /// finally "'ABC-' || EXPR || ''", where EXPR is the sequence expression.
        /// </summary>
        public static string Build(IDataManagerEx dataManager, long journalID)
        {
            IServerRepository repository = dataManager.RepositoryManager.CurrentRepository;

            string entityCode = "JOURNAL";
            IServerEntity entity = repository.GetEntity(entityCode);

            ReadQuery query = new ReadQuery(entity, null);

            //Обязательный атрибут 
            query.AddAttribute(WriteConstants.NumberTemplate);

            // получаем из репозитория атрибут по системному имени
            IAttribute attrID = entity.GetAttribute(WriteConstants.IDAttr);

            // Exact match on the journal's ID; the query asks for the template attribute only.
            AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, attrID, journalID, false, false);
            query.AddConstraint(constraint);

            var dataSet = SimpleDataLoader.GetData(dataManager, query);

            DataTable dataTable = dataSet.DataTable;
            // No row means the journal cannot be read, for example because it is hidden or
            // deleted, so no number can be formed.
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                throw new ProcessingException(log,"Не удалось получить шаблон рег. номера для журнала с ID = {0} (возможно, журнал скрыт или удалён)", journalID);
            }
            string numberTemplate = dataTable.Rows[0][WriteConstants.NumberTemplate].ToString();
            // Taken once, so every date macro in one template uses the same moment.
            DateTime now = DateTime.Now;
            // The builder opens the outer literal here, and the last step of the method closes it.
            var nslv = new StringBuilder(WriteConstants.StringMark);

            string[] tokens = numberTemplate.Split(WriteConstants.RegNumberTokensDelimiter);
            foreach (string token in tokens)
            {
                string disclosedToken;
                // The three SQL prefixes and RunFunction are tested before the plain quote marker
                // because three of them also begin with a quote. Tested the other way round, a
                // '@sql...' token would be copied as plain text.
                if (CheckDiscloseToken(token, WriteConstants.SqlSelectPrefix1, WriteConstants.SqlSelectSuffix1, out disclosedToken))
                {
                    var sql = ParseSqlSelect(disclosedToken);
                    nslv.Append(sql);
                }
                else if(CheckDiscloseToken(token, WriteConstants.SqlSelectPrefix2, WriteConstants.SqlSelectSuffix2, out disclosedToken))
                {
                    var sql = ParseSqlSelect(disclosedToken);

                    nslv.Append(sql);
                }
                else if (CheckDiscloseToken(token, WriteConstants.SqlSelectPrefix3, WriteConstants.SqlSelectSuffix3, out disclosedToken))
                {
                    var sql = ParseSqlSelect(disclosedToken);
                    nslv.Append(sql);
                }
                else if (CheckDiscloseToken(token, WriteConstants.SqlRunFunctionPrefix, WriteConstants.SqlRunFunctionSuffix,out disclosedToken))
                {
                    // The function runs on the server now, not when the expression is executed.
                    // Its text is copied into the literal with each quote doubled.
                    var sql = ParseSqlRunFunction(dataManager, disclosedToken);
                    nslv.Append(sql.Replace("'", "''"));
                }
                else if (CheckDiscloseToken(token, WriteConstants.StringMark,WriteConstants.StringMark, out disclosedToken))
                {
                    // Text between quotes is appended as is, so any quote inside it is not
                    // doubled.
                    nslv.Append(disclosedToken);
                }
                else if (token == WriteConstants.Num)
                {
                    nslv.Append(WriteConstants.StringMark);
                    nslv.Append(WriteConstants.Concatenation);
                    
                    string entityName = "REGISTEREDDOCUMENT";
                    nslv.Append(repository.GetEntity(entityName).GetAttribute("RegistrationNumber").ExprForCreation);
                    
                    nslv.Append(WriteConstants.Concatenation);
                    nslv.Append(WriteConstants.StringMark);
                }
                else
                {
                    // Only the five date macros produce output; any other token adds nothing. MMMM
                    // gives a month name in the thread's current culture.
                    switch (token.ToUpper())
                    {
                        case WriteConstants.MacroDay:
                            nslv.Append(now.ToString("dd"));
                            break;
                        case WriteConstants.MacroMonth:
                            nslv.Append(now.ToString("MM"));
                            break;
                        case WriteConstants.MacroMonthName:
                            nslv.Append(now.ToString("MMMM"));
                            break;
                        case WriteConstants.MacroYear:
                            nslv.Append(now.ToString("yyyy"));
                            break;
                        case WriteConstants.MacroYearShort:
                            nslv.Append(now.ToString("yy"));
                            break;
                    }
                }
            }

            nslv.Append(WriteConstants.StringMark);
            return nslv.ToString();
        }

        /// <summary>
        /// Splits "name,arg,arg" on commas. The function name is trimmed, while each argument is
        /// passed on untrimmed in its original order.
        /// </summary>
        static string ParseSqlRunFunction(IDataManagerEx dataManager, string s)
        {
            string[] argumentsOfSqlFunction = s.Split(WriteConstants.SqlParametersDelimiter);
            if (argumentsOfSqlFunction.Length < 1)
            {
                throw new ProcessingException("В выражении SQL.RunFunction(...) должен быть как минимум один параметр - имя функции", log);
            }
            string sFuncName = argumentsOfSqlFunction[0].Trim();

            string[] arReferencies = new string[argumentsOfSqlFunction.Length - 1];
            int i;
            for (i = 1; i < argumentsOfSqlFunction.Length; i++)
            {
                arReferencies[i - 1] = argumentsOfSqlFunction[i];
            }

            // The returned value is turned into text with ToString.
            string result = dataManager.SqlRunFunction(sFuncName, arReferencies).ToString();
            return result;
        }

        /// <summary>
        /// Builds a quoted SELECT from "table,field,where". For example, "T, F, X IN (1,2)" splits
        /// into four parts and is rejoined as WHERE " X IN (1,2)", giving 'SELECT "F" FROM "T"
        /// WHERE  X IN (1,2)'.
        /// </summary>
        static string ParseSqlSelect(string s)
        {
            string[] argumentsOfSqlSelect = s.Split(WriteConstants.SqlParametersDelimiter);
            // Fewer than three comma-separated parts cannot name a table, a field and a condition.
            if (argumentsOfSqlSelect.Length < 3)
            {
                throw new ProcessingException("В выражении SQL(...) должно быть три аргумента - имя таблицы, название поля и условие выборки", log);
            }
            string sTable = argumentsOfSqlSelect[0].Trim();
            string sField = argumentsOfSqlSelect[1].Trim();
            string sWhere = argumentsOfSqlSelect[2];
            int i;
            for (i = 3; i < argumentsOfSqlSelect.Length; i++)
            {
                sWhere += WriteConstants.SqlParametersDelimiter + argumentsOfSqlSelect[i];
            }

            // Table and field are wrapped in double quotes, so the database compares them as
            // exact, case-sensitive identifiers.
            const string sqlTemplate = @"'SELECT ""{0}"" FROM ""{1}"" WHERE {2}'";
            string result = string.Format(sqlTemplate, sField, sTable, sWhere);

            return result;
        }

        static bool CheckDiscloseToken(string token, string prefix, string suffix, out string disclosedToken)
        {
            // The length test keeps prefix and suffix from overlapping. A lone "'" has length 1,
            // which is less than 2, so it is not treated as an empty literal.
            bool resultFlag = token.Length >= prefix.Length + suffix.Length && token.StartsWith(prefix) && token.EndsWith(suffix);
            // disclosedToken is null whenever the method returns false.
            disclosedToken = resultFlag ? Disclose(token, prefix, suffix) : null;
            return resultFlag;
        }

        static string Disclose(string s, string prefix, string suffix)
        {
            // Returns whatever lies between prefix and suffix. For "SQL(a,b,c)", this is "a,b,c".
            return s.Substring(prefix.Length, s.Length - prefix.Length - suffix.Length);
        }

        /// <summary>
        /// Создаёт регистрационный номер для журнала с JournalID
        /// </summary>
        ///<param name="userValue">Пользовательское выражение регистрационного номера. Если задано, то
        /// используем оное. Если задано вручную - без ~N~, то это просто строка. Если с ~N~, то 
        /// применяем метод BuildFromUserValue</param>
        public static string Build(IDataManagerEx dataManager, long journalID, string userValue)
        {
            // Chooses a path by userValue. With no value, the journal template is used. A value
            // containing ~N~ has the sequence spliced in. Any other value becomes a fixed literal.
            IServerRepository repository = dataManager.RepositoryManager.CurrentRepository;

            if (userValue == null)
            {
                return Build(dataManager, journalID);
            }
            else if (userValue.IndexOf(WriteConstants.Num) >= 0)
            {
                return BuildFromUserValue(repository, userValue);
            }
            else
            {
                // Quotes are doubled so the value stays one SQL literal; for example A'B becomes
                // 'A''B'.
                return String.Format("'{0}'", userValue.Replace("'","''"));
            }
        }

        /// <summary>
        /// На основе задаваемого вручную выражения регистрационного номера заменяет ~N~
        /// на SQL-выражение для получения очередного регистрационного номера.
        /// </summary>
        static string BuildFromUserValue(IServerRepository repository, string userValue)
        {
            log.DebugFormat("BuildFromUserValue: userValue=`{0}`", userValue);
            // Quotes are doubled before the replacement, because the text inserted for ~N~ carries
            // quotes that must stay single.
            if (userValue.IndexOf('\'') >= 0)
            {
                log.WarnFormat("От пользователя пришёл шаблон номера с кавычками: "+userValue);
                userValue = userValue.Replace("'", "''");
            }

            string entityName = "REGISTEREDDOCUMENT";
            string seqNumberMacro = repository.GetEntity(entityName).GetAttribute("RegistrationNumber").ExprForCreation;
            // With format arguments swapped, the result reads "' || EXPR || '", closing the
            // literal, concatenating and reopening it.
            string replacement = String.Format("'{1}{0}{1}'", seqNumberMacro," || ");
            
            // Every occurrence of ~N~ is replaced. For example, X-~N~ becomes 'X-' || EXPR || ''.
            var numberTemplate = String.Format("'{0}'", userValue.Replace(WriteConstants.Num, replacement));

            log.DebugFormat("BuildFromUserValue: numberTemplate=`{0}`, seqNumberMacro=`{1}`", numberTemplate, seqNumberMacro);

            return numberTemplate;
        }
    }
}
