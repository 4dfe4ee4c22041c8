// Stand-in for MessageCompressor: GZip compression of WCF message bodies, switched on by an endpoint behaviour.
using System;
using System.IO;
using System.IO.Compression;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Xml;

namespace MessageCompressor
{
	/// <summary>
	/// Which messages are compressed.
	/// </summary>
	public enum CompressDirection
	{
		Request,
		Reply,
		Both
	}

	/// <summary>
	/// Endpoint behaviour: bodies of outgoing messages in the chosen direction are GZip-compressed
	/// and marked with a header; marked incoming messages are expanded again.
	/// </summary>
	public class MessageCompressionAttribute : Attribute, IEndpointBehavior
	{
		private readonly CompressDirection _direction;

		public MessageCompressionAttribute(CompressDirection direction)
		{
			_direction = direction;
		}

		void IEndpointBehavior.AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{
		}

		void IEndpointBehavior.ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
			clientRuntime.ClientMessageInspectors.Add(new Inspector(_direction != CompressDirection.Reply, false));
		}

		void IEndpointBehavior.ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
			endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new Inspector(false, _direction != CompressDirection.Request));
		}

		void IEndpointBehavior.Validate(ServiceEndpoint endpoint)
		{
		}

		private sealed class Inspector : IClientMessageInspector, IDispatchMessageInspector
		{
			private const string HeaderName = "Compressed";
			private const string HeaderNamespace = "urn:MessageCompressor";

			private readonly bool _compressRequest;
			private readonly bool _compressReply;

			public Inspector(bool compressRequest, bool compressReply)
			{
				_compressRequest = compressRequest;
				_compressReply = compressReply;
			}

			public object BeforeSendRequest(ref Message request, IClientChannel channel)
			{
				if (_compressRequest)
					request = Compress(request);
				return null;
			}

			public void AfterReceiveReply(ref Message reply, object correlationState)
			{
				reply = Expand(reply);
			}

			public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
			{
				request = Expand(request);
				return null;
			}

			public void BeforeSendReply(ref Message reply, object correlationState)
			{
				if (_compressReply)
					reply = Compress(reply);
			}

			private static Message Compress(Message message)
			{
				if (message == null || message.IsEmpty || message.IsFault)
					return message;

				byte[] body;
				using (XmlDictionaryReader reader = message.GetReaderAtBodyContents())
				using (var buffer = new MemoryStream())
				{
					using (var zip = new GZipStream(buffer, CompressionMode.Compress, true))
					{
						byte[] xml = Encoding.UTF8.GetBytes(reader.ReadOuterXml());
						zip.Write(xml, 0, xml.Length);
					}
					body = buffer.ToArray();
				}

				Message result = Message.CreateMessage(message.Version, null, new CompressedBodyWriter(body));
				result.Headers.CopyHeadersFrom(message);
				result.Properties.CopyProperties(message.Properties);
				result.Headers.Add(MessageHeader.CreateHeader(HeaderName, HeaderNamespace, true));
				return result;
			}

			private static Message Expand(Message message)
			{
				if (message == null || message.IsEmpty)
					return message;
				int header = message.Headers.FindHeader(HeaderName, HeaderNamespace);
				if (header < 0)
					return message;

				string xml;
				using (XmlDictionaryReader reader = message.GetReaderAtBodyContents())
				using (var zip = new GZipStream(new MemoryStream(reader.ReadElementContentAsBase64()), CompressionMode.Decompress))
				using (var text = new StreamReader(zip, Encoding.UTF8))
				{
					xml = text.ReadToEnd();
				}

				Message result = Message.CreateMessage(message.Version, null, XmlReader.Create(new StringReader(xml)));
				result.Headers.CopyHeadersFrom(message);
				result.Headers.RemoveAt(result.Headers.FindHeader(HeaderName, HeaderNamespace));
				result.Properties.CopyProperties(message.Properties);
				return result;
			}
		}

		private sealed class CompressedBodyWriter : BodyWriter
		{
			private readonly byte[] _data;

			public CompressedBodyWriter(byte[] data)
				: base(true)
			{
				_data = data;
			}

			protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
			{
				writer.WriteStartElement("CompressedBody", "urn:MessageCompressor");
				writer.WriteBase64(_data, 0, _data.Length);
				writer.WriteEndElement();
			}
		}
	}
}
