/*
 * Remembers, for each grid list and parent context, which business object was focused and which
 * objects were selected in each group, so a grid can restore them later. A list is identified by a
 * key built from its item type, model key, name and parent context. A remapping table lets one
 * list's key stand in for another's. Saves follow that mapping, while lookups try the list's own
 * key first and then the mapped one. RewriteKey sets up the mapping and moves any state already
 * saved under a previous target to the new key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using log4net;

namespace TalbeVia.SmartControls
{
	public class GridViewSelectionContext
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Focused object per list key, then per group key. The group key is a Dictionary key, so
		/// it must not be null.
		/// </summary>
		private readonly Dictionary<SelectionContextKey, Dictionary<object, BusinessObjectKey>> _savedFocuses = new Dictionary<SelectionContextKey, Dictionary<object, BusinessObjectKey>>();
		/// <summary>
		/// Selected objects per list key, then per group key. The caller's collection is stored as
		/// given, not copied.
		/// </summary>
		private readonly Dictionary<SelectionContextKey, Dictionary<object, ICollection<BusinessObjectKey>>> _savedSelection = new Dictionary<SelectionContextKey, Dictionary<object, ICollection<BusinessObjectKey>>>();
		/// <summary>
		/// Maps a list's own key to the key that replaced it. For example, after RewriteKey(A, B),
		/// a save for A is stored under B's key, and a lookup for A falls back to B's key.
		/// </summary>
		private readonly Dictionary<SelectionContextKey, SelectionContextKey> _mainListKeyMapping = new Dictionary<SelectionContextKey, SelectionContextKey>(); 

		/// <summary>
		/// Exposes only the focus store, not the selection store.
		/// </summary>
		internal IDictionary<SelectionContextKey, Dictionary<object, BusinessObjectKey>> Selections
		{
			get { return _savedFocuses; }
		}


		/// <summary>
		/// Сохранение выделенного объекта
		/// </summary>
		/// <param name="objectList">Список</param>
		/// <param name="focusedObjectKey">Выделенный элемент</param>
		/// <param name="groupKey"></param>
		/// <param name="parentVoc">Родительская ВОС в контексте которой сохраняется фокус</param>
		public void SaveFocus(IObjectList objectList, BusinessObjectKey focusedObjectKey, object groupKey, string parentVoc)
		{
			if (objectList == null || focusedObjectKey == null)
			{
				return;
			}

			// The key is built with the parent context, so the same list under two parents keeps
			// two separate focuses.
			var key = CreateKey(objectList, parentVoc);

			if (_mainListKeyMapping.ContainsKey(key))
			{
				key = _mainListKeyMapping[key];
			}

			if (!_savedFocuses.ContainsKey(key))
			{
				_savedFocuses.Add(key, new Dictionary<object, BusinessObjectKey>());
			}

			// An existing focus for the same group is overwritten.
			_savedFocuses[key][groupKey] = focusedObjectKey;
		}

		/// <summary>
		/// Сохранение выделенных элементов.
		/// </summary>
		/// <param name="objectList">Список</param>
		/// <param name="selectedObjectsKeys">Выделенные элементы</param>
		/// <param name="groupKey"></param>
		/// <param name="parentVoc">Родительская ВОС в контексте которой сохраняется выделение</param>
		public void SaveSelection(IObjectList objectList, ICollection<BusinessObjectKey> selectedObjectsKeys, object groupKey, string parentVoc)
		{
			if (objectList == null || selectedObjectsKeys == null)
			{
				return;
			}

			var key = CreateKey(objectList, parentVoc);

			if (_mainListKeyMapping.ContainsKey(key))
			{
				key = _mainListKeyMapping[key];
			}

			if (!_savedSelection.ContainsKey(key))
			{
				_savedSelection.Add(key, new Dictionary<object, ICollection<BusinessObjectKey>>());
			}

			// A later save for the same group replaces the whole stored collection.
			_savedSelection[key][groupKey] = selectedObjectsKeys;
		}

		/// <summary>
		/// Переписывание сужествующего ключа
		/// </summary>
		/// <param name="objectList"></param>
		/// <param name="oldKey">Старый ключ</param>
		/// <param name="newKey">Новый ключ</param>
		/// <param name="groupKey"></param>
		/// <param name="parentVoc">Родительская ВОС в контексте которой сохраняется фокус</param>
		public void Rewrite(IObjectList objectList, BusinessObjectKey oldKey, BusinessObjectKey newKey, object groupKey, string parentVoc)
		{
			if (objectList == null || oldKey == null || newKey == null)
			{
				return;
			}

			// The list's own key is used here, without going through the remapping table.
			var key = CreateKey(objectList, parentVoc);

			// The focus is replaced only when the stored key for this group still equals oldKey.
			// In any other case nothing changes.
			if (_savedFocuses.ContainsKey(key) && _savedFocuses[key].ContainsKey(groupKey) && _savedFocuses[key][groupKey] == oldKey)
			{
				_savedFocuses[key][groupKey] = newKey;
			}
		}

		/// <summary>
		/// Переопределение ключа списка. Случай, когда из обзоров вызывают окно, не используя основной список.
		/// А в обзорах уже сохранили фокус для новости, и хотят работать дальше.
		/// </summary>
		/// <param name="objectList">Потерявший свой ключ список который копируем</param>
		/// <param name="standaloneList">Список новый список</param>
		/// <param name="parentVoc"></param>
		public void RewriteKey(IObjectList objectList, IObjectList standaloneList, string parentVoc)
		{
			if (objectList == null || standaloneList == null)
			{
				return;
			}

			// Both keys share the same parent context, so only the list identity changes.
			var oldKey = CreateKey(objectList, parentVoc);
			var newKey = CreateKey(standaloneList, parentVoc);

			SelectionContextKey foundKey;
			// If oldKey already pointed somewhere, the state saved under that earlier target moves
			// to newKey. A chain such as A→B followed by A→C leaves the data under C rather than
			// stranded under B.
			if (_mainListKeyMapping.TryGetValue(oldKey, out foundKey))
			{
				var focuses = GetFocusedObjectKey(foundKey);
				var selection = GetSelectedObjectsKeys(foundKey);

				if (focuses != null)
				{
					_savedFocuses.Remove(foundKey);
					_savedFocuses[newKey] = focuses;
				}

				if (selection != null)
				{
					_savedSelection.Remove(foundKey);
					_savedSelection[newKey] = selection;
				}
			}

			// The mapping is set even when nothing was moved. If oldKey had no earlier mapping,
			// state saved under oldKey itself stays where it is.
			_mainListKeyMapping[oldKey] = newKey;
		}


		/// <summary>
		/// Returns the focused object of this group, looked up in the list by its compound key. It
		/// returns null if nothing was saved or the list has no such object.
		/// </summary>
		public IDocumentViewDocument RetrieveObject(IObjectList objectList, object groupKey, string parentVoc)
		{
			if (objectList == null)
			{
				return null;
			}

			var key = CreateKey(objectList, parentVoc);

			var savedFocuses = GetFocusedObjectKey(key);
			IDocumentViewDocument obj = null;

			// First try the list's own key.
			if (savedFocuses != null && savedFocuses.ContainsKey(groupKey))
			{
				obj = objectList[savedFocuses[groupKey].Key] as IDocumentViewDocument;
			}

			SelectionContextKey noGroupKey;
			// The fallback runs only when the first lookup gave no object, including when the key
			// was saved but the list no longer holds that object.
			if (obj == null && _mainListKeyMapping.TryGetValue(key, out noGroupKey))
			{
				savedFocuses = GetFocusedObjectKey(noGroupKey);
				if (savedFocuses != null && savedFocuses.ContainsKey(groupKey))
				{
					obj = objectList[savedFocuses[groupKey].Key] as IDocumentViewDocument;
				}
			}

			return obj;
		}

		/// <summary>
		/// Same two-step lookup as RetrieveObject, but it returns just the compound key and does
		/// not check whether the list still contains the object.
		/// </summary>
		public CompoundKey GetFocusedObjectKey(IObjectList objectList, object groupKey, string parentVoc)
		{
			if (objectList == null)
			{
				return null;
			}

			var key = CreateKey(objectList, parentVoc);

			var focuses = GetFocusedObjectKey(key);
			CompoundKey objKey = null;

			if (focuses != null && focuses.ContainsKey(groupKey))
			{
				objKey = focuses[groupKey].Key;
			}

			SelectionContextKey noGroupKey;
			if (objKey == null && _mainListKeyMapping.TryGetValue(key, out noGroupKey))
			{
				focuses = GetFocusedObjectKey(noGroupKey);
				if (focuses != null && focuses.ContainsKey(groupKey))
				{
					objKey = focuses[groupKey].Key;
				}
			}

			return objKey;
		}

		/// <summary>
		/// Returns null when nothing is saved. An empty saved selection returns an empty list,
		/// which stops the fallback to the mapped key.
		/// </summary>
		public ICollection<CompoundKey> GetSelectedObjectsKeys(IObjectList objectList, object groupKey, string parentVoc)
		{
			if (objectList == null)
			{
				return null;
			}

			var key = CreateKey(objectList, parentVoc);

			var savedSelection = GetSelectedObjectsKeys(key);
			ICollection<CompoundKey> selection = null;

			if (savedSelection != null && savedSelection.ContainsKey(groupKey))
			{
				// A new list is built on each call, so callers cannot change the stored selection
				// through it.
				selection = savedSelection[groupKey].Select(x => x.Key).ToList();
			}

			SelectionContextKey noGroupKey;
			if (selection == null && _mainListKeyMapping.TryGetValue(key, out noGroupKey))
			{
				savedSelection = GetSelectedObjectsKeys(noGroupKey);
				if (savedSelection != null && savedSelection.ContainsKey(groupKey))
				{
					selection = savedSelection[groupKey].Select(x => x.Key).ToList();
				}
			}

			return selection;
		}

		/// <summary>
		/// Returns null instead of throwing when the key is absent.
		/// </summary>
		private Dictionary<object, BusinessObjectKey> GetFocusedObjectKey(SelectionContextKey key)
		{
			Dictionary<object, BusinessObjectKey> value;
			return _savedFocuses.TryGetValue(key, out value) ? value : null;
		}

		private Dictionary<object, ICollection<BusinessObjectKey>> GetSelectedObjectsKeys(SelectionContextKey key)
		{
			Dictionary<object, ICollection<BusinessObjectKey>> value;
			return _savedSelection.TryGetValue(key, out value) ? value : null;
		}

		private static SelectionContextKey CreateKey(IObjectList objectList)
		{
			var savedPathKey = new BusinessObjectKey(objectList.ItemObjectType, objectList.ModelKey);
			return new SelectionContextKey(savedPathKey, objectList.Name);
		}

		/// <summary>
		/// All public methods use this overload, so the parent context is always part of the key.
		/// </summary>
		private static SelectionContextKey CreateKey(IObjectList objectList, string parentVoc)
		{
			var savedPathKey = new BusinessObjectKey(objectList.ItemObjectType, objectList.ModelKey);
			return new SelectionContextKey(savedPathKey, objectList.Name, parentVoc);
		}
	}

	/// <summary>
	/// Value key for the stores. Two keys are equal when the business object keys are equal and the
	/// list and parent names match, ignoring case.
	/// </summary>
	internal class SelectionContextKey
	{
		const int ConstantForHash = 397;

		public SelectionContextKey(BusinessObjectKey businessObjectKey, string listName)
		{
			if(businessObjectKey == null)
				throw new ArgumentNullException("businessObjectKey");

			if(listName == null)
				throw new ArgumentNullException("listName");


			BusinessObjectKey = businessObjectKey;
			ListName = listName;
			// Keys made without a parent get an empty parent name.
			ParentVocName = string.Empty;
		}

		public SelectionContextKey(BusinessObjectKey businessObjectKey, string listName, string parentVoc)
		{
			if(businessObjectKey == null)
				throw new ArgumentNullException("businessObjectKey");

			if(listName == null)
				throw new ArgumentNullException("listName");


			BusinessObjectKey = businessObjectKey;
			ListName = listName;
			ParentVocName = parentVoc;
		}

		public BusinessObjectKey BusinessObjectKey { get; private set; }
		public string ListName { get; private set; }
		public string ParentVocName { get; private set; }

		protected bool Equals(SelectionContextKey other)
		{
			// The parent names are compared as strings, so a null parent name and an empty one are
			// not equal.
			return Equals(BusinessObjectKey, other.BusinessObjectKey) && string.Equals(ListName, other.ListName, StringComparison.InvariantCultureIgnoreCase) && string.Equals(ParentVocName, other.ParentVocName, StringComparison.InvariantCultureIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// The exact runtime types must match, so a subclass instance never equals a base
			// instance.
			if (obj.GetType() != GetType())
				return false;
			return Equals((SelectionContextKey) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// The formula is (object key hash × 397) XOR list name hash, with the parent name
				// hash XORed in only when the parent name is non-empty. Multiplication binds
				// tighter than XOR, and unchecked lets the product wrap instead of throwing.
				return string.IsNullOrEmpty(ParentVocName) ? BusinessObjectKey.GetHashCode() * ConstantForHash ^ ListName.GetHashCode() : BusinessObjectKey.GetHashCode() * ConstantForHash ^ ListName.GetHashCode() ^ ParentVocName.GetHashCode();

			}
		}

		public static bool operator ==(SelectionContextKey key1, SelectionContextKey key2)
		{
			// Delegates to Equals on key1.
			return key1.Equals(key2);
		}

		public static bool operator !=(SelectionContextKey key1, SelectionContextKey key2)
		{
			return !(key1 == key2);
		}
	}
}
