using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Resources;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Ресурсы карточки при сериализации: пишутся в память, Generate отдает их в виде файла .resources
	/// </summary>
	public class ResourceService : IResourceService
	{
		private MemoryStream _stream;
		private ResourceWriter _writer;

		public IResourceReader GetResourceReader(CultureInfo info)
		{
			return null;
		}

		public IResourceWriter GetResourceWriter(CultureInfo info)
		{
			if (_writer == null)
			{
				_stream = new MemoryStream();
				_writer = new ResourceWriter(_stream);
			}
			return _writer;
		}

		/// <summary>
		/// Записанные ресурсы; пустой массив, если сериализация их не записывала
		/// </summary>
		public byte[] Generate()
		{
			if (_writer == null)
			{
				return new byte[0];
			}
			_writer.Generate();
			return _stream.ToArray();
		}

		public void Close()
		{
			if (_writer != null)
			{
				_writer.Close();
			}
			_writer = null;
			_stream = null;
		}
	}
}
