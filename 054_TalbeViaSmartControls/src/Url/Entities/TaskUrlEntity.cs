/*
 * Builds a task link only for a live ITask. TryCreate is the only way to construct one, and
 * GetAlias returns TASK.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls.Url.Entities
{
	/// <summary>
	/// Ссылка на задачу.
	/// </summary>
	public sealed class TaskUrlEntity : UrlEntity
	{
		public const string Alias = "TASK";

		private TaskUrlEntity(IBusinessObject businessObject)
			: base(businessObject)
		{
		}

		public static bool TryCreate(IBusinessObject businessObject, out TaskUrlEntity urlEntity)
		{
			urlEntity = null;
			// A null argument fails the is test and the || short-circuits, so State is never read
			// on null. Deleted tasks give false.
			if (!(businessObject is ITask) || businessObject.State == ObjectState.Deleted)
			{
				return false;
			}

			urlEntity = new TaskUrlEntity(businessObject);
			return true;
		}

		public override string GetAlias()
		{
			return Alias;
		}
	}
}
