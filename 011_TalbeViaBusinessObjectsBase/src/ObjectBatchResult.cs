/*
 * Exposes one object's share of a batch save result. Each instance pairs the object's saved
 * context with the whole batch result, and its Results list reads through the context's operation
 * indices into the batch's result list rather than holding its own copy. Nested results form a
 * tree that is built lazily from the context's NestedObjects. Every node in that tree shares the
 * same context dictionary and the same batch result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using log4net;
using System.Reflection;
using TalbeVia.BusinessObjects.Base.Batches;

namespace TalbeVia.BusinessObjects.Base
{
	public class ObjectBatchResult
	{
		protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private readonly ObjectSavedContext _current;
		/// <summary>
		/// This dictionary is shared by every node of the tree. Each nested object key must have an
		/// entry here, or building NestedResults throws KeyNotFoundException from the dictionary
		/// indexer.
		/// </summary>
		private readonly Dictionary<StorableObject, ObjectSavedContext> _objectSavedContexts;
		private readonly TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchResult _result;
		private readonly bool _createdInThisScope;
		private readonly StorableObject _originalObject;

		private ResultWrapper _resultWrapper;
		private IList<ObjectBatchResult> _nested;

		internal ObjectBatchResult(
			ObjectSavedContext current,
			Dictionary<StorableObject, ObjectSavedContext> objectSavedContexts,
			TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchResult result,
			bool createdInThisScope,
			StorableObject originalObject)
		{
			_current = current;
			_objectSavedContexts = objectSavedContexts;
			_result = result;
			_createdInThisScope = createdInThisScope;
			_originalObject = originalObject;
			_resultWrapper = new ResultWrapper(this);
		}

		/// <summary>
		/// Yields ResultEx of the first operation mapped to this object, or null when the object
		/// has no operations in the batch.
		/// </summary>
		public CompoundKey PrimaryOperationResult
		{
			get
			{
				if (_resultWrapper.Count > 0)
					return _resultWrapper[0].ResultEx;
				else
					return null;
			}
		}

		public IList<BatchOperationResult> Results
		{
			get { return _resultWrapper; }
		}

		public IList<ObjectBatchResult> NestedResults
		{
			get
			{
				// The list is built on first access and then cached, so later changes to
				// NestedObjects are not seen. The bool value of each entry becomes that child's
				// CreatedInThisScope.
				if (_nested == null)
					_nested = _current.NestedObjects.Select(kv =>
						new ObjectBatchResult(_objectSavedContexts[kv.Key], _objectSavedContexts, _result, kv.Value, kv.Key)
					).ToList().AsReadOnly();

				return _nested;
			}
		}

		public bool CreatedInThisScope
		{
			get { return _createdInThisScope; }
		}

		public ObjectState OriginalState
		{
			get { return _current.OriginalState; }
		}

		public CompoundKey OriginalKey
		{
			get { return _current.OriginalKey; }
		}

		public IEntity OriginalEntity
		{
			get { return _current.OriginalEntity; }
		}

		public StorableObject OriginalObject
		{
			get { return _originalObject; }
		}

		public SaveOperationType OperationKind
		{
			get { return _current.OperationKind; }
		}

		/// <summary>
		/// A read-only view in which position i resolves to the batch's Results[OperationMap[i]].
		/// For example, an OperationMap of [4, 7] makes this[1] return Results[7]. Every mutating
		/// member throws.
		/// </summary>
		class ResultWrapper : IList<BatchOperationResult>
		{
			private readonly ObjectBatchResult _owner;

			public ResultWrapper(ObjectBatchResult owner)
			{
				_owner = owner;
			}

			#region IEnumerable<BatchOperationResult> Members

			public IEnumerator<BatchOperationResult> GetEnumerator()
			{
				foreach (var idx in _owner._current.OperationMap)
					yield return _owner._result.Results[idx];
			}

			#endregion

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}

			#endregion

			#region ICollection<BatchOperationResult> Members

			public void Add(BatchOperationResult item)
			{
				throw new NotImplementedException();
			}

			public void Clear()
			{
				throw new NotImplementedException();
			}

			public bool Contains(BatchOperationResult item)
			{
				// Compares by reference, so an equal but distinct BatchOperationResult is not
				// found.
				return this.Any(y => object.ReferenceEquals(item, y));
			}

			/// <summary>
			/// Copies in OperationMap order. An array with fewer than Count slots after arrayIndex
			/// fails with IndexOutOfRangeException.
			/// </summary>
			public void CopyTo(BatchOperationResult[] array, int arrayIndex)
			{
				for (var i = 0; i < this.Count; i++)
					array[arrayIndex++] = this[i];
			}

			public int Count
			{
				get { return _owner._current.OperationMap.Count; }
			}

			public bool IsReadOnly
			{
				get { return true; }
			}

			public bool Remove(BatchOperationResult item)
			{
				throw new NotImplementedException();
			}

			#endregion

			#region IList<BatchOperationResult> Members

			/// <summary>
			/// Like Contains, this matches by reference and returns the first position whose mapped
			/// result is the same instance.
			/// </summary>
			public int IndexOf(BatchOperationResult item)
			{
				for (var i = 0; i < this.Count; i++)
				{
					if (object.ReferenceEquals(this[i], item))
						return i;
				}
				return -1;
			}

			public void Insert(int index, BatchOperationResult item)
			{
				throw new NotImplementedException();
			}

			public void RemoveAt(int index)
			{
				throw new NotImplementedException();
			}

			public BatchOperationResult this[int index]
			{
				get { return _owner._result.Results[_owner._current.OperationMap[index]]; }
				set { throw new NotImplementedException(); }
			}

			#endregion
		}
	}
}
