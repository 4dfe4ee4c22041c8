/*
 * Design-time type converter between "Entity.Member" strings and repository members. ConvertFrom
 * splits the text at dots and clears any SourceChild property on the objects selected in the
 * property grid. It then resolves the member through GetMember against the current repository.
 * ConvertTo produces the same dotted text, or an InstanceDescriptor that points code serialization
 * at the public static GetMember. When parsing fails, the error text is also pushed into the
 * designer host's property grid service if that assembly is loaded.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Reflection;
using TalbeVia.Repository.Interfaces;
using log4net;

namespace TalbeVia.Repository
{
	public class MemberConverter : System.ComponentModel.TypeConverter, IMemberConverter
	{
		public MemberConverter()
			: base()
		{ }

		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}

			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return true;
			}

			if (destinationType == typeof(InstanceDescriptor))
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Because of the trim, whitespace-only input counts as empty and clears the value
				// to null.
				string stringValue = ((string)value).Trim();
				try
				{
					if (stringValue == string.Empty)
					{
						ClearChildProperty(context);
						return null;
					}

					// Only the first two dot-separated parts are used, so "Order.Customer.Name"
					// resolves entity "Order" and member "Customer". Text without a dot makes
					// index 1 fail, and the catch turns that into an ArgumentException with the
					// syntax hint.
					string entityName = stringValue.Split('.')[0];
					string memberName = stringValue.Split('.')[1];
					// SourceChild is cleared before the lookup, so it is cleared even when
					// GetMember returns null.
					ClearChildProperty(context);
					return GetMember(entityName, memberName);
				}
				catch(Exception exc)
				{
					log.InfoFormat("ConvertFrom. value=[{0}], error={1}", value, exc);

					string errorMessage = "Не удалось преобразовать '" + (string)value + "' в тип IDataMember." + Environment.NewLine
						+ "Синтаксис для определения значения свойства реквизита: <Имя типа объекта>.<Название атрибута объекта>";
					if (context != null)
					{
						Assembly designerAssembly = null;
						// The designer host assembly is found by name among the loaded assemblies.
						// When none is found, only the exception is thrown.
						foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
						{
							if (assembly.FullName.IndexOf("TalbeVia.Designer.Host") != -1)
							{
								designerAssembly = assembly;
								break;
							}
						}

						if (designerAssembly != null)
						{
							System.Type uiServiceType = designerAssembly.GetType("TalbeVia.Designer.Host.UIServicePropertyGrid");
							object uiService = context.GetService(uiServiceType);
							// The CurrentMessage field is set by reflection so the grid can show
							// the syntax help to the user.
							uiService.GetType().InvokeMember("CurrentMessage", BindingFlags.SetField, null, uiService, new object[] { errorMessage });
						}
					}

					throw new ArgumentException(errorMessage);
				}
			}
			else
			{
				return base.ConvertFrom(context, culture, value);
			}
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
		{
			if(destinationType == typeof(string) && value is IDataMember)
			{
				return ((IDataMember)value).Owner.Name + "." + ((IDataMember)value).Name;
			}

			if(destinationType == typeof(InstanceDescriptor) && value is IDataMember)
			{
				// The descriptor lets the designer serialize the value as a call to
				// GetMember(entityName, memberName). If the method is not found, conversion falls
				// through to the base class.
				MethodInfo method = typeof(MemberConverter).GetMethod("GetMember", new System.Type[] { typeof(string), typeof(string) });
				string entityName = ((IDataMember)value).Owner.Name;
				string memberName = ((IDataMember)value).Name;
				if (method != null)
				{
					return new InstanceDescriptor(method, new object[] {entityName, memberName});
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		private void ClearChildProperty(ITypeDescriptorContext context)
		{
			if (context == null)
			{
				return;
			}

			// Every selected object whose type exposes SourceChild gets it set to null, since the
			// one-element argument array holds null.
			PropertyGrid propertyGrid = (PropertyGrid)context.GetService(typeof(PropertyGrid));
			foreach (object obj in propertyGrid.SelectedObjects)
			{
				PropertyDescriptorCollection collection = TypeDescriptor.GetProperties(obj.GetType());
				PropertyDescriptor descriptor = collection.Find("SourceChild", false);
				if (descriptor != null)
				{
					obj.GetType().InvokeMember("SourceChild", BindingFlags.SetProperty, null, obj, new object[1]);
				}
			}
		}

		/// <summary>
		/// Returns null when there is no current repository or no entity of that name. The member
		/// lookup itself is left to the entity.
		/// </summary>
		public static IMember GetMember(string entityName, string memberName)
		{
			IRepository repository = RepositoryRegistrator.InternalCurrent;
			if (repository == null)
			{
				return null;
			}

			IEntity entity = repository.GetEntity(entityName);
			if (entity == null)
			{
				return null;
			}

			return entity.GetMember(memberName);
		}

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
	}
}
