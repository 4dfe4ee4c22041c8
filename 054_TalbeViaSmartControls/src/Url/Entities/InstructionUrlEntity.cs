using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls.Url.Entities
{
	/// <summary>
	/// Ссылка на поручение. Доступ к нему проверяет MessageAccessService.
	/// </summary>
	public sealed class InstructionUrlEntity : UrlEntity
	{
		public const string Alias = "INSTRUCTION";

		private readonly Instruction _instruction;

		private InstructionUrlEntity(Instruction instruction)
			: base(instruction)
		{
			_instruction = instruction;
		}

		public static bool TryCreate(IBusinessObject businessObject, out InstructionUrlEntity urlEntity)
		{
			urlEntity = null;
			var instruction = businessObject as Instruction;
			if (instruction == null)
			{
				return false;
			}

			// The kind of the message is read from its common attributes; a report gets its own
			// entity (ReportUrlEntity).
			EnsureModeSafe(instruction, GroupAttributes.Common);
			if (instruction.State == ObjectState.Deleted || instruction.IsReport || !instruction.IsTask)
			{
				return false;
			}

			urlEntity = new InstructionUrlEntity(instruction);
			return true;
		}

		public override bool AccessIsDenied()
		{
			return MessageAccessService.AccessIsDenied((IMessage)_instruction);
		}

		public override string GetAlias()
		{
			return Alias;
		}
	}
}
