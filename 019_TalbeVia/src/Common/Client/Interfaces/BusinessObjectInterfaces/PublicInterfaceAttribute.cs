using System;

namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces
{
	/// <summary>
	/// Атрибут определения информации о национальном интерфейсе
	/// </summary>
    /// <remarks>
    /// Документировано
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public class PublicInterfaceAttribute : Attribute
	{
        private Type typeInterface;

		/// <summary>
		/// Тип интерфейса
		/// </summary>
		/// <remarks>
		/// Документировано
		/// </remarks>
		public Type TypeInterface
		{
            get
            {
                return typeInterface;
            }
            set
            {
                // Rejects null both here and through the constructor, so TypeInterface is never
                // null once set.
                if (value == null)
                    throw new ArgumentNullException("value");
                typeInterface = value;
            }
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="interfaceType">Контейнер или переводчик</param>
        /// <exception cref="System.ArgumentNullException">interfaceType равно null</exception>
		public PublicInterfaceAttribute(Type interfaceType)
		{
			// Goes through the property so that the null check also applies to the constructor.
			this.TypeInterface = interfaceType;
		}
	}
}
