/*
 * Serializable parameter description holding a name, direction, extended data type and required
 * flag, all set once by the constructor and exposed read-only.
 */
using System;
using System.Data;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.Server.Repository
{
	[Serializable]
	public class MethodParameter : IParameter
	{
		private string _name;
		private ParameterDirection _direction;
		private IExtendedDataType _dataType;
		private bool _required;

		public MethodParameter(string name, ParameterDirection direction, IExtendedDataType dataType, bool required)
		{
			_name = name;
			_required = required;
			_dataType = dataType;
			_direction = direction;
		}

		public string Name { get { return _name; } }
		public ParameterDirection Direction { get { return _direction; } }
		public IExtendedDataType DataType { get { return _dataType; } }
		public bool Required { get { return _required; } }

		/// <summary>
		/// Only the name is returned, so a parameter appears by name alone in text output.
		/// </summary>
		public override string ToString()
		{
			return _name;
		}
	}
}
