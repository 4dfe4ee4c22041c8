/*
 * Bundles a popup container and an entity auto-search object and ties their lifetimes to one
 * DisposableList. Each non-null part given to the constructor is added to that list, and so is
 * each subscription made through DisposableSubscribePopupContainerItemSelected. Dispose disposes
 * the whole list in one call. The nested subscription type overrides the base
 * DisposableSubscription's Subscribe and Unsubscribe to add and remove a handler on the
 * container's ItemSelected event.
 */
using System;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using Entities = TalbeVia.BusinessObjects.Interfaces;
using EntitiesAuto = TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using VisualControls = TalbeVia.VisualControls.Interfaces;
using SmartControlsInterfaces = TalbeVia.SmartControls.Interfaces;
using ControlUtils = TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.SmartControls.MultiValuesControl
{
	public class AutoSearchStruct : SmartControlsInterfaces.MultiValuesControl.IAutoSearchStruct
	{
		#region Поля
		/// <summary>
		/// Owns everything this object must release; disposing it covers the parts and all recorded
		/// subscriptions.
		/// </summary>
		private DisposableList _disposableList;
		/// <summary>
		/// Container
		/// </summary>
		private readonly EntitiesAuto.IPopupContainer _popupContainer;
		private readonly VisualControls.Interfaces.IEntityAutoSearch _entityAutoSearch;

		#endregion

		#region Свойства

		public VisualControls.Interfaces.IEntityAutoSearch EntityAutoSearch
		{
			get { return _entityAutoSearch; }
		}
		#endregion

		#region конструкторы
		public AutoSearchStruct(EntitiesAuto.IPopupContainer popupContainer, VisualControls.Interfaces.IEntityAutoSearch entityAutoSearch)
		{
			_disposableList = new DisposableList();

			_popupContainer = popupContainer;
			_entityAutoSearch = entityAutoSearch;
			// Null parts are not registered, so disposal only touches what was supplied.
			if (_popupContainer != null)
			{
				_disposableList.Add(_popupContainer);
			}
			if (_entityAutoSearch != null)
			{
				_disposableList.Add(_entityAutoSearch);
			}
		}
		#endregion

		#region Методы и Функции
		public void Dispose()
		{
			_disposableList.Dispose();
		}
		#endregion

		#region Подписки
		/// <summary>
		/// Without a popup container, the handler is neither attached nor recorded. Otherwise, its
		/// subscription object is disposed together with the rest of the list.
		/// </summary>
		public void DisposableSubscribePopupContainerItemSelected(EventHandler<AutoSearchSelectionEventArgs> handler)
		{
			if (_popupContainer != null)
			{
				_disposableList.Add(new PopupContainerItemSelectedSubscription(_popupContainer, handler));
			}
		}

		/// <summary>
		/// Pairs one container with one ItemSelected handler.
		/// </summary>
		public sealed class PopupContainerItemSelectedSubscription
			: ControlUtils.DisposableSubscription<Entities.AutoSearch.IPopupContainer,
			  EventHandler<AutoSearchSelectionEventArgs>>
		{
			public PopupContainerItemSelectedSubscription(Entities.AutoSearch.IPopupContainer control,
														  EventHandler<AutoSearchSelectionEventArgs> handler)
				: base(control, handler)
			{
			}

			protected override void Subscribe(Entities.AutoSearch.IPopupContainer control,
											  EventHandler<AutoSearchSelectionEventArgs> handler)
			{
				control.ItemSelected += handler;
			}


			protected override void Unsubscribe(Entities.AutoSearch.IPopupContainer control,
												EventHandler<AutoSearchSelectionEventArgs> handler)
			{
				control.ItemSelected -= handler;
			}
		}
		#endregion
	}
}
