namespace TalbeVia.SmartControls
{
	using BusinessObjects;
	using BusinessObjects.Interfaces;
	using CommonTypes.Utils;

	/// <summary>
	/// Закэшированные данные поручения в списке поручений: само поручение, подписки на его события и загруженный объект связи
	/// </summary>
	internal sealed class InstructionCacheEntry
	{
		/// <param name="instruction">Поручение</param>
		/// <param name="subscriptions">Подписки на события поручения, освобождаются вместе с записью</param>
		public InstructionCacheEntry(IInstruction instruction, DisposableList subscriptions)
		{
			Instruction = instruction;
			Subscriptions = subscriptions;
		}

		/// <summary>
		/// Поручение
		/// </summary>
		public IInstruction Instruction { get; private set; }

		/// <summary>
		/// Подписки на события поручения
		/// </summary>
		public DisposableList Subscriptions { get; private set; }

		/// <summary>
		/// Загружен ли объект связи
		/// </summary>
		public bool RelationObjectLoaded { get; set; }

		/// <summary>
		/// Объект связи поручения
		/// </summary>
		public Instruction RelationObject { get; set; }
	}
}
