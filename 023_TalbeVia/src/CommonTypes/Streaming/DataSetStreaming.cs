/*
 * Turns DataSets or DataTables into a readable Stream. Each CreateStream overload wraps its input
 * in a WritingContextAny, and FillStream writes that context into the write side of a
 * caller-supplied DoubleStream, then returns that stream's read side. The format options come from
 * one app setting, read once when the class is first initialized; GetFormatter hands the same
 * options to a StreamFormatterV2.
 */
using System.IO;
using log4net;
using System.Data;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing;
using System.Collections.Generic;

namespace TalbeVia.CommonTypes.Streaming
{
	public static class DataSetStreaming
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Falls back to UseSchema when the setting is absent; FORMAT_OPTIONS_KEY is a const, so
		/// its value is fixed at compile time even though it is declared below this initializer.
		/// </summary>
		private static readonly StreamFormatOptions _streamFormatOptions = AppSettingsHelper.GetAppSettingsEnum(FORMAT_OPTIONS_KEY, StreamFormatOptions.UseSchema);

		public const string FORMAT_OPTIONS_KEY = "StreamFormatOptions";

		public static IStreamFormatter GetFormatter(Stream stream)
		{
			return GetFormatter(stream, _streamFormatOptions);
		}

		public static IStreamFormatter GetFormatter(Stream stream, StreamFormatOptions options)
		{
			return new StreamFormatterV2(stream, options);
		}

		public static Stream CreateStream(IDictionary<string, DataSet> dataSets, StreamOptions options, DoubleStream tempStream)
		{
			var context = new WritingContextAny(dataSets, _streamFormatOptions);
			return FillStream(context, tempStream);
		}

		public static Stream CreateStream(DataSet dataSet, StreamOptions options, DoubleStream tempStream)
		{
			var context = new WritingContextAny(dataSet, _streamFormatOptions);
			return FillStream(context, tempStream);
		}

		public static Stream CreateStream(StreamOptions options, DoubleStream tempStream, params DataTable[] tables)
		{
			var context = new WritingContextAny(tables, _streamFormatOptions);
			return FillStream(context, tempStream);
		}

		/// <summary>
		/// The array is first turned into a dictionary keyed by position, then handled by the
		/// dictionary overload.
		/// </summary>
		public static Stream CreateStream(DataSet[] dataSet, StreamOptions streamOptions, DoubleStream tempStream)
		{
			return CreateStream(ConvertToDictionary(dataSet), streamOptions, tempStream);
		}

		private static Stream FillStream(WritingContextBase _contextBase, DoubleStream temStream)
		{
			// The write stream is disposed before GetReadStream is called, so all writing has
			// finished before the read side is requested.
			using (Stream writeStream = temStream.GetWriteStream())
			{
				_contextBase.WriteToStream(writeStream);
			}
			Stream readStream = temStream.GetReadStream();
			return readStream;
		}

		private static IDictionary<string, DataSet> ConvertToDictionary(DataSet[] allData)
		{
			// A null array yields null, which goes on to WritingContextAny unchanged.
			if (allData == null) return null;
			var result = new Utils.ListDictionary<string, DataSet>();
			for (int i = 0; i < allData.Length; i++)
			{
				// Keys are the indexes as text: three DataSets become keys "0", "1" and "2".
				result.Add(i.ToString(), allData[i]);
			}
			return result;
		}
	}
}
