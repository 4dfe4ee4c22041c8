using System;
using System.Text.RegularExpressions;
using System.Reflection;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    /// <summary>
    /// Описание соединения таблиц
    /// </summary>
    internal class Join
    {
        /// <summary>
        /// Регулярное выражение для определения типа внешнего соединения
        /// </summary>
        private static readonly Regex regex = new Regex(@"^(?<leftTable>\w+)\.(?<leftColumn>\w+)(?<leftPlus>(\(\+\))){0,1}=(?<rightTable>\w+)\.(?<rightColumn>\w+)(?<rightPlus>(\(\+\))){0,1}$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Алиас левой таблицы
        /// </summary>
        public string LeftTableAlias;
        /// <summary>
        /// Алиас правой таблицы
        /// </summary>
        public string RightTableAlias;
        /// <summary>
        /// Левая колонка соединения
        /// </summary>
        public string LeftColumn;
        /// <summary>
        /// Правая колонка соединения
        /// </summary>
        public string RightColumn;
        /// <summary>
        /// Признак внутреннего соединения
        /// </summary>
        public bool IsInner;
        
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="view">Представления</param>
        /// <param name="text">Терм из раздела WHERE представления</param>
        public Join(View view, string text)
        {
            log.Debug("Конструктор, вход");

            // Quotes, spaces and NUL characters are stripped first, so "A"."ID" (+) = B.ID matches
            // as A.ID(+)=B.ID.
            Match match = regex.Match(text
                                                .Replace("\"", "")
                                                .Replace(" ", "")
                                                .Replace("\0", "")
                                    );

            // Groups are read before checking Success; on a failed match they are empty strings,
            // and the fields keep their defaults (nulls and IsInner false).
            string leftTable = match.Groups["leftTable"].Value;
            string rightTable = match.Groups["rightTable"].Value;
            string leftColumn = match.Groups["leftColumn"].Value;
            string rightColumn = match.Groups["rightColumn"].Value;
            string leftPlus = match.Groups["leftPlus"].Value;
            string rightPlus = match.Groups["rightPlus"].Value;

            // The checks run in order and only the first failure is logged; the fields stay unset
            // on any failure.
            if (!match.Success)
            {
                log.Error("Не удалось распарсить терм '" + text + "' в поле WHERE представления '" + view.Name + "'");
            }

            else if (!view.Tables.ContainsKey(leftTable))
            {
                log.Error("Таблица '" + leftTable + "' присутствует в терме '" + text + "' поля WHERE, но отсутствует в поле FROM представления '" + view.Name +"'!");
            }

            else if (!view.Tables.ContainsKey(rightTable))
            {
                log.Error("Таблица '" + rightTable + "' присутствует в терме '" + text + "' поля WHERE, но отсутствует в поле FROM представления '" + view.Name + "'!");
            }

            else if (!String.IsNullOrEmpty(leftPlus) && !String.IsNullOrEmpty(rightPlus)) 
            {
                log.Error("Полное внешнее соединение терме '" + text + "' поля WHERE представления '" + view.Name + "'!");
            }

            else if (String.IsNullOrEmpty(rightPlus))
            {
                LeftTableAlias = rightTable;
                RightTableAlias = leftTable;
                LeftColumn = rightColumn;
                RightColumn = leftColumn;
                IsInner = String.IsNullOrEmpty(leftPlus);
            }

            else
            {
                LeftTableAlias = leftTable;
                RightTableAlias = rightTable;
                LeftColumn = leftColumn;
                RightColumn = rightColumn;
                IsInner = false;
            }

            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="table1">Алиас таблицы 1</param>
        /// <param name="column1">Колонка, используемая для соединения в таблице 1</param>
        /// <param name="table2">Алиас таблицы 2</param>
        /// <param name="column2">Колонка, используемая для соединения в таблице 2</param>
        /// <param name="isInner">Признак внутреннего соединения</param>
        public Join(string table1, string column1, string table2, string column2, bool isInner)
        {
            LeftTableAlias = table1;
            RightTableAlias = table2;
            LeftColumn = column1;
            RightColumn = column2;
            IsInner = isInner;
        }

        /// <summary>
        /// Конструктор с добавлением префикса к алиасу
        /// </summary>
        /// <param name="source">Источник конструктора</param>
        /// <param name="aliasPrefix">Префикс, добавляемый к начальному алиасу при созании нового</param>
        public Join (Join source, string aliasPrefix)
        {
            LeftTableAlias = aliasPrefix + source.LeftTableAlias;
            RightTableAlias = aliasPrefix + source.RightTableAlias;
            LeftColumn = source.LeftColumn;
            RightColumn = source.RightColumn;
            IsInner = source.IsInner;
        }

        /// <summary>
        /// Обновляет алиас таблицы в соединении, при слиянии вложенного и вышележащего представлений
        /// </summary>
        /// <param name="viewAlias">Алиас обрабатываемого представления</param>
        /// <param name="view">Обрабатываемое представлениe</param>
        /// <param name="aliasPrefix">Префикс алиаса внутренней таблицы</param>
        public void UpdateJoin2View (string viewAlias, View view, string aliasPrefix)
        {
            // Only a side whose alias names the merged view is rewritten; both sides are checked
            // because a view may join to itself.
            if (LeftTableAlias == viewAlias)
            {
                // The column is passed by ref so it is replaced by the underlying table column
                // along with the alias.
                LeftTableAlias = aliasPrefix + GetViewTable(ref LeftColumn, view);
            }
            if (RightTableAlias == viewAlias)
            {
                RightTableAlias = aliasPrefix + GetViewTable(ref RightColumn, view);
            }
        }

        /// <summary>
        /// Меняет колонку соединения на колонку внутренного представления и возвращает алиас его таблицы
        /// </summary>
        /// <param name="column">Колонка соединения</param>
        /// <param name="view">Представление</param>
        /// <returns></returns>
        private string GetViewTable(ref string column, View view)
        {
            ViewColumn viewColumn = view.GetColumn(column);

            if (viewColumn == null)
            {
                log.Error("Не удалось найти колонку '" + column + "' в представлении '" + view.Name + "' , использующуюся в соединении!");
                // On failure an empty alias is returned and the column is left unchanged, so the
                // join then carries just the prefix as its alias.
                return "";
            }
            
            // A computed column has no single table column to join on.
            if (!String.IsNullOrEmpty(viewColumn.Formula))
            {
                log.Error("Колонка '" + viewColumn.Name + "' в представлении '" + view.Name + "' , содержит формулу и используется в соединении!");
                return "";
            }

            column = viewColumn.Column;

            return viewColumn.TableAlias;
        }

        /// <summary>
        /// Exchanges the two sides; for an outer join this turns it into a right join, which is
        /// reported.
        /// </summary>
        public void Swap()
        {
            string temp;

            temp = LeftTableAlias;
            LeftTableAlias = RightTableAlias;
            RightTableAlias = temp;

            temp = LeftColumn;
            LeftColumn = RightColumn;
            RightColumn = temp;
            
            // Only Oracle outer joins are reported; inner joins are symmetric, so swapping them is
            // harmless.
            if (Processor.DataProvider == Processor.DataProviderEnum.Oracle && !IsInner)
            {
                // An ID=ID right join only warns, not an error; the comparison ignores case.
                if (LeftColumn.ToUpper() == "ID" && RightColumn.ToUpper() == "ID")
                {
                    log.Warn("Обнаружено правое соединение вида ID=ID");
                    return;
                }
                
                log.Error("Обнаружено правое соединение!");
            }
            
         }
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
