using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using System.Runtime.Serialization;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Discovery 
{
	/// <summary>
	/// Критерии фильтрации хранимых сообщений
	/// </summary>
	[DataContract]
	public class FindCriteria 
	{    
		#region fields
		/// <summary>
		/// One logger for the class, handed to LoggedArgumentException so the rejection is logged.
		/// </summary>
		private static readonly ILog log
			= LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

		#region Constructors
		/// <summary>
		/// Инициализирует экземпляр класса <see cref="FindCriteria"/>.
		/// </summary>
		private FindCriteria()
		{
			// Область по умолчанию
			ScopeMatchBy = TalbeViaDiscovery.MatchByExact;
		}

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="FindCriteria"/>.
		/// </summary>
		/// <param name="contractTypeName">Полное имя класса интерфейса реализованного сервисом
		/// (в полном соответствии с реализацией <see cref="System.Type.FullName"/>)</param>
		/// <param name="scopeMatchBy">Способ фильтрации по области </param>
		/// <param name="scopes">Список областей в которых будет вестись поиск.</param>
		/// <exception cref="LoggedArgumentException"/>
		public FindCriteria(string contractTypeName,
			Uri scopeMatchBy,
			IList<Uri> scopes) : this()
		{
			// Only null and "" are rejected here; a whitespace-only name passes.
			if (string.IsNullOrEmpty(contractTypeName))
			{
				throw new LoggedArgumentException("Входной параметр 'contractTypeName' равен null или содержит пустую строку",
					log);
			}
			ContractTypeName = contractTypeName;

			// A null scopeMatchBy keeps the exact-match default set by the private constructor.
			// The Type overload always passes null, so it always matches scopes exactly.
			if (scopeMatchBy != null)
			{
				ScopeMatchBy = scopeMatchBy;
			}

			// The caller's list is kept by reference, so later changes to it show through here. A
			// null list is accepted as is.
			Scopes = scopes;
		}

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="FindCriteria"/>.
		/// </summary>
		/// <param name="contractType">Тип класса интерфейса реализованного сервисом</param>
		/// <param name="Scopes">Области в которых будет вестись поиск.</param>
		public FindCriteria(Type contractType,
			params Uri[] Scopes) 
			: this(contractType.FullName, null, Scopes )
		{
		}

		#endregion

		/// <summary>
		/// Полное имя класса интерфейса реализованного сервисом
		/// 
		/// </summary>
		[DataMember]
		public string ContractTypeName { get; private set; }
        /// <summary>
		/// Способ фильтрации по области 
        /// </summary>
		[DataMember]
		public Uri ScopeMatchBy { get; private set; }
        /// <summary>
        /// Список областей в которых будет вестись поиск.
        /// </summary>
		[DataMember]
		public IList<Uri> Scopes { get; private set; }


	}
}
