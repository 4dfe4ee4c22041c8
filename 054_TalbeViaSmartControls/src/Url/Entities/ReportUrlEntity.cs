using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls.Url.Entities
{
	/// <summary>
	/// Ссылка на отчет по поручению. Доступ к нему проверяет ReportAccessService.
	/// </summary>
	public sealed class ReportUrlEntity : UrlEntity
	{
		public const string Alias = "REPORT";

		private readonly Instruction _instruction;

		private ReportUrlEntity(Instruction instruction)
			: base(instruction)
		{
			_instruction = instruction;
		}

		public static bool TryCreate(IBusinessObject businessObject, out ReportUrlEntity urlEntity)
		{
			urlEntity = null;
			var instruction = businessObject as Instruction;
			if (instruction == null)
			{
				return false;
			}

			// The kind of the message is read from its common attributes.
			EnsureModeSafe(instruction, GroupAttributes.Common);
			if (instruction.State == ObjectState.Deleted || !instruction.IsReport)
			{
				return false;
			}

			urlEntity = new ReportUrlEntity(instruction);
			return true;
		}

		public override bool AccessIsDenied()
		{
			return ReportAccessService.AccessIsDenied((IReport)_instruction);
		}

		public override string GetAlias()
		{
			return Alias;
		}
	}
}
