/*
 * Models one item of a view's SELECT list. The text constructor tries three patterns in turn:
 * table.column with an optional alias, an expression with an alias, and table.*. It records the
 * table alias, source column, formula and name. On success it takes the default width and visible
 * index from the owning View and adds itself to that view; on any failure it logs and returns
 * without being added. A formula may use only one column, which is rewritten to %Column%. The
 * other constructors copy a nested view's column, prefixing its alias, or wrap a table column.
 * TableColumn and ColumnEntry resolve the column through Processor's shared table maps.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    using System;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using log4net;
    using TalbeVia.CommonTypes.Utils;

    internal class ViewColumn
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Optional DISTINCT, then table.column with optional double quotes around each part, then
        /// an optional alias with or without AS; e.g. DISTINCT "e"."DocN" AS Num gives table e,
        /// column DocN and alias Num. Names must be \w+ only.
        /// </summary>
        private static readonly Regex regexColumn = new Regex("^(DISTINCT\\s+){0,1}\"{0,1}(?<table>\\w+)\"{0,1}\\.\"{0,1}" +
            "(?<column>\\w+)\"{0,1}(\\s+(as\\s+){0,1}\"{0,1}(?<alias>\\w+)\"{0,1}){0,1}$", RegexOptions.IgnoreCase);

        /// <summary>
        /// RightToLeft makes the alias the last word, with the rest of the text as the expression:
        /// NVL(e.X,0) total gives eval NVL(e.X,0) and alias total. Whitespace must separate the
        /// alias from the expression.
        /// </summary>
        private static readonly Regex regexEval = new Regex("^(?<eval>.*)\\s+(as\\s+){0,1}(\"{0,1}(?<alias>\\w+)\"{0,1})$",
                                                            RegexOptions.IgnoreCase | RegexOptions.RightToLeft);

        /// <summary>
        /// Matches the whole-table form, e.g. t.* or "t".*.
        /// </summary>
        private static readonly Regex regexAll = new Regex("^\"{0,1}(?<table>\\w+)\"{0,1}\\.\\*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Finds alias.column references that are followed by a comma, a closing parenthesis, an
        /// operator or the end of the formula. An alias starts with a letter or '_', so a number
        /// such as 1.5 is not taken for a reference.
        /// </summary>
        private static readonly Regex regexEvalBody = new Regex("(?<alias>[a-zA-Z_][a-zA-Z_0-9]*)\\.\"{0,1}(?<column>[a-zA-Z_0-9]+)\"{0,1}\\s*(?:[,)\\-+*/|]|$)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewColumn"/> class.
        /// </summary>
        public ViewColumn(View view, string text)
        {
            // -1 stays when the owning view has no default index for this name or the stored value
            // does not parse.
            VisibleIndex = -1;
            DependOnColumns = new Collection<ViewColumn>();
            Owner = view;

            Match match;

            // Trimmed first because all three patterns are anchored with ^ and $.
            text = text.Trim();
            match = regexColumn.Match(text);
            if (match.Success)
            {
                // Upper-cased because it is the key into the view's Tables map and is compared in
                // upper case in ParseFormula.
                TableAlias = match.Groups["table"].Value.ToUpper();

                Column = match.Groups["column"].Value;
                Name = StringUtils.GetValue(match.Groups["alias"].Value, Column);

                // The alias must appear among the view's FROM tables; otherwise the error is
                // logged and the column never joins the view.
                if (!view.Tables.ContainsKey(TableAlias))
                {
                    log.Error("Таблица '" + this.TableAlias + "' присутствует в терме '" + text + "' поля SELECT, но отсутствует в поле FROM представления '" + view.Name + "'");
                    return;
                }
            }
            else
            {
                match = regexEval.Match(text);
                if (match.Success)
                {
                    Name = match.Groups["alias"].Value;
                    Formula = match.Groups["eval"].Value;
                    log.Info("Фомула: " + Formula);

                    // ParseFormula fills Column and TableAlias from the formula's single
                    // alias.column reference and rewrites that reference to %Column%.
                    if (!ParseFormula())
                    {
                        // ReSharper disable StringLiteralTypo
                        var oldFormula = Formula;
                        // Second try: a bare "DocN" right after an opening parenthesis gets the
                        // alias e, so NVL("DocN",'') becomes NVL(e."DocN",'') and has a column
                        // reference.
                        Formula = Formula.Replace("(\"DocN\"", "(e.\"DocN\"");
                        // ReSharper restore StringLiteralTypo

                        if (!ParseFormula())
                        {
                            // Puts back the text as written, so the error message shows the
                            // formula from the view.
                            Formula = oldFormula;

                            log.Error("Не удалось распарсить формулу '" + Formula + "' в поле SELECT представления '" + view.Name + "'");
                            return;
                        }
                    }
                }
                else
                {
                    match = regexAll.Match(text);
                    if (match.Success)
                    {
                        TableAlias = match.Groups["table"].Value.ToUpper();

                        // * marks a whole-table selection; TableAlias is set and Column stays
                        // null.
                        Name = "*";
                    }
                    else
                    {
                        log.Error("Не удалось распарсить терм '" + text + "' в поле SELECT представления '" + view.Name + "'");
                        return;
                    }
                }
            }

            // Defaults are keyed by upper-case name; Width stays 0 when none is given.
            if (Owner.defaultWidths.ContainsKey(Name.ToUpper()))
            {
                Width = Owner.defaultWidths[Name.ToUpper()];
            }

            if (Owner.defaultVisibleIndexes.ContainsKey(Name.ToUpper()))
            {
                try
                {
                    // The stored value is turned into text and parsed; any failure falls back to
                    // -1.
                    VisibleIndex = int.Parse(Owner.defaultVisibleIndexes[Name.ToUpper()].ToString());
                }
                catch
                {
                    VisibleIndex = -1;
                }
            }

            // Only a term that parsed completely reaches this point and is registered with its
            // view.
            Owner.AddColumn(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewColumn"/> class from <see cref="sourceColumn"/>
        /// </summary>
        public ViewColumn(View view, ViewColumn sourceColumn, string aliasPrefix, bool addToView)
        {
            // Name, Width and VisibleIndex are copied here, and SetSourceProperties copies Width
            // and VisibleIndex again along with alias, column and formula.
            VisibleIndex = -1;
            DependOnColumns = new Collection<ViewColumn>();
            Owner = view;

            Name = sourceColumn.Name;
            Width = sourceColumn.Width;
            VisibleIndex = sourceColumn.VisibleIndex;
            SetSourceProperties(sourceColumn, aliasPrefix);

            // SetSourceProperties passes false for dependency copies, which live only in
            // DependOnColumns and are never added to the view.
            if (addToView)
            {
                Owner.AddColumn(this);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewColumn"/> class from <see cref="tableColumn"/>
        /// </summary>
        public ViewColumn(View view, Column tableColumn, string tableAlias)
        {
            VisibleIndex = -1;
            DependOnColumns = new Collection<ViewColumn>();
            Owner = view;

            // A wrapped table column has no formula; Column and Name are both the table column's
            // name.
            TableAlias = tableAlias.ToUpper();
            Column = tableColumn.Name;
            Name = Column;

            Owner.AddColumn(this);
        }

        /// <summary>
        /// Gets the column's owner
        /// </summary>
        private View Owner { get; set; }

        /// <summary>
        /// Gets the alias of the table that this column is from
        /// </summary>
        public string TableAlias { get; private set; }

        /// <summary>
        /// Gets the column property
        /// </summary>
        public string Column { get; internal set; }

        /// <summary>
        /// Gets the name of the column, may be alias defined in SELECT list
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the formula that was used to create the column
        /// </summary>
        public string Formula { get; internal set; }

        /// <summary>
        /// Gets the width of the column
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Gets the visible index of the column
        /// </summary>
        public int VisibleIndex { get; private set; }

        /// <summary>
        /// Gets the list of columns used to create the formula
        /// </summary>
        public Collection<ViewColumn> DependOnColumns { get; private set; }

        /// <summary>
        /// Gets the Table's Column that this column is from
        /// </summary>
        public Column TableColumn
        {
            // Maps the alias through the owner's Tables to a table name, upper-cased, and looks
            // that up in Processor.tablesByUName. It returns null when Column is null or the table
            // is unknown. TableAlias must be a key of Tables.
            get
            {
                var tableAlias = Owner.Tables[TableAlias].ToUpper();

                if (Column != null && Processor.tablesByUName.ContainsKey(tableAlias))
                {
                    return Processor.tablesByUName[tableAlias].GetColumn(Column);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the repository Column that this column is from
        /// </summary>
        public Column ColumnEntry
        {
            get
            {
                // Looks first for a column of this name in the owning view's table entry. A
                // formula column without Column but with exactly one dependency borrows that
                // dependency's entry. A column with Column set returns TableColumn directly.
                var tableColumn = Owner.TableEntry.GetColumn(Name);
                if (tableColumn == null)
                {
                    if (string.IsNullOrEmpty(Column))
                    {
                        if (DependOnColumns.Count == 1)
                        {
                            tableColumn = DependOnColumns[0].ColumnEntry;
                        }
                    }
                    else
                    {
                        // Returns without reaching the logging below, even when TableColumn is
                        // null.
                        return TableColumn;
                    }

                    if (tableColumn != null)
                    {
                        log.Info("Не удалось найти описание для колонки '" + Name + "' представления '" + Owner.Name + "', взято описание колонки таблицы");
                    }
                }

                // Reached with null when neither the view entry nor the single dependency supplied
                // a column.
                if (tableColumn == null)
                {
                    log.Warn("Не удалось найти описание для колонки '" + Name + "' представления '" + Owner.Name + "'");
                }

                return tableColumn;
            }
        }

        private bool ParseFormula()
        {
            // Every alias.column reference must name the same pair, case-insensitively: e.X + E.x
            // passes, e.X + e.Y fails. The first match sets the pair.
            foreach (Match m in regexEvalBody.Matches(Formula))
            {
                if (Column == null)
                {
                    Column = m.Groups["column"].Value;
                    TableAlias = m.Groups["alias"].Value.ToUpper();
                }
                else
                {
                    if (Column.ToUpper() != m.Groups["column"].Value.ToUpper()
                        || TableAlias != m.Groups["alias"].Value.ToUpper())
                    {
                        log.Error("Формула использует несколько различных столбцов");
                        return false;
                    }
                }
            }

            // No reference at all also fails, so a formula built only of constants is rejected.
            if (Column == null)
            {
                return false;
            }

            // Three spellings are replaced case-insensitively: bare, double-quoted and bracketed,
            // so TRIM(e."DocN") becomes TRIM(%Column%) although TableAlias is now E.
            Formula = CaseInsensitiveReplace(Formula, TableAlias + '.' + Column, "%Column%");
            Formula = CaseInsensitiveReplace(Formula, TableAlias + ".\"" + Column + '"', "%Column%");
            Formula = CaseInsensitiveReplace(Formula, TableAlias + ".[" + Column + ']', "%Column%");
            return true;
        }

        /// <summary>
        /// Redirects this column to the column of the same Column name in the nested view
        /// sourceView. If there is none, the column removes itself from its owner by upper-cased
        /// name. A formula here is logged as an error, but the copy still happens.
        /// </summary>
        public void SetSource(View sourceView, string aliasPrefix)
        {
            var sourceColumn = sourceView.GetColumn(Column);
            if (sourceColumn == null)
            {
                Owner.RemoveColumn(Name.ToUpper());
                log.Error("Поле '" + Column + "' не найдено в подчиненном представлении '" + sourceView.Name + "' представления '" + Owner.Name + "'");
                return;
            }

            if (!string.IsNullOrEmpty(Formula))
            {
                log.Error("Поле '" + Name + "' представления '" + Owner.Name + "' использует формулу над полем представления!");
            }

            SetSourceProperties(sourceColumn, aliasPrefix);
        }

        private void SetSourceProperties(ViewColumn sourceColumn, string aliasPrefix)
        {
            // Prefix and alias are joined: prefix v and source alias T give VT. An empty source
            // alias stays empty, and any other needs a non-null prefix.
            TableAlias = string.IsNullOrEmpty(sourceColumn.TableAlias) ? string.Empty : aliasPrefix.ToUpper() + sourceColumn.TableAlias;
            Column = sourceColumn.Column;
            Formula = sourceColumn.Formula;
            Width = sourceColumn.Width;
            VisibleIndex = sourceColumn.VisibleIndex;

            // Dependencies are copied with the same prefix but not added to the view, so only this
            // column refers to them.
            foreach (var dependColumn in sourceColumn.DependOnColumns)
            {
                DependOnColumns.Add(new ViewColumn(Owner, dependColumn, aliasPrefix, false));
            }
        }

        private static string CaseInsensitiveReplace(string sourceString, string oldValue, string newValue)
        {
            // Escape makes dots, quotes and brackets in oldValue match literally.
            var rx = new Regex(Regex.Escape(oldValue), RegexOptions.IgnoreCase);
            return rx.Replace(sourceString, newValue);
        }
    }
}
