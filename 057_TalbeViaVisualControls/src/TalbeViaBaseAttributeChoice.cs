using System.ComponentModel;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Subscribers;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.TypeConverters;
using TalbeVia.VisualControls.TypeConverters;
using TalbeVia.VisualControls.TypeEditors;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;

namespace TalbeVia.VisualControls
{
	/// <summary> 
	/// Defines the RadioButton group of the <b>TalbeVia.VisualBM layer</b>. This is a base class 
	/// for the rest of group controls. It has a set of regular methods for providing the view of the attribute
	/// choice based on the given purpose. The Controller instance (retrieved in the Card component) implements the methods which assignes 
	/// the settings in correspondence with the set of <b>Business Rules layer</b> and represents the model data.
	/// <pre>
	/// _<b>Thanks to the composite view it doesn't reference the real repository attributes, but only uses the intermediate visual capsule</b>_
	/// </pre>
	/// </summary>
	public partial class TalbeViaBaseAttributeChoice : TalbeViaBaseAttributeView, IAttributeChoiceView
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Declares a private field subscribed to the ObjectListChanged event.
		/// </summary>
		private ChangedSubscription _listChangedSubscription;

		/// <summary>
		/// <b>Field</b> represents the GuidChangedSubscription instance.
		/// </summary>
		protected GuidChangedSubscription _newObjectGuidChangedSubscription;

		/// <summary>
		/// <b>Property</b> returns the custom filter applied to the list values.
		/// </summary>
		[TypeConverter(typeof(TalbeVia.VisualControls.TypeConverters.CustomFilterConverter))]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ICustomFilter Filter { get; set; }

		/// <summary>
		/// Property returns the source instance of the object list.
		/// </summary>
		[Editor(typeof(ChildEditor), typeof(UITypeEditor))]
		[DisplayName("Список объектов")]
		[System.ComponentModel.Category("Основные свойства")]
		public virtual IChild SourceChild { get; set; }

		/// <inheritdoc/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual IAttributeColumnsCollection AttributeColumns { get { return new AttributeColumnCollection(); } set { } }

		/// <inheritdoc/>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual GetAttributeValueListDelegate GetVariants { get; set; }

		/// <summary>
		/// Property defines how the list should be displayed -individually (then the attribute will defined its own type) or as the List view.
		/// </summary>
		[TypeConverter(typeof(ListVisualTypeConverter))]
		[System.ComponentModel.Category("Основные свойства")]
		[DisplayName("Тип отображения списка")]
		[Description("Отображать список согласно типу в репозитории или принудительно в виде списка")]
		public virtual ListDisplayingType ListVisualType { get; set; }

		/// <summary>
		/// Property returns the object list that provides the available values.
		/// </summary>
		protected IObjectList ObjectListValues { get; private set; }

		/// <inheritdoc/>
		/// <remarks>Sets the old value, so that there appears no situation connected with the attachment of the other attribute version.</remarks>
		public virtual void SetOldValue(IList<AttributeValue> oldValue)
		{
			SetValue(oldValue, true);
		}

		/// <summary>
		/// Sets the value which is in the available values.
		/// </summary>
		/// <param name="value"></param>
		protected virtual void SetValue(AttributeValue value)
		{
			// A single value is wrapped in a one-element list and passed with the flag false,
			// unlike SetOldValue.
			SetValue(new List<AttributeValue> { value }, false);
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ObjectListIsReadOnly
		{
			get
			{
				// With no list there is nothing to add to, so the control counts as read-only.
				if (ObjectListValues == null)
				{
					return true;
				}

				// A list implementing IModifiableList is treated as editable whatever its name.
				if (ObjectListValues is IModifiableList)
				{
					return false;
				}

				// Пока когда список редактируемый - в нем есть кнопка добавления.
				// Здесь отдельно разрешаем работать со справочниками с кнопкой добавления, но которые не реализуют IModifiableList:
				if (
					ObjectListValues.Name == "ORGANIZATIONS" ||
					ObjectListValues.Name == "CITIZENS" ||
					ObjectListValues.Name == "USERS" ||
					ObjectListValues.Name == "SENDINGUSERSGROUPS" ||
					ObjectListValues.Name == "SENDINGPARTNERGROUPS" ||
					ObjectListValues.Name == "SENDINGORGANIZATIONSGROUPS" ||
					ObjectListValues.Name == "SENDINGDEPSGROUPS"
					)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Sets the value of the Available List Values. This would be a little complicated here, because now it's not
		/// clear what and how should be assigned to the Visual View. This method should be redefined in the child
		/// classes if such things are really needed.
		/// </summary>
		public virtual void SetAvailableValues(IEnumerable<AttributeValue> values)
		{
			// Plain values are not backed by a list, so list-change refreshes stop and the list
			// reference is dropped.
			UnsubscribeListChanged();
			ObjectListValues = null;
		}

		/// <inheritdoc/>
		public void SetAvailableValues(IObjectList objectList)
		{
			SetAvailableValues(objectList, null);
		}

		/// <inheritdoc/>
		public virtual void SetAvailableValues(IObjectList objectList, string infoField)
		{
			ObjectListValues = objectList;
			SetAvailableValues(ObjectListValues, infoField, true);
			// Subscribing comes last because the fill path above goes through
			// SetAvailableValues(values), which drops any existing subscription.
			ObjectListValues = objectList;
			SubscribeListChanged();
		}

		/// <summary>
		/// Invokes when the ObjectListChanged event occurs.
		/// </summary>
		private void objectList_Changed(object sender, ViewableEventArgs e)
		{
			var objectList = sender as IObjectList;
			if (objectList == null)
			{
				log.ErrorFormat("Объект не список: {0}", sender.GetType());
				return;
			}

			// The list is looked up again by its name in its container, and that instance replaces
			// the sender as the source.
			var objectListWithFilter = objectList.Container[objectList.Name];
			ObjectListValues = objectListWithFilter;
			FillFromObjectListAsync();

			// The list is subscribed right away; the fill callback restores the list and the
			// subscription again after SetAvailableValues(values) clears them.
			ObjectListValues = objectListWithFilter;
			SubscribeListChanged();
		}

		/// <summary>
		/// Cancels the subscription to the object list change event.
		/// </summary>
		private void UnsubscribeListChanged()
		{
			if (_listChangedSubscription != null)
			{
				_listChangedSubscription.Dispose();
				_listChangedSubscription = null;
			}
		}

		/// <summary>
		/// Makes a subscription to the object list change event. Cancels the previous subscription
		/// if it exists.
		/// </summary>
		private void SubscribeListChanged()
		{
			// The old subscription is disposed first so repeated calls never leave more than one
			// handler attached.
			UnsubscribeListChanged();
			_listChangedSubscription = new ChangedSubscription(ObjectListValues, objectList_Changed);
		}

		/// <summary>
		/// Cancels the subscription to the GUID change of the new object.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e"> Event arguments.</param>
		protected virtual void NewObjectCreated(object sender, ViewableEventArgs e)
		{
			// The GUID subscription is released on its first notification, so each created or
			// opened object is tracked only once.
			_newObjectGuidChangedSubscription.Dispose();
			_newObjectGuidChangedSubscription = null;
		}

		/// <summary>
		/// Fills values from ObjectListValues.
		/// </summary>
		protected void FillFromObjectListAsync()
		{
			var objectList = ObjectListValues;
			GetValuesFromObjectListAsync(true, (o, args) =>
			{
				// Results of any other type are logged and ignored, and the available values stay
				// unchanged.
				var values = o as IEnumerable<AttributeValue>;
				if (values == null)
				{
					log.Warn("FillFromObjectListAsync() o ожидается IEnumerable<AttributeValue>");
					return;
				}
				SetAvailableValues(values);
				// A control disposed meanwhile is not subscribed again, as Dispose has released it.
				if (objectList != null && !IsDisposed)
				{
					ObjectListValues = objectList;
					SubscribeListChanged();
				}
			}, null);
		}

		/// <summary>
		/// Sets the value of the Available List Values. This would be a little complicated here, because now it's not
		/// clear what and how should be assigned to the Visual View. This method should be redefined in the child
		/// classes if such things are really needed.
		/// </summary>
		/// <param name="objectListValues">Business object list (or its model).</param>
		/// <param name="infoField">Item info field name.</param>
		/// <param name="applyFilter">Flag indicating whether a user-defined filter shoud be applied.</param>
		protected virtual void SetAvailableValues(IObjectList objectListValues, string infoField, bool applyFilter)
		{
			var values = GetValuesFromObjectList(applyFilter, infoField, objectListValues, Filter, Controller);
			SetAvailableValues(values);
		}

		/// <summary>
		/// Parsing the object value, receives the list of the available values for the attribute.
		/// </summary>
		/// <param name="applyFilter">Flag indicating whether a user-defined filter shoud be applied.</param>
		/// <param name="infoField"></param>
		/// <param name="list">The business object list.</param><param name="customFilter"/>
		/// <param name="controller"></param>
		private static IList<AttributeValue> GetValuesFromObjectList(bool applyFilter, string infoField, IObjectList list, ICustomFilter customFilter, IController controller)
		{
			return applyFilter ? ((IValuesConverter)controller).FromObjectList(list, customFilter, infoField) : ((IValuesConverter)controller).FromObjectList(list, infoField);
		}

		/// <summary>
		/// Asynchonously sets the value of the Available List Values (depending on the Object List).
		/// </summary>
		/// <param name="applyFilter">Flag indicating whether a user-defined filter shoud be applied.</param>
		/// <param name="asyncCallback">The asynchronous list retrieval completion callback.</param>
		/// <param name="asyncState">The custom state object.</param>
		protected void GetValuesFromObjectListAsync(bool applyFilter, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			// Without a controller nothing is loaded and the callback is never invoked.
			if (Controller == null)
			{
				string attributeName = null;
				if (Attribute != null)
				{
					attributeName = Attribute.Name;
				}
				log.WarnFormat("GetValuesFromObjectListAsync: Controller==null; name `{0}`, attr `{1}`", Name, attributeName);
				return;
			}
			if (applyFilter)
			{
				// Filter is passed as it stands, including when it is null.
				((IValuesConverter)Controller).FromObjectListAsync(ObjectListValues, Filter, asyncCallback, asyncState);
				return;
			}

			((IValuesConverter)Controller).FromObjectListAsync(ObjectListValues, asyncCallback, asyncState);
		}

		/// <summary>
		/// Creating a new object in the list. Opens the card window for the new object.
		/// </summary>
		public virtual void CreateNewObjectInList()
		{
			log.Info("CreateNewObjectInList");

			// The named reference lists pass this check but do not implement IModifiableList, so
			// for them the method returns at the next check without creating anything.
			if (ObjectListIsReadOnly)
			{
				return;
			}

			var objectList = ObjectListValues as IModifiableList;
			if (objectList == null)
			{
				return;
			}

			IViewableObject idDoc = null;
			try
			{
				idDoc = (IViewableObject)objectList.CreateNewObject();
			}
			catch (AccessDeniedException e)
			{
				log.Error("errNoRightsVocCreate", e);
				ResourceMessageBox.ShowError(this, "errNoRightsVocCreate");
			}
			catch (Exception e)
			{
				log.Error("errNoRightsVocCreate", e);
				ResourceMessageBox.ShowError(this, "errNoRightsVocCreate");
			}
			// idDoc is null here when creation threw or returned null. The cast to IViewableObject
			// throws on other types and is caught above.
			if (idDoc == null)
			{
				log.ErrorFormat("Не удалось создать объект в списке: {0}, тип: {1}, сущность: {2}", ObjectListValues.Name, ObjectListValues.GetType(), SourceChild.Entity.Name);
				ResourceMessageBox.ShowError(this, "errNoRightsVocCreate");
				return;
			}

			_newObjectGuidChangedSubscription = new GuidChangedSubscription(idDoc, NewObjectCreated);

			// The second argument matches the read-only flag passed in OpenObjectInList, so the
			// new card opens editable.
			Application.WindowManager.Show(idDoc, false);
		}

		/// <summary>
		/// Opens card for current object
		/// </summary>
		public virtual IForm OpenObjectInList(long boId)
		{
			if (ObjectListValues == null && SourceChild == null)
			{
				return null;
			}

			// The list's item type takes precedence over the entity of SourceChild when both are
			// set.
			var tableName = ObjectListValues != null ? ObjectListValues.ItemObjectType : SourceChild.Entity.Name;
			var idDoc = Application.ObjectManager.GetBusinessObject(boId, tableName) as IViewableObject;

			if (idDoc == null)
			{
				return null;
			}

			_newObjectGuidChangedSubscription = new GuidChangedSubscription(idDoc, NewObjectCreated);
			// The card opens read-only exactly when the list is read-only.
			return Application.WindowManager.Show(idDoc, ObjectListIsReadOnly);
		}

		/// <summary>
		/// Releases current object resources. These resources are the events subscriptions related to editor. 
		/// </summary>		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the list-change subscription is released here.
				UnsubscribeListChanged();
			}

			base.Dispose(disposing);
		}
	}
}
