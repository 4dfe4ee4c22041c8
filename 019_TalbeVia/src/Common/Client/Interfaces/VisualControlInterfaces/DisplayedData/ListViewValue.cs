using System;
using System.Collections.Generic;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.DisplayedData
{
	/// <summary>
	/// Отображаемое значение, предназначенное для заполнения ListView
	/// </summary>
	public class ListViewValue
	{
		private IDictionary<OtherInfoType, object> _otherInfo;

		/// <summary>
		/// Значение в строковом представлении 
		/// </summary>
		public string DisplayedValue
		{
			get;
			set;
		}

		/// <summary>
		/// Категория объекта, участвующего в формировании коллекции
		/// </summary>
		public ObjectCategory TypeCategory
		{
			get;
			set;
		}

		/// <summary>
		/// Возвращает коллекцию с прочей информацией
		/// </summary>
		public IDictionary<OtherInfoType, object> OtherInfo
		{
			// Created on first read, so a value that never receives extra info allocates no
			// dictionary.
			get { return _otherInfo ?? (_otherInfo = new SmartDictionary<OtherInfoType, object>()); }
		}

		/// <summary>
		/// Reads the backing field directly so a lookup never creates the dictionary; returns null
		/// when the key is absent or nothing was ever stored.
		/// </summary>
		public object GetOtherInfo(OtherInfoType infoType)
		{
			object res = null;
			if (_otherInfo != null)
			{
				_otherInfo.TryGetValue(infoType, out res);
			}
			return res;
		}

		/// <summary>
		/// Never returns null, so list controls can show an item whose DisplayedValue is unset.
		/// </summary>
		public override string ToString()
		{
			return DisplayedValue ?? String.Empty;
		}
	}
}
