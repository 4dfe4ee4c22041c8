/*
 * Method parameter for a database call that adds a position, a default value kept as text and a
 * result flag; its base is always built with required false.
 */
using System;
using System.Data;
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository.Methods
{
	[Serializable]
	public class DatabaseParameter : MethodParameter, IDatabaseParameter
	{
		private string _defaultValue;
		private bool _isResult;
		private int order;

		public DatabaseParameter(string name, ParameterDirection direction, IExtendedDataType dataType, int order, string defaultValue, bool isResult)
			: base(name, direction, dataType,false)
		{
			_defaultValue = defaultValue;
			this.order = order;
			_isResult = isResult;
		}

		public int Order { get { return order; } }
		public bool IsResult { get { return _isResult; } }
		public string DefaultValue { get { return _defaultValue; } }
	}
}
