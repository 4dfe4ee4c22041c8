namespace TalbeVia.Repository
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Reflection;
	using System.ComponentModel.Design.Serialization;
	using Microsoft.Win32;

	using TalbeVia.Repository.Interfaces;

	using log4net;
	
	/// <summary>
	/// Преобразовать строковое представление дочерней сущности в объект IChild и обратно
	/// </summary>
	public class ChildConverter : TypeConverter, IMemberConverter
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ChildConverter"/>.
		/// </summary>
		public ChildConverter()
		{
		}

		/// <summary>
		/// Возвращает значение, показывающее, может ли данный преобразователь типов выполнять преобразование из заданного типа, используя заданный контекст.
		/// </summary>
		/// <param name="context">Интерфейс <see cref="System.ComponentModel.ITypeDescriptorContext"/>, представляющий контекст форматирования.</param>
		/// <param name="sourceType">Объект <see cref="System.Type"/>, представляющий преобразуемый тип.</param>
		/// <returns>
		/// true, если этот преобразователь может выполнять преобразование из указанного типа, в противном случае — false.
		/// </returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if(sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Возвращает значение, показывающее, может ли данный преобразователь типов выполнять преобразование в заданный тип, используя заданный контекст.
		/// </summary>
		/// <param name="context">Интерфейс <see cref="System.ComponentModel.ITypeDescriptorContext"/>, представляющий контекст форматирования.</param>
		/// <param name="destinationType">Объект <see cref="System.Type"/>, представляющий преобразуемый тип.</param>
		/// <returns>
		/// true, если этот преобразователь может выполнять преобразование в указанный тип, в противном случае — false.
		/// </returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if(destinationType == typeof(string))
				return true;
			if(destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Преобразует данный объект в заданный тип, используя заданные контекст и язык.
		/// </summary>
		/// <param name="context">Интерфейс <see cref="System.ComponentModel.ITypeDescriptorContext"/>, представляющий контекст форматирования.</param>
		/// <param name="culture">Данные, относящиеся к конкретной культуре (<see cref="System.Globalization.CultureInfo"/>). Если задано значение null, используется <see cref="System.Globalization.CultureInfo.CurrentCulture"/>.</param>
		/// <param name="value">Значение для преобразования.</param>
		/// <returns>
		/// Объект <see cref="IChild"/>, полученный в результате преобразования.
		/// </returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Expects "<entity>.<child>". Only the first two dot-separated parts are used, so
			// "A.B.C" looks up child "B". Empty text, no registered repository or an unknown
			// entity give null. Text without a dot fails the split and ends in ArgumentException.
			if(value is string)
			{
				string s = ((string)value).Trim();
				try
				{
					if(s == string.Empty)
						return null;
					string className = s.Split('.')[0];
					string childName = s.Split('.')[1];
					IRepository rep = RepositoryRegistrator.InternalCurrent;
					if(rep == null)
						return null;
					IEntity ent = rep.GetEntity(className);
					if(ent == null)
						return null;
					return ent.GetChild(childName);
				}
				catch(Exception ex)
				{
					log.InfoFormat("ConvertFrom. value=[{0}], error={1}", value, ex);
					string errorMessage = 
						"Не удалось преобразовать '" + (string)value + "' в тип IChild." 
						+ Environment.NewLine 
						+ "Синтаксис для определения значения свойства: <Имя типа объекта>.<Название списка объектов>";
					// Inside the designer host, the message is also written to its property grid
					// service. That service is reached by reflection on an assembly found by name,
					// so this does nothing when the host is not loaded.
					if(context != null)
					{
						Assembly hostAssembly = null;
						foreach(Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
						{
							if(ass.FullName.IndexOf("TalbeVia.Designer.Host") != -1)
							{
								hostAssembly = ass;
								break;
							}
						}
						if(hostAssembly != null)
						{
							Type type = hostAssembly.GetType("TalbeVia.Designer.Host.UIServicePropertyGrid");
							object uis = context.GetService(type);
							uis.GetType().InvokeMember("CurrentMessage", BindingFlags.SetField, null, uis, new object[1] { errorMessage });
						}
					}

					throw new ArgumentException(errorMessage);
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Преобразует данное значение в представление заданного типа, используя заданный контекст и язык.
		/// </summary>
		/// <param name="context">Интерфейс <see cref="System.ComponentModel.ITypeDescriptorContext"/>, представляющий контекст форматирования.</param>
		/// <param name="culture">Данные, относящиеся к конкретной культуре (<see cref="System.Globalization.CultureInfo"/>). Если задано значение null, используется <see cref="System.Globalization.CultureInfo.CurrentCulture"/>.</param>
		/// <param name="value">Объект <see cref="System.Object"/>, удовлетворяющий требованиям типа.</param>
		/// <param name="destinationType">Объект <see cref="System.Type"/>, предоставляющий информацию.</param>
		/// <returns>
		/// Объект, который представляет собой преобразованное значение.
		/// </returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Produces "<owner entity>.<child>" (e.g. "Document.Files"), the same form ConvertFrom
			// reads back.
			if(destinationType == typeof(string) && value is IChild)
			{
				return ((IMember)(IChild)value).Owner.Name + "." + ((IMember)(IChild)value).Name;
			}

			// Designer serialization emits a call to the static GetChild(entityName, childName).
			// The method is looked up by name and signature, so renaming or changing it makes this
			// fall through to the base converter.
			if(destinationType == typeof(InstanceDescriptor) && value is IChild)
			{
				MethodInfo mi = typeof(ChildConverter).GetMethod("GetChild", new Type[2] { typeof(string), typeof(string) });
				string entityName = ((IMember)(IChild)value).Owner.Name;
				string childName = ((IMember)(IChild)value).Name;
				if(mi != null)
				{
					return new InstanceDescriptor(mi, new object[2] { entityName, childName });
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Получить дочернее свойство
		/// </summary>
		/// <param name="entityName">Код класса содержащего свойство</param>
		/// <param name="childName">Наименование свойства</param>
		/// <returns></returns>
		public static IChild GetChild(string entityName, string childName)
		{
			// Null when no repository is registered or the entity is unknown.
			IRepository rep = RepositoryRegistrator.InternalCurrent;
			if(rep == null)
				return null;
			IEntity ent = rep.GetEntity(entityName);
			if(ent == null)
				return null;
			return ent.GetChild(childName);
		}
	}
}
