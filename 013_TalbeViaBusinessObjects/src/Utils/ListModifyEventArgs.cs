using System;

using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// Arguments for <see cref="IModifiableRuntimeObjectList.AddedToList"/> and <see cref="IModifiableRuntimeObjectList.DeletedFromList"/>.
	/// </summary>
	public class ListModifyEventArgs : EventArgs
	{
		#region Construction

		/// <summary>
		/// Constructs adn initializes a new instance of <code>ListModifyEventArgs</code>.
		/// </summary>
		/// <param name="key">The key of the object that has been added/deleted.</param>
		/// <param name="operation">The modify operation - add or delete.</param>
		public ListModifyEventArgs(CompoundKey key, ModifyOperation operation)
		{
			// The key and operation are fixed at construction; consumers read them only through
			// the read-only properties.
			_objectKey = key;
			_operation = operation;
		}

		#endregion // Construction


		#region Public Properties

		/// <summary>
		/// Gets the key of the object that has been added/deleted.
		/// </summary>
		public CompoundKey ObjectKey { get { return _objectKey; } }
		/// <summary>
		/// Gets the modify operation - add or delete.
		/// </summary>
		public ModifyOperation Operation { get { return _operation; } }

		#endregion // Public Properties


		#region Fields

		/// <summary>
		/// Readonly, so every handler of one event receives the same unchanging values.
		/// </summary>
		private readonly CompoundKey _objectKey;
		private readonly ModifyOperation _operation;

		#endregion // Fields
	}
}
