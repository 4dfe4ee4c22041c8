/*
 * Turns the SQL text of a database view into a map of table aliases, a list of joins and a set of
 * columns, then builds a join tree rooted at the LDERC table and gives each alias a dotted path
 * from that root. Parse runs the steps in a fixed order: it strips comments and line breaks from
 * the body, computes a nesting level for every character, reads default widths and visible indexes
 * from TableEntry, and locates the top-level clauses. It then parses FROM, WHERE and SELECT the
 * way Processor.DataProvider selects (comma lists and WHERE equalities for Oracle, JOIN ... ON
 * chains for MSSQL). Next it inlines nested views found in Processor.viewsByID and rewrites one
 * special table before building the tree. The normalized strings and charLevels are shared by all
 * the clause helpers and must exist before FindClause or SplitClause runs. The static MSSQL
 * helpers read the same index in the original-case body and the upper-case body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Parsing;
using log4net;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
  internal class View
  {
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    public readonly string Name;
    public readonly decimal ID;
    public readonly Table TableEntry;
    /// <summary>
    /// Not readonly because AppendBody can extend the text; that only matters before the first
    /// Parse call.
    /// </summary>
    private string body;

    /// <summary>
    /// Keyed by the upper-cased column name. AddColumn logs a second column with the same name and
    /// drops it.
    /// </summary>
    private readonly Dictionary<string, ViewColumn> columns = new Dictionary<string, ViewColumn>();
    /// <summary>
    /// Maps alias to table name. The Oracle FROM parser keeps the alias as written and upper-cases
    /// the table. The MSSQL parser upper-cases the alias and keeps the table as written.
    /// </summary>
    private readonly Dictionary<string, string> tables = new Dictionary<string, string>();
    private readonly List<Join> joins = new List<Join>();

    /// <summary>
    /// Filled by BuildTree: alias to path string, for example "LDERC" for the root alias.
    /// </summary>
    public readonly Dictionary<string, string> tablePaths = new Dictionary<string, string>();
    /// <summary>
    /// Reverse of tablePaths, holding only paths that a single alias reaches; RegisterPathForAlias
    /// moves a path out of here once a second alias reaches it.
    /// </summary>
    private readonly Dictionary<string, string> pathAliases = new Dictionary<string, string>();
    private readonly HashSet<string> duplicatedPaths = new HashSet<string>();
    /// <summary>
    /// Alias to the join that attached it to the tree; the ID column's alias is entered with a null
    /// join as the starting point.
    /// </summary>
    public readonly Dictionary<string, Join> assignedJoins = new Dictionary<string, Join>();
    /// <summary>
    /// Aliases linked to the root through ID = ID joins, so they describe the same row. Each value
    /// is the alias's index in the join order, and -1 marks the starting alias.
    /// </summary>
    public readonly Dictionary<string, int> rootTables = new Dictionary<string, int>();

    /// <summary>
    /// Both maps are keyed by upper-cased column names; ParseWidth and ParseVisibleIndex keep the
    /// first value for a repeated name.
    /// </summary>
    public readonly Dictionary<string, int> defaultWidths = new Dictionary<string, int>();
    public readonly Dictionary<string, int> defaultVisibleIndexes = new Dictionary<string, int>();
    public IDictionary<string, string> Tables { get { return tables; } }
    public ICollection<Join> Joins { get { return joins; } }
    public ICollection<ViewColumn> Columns { get { return columns.Values; } }

    /// <summary>
    /// Parse sets this before doing any work, so each instance is parsed at most once and later
    /// calls just return successed.
    /// </summary>
    private bool parsed = false;
    private bool successed = false;
    private string normalizedBody;
    private string noUpperNormalizedBody;
    /// <summary>
    /// Nesting depth of each character of normalizedBody; characters inside a quoted literal get 1
    /// so they never count as top level.
    /// </summary>
    private int[] charLevels;

    [Obsolete("Use View(decimal id, string name, string body) instead")]
    public View(IDataRecord reader)
    {
      // This constructor upper-cases Name; the three-argument constructor stores it unchanged.
      Name = reader.GetString(reader.GetOrdinal("Name")).ToUpper();
      ID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ID")));
      body = reader.GetString(reader.GetOrdinal("Body"));
      // Requires that Processor.tablesByID already holds an entry for this ID.
      TableEntry = Processor.tablesByID[ID];
    }

    public View(decimal id, string name, string body)
    {
      ID = id;
      Name = name;
      this.body = body;
      TableEntry = Processor.tablesByID[ID];
    }

    public ViewColumn GetColumn(string name)
    {
        // Upper-casing the argument makes the lookup case-insensitive, matching how AddColumn
        // stores keys.
        return columns.GetByKey(name.ToUpper());
    }
    public void AddColumn(ViewColumn column)
    {
        if (!columns.ContainsKey(column.Name.ToUpper()))
        {
            columns.Add(column.Name.ToUpper(), column);
        }
        else
            log.Error("В таблице " + this.Name + " определено несколько столбцов с именем " + column.Name.ToUpper());
    }

    public void RemoveColumn(string name)
    {
        columns.Remove(name.ToUpper());
    }

    /// <summary>
    /// Returns an alias only when exactly one alias has this path; a path reached by several
    /// aliases, or an unknown path, yields null.
    /// </summary>
    public string GetPathAlias(string table)
    {
      if (duplicatedPaths.Contains(table))
        return null;
      if (pathAliases.ContainsKey(table))
        return pathAliases[table];
      return null;
    }

    /// <summary>
    /// Разобрать представление
    /// </summary>
    /// <returns>результат разбора (успешен/неуспешен)</returns>
    public bool Parse()
    {
      log.Debug("Метод Parse(), вход Name='" + Name + "'");
      if (!parsed)
      {
        // Setting the flag first also stops a view from being parsed again when OpenSubView calls
        // Parse on a view that is already in progress.
        parsed = true;
        log.Info(body);
        try
        {
          //Обрезаем представление, убираем переглючия в виде перевода каретки и т.п.
          NormalizeBody();
          log.Debug(normalizedBody);
          //Выясняем уровень вложенности каждого символа
          SetLevels();
          // Both steps read only TableEntry metadata, so they are independent of the clause
          // parsing that follows.
          ParseWidth();
          ParseVisibleIndex();

          //Нам нужно найти положение ключевых слов from и where т.е. разбить текст представления на три блока
          //-Select, @From и Where
          //Для начала найдем позиции этих блоков с учетом уровней вложенности (скобок)
          if (Processor.DataProvider == Processor.DataProviderEnum.Oracle)
          {
            // Oracle bodies must contain exactly one top-level FROM and WHERE. The +4/+5 offsets
            // skip the keyword, and SELECT is assumed to start the body, so the select list begins
            // at index 6.
            int fromClauseStart = FindClause("FROM");
            int whereClauseStart = FindClause("WHERE");

            //Теперь мы знаем границы блоков и можем приступить к разбору, для начала найдем как связываются таблицы и какие алиасы они получают
            ParseFrom(fromClauseStart + 4, whereClauseStart - 1);
            //На этом этапе мы должны построить граф таблиц, пронумеровать их
            //Для каждой таблицы содержащейся в FROM надо определить столбцы, входящие в построение join'ов (left/right)
            //Затем разбить WHERE на AND операторы и для каждого построить список столбцов для объединения таблиц
            ParseWhere(whereClauseStart + 5, normalizedBody.Length);

            //Четвертый шаг - определить поля таблицы и TableAlias столбца
            ParseSelect(6, fromClauseStart - 1);
          }
          else if (Processor.DataProvider == Processor.DataProviderEnum.MSSQL)
          {
            // The keywords are searched with a space on each side and +1 moves to the first
            // letter. SELECT therefore cannot be the very first word of the trimmed body.
            int fromClauseStart = FindClause(" FROM ") + 1;
            int whereClauseStart = FindClauseWithoutException(" WHERE ") + 1;
            int selectClauseStart = FindClause(" SELECT ") + 1;

            // A missing WHERE gives -1 + 1 = 0, which is replaced by the body length so the FROM
            // block runs to the end.
            if (whereClauseStart == 0)
              whereClauseStart = normalizedBody.Length;

            // Fills joins and tables directly; its boolean result is not checked here.
            ParseFromMSSql(joins, tables, this.noUpperNormalizedBody, this.normalizedBody, fromClauseStart + 4, whereClauseStart - 1);

            ParseSelect(selectClauseStart + 6, fromClauseStart - 1);
          }

          //Шаг пятый. Оптимизация. Если держим в view другие view - то "раскрыть" их содержимое
          OpenSubViews();
          // Runs after sub-views are inlined, so it sees the table list as it stands after that
          // step.
          HandleSpecialCases();


          //Шаг шестой. Построение дерева. Для таблицы суммарного учета изменить представление
          //Неуспешное завершение шага шести означает (как правило) неуспешное завершение всего парсинга.
          if (!BuildTree())
            return false;

          successed = true;
        }
        catch (Exception e)
        {
          log.Error("Ошибка парсинга представления '" + Name + "'", e);
          successed = false;
        }
        DumpStructs();
      }
      log.Debug("Метод Parse(), выход");
      return successed;
    }

    private void DumpStructs()
    {
      log.Info(new string('*', 80));
      log.InfoFormat("Результаты разборки представления {0}. TableID = {1}", this.Name, this.ID);
      log.InfoFormat("Tables:");
      foreach (var t in Tables)
        log.InfoFormat("[{0}] - [{1}]", t.Key, t.Value);
      log.InfoFormat("");
      log.InfoFormat("rootTables:");
      foreach (var r in rootTables)
        log.InfoFormat("[{0}] - [{1}]", r.Key, r.Value);
      log.InfoFormat("");
      log.InfoFormat("pathAliases:");
      foreach (var a in pathAliases)
        log.InfoFormat("[{0}] - [{1}]", a.Key, a.Value);
      log.InfoFormat("");
      log.InfoFormat("tablePaths:");
      foreach (var tp in tablePaths)
        log.InfoFormat("[{0}] - [{1}]", tp.Key, tp.Value);
      log.InfoFormat("");
      log.InfoFormat("joins:");
      foreach (var j in joins)
        log.InfoFormat("[{0,10}], [{1}].[{2}] = [{3}].[{4}]",
          j.IsInner ? "INNER" : "LEFT OUTER",
          j.LeftTableAlias, j.LeftColumn,
          j.RightTableAlias, j.RightColumn);
      log.InfoFormat("");
      log.InfoFormat("duplicatedPaths:");
      foreach (var p in duplicatedPaths)
        log.Info(p);
      log.Info(new string('*', 80));
      log.Info("");
    }

    /// <summary>
    /// Copies TableEntry.ListDefaultFields with upper-cased keys; the first value for a name wins
    /// and repeats are logged.
    /// </summary>
    private void ParseVisibleIndex()
    {
        Dictionary<string, int> defs = TableEntry.ListDefaultFields;
        if (defs.Count > 0)
        {
            foreach (KeyValuePair<string, int> kv in defs)
            {
                string vv = kv.Key.ToUpper();
                if (!defaultVisibleIndexes.ContainsKey(vv))
                {
                    defaultVisibleIndexes.Add(vv, kv.Value);
                }
                else
                    log.Error("В столбце метатаблицы LDDefaultFields.DefaultFields для таблицы " + Name + " с ID = " + ID + " несколько раз встречается столбец " + vv);
            }
        }
    }

    //Разбираем лист с шириной
    private void ParseWidth()
    {
      string width = TableEntry.DefaultFields;
      if (width != null)
      {
        width = width.ToUpper().Replace("\"", "");
        string[] widths = width.Split(',');
        for (int i = 0; i < widths.Length; i++)
        {
          string[] p = widths[i].Split(':');
          if (p.Length == 2)
          {
            if (!defaultWidths.ContainsKey(p[0]))
              defaultWidths.Add(p[0], (int)decimal.Parse(p[1]));
          }
          else if (widths[i].Length > 0)
            log.Error("Непонятная запись в defaultWidth: '" + widths[i] + "'");
        }
      }
    }

    /// <summary>
    /// Нормализует тело представления - вырезает комментарии, убирает переходы каретки
    /// </summary>
    private void NormalizeBody()
    {
      // A line comment is removed from "--" through the following "\r\n" inclusive. For example,
      // "a -- x\r\nb" becomes "a b". Only CRLF ends a comment; with none left, the removal runs to
      // the end of the text.
      noUpperNormalizedBody = body;
      int startComment = noUpperNormalizedBody.IndexOf("--");
      while (startComment >= 0)
      {
        int endComment = noUpperNormalizedBody.IndexOf("\r\n", startComment + 2);
        if (endComment < 0)
          endComment = noUpperNormalizedBody.Length - 2;
        noUpperNormalizedBody = noUpperNormalizedBody.Remove(startComment, endComment - startComment + 2);
        startComment = noUpperNormalizedBody.IndexOf("--");
      }
      // Every line break and tab becomes a single space, so the later keyword searches can rely on
      // space-padded words.
      noUpperNormalizedBody = noUpperNormalizedBody.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ').Trim();

      //Вырезаем комментарии Oracle'a /*...*/. Это могут быть просто комментарии и директивы оптимизатору.
      //Директивы выводим в лог.
      startComment = noUpperNormalizedBody.IndexOf("/*");
      while (startComment >= 0)
      {
        int endComment = noUpperNormalizedBody.IndexOf("*/", startComment + 2);
        if (endComment < 0) throw new Exception("Обнаружен незавершенный комментарий или признак комментария внутри литерала");
        if (noUpperNormalizedBody[startComment + 2] == '+')
          log.Info("Обнаружена директива оптимизатору в представлении '" + Name + "': " +
            noUpperNormalizedBody.Substring(startComment, endComment - startComment + 2));
        noUpperNormalizedBody = noUpperNormalizedBody.Remove(startComment, endComment - startComment + 2);
        startComment = noUpperNormalizedBody.IndexOf("/*");
      }
      // The upper-case copy is used for searching, while substrings are cut from
      // noUpperNormalizedBody at the same positions to keep the original case.
      normalizedBody = noUpperNormalizedBody.ToUpper();
    }

    /// <summary>
    /// Расставляет уровни вложенности для каждого символа представления
    /// </summary>
    private void SetLevels()
    {
      // In "F(A), 'x('" the A gets level 1, both characters of the literal get 1, and the comma
      // gets 0. A '(' takes the inner level and a ')' the outer one. Either quote character opens
      // a literal, and either one closes it.
      charLevels = new int[normalizedBody.Length];

      //На 0 уровне находятся все слова из SELECT и FROM
      //На 0 уровне находятся операторы AND объединения
      int level = 0;
      bool inLiteral = false;

      for (int i = 0; i < normalizedBody.Length; i++)
      {
        char nch = normalizedBody[i];

        if (inLiteral)
        {
          inLiteral = !(nch == '\'' || nch == '\"');
          if (!inLiteral)
            log.Debug(i);
        }
        else
          switch (nch)
          {
            case '\'':
            case '\"':
              inLiteral = true;
              break;
            case '(':
              level++;
              break;
            case ')':
              level--;
              break;
          }
        charLevels[i] = inLiteral ? 1 : level;
      }

      // Unbalanced parentheses make the whole body unparseable.
      if (level != 0) throw new Exception("Уровень скобочной вложенности в конце предложения =" + level);
    }

    /// <summary>
    /// Returns the index of the single level-0 occurrence, or -1 if none exists. Matches inside
    /// parentheses, such as in a subquery, are ignored, while a second top-level match throws.
    /// </summary>
    private int FindClauseWithoutException(string s)
    {
      int topLevelFoundAt = -1;
      int foundAt = normalizedBody.IndexOf(s);

      while (foundAt >= 0)
      {
        if (charLevels[foundAt] == 0)
        {
          if (topLevelFoundAt >= 0)
            throw new Exception("Служебное слово '" + s + "' встречается более одного раза");

          topLevelFoundAt = foundAt;
        }
        foundAt = normalizedBody.IndexOf(s, foundAt + 1);
      }
      return topLevelFoundAt;
    }

    /// <summary>
    /// Same search, but a keyword that does not appear at level 0 is an error.
    /// </summary>
    private int FindClause(string clauseWord)
    {
      int topLevelFoundAt = FindClauseWithoutException(clauseWord);
      if (topLevelFoundAt < 0)
        throw new Exception("Служебное слово '" + clauseWord + "' не найдено");
      return topLevelFoundAt;
    }

    /// <summary>
    /// Splits [clauseStart, clauseFinish) at level-0 separators and returns the pieces in their
    /// original case, untrimmed. For example, "A, F(B, C), D" yields "A", " F(B, C)" and " D". At
    /// least one piece is always returned, even for an empty range.
    /// </summary>
    private ICollection SplitClause(int clauseStart, int clauseFinish, string separator)
    {
      ArrayList al = new ArrayList();
      int startAt = clauseStart;
      int foundAt = normalizedBody.IndexOf(separator, clauseStart);
      while (foundAt < clauseFinish && foundAt >= 0)
      {
        if (charLevels[foundAt] == 0)
        {
          al.Add(noUpperNormalizedBody.Substring(startAt, foundAt - startAt));
          startAt = foundAt + separator.Length;
        }
        foundAt = normalizedBody.IndexOf(separator, foundAt + 1);
      }
      al.Add(noUpperNormalizedBody.Substring(startAt, clauseFinish - startAt));
      return al;
    }

    private void ParseSelect(int clauseStart, int clauseFinish)
    {
      log.Debug("Метод ParseSelect(), вход");
      // Each top-level comma piece is handed to the ViewColumn constructor. Nothing is kept from
      // the returned object here.
      ICollection al = SplitClause(clauseStart, clauseFinish, ",");
      foreach (string s in al)
      {
        ViewColumn select = new ViewColumn(this, s);
      }
      log.Debug("Метод ParseSelect(), выход");
    }

    private void ParseFrom(int clauseStart, int clauseFinish)
    {
      log.Debug("Метод ParseFrom(), вход");
      ICollection al = SplitClause(clauseStart, clauseFinish, ",");
      // Accepts an optional DBO or "DBO" schema prefix, a table name, and an optional alias with
      // an optional AS. A term that does not fit, such as a subquery, is logged and skipped.
      Regex r = new Regex("^(((\"DBO\")|(DBO))\\.){0,1}(?<table>\\w+)(\\s+(as\\s+){0,1}(?<alias>\\w+)){0,1}$", RegexOptions.IgnoreCase);
      foreach (string s in al)
      {
        Match m = r.Match(s.Trim());
        if (!m.Success)
          log.Error("Не удалось распарсить терм '" + s + "' в поле FROM представления '" + Name + "'");
        else
        {
          string table = m.Groups["table"].Value;
          string alias = StringUtils.GetValue(m.Groups["alias"].Value, table);
          // Dictionary.Add throws on a repeated alias, which fails the whole parse.
          tables.Add(alias, table.ToUpper());
        }
      }
      log.Debug("Метод ParseFrom(), выход");
    }

    /// <summary>
    /// Walks a FROM block written as "T1 a JOIN T2 b ON a.X = b.Y ...". Each step reads an optional
    /// join keyword, an optional DBO schema, the table name, an alias (AS optional) and ON. RIGHT
    /// joins are recorded as non-inner just like LEFT joins. It returns false if an exception
    /// occurs or if an ON condition yields no predicate.
    /// </summary>
    internal static bool ParseFromMSSql(ICollection<Join> joinList, IDictionary<string, string> tables, string realBody, string upperCaseBody, int clauseStart, int clauseFinish)
    {
      try
      {
        ParsingContext ctx = new ParsingContext(clauseStart, clauseFinish, upperCaseBody, realBody);

        while (!ctx.Eof)
        {
          bool isInner = true;
          ctx.PassWhiteSpaces();
          if (ctx.TestWordAndPass("JOIN"))
            isInner = true;
          else if (ctx.TestWordAndPass("INNER"))
          {
            ctx.TestWordAndPass("JOIN");
            isInner = true;
          }
          else if (ctx.TestWordAndPass("LEFT"))
          {
            ctx.TestWordAndPass("OUTER");
            ctx.TestWordAndPass("JOIN");
            isInner = false;
          }
          else if (ctx.TestWordAndPass("RIGHT"))
          {
            ctx.TestWordAndPass("OUTER");
            ctx.TestWordAndPass("JOIN");
            isInner = false;
          }
          // The schema prefix is consumed here and only re-attached when the table has no alias of
          // its own.
          bool hasSchemaQualifier = ctx.TestWordAndPass("DBO.") || ctx.TestWordAndPass("\"DBO\".") || ctx.TestWordAndPass("[DBO].");
          string tableName = ctx.NextName();
          string tableAlias = ctx.NextName();
          if (string.Compare(tableAlias, "AS", true) == 0)
            tableAlias = ctx.NextName();
          bool hasOnClause = false;
          // With no alias the word read as alias is really ON, so the table name, with any DBO.
          // prefix, serves as the alias.
          if (string.Compare(tableAlias, "ON", true) == 0)
          {
            hasOnClause = true;
            tableAlias = (hasSchemaQualifier ? "DBO." : "") + tableName;
          }
          else if (ctx.TestWordAndPass("ON"))
          {
            hasOnClause = true;
          }

          // A repeated alias or empty table name is logged, and the rest of its segment up to the
          // next join keyword is skipped.
          if (tables.ContainsKey(tableAlias.ToUpper()) || string.IsNullOrEmpty(tableName))
          {
            //Повторный алиас или пустое имя таблицы - логируем и пропускаем до следующего join'а
            log.WarnFormat("Странная таблица/алиас: [{0}]-[{1}]", tableName, tableAlias);
            int nextJoin = View.FindNextJoin(upperCaseBody, ctx.CurrentPosition);
            // The ON condition ends just before the next JOIN/INNER/LEFT/RIGHT keyword, or at the
            // end of the FROM block.
            int clauseFinishLocal = nextJoin == -1 ? clauseFinish : nextJoin - 1;
            ctx.PassToIndex(clauseFinishLocal + 1);
          }
          else
          {
            tables.Add(tableAlias.ToUpper(), tableName);
            if (hasOnClause)
            {
              int nextJoin = View.FindNextJoin(upperCaseBody, ctx.CurrentPosition);
              int clauseFinishLocal = nextJoin == -1 ? clauseFinish : nextJoin - 1;

              List<Predicate> predicates = ParseJoinCondition(realBody, upperCaseBody, ctx.CurrentPosition, clauseFinishLocal);
              if (predicates.Count == 0)
                return Processor.RegisterParsingError("Ошибка при разборе условия объединения таблиц");
              //Используем только первое условие
              Predicate predicate = predicates[0];
              TableColumnPair leftColumnPair = ParseTableColumnPair(predicate.LeftExpression);
              TableColumnPair rightColumnPair = ParseTableColumnPair(predicate.RightExpression);

              joinList.Add(new Join(leftColumnPair.Table.ToUpper(), leftColumnPair.Column, rightColumnPair.Table.ToUpper(), rightColumnPair.Column, isInner));
              ctx.PassToIndex(clauseFinishLocal + 1);
            }
          }
        }

        return true;
      }
      catch (Exception ex)
      {
        log.Error("Не удалось разобрать представление: " + upperCaseBody, ex);
        return false;
      }
    }

    /// <summary>
    /// Reads "(dbo.T.COL" or "a.ID" into a table and column pair; a leading "(" is skipped. For
    /// example, "a.ID" gives Table "a" and Column "ID", and "dbo.T.COL" gives Table "DBO.T".
    /// </summary>
    public static TableColumnPair ParseTableColumnPair(string expression)
    {
      ParsingContext ctx = new ParsingContext(0, expression.Length - 1, expression.ToUpper(), expression);
      ctx.TestWordAndPass("(");
      bool hasSchemaQualifier = ctx.TestWordAndPass("DBO.") || ctx.TestWordAndPass("\"DBO\".") || ctx.TestWordAndPass("[DBO].");
      string table = (hasSchemaQualifier ? "DBO." : "") + ctx.NextName();
      ctx.PassWord(".");
      string column = ctx.NextName();
      return new TableColumnPair()
      {
        Table = table,
        Column = column
      };
    }

    /// <summary>
    /// Splits a condition at each " AND " or " OR ", treating both the same and ignoring
    /// parentheses. It parses each piece with ParsePredicate and silently leaves out pieces that
    /// fail.
    /// </summary>
    public static List<Predicate> ParseJoinCondition(string realBody, string upperCaseBody, int clauseStart, int clauseFinish)
    {
      List<Predicate> result = new List<Predicate>();
      ParsingContext ctx = new ParsingContext(clauseStart, clauseFinish, upperCaseBody, realBody);
      while (!ctx.Eof)
      {
        ctx.TestAnyAndPass(new string[] { "AND ", "OR " });
        int index = FindNextLogicalOperator(upperCaseBody, ctx.CurrentPosition, clauseFinish - ctx.CurrentPosition);
        // Each predicate ends just before the found operator word, or at clauseFinish when no
        // further operator exists.
        int finishTestAt = index == -1 ? clauseFinish : index - 1;
        ParsePredicateResult op = ParsePredicate(realBody, upperCaseBody, ctx.CurrentPosition, finishTestAt);
        if (op.IsSuccessfull)
        {
          result.Add(op.Predicate);
        }
        ctx.PassToIndex(finishTestAt + 1);
      }
      return result;
    }

    /// <summary>
    /// Only equality predicates are accepted; the text is split at its first '='. For example,
    /// "a.ID = b.LDERCID" gives left "a.ID", operator "=" and right "b.LDERCID".
    /// </summary>
    public static ParsePredicateResult ParsePredicate(string realBody, string upperCaseBody, int clauseStart, int clauseFinish)
    {
      ParsePredicateResult result = new ParsePredicateResult()
      {
        IsSuccessfull = true,
        Predicate = new Predicate()
      };
      ParsingContext ctx = new ParsingContext(clauseStart, clauseFinish, upperCaseBody, realBody);
      string input = ctx.Value;

      int foundAt = upperCaseBody.IndexOf("=", clauseStart, clauseFinish - clauseStart);
      if (foundAt == -1)
      {
        // IsSuccessfull takes whatever RegisterParsingError returns, and the empty Predicate is
        // returned with it.
        result.IsSuccessfull = Processor.RegisterParsingError("В предикате [{0}] не встретился символ '='", input);
        return result;
      }

      string leftId = ctx.NextTo(foundAt).Trim();
      if (string.IsNullOrEmpty(leftId))
      {
        result.IsSuccessfull = Processor.RegisterParsingError("В предикате [{0}] отсутствует левая часть", input);
        return result;
      }

      string equalitySign = ctx.Next("=".Length);

      // clauseFinish is inclusive here, so reading runs up to clauseFinish + 1.
      string rightId = ctx.NextTo(clauseFinish + 1).Trim();
      if (string.IsNullOrEmpty(rightId))
      {
        result.IsSuccessfull = Processor.RegisterParsingError("В предикате [{0}] отсутствует правая часть", input);
        return result;
      }

      result.Predicate.LeftExpression = leftId;
      result.Predicate.LogicalOperator = equalitySign;
      result.Predicate.RightExpression = rightId;

      return result;
    }

    /// <summary>
    /// Keywords are matched with a trailing space anywhere at or after startPosition, regardless of
    /// nesting.
    /// </summary>
    public static int FindNextJoin(string source, int startPosition)
    {
      string[] joins = new string[] { "JOIN ", "INNER ", "LEFT ", "RIGHT " };
      return source.ToUpper().IndexOfAny(joins, startPosition);
    }

    public static int FindNextLogicalOperator(string source, int startPosition, int count)
    {
      string[] operators = new string[] { " AND ", " OR " };
      int result = source.ToUpper().IndexOfAny(operators, startPosition, count);
      // если не нашли, возвращаем -1
      if (result != -1)
        return result + 1;
      return result;
    }

    /// <summary>
    /// Each top-level " AND " conjunct of an Oracle WHERE clause is turned into a Join from its
    /// text and appended to joins.
    /// </summary>
    private void ParseWhere(int clauseStart, int clauseFinish)
    {
      log.Debug("Метод ParseWhere(), вход");
      ICollection al = SplitClause(clauseStart, clauseFinish, " AND ");
      foreach (string s in al)
      {
        Join j = new Join(this, s);
        joins.Add(j);
      }
      log.Debug("Метод ParseWhere(), выход");
    }

    #region OPTIMIZATION PART =)
    /// <summary>
    /// Replaces every alias whose table is itself a view with that view's tables, joins and
    /// columns. The loop runs over a copy because OpenSubView rewrites tables. Afterwards a
    /// remaining "*" column is expanded from the table's column metadata.
    /// </summary>
    private void OpenSubViews()
    {
      Dictionary<string, string> ht = new Dictionary<string, string>(tables);
      foreach (KeyValuePair<string, string> kvp in ht)
      {
        if (Processor.tablesByUName.ContainsKey(kvp.Value))
        {
          Table t = Processor.tablesByUName[kvp.Value];
          if (Processor.viewsByID.ContainsKey(t.ID))
          {
            OpenSubView(kvp.Key, Processor.viewsByID[t.ID]);
          }
        }
      }
      Dictionary<string, ViewColumn> hc = new Dictionary<string, ViewColumn>(columns);
      foreach (ViewColumn c in hc.Values)
      {
        if (c.Name == "*")
        {
          // The indexer requires that the column's alias is present in tables.
          if (Processor.tablesByUName.ContainsKey(tables[c.TableAlias]))
          {
            Table t = Processor.tablesByUName[tables[c.TableAlias]];
            foreach (Column s in t.Columns)
            {
              ViewColumn sc = new ViewColumn(this, s, c.TableAlias);
            }
            RemoveColumn("*");
          }
          else
            log.Error("Обнаружена колонка * в представлении '" + Name + "'");
        }
      }
    }

    /// <summary>
    /// Parses the nested view first, which is cached, and copies its tables and joins into this
    /// view under a prefix that avoids alias clashes. It then repoints existing joins and columns
    /// that used the view alias to the nested view's sources.
    /// </summary>
    private void OpenSubView(string alias, View subView)
    {
      subView.Parse();

      //теперь, если у таблиц этого представления алиасы такие же как у представления которое мы открываем - надо сделать префиксы
      string prefix = "";
      bool haveDuplicates;
      // Example: aliases {V, B} with nested aliases {B, C}. B clashes, so the prefix becomes "V_";
      // if "V_B" also existed it would grow to "V__", and so on until no prefixed name is taken.
      // The view alias itself is still present during this check.
      do
      {
        haveDuplicates = false;
        foreach (string s in subView.Tables.Keys)
        {
          if (tables.ContainsKey(prefix + s))
          {
            haveDuplicates = true;

            if (prefix.Length == 0)
              prefix = alias + "_";
            else
              prefix += "_";
            break;
          }
        }
      } while (haveDuplicates);


      // The view alias disappears and is replaced by the prefixed nested aliases.
      tables.Remove(alias);
      foreach (KeyValuePair<string, string> kvp in subView.Tables)
      {
        tables.Add(prefix + kvp.Key, kvp.Value);
      }

      foreach (Join j in joins)
      {
        j.UpdateJoin2View(alias, subView, prefix);
      }
      foreach (Join j in subView.Joins)
      {
        joins.Add(new Join(j, prefix));
      }

      Dictionary<string, ViewColumn> hc = new Dictionary<string, ViewColumn>(columns);
      foreach (ViewColumn c in hc.Values)
      {
        if (c.TableAlias == alias)
        {
          // A "*" taken from the nested view is replaced by a copy of every column of that view,
          // added with Dictionary.Add.
          if (c.Name == "*")
          {
            columns.Remove(c.Name);
            foreach (ViewColumn sub in subView.Columns)
            {
              ViewColumn wc = new ViewColumn(this, sub, prefix, true);
              columns.Add(wc.Name.ToUpper(), wc);
            }
            continue;
          }
          c.SetSource(subView, prefix);
        }
        else
        {
          // Columns from other aliases may be computed from columns of the opened view; those
          // dependencies are repointed as well.
          foreach (ViewColumn dc in c.DependOnColumns)
          {
            if (dc.TableAlias == alias)
            {
              dc.SetSource(subView, prefix);
            }
          }
        }
      }
    }
    #endregion

    #region BUILD TREE METHODS
    /// <summary>
    /// Builds the join tree starting from the alias of the ID column. It repeatedly takes the first
    /// pending join that touches an attached alias, swaps it if needed so its left side is the
    /// attached one, and attaches the right side. The scan restarts after each attachment, so
    /// attachment order follows the join list.
    /// </summary>
    private bool BuildTree()
    {
      ViewColumn id = GetColumn("ID");
      if (id == null)
        return Processor.RegisterParsingError("Отсутствует поле ID");
      
      string rootTable = id.TableAlias;


      ArrayList assignedJoinOrder = new ArrayList();
      ArrayList otherJoins = new ArrayList(joins);
      bool progressFlag = true;
      assignedJoins.Add(rootTable, null);
      rootTables.Add(rootTable, -1);
      while (progressFlag)
      {
        progressFlag = false;
        for (int i = 0; i < otherJoins.Count; i++)
        {
          Join j = otherJoins[i] as Join;

          if (assignedJoins.ContainsKey(j.RightTableAlias))
            j.Swap();
          if (assignedJoins.ContainsKey(j.LeftTableAlias))
          {
            assignedJoins.Add(j.RightTableAlias, j);
            otherJoins.RemoveAt(i);
            progressFlag = true;
            // An ID = ID join from an alias in rootTables means the new alias denotes the same
            // row, so it is recorded with its position in assignedJoinOrder.
            if (rootTables.ContainsKey(j.LeftTableAlias) && j.LeftColumn.ToUpper() == "ID" && j.RightColumn.ToUpper() == "ID")
            {
              rootTables.Add(j.RightTableAlias, assignedJoinOrder.Count);
            }
            assignedJoinOrder.Add(j.RightTableAlias);
            break;
          }
        }
      }
      // Any join left over could not be connected to the tree.
      if (otherJoins.Count > 0)
      {
        return Processor.RegisterParsingError("Не удалось построить дерево соединений");
      }
      string realRootTable = null;
      int realRootIndex = -1;
      foreach (KeyValuePair<string, int> de in rootTables)
      {
        // The exact upper-case string "LDERC" must be the table name of one of the
        // identity-equivalent aliases.
        if (tables[de.Key] == "LDERC")
        {
          realRootTable = de.Key;
          realRootIndex = de.Value;
          break;
        }
      }
      if (realRootTable == null)
      {
        return Processor.RegisterParsingError("Представление не содержит корневую таблицу {0}", "LDERC");
      }
      //корневая таблица найдена. Теперь запихнем её в путь
      if (realRootIndex >= 0)
      {
        assignedJoinOrder.RemoveAt(realRootIndex);
        assignedJoinOrder.Insert(0, rootTable);
        Join j = assignedJoins.GetByKey(realRootTable);
        j.Swap();
        assignedJoins[rootTable] = j;
        assignedJoins.Remove(realRootTable);
      }

      // The LDERC alias is registered directly, which is why it must not appear in
      // assignedJoinOrder; otherwise tablePaths.Add would hit a duplicate.
      pathAliases.Add("LDERC", realRootTable);
      tablePaths.Add(realRootTable, "LDERC");

      foreach (string table in assignedJoinOrder)
      {
        string path;
        
        if (rootTables.ContainsKey(table))
        {
          path = tables[table];
        }
        else
        {
          Join j = assignedJoins.GetByKey(table);
          // A child's path extends its parent's path. For example, parent path "LDERC" with join
          // CLIENTID → ID to table LDCLIENT gives "LDERC.CLIENTID-ID.LDCLIENT". Only the left
          // column is upper-cased here.
          path = tablePaths[j.LeftTableAlias] + "." + j.LeftColumn.ToUpper() + "-" + j.RightColumn + "." + tables[table];
        }
        RegisterPathForAlias(table, path);
      }
      return true;
    }

    /// <summary>
    /// The first alias for a path is stored in pathAliases. A second alias moves the path to
    /// duplicatedPaths and drops the mapping, and any further alias is only logged. tablePaths.Add
    /// throws if the alias is already registered.
    /// </summary>
    private void RegisterPathForAlias(string alias, string path)
    {
      tablePaths.Add(alias, path);
      if (duplicatedPaths.Contains(path))
        log.InfoFormat("Таблица (путь) {0}, новый алиас {1}", path, alias);
      else if (pathAliases.ContainsKey(path))
      {
        log.InfoFormat("Таблица (путь) {0} уже зарегистрирована {1}, новый алиас {2}", path, pathAliases[path], alias);
        pathAliases.Remove(path);
        duplicatedPaths.Add(path);
      }
      else
        pathAliases.Add(path, alias);
    }

    /// <summary>
    /// A VIEWLDFUND alias still present after sub-view inlining, whose columns only use FULLNAME,
    /// is switched to LDVOCABULARY. Each of its FULLNAME columns then reads Name through the given
    /// formula.
    /// </summary>
    private void HandleSpecialCases()
    {
      Dictionary<string, string> hs = new Dictionary<string, string>(tables);
      foreach (KeyValuePair<string, string> kvp in hs)
      {
        if (kvp.Value.ToUpper() == "VIEWLDFUND")
        {
          string a = kvp.Key;
          bool s = false;
          foreach (ViewColumn c in columns.Values)
          {
            if (c.TableAlias == a && c.Column.ToUpper() != "FULLNAME")
            {
              s = true;
              break;
            }
          }
          if (!s)
          {
            // Remove followed by Add keeps the same alias and only replaces its table name.
            tables.Remove(a);
            tables.Add(a, "LDVOCABULARY");
            foreach (ViewColumn c in columns.Values)
            {
              if (c.TableAlias == a && c.Column.ToUpper() == "FULLNAME")
              {
                c.Column = "Name";
                c.Formula = "(\"AddIndex\" || ' - ' || %Column%)";
              }
            }
          }
        }
      }
    }
    #endregion

    /// <summary>
    /// Appends the other view's raw text with no separator; it has an effect only if called before
    /// Parse, because Parse runs once.
    /// </summary>
    internal void AppendBody(View view)
    {
      body += view.body;
    }
  }
}
