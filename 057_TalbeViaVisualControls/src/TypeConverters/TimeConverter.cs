/*
 * Converts between time-of-day strings and DateTime values. ConvertFrom parses a string as
 * invariant-culture time, keeps only its short time, and joins it to today's date; ConvertTo
 * writes a DateTime as its short time string. When parsing fails, it builds an hours-and-minutes
 * hint, passes it to a property-grid service found by reflection in a loaded designer host
 * assembly, and then throws.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace TalbeVia.VisualControls.TypeConverters
{
	/// <summary>
	/// Конвертор из <see cref="DateTime"/> в <see cref="String"/>.
	/// </summary>
	public class TimeConverter : TypeConverter
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		public TimeConverter()
		{
		}

		/// <inheritdoc/>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}

			return base.CanConvertFrom(context, sourceType);
		}

		/// <inheritdoc/>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(DateTime))
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		/// <inheritdoc/>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				try
				{
					// Short date and time strings follow the current culture, and the joined
					// string is parsed with it too. For example, "14:30:45" becomes today at
					// 14:30, because the short time format drops the seconds.
					String date =DateTime.Now.ToShortDateString();
					string time = DateTime.Parse((string)value, CultureInfo.InvariantCulture).ToShortTimeString();
					return DateTime.Parse(date + " " + time);
				}
				catch
				{
					string timeSeparator = CultureInfo.InvariantCulture.DateTimeFormat.TimeSeparator;
					string message = "Значение '" + (string)value + "' не является допустимым значением времени." + Environment.NewLine + "Введите время в формате 'чч" + timeSeparator + "мм'.";
					if (context != null)
					{
						Assembly hostAssembly = null;
						// The host assembly is found by name among those already loaded, so the
						// converter holds no compile-time reference to it.
						foreach (Assembly candidate in AppDomain.CurrentDomain.GetAssemblies())
							if (candidate.FullName.IndexOf("TalbeVia.Designer.Host") != -1)
							{
								hostAssembly = candidate;
								break;
							}

						if (hostAssembly != null)
						{
							Type uiServicePropertyGrid = hostAssembly.GetType("TalbeVia.Designer.Host.UIServicePropertyGrid");
							object obj = context.GetService(uiServicePropertyGrid);
							// The message is written straight into the service's CurrentMessage
							// field by reflection.
							obj.GetType().InvokeMember("CurrentMessage", BindingFlags.SetField, null, obj, new object[] { message });
						}
					}

					// The exception is thrown whether or not the message was handed to the host.
					throw new ArgumentException(message);
				}
			}
			else
			{
				// Values that are not strings go to the base converter with the invariant culture,
				// not the culture passed in.
				return base.ConvertFrom(context, CultureInfo.InvariantCulture, value);
			}
		}

		/// <inheritdoc/>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(String) && value is DateTime)
			{
				return ((DateTime)value).ToShortTimeString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
