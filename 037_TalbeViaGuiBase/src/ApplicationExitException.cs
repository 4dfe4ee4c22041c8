/*
 * Declares a serializable GuiException subclass whose two constructors add no state and only pass
 * their arguments to the base class.
 */
using System;
using System.Runtime.Serialization;

using log4net;

using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Причина эксепшина - закрытие приложения
	/// </summary>
	[Serializable]
	public class ApplicationExitException : GuiException
	{
		/// <summary>
		/// Passes the message and logger to GuiException unchanged.
		/// </summary>
		public ApplicationExitException(string errorMessage, ILog log)
			: base(errorMessage, log)
		{
		}

		/// <summary>
		/// Deserialization constructor; the class has no fields of its own, so the base restores
		/// all state.
		/// </summary>
		public ApplicationExitException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
