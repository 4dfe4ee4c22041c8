using System;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Обёртка для реализации обратной совместимости: 
    /// интерфейсу IIdentifiable сопоставляется составной ключ, 
    /// состоящий из троек (ID, 0, 0).
    /// </summary>
    [Serializable]
    public sealed class IdentifiableWrapper : IMultiKeyObject
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="obj">Объект, для которого происходит обёртывание</param>
		public IdentifiableWrapper(IIdentifiable obj)
		{
			Source = obj;
		}

        /// <summary>
        /// <see cref="TalbeVia.BusinessObjects.Interfaces.IMultiKeyObject.KeyNames"/>
        /// </summary>
        public string[] KeyNames { get { return new[] { "ID" }; } }

        /// <summary>
        /// <see cref="TalbeVia.BusinessObjects.Interfaces.IMultiKeyObject.ModelKey"/>
        /// </summary>
        public CommonTypes.CompoundKey ModelKey
        {
            get { return (CommonTypes.CompoundKey)Source.UID; }
        }

        /// <exclude />
        public IIdentifiable Source { get; private set; }
	}
}
