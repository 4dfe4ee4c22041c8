/*
 * Consolidated document journal (entity CONSOLIDATEDJOURNAL), exposed through IJournal. Its
 * constructor passes the DataRow straight to AbstractJournal and adds nothing else.
 */
using System.Data;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;

namespace TalbeVia.BusinessObjects
{
	/// <summary>Сводный журнал документов.</summary>
	[EntityName("CONSOLIDATEDJOURNAL")]
	[PublicInterface(typeof(IJournal))]
	public class ConsolidatedJournal : AbstractJournal
	{
		public ConsolidatedJournal(DataRow objectData)
			: base(objectData)
		{
		}
	}
}
