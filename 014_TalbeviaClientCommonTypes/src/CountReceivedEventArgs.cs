using System;

using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Класс, описывающий параметры события <seealso cref="CountReceived"/>.
    /// </summary>
    public class CountReceivedEventArgs : EventArgs
    {

        /// <summary>
        /// Set only by the constructor; handlers can read it but not change it.
        /// </summary>
        private string tableNameVal;

        /// <summary>
        /// Set only by the constructor; handlers report back through Result instead.
        /// </summary>
        private int countVal;

        private int resultVal;


        /// <summary>
        /// Получить имя отчета, количество записей которого <seealso cref="Count"/>.
        /// </summary>
        public string TableName
        {
            get
            {
                return this.tableNameVal;
            }
        }

        /// <summary>
        /// Получить количество записей отчета <seealso cref="TableName"/>.
        /// </summary>
        public int Count
        {
            get
            {
                return this.countVal;
            }
        }

        /// <summary>
        /// Вернуть результат обработки полученного события<see cref="CountReceived"/>
        /// </summary>
        public int Result
        {
            // Handlers write their answer here so the code that raised the event can read it after
            // all handlers have run.
            set
            {
                this.resultVal = value;
            }
            get
            {
                return this.resultVal;
            }
        }


        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="tableName">Имя отчета</param>
        /// <param name="count">Количество записей отчета.</param>
        public CountReceivedEventArgs(string tableName, int count)
        {
            this.tableNameVal = tableName;
            this.countVal = count;
            // -1 means no handler has set a result yet. A caller can use it to tell "not handled"
            // apart from any value a handler sets.
            this.resultVal = -1;
        }
    }
}
