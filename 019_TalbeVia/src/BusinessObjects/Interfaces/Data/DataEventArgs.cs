using System;
using System.Collections.Generic;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces.Data
{
	/// <summary>
	/// Представляет аргумрент события объекта, имеющего GUID, с данными
	/// </summary>
    /// <remarks>
    /// Документировано
    /// </remarks>
    [Serializable]
	public class DataEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="source">Источник события</param>
		/// <param name="data">Данные</param>
        public DataEventArgs(IAsyncResultEx source, IDictionary<CompoundKey, ILightData> data)
			: base(source)
		{
			// Only one of the two data forms is ever set per instance; the other property returns
			// null.
			this.lightDataRef = data;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="source">Источник события</param>
		/// <param name="data">Данные</param>
        public DataEventArgs(IAsyncResultEx source, System.Data.DataSet data)
			: base(source)
		{
			this.dataRef = data;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="sourceID">Глобальный идентификатор объекта - источника события</param>
		/// <param name="data">Данные</param>
		public DataEventArgs(long sourceID, System.Data.DataSet data)
			: base(sourceID)
		{
			this.dataRef = data;
		}

		private readonly System.Data.DataSet dataRef;
        /// <summary>
        /// Not readonly, unlike dataRef, although only the constructor assigns it.
        /// </summary>
        private IDictionary<CompoundKey, ILightData> lightDataRef;        

        /// <summary>
        /// Данные
        /// </summary>
		/// <remarks>
		/// Документировано
		/// </remarks>
		public System.Data.DataSet Data
		{
            get { return this.dataRef; }
		}

        /// <summary>
        /// Признак облегчённого формата данных
        /// </summary>
        /// <remarks>
        /// Документировано
        /// </remarks>
        public bool IsLight
        {
            // Returns true when the instance carries the light data form.
            get { return this.lightDataRef != null; }
        }

        /// <summary>
        /// Данные
        /// </summary>
        /// <remarks>
        /// Документировано
        /// </remarks>
        public IDictionary<CompoundKey, ILightData> LightData
        {
            get { return this.lightDataRef; }
        }
	}
}
