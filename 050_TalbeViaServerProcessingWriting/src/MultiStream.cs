using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using TalbeVia.Common.Interfaces.CommonTypes.MuitiStream;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Filters;
using log4net;

namespace TalbeVia.Server.Processing.Writing {
	/// <summary>
	/// Правила создания мультипотока http-запроса
	// --------------------------------------
	// http-заголовок - обычный
	// Должен присутствовать параметр "MultiStreamCounter"
	//    Параметр содержит количество потоков
	// 
	// В xml-запросе можно указать в любом месте (на любой глубине, но сейчас используем в "AddNewObject.Content") строку "$k", где
	// $ -означает, что это идентификатор потока
	// k - номер потока. k должно находиться в диапазоне от 1 до Number, где Number==MultiStreamCounter-1 
	// </summary>
	public class MultiStream {
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Возвращает поток по заданному идентификатору. Корректность идентификатора и запроса должны быть проверены заранее
		/// </summary>
	    public static Stream ExtractMultiStream(RequestInfo request, string streamId) {
			log.InfoFormat("ExtractMultiStream. StreamID=[{0}]", streamId);
			// The number is read without validation, so the caller must pass an id already
			// accepted by IsStreamId. For example, "$2" gives 2.
			int streamIndex = ExtractStreamIndex(streamId);
			IStreamList list = request.RootContext.GetData<IStreamList>();
			if (list == null)
				throw new InternalServerException(log, "Multistream request is not correct {0}", request);
			// Index 0 is rejected, so valid numbers run from 1 to Count-1. For example, a list of
			// 4 allows only $1..$3.
			if (streamIndex < 1 || streamIndex>=list.Count)
				throw new InternalServerException(log, "Multistream {0} #{1} is not correct. Must be between 1 and {2}", request, streamIndex, list.Count);
			return list.OpenStream(streamIndex);
		}

		/// <summary>
		/// Возвращает номер потока по идентификатору
		/// </summary>
		internal static int ExtractStreamIndex(string streamId) {
			// Substring(1) drops the leading "$". An empty string makes Substring throw.
			return CommonUtils.ConvertTo<int>(streamId.Substring(1));
		}

		/// <summary>
		/// Проверяет что контент представляет собой идентификатор потока
		/// </summary>
		public static bool IsStreamId(string content) {
			if (content == null)
				return false;
			// At least one character must follow "$". The rest is not checked to be numeric here.
			if (content.Length<2)
				return false;
			return content.StartsWith("$");
		}

		/// <summary>
		/// Возвращает новый xmlReader, в котором текстовые узлы, имена которых указаны в параметре exceptTextNodes заменены на атрибуты
		/// Если stream != null, то узлы типа Content заменяются, например, на Content="$2"
		/// Заполняет словарь reqAtritutes (идентификаторным узлам назначаются новые атрибуты, например, Content="$2"), после чего его нужно передать
		/// в LoadProcedure.LoadObject
		/// </summary>
		public static XmlReader AdjustXmlReader(RequestInfo request, Stream stream, IDictionary<string, object> reqAtritutes) {
			XmlReader reader;
			if (stream != null) {
				reader = new FilteredXmlReader(request.RequestXml, "Content");
				// Add throws if "Content" is already a key, so each dictionary takes only one call
				// that passes a stream.
				reqAtritutes.Add("Content", stream);
			} else
				reader = request.RequestXml;
			return reader;
		}
	}
}
