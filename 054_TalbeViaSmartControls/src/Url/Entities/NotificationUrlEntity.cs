using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls.Url.Entities
{
	/// <summary>
	/// Ссылка на уведомление. Доступ к нему проверяет MessageAccessService.
	/// </summary>
	public sealed class NotificationUrlEntity : UrlEntity
	{
		public const string Alias = "NOTIFICATION";

		private readonly Instruction _instruction;

		private NotificationUrlEntity(Instruction instruction)
			: base(instruction)
		{
			_instruction = instruction;
		}

		public static bool TryCreate(IBusinessObject businessObject, out NotificationUrlEntity urlEntity)
		{
			urlEntity = null;
			var instruction = businessObject as Instruction;
			if (instruction == null)
			{
				return false;
			}

			// The kind of the message is read from its common attributes. A report is a message
			// without control too: it gets its own entity (ReportUrlEntity).
			EnsureModeSafe(instruction, GroupAttributes.Common);
			if (instruction.State == ObjectState.Deleted || instruction.IsReport || !instruction.IsNotification)
			{
				return false;
			}

			urlEntity = new NotificationUrlEntity(instruction);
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
