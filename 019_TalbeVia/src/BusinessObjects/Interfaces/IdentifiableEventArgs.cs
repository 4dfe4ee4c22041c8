using System;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Представляет аргумрент события объекта, имеющего GUID
	/// </summary>
    /// <remarks>
    /// Документировано
    /// </remarks>
    [Serializable]
	public class IdentifiableEventArgs : EventArgs
	{
		/// <summary>
		/// Shared fallback key used whenever no source or key is given, so SourceID is never null.
		/// </summary>
		private static readonly CommonTypes.CompoundKey _emptyID = new CommonTypes.CompoundKey(new long[] { 0 });

		private readonly IMultiKeyObject sourceObject;
		private readonly IIdentifiable identifiableObject;
		private readonly CommonTypes.CompoundKey sourceObjectID;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="source">Источник события</param>
		public IdentifiableEventArgs(IMultiKeyObject source)
		{
			// A null source leaves MultiKeySource and Source null while SourceID becomes the
			// fallback key.
			if (source != null)
			{
				sourceObject = source;
				sourceObjectID = source.ModelKey;
			}
			else
				sourceObjectID = _emptyID;

			// Source is only set when the multi-key object also implements IIdentifiable;
			// otherwise it stays null.
			identifiableObject = source as IIdentifiable;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="source">Источник события</param>
		public IdentifiableEventArgs(IIdentifiable source)
		{
			if (source != null)
			{
				// Wrapping keeps MultiKeySource usable for callers that only know IIdentifiable
				// objects.
				sourceObject = new IdentifiableWrapper(source);
				// The UID is converted to a compound key here; whatever that conversion does on
				// failure propagates out of the constructor.
				sourceObjectID = (CommonTypes.CompoundKey)source.UID;
			}
			else
				sourceObjectID = _emptyID;

			identifiableObject = source;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="sourceID">Глобальный идентификатор объекта - источника события</param>
		public IdentifiableEventArgs(CommonTypes.CompoundKey sourceID)
		{
			// Built from a key alone, both source properties stay null; handlers must rely on
			// SourceID.
			sourceObjectID = sourceID ?? _emptyID;
		}

		/// <summary>
		/// Источник события.
		/// </summary>
		/// <remarks>
		/// Документировано.
		/// </remarks>
		public IMultiKeyObject MultiKeySource
		{
			get { return sourceObject; }
		}

		/// <summary>
		/// Источник события.
		/// </summary>
		/// <remarks>
		/// Документировано.
		/// </remarks>
		public IIdentifiable Source
		{
			get { return identifiableObject; }
		}

		/// <summary>
		/// Глобальный идентификатор объекта  - источника события
		/// </summary>
		/// <remarks>
		/// Документировано.
		/// </remarks>
		public CommonTypes.CompoundKey SourceID
		{
			get { return sourceObjectID; }
		}
	}
}
