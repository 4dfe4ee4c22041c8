using System;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces.Queries
{
    /// <summary>
    /// Сервис для создания критериев запросов
    /// </summary>
    public static class Query
    {
		/// <summary>
		/// Must be assigned once at startup; until then every query helper throws.
		/// </summary>
		private static IQueryFactory _factory;

        /// <summary>
        /// Сервис для создания критериев запросов
        /// </summary>
        public static IQueryFactory Factory
		{
			get
			{
                // Read once into a local so that the null check and the return see the same
                // instance.
                var fab = _factory;
                if (fab == null)
                    throw new InvalidOperationException("Перед использованием Factory требует инициализации.");

                return fab;				
            }
		    set { _factory = value; }
		}

		///<summary>
		///	Интерпритирует запрос, который может включать формат для подставления и индексированные параметры
		///	Примеры:
		///		- Query.Parse ( "Dept.Name = 'Бухгалтерия' or Dept.Name='Муха'" );
        ///		- Query.Parse ( "Dept.Name='Бухгалтерия' or Dept.Name=@dept", dept);
		///		- Query.Parse ( "Age between @age and @age*2", age);
        ///		- Query.Parse("begins(Name,'XXX')");
        ///   </summary>
        ///<param name="query">Текст запроса</param>
        /// <param name="args">Парамтеры для констант текста запроса</param>
		/// <returns>Возвращает критерии выборки</returns>
        /// <exception cref="System.FormatException">Запрос не соответствует требованиям разбора запросов из-за
        /// несовпадения скобок, нехватки аргументов, неверного формат аргументов и т.д.</exception>
        /// <remarks>
        /// Чтобы автоматически экранировать строки передачу значений необходимо использовать @ для подставляемых полей,
        /// например: @Name
        /// </remarks>
        public static IQueryCriteria Parse(string query, params object[] args)
		{
			// Values should be passed through @-parameters rather than pasted into the text, so
			// the factory can escape them.
			return Factory.Parse(query, args);
		}

        /// <summary>
        /// Интерпритирует набор условий в запрос
        /// </summary>
        /// <param name="constraint">Набор условий</param>
        /// <returns>Возвращает критерии выборки</returns>
        public static IQueryCriteria Parse(IConstraint constraint)
        {
            return Factory.Parse(constraint);
        }
    }
}
