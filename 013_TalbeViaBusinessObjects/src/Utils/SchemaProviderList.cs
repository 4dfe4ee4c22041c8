/*
 * Wraps a Hashtable of schema providers keyed by name behind the non-generic dictionary interface.
 * The constructor creates the table, derived classes reach it through ProvidersTable, and
 * object-keyed lookups are passed to the string overloads by casting the key with as string.
 */
using System;
using System.Collections;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Utils
{
	public class SchemaProviderList : ISchemaProviderList
	{
		#region PUBLIC
		public SchemaProviderList()
		{
			// Created here so that Contains(string) and ProvidersTable always have a table to
			// read.
			providersColl = new System.Collections.Hashtable();
		}
		#endregion PUBLIC

		#region INTERFACES Implementations

		public virtual void Add(Object key, Object value)
		{
		}

		public virtual void Clear()
		{
		}

		public virtual bool Contains(Object key)
		{
			// A key that is not a string becomes null through the as cast, so Contains(5) returns
			// false instead of throwing.
			return Contains(key as string);
		}

		public virtual void CopyTo(Array array, int index)
		{
		}
		#endregion INTERFACES Implementations

		#region IDictionary INTERFACE Memders

		public object this[object key]
		{
			get
			{
				// Uses the same as-cast routing as Contains, so a key that is not a string reaches
				// the string indexer as null.
				return this[key as string];
			}
			set
			{
			}
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual bool IsFixedSize
		{
			get { return true; }
		}

		public virtual bool IsReadOnly
		{
			get { return true; }
		}

		public virtual bool IsSynchronized
		{
			get { return true; }
		}

		public virtual ICollection Keys
		{
			get { return null; }
		}

		public virtual object SyncRoot
		{
			get { return null; }
		}

		public virtual ICollection Values
		{
			get { return null; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return null;
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return null;
		}

		public virtual void Remove(Object key)
		{
		}

		#endregion IDictionary INTERFACE Memders

		#region PROTECTED

		/// <summary>
		/// Returns the same instance that Contains(string) reads, so entries a subclass adds here
		/// are found by Contains.
		/// </summary>
		protected Hashtable ProvidersTable
		{
			get
			{
				return providersColl;
			}
		}

		#endregion PROTECTED

		#region PRIVATE
		public ISchemaProvider this[string listName]
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// Reports whether the providers table holds the given name.
		/// </summary>
		public bool Contains(string name)
		{
			// The null check runs first because Hashtable.ContainsKey throws ArgumentNullException
			// on a null key.
			return name != null && providersColl.ContainsKey(name);
		}

		public void AddProvider(string name, ISchemaProvider provider)
		{
		}

		#endregion PRIVATE

		#region FIELDS
		private Hashtable providersColl;
		#endregion FIELDS
	}
}
