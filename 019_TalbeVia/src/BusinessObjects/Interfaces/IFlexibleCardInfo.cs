using System.Collections.Generic;

using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	///<summary>
	/// Тело карточки справочника
	///</summary>
    public interface IFlexibleCardInfo : ISchemaProvider, ICollection<AttributeInfo>
	{
		/// <summary>
		/// Тело карточки
		/// </summary>
		string CardBody { get; }

        ///<summary>
        /// Список схем
        ///</summary>
        ISchemaProviderList ListSchemas { get; }
	}
}
