/*
 * Checks the document server protocol's DataFormatter: a block of command properties parses back
 * to the same values, and binary headers are checked against a maximum length. DataFormatter is
 * reached through reflection. Its type is looked up by name, its constructor is found with
 * non-public binding and given 4096 and 1000, and its methods are called through Call.
 */
namespace TalbeVia.Tests.DocumentServer
{
    using System;
    using System.Reflection;
    using TalbeVia.DocumentServer.Client.Exception;
    using TalbeVia.DocumentServer.Client.Utils;
    using Xunit;

    public class DataFormatterTests
    {
        private readonly object _formatter = Activator.CreateInstance(
            typeof(CommandProperties).Assembly.GetType("TalbeVia.DocumentServer.Client.Protocol.DataFormatter", true),
            BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { 4096, 1000 }, null);

        /// <summary>
        /// Unwraps TargetInvocationException so that Assert.Throws sees the protocol's own
        /// exception type.
        /// </summary>
        private object Call(string method, params object[] args)
        {
            try
            {
                return _formatter.GetType().GetMethod(method).Invoke(_formatter, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void CommandBlocksReadBackAsWrittenAndBadHeadersAreProtocolErrors()
        {
            // A put command's properties, as the document server client sends them.
            var props = new CommandProperties();
            props.SetIntValue("CommandID", 1);
            props.SetStringValue("FileName", "Договор.txt");
            props.SetBoolValue("isNewVersion", false);
            var block = (byte[])Call("FormatProperties", props, 1);

            var parsed = (CommandProperties)Call("ParseProperties", block, 0, block.Length, 1);
            Assert.Equal(1, parsed.GetIntValue("CommandID"));
            Assert.Equal("Договор.txt", parsed.GetStringValue("FileName"));
            Assert.Equal(false, parsed.GetBoolValue("isNewVersion"));

            // The binary header carries the data length; it must fit the configured maximum.
            var header = (byte[])Call("FormatBinaryHeader", 1000, 1);
            // A length of 1000 is accepted and 1001 is refused, matching the 1000 passed to the
            // constructor.
            Assert.Equal(1000, Call("ParseBinaryHeader", header, 0, header.Length, 1));
            header = (byte[])Call("FormatBinaryHeader", 1001, 1);
            Assert.Throws<ProtocolException>(() => Call("ParseBinaryHeader", header, 0, header.Length, 1));
            header = (byte[])Call("FormatStreamHeader", 10L, true, 1);
            // A stream header read as a binary header is refused as well.
            Assert.Throws<ProtocolException>(() => Call("ParseBinaryHeader", header, 0, 10, 1));

            // A property of an unknown string type is refused.
            Assert.Throws<ProtocolException>(() => Call("ParseProperties", new byte[] { 7, 1, 65 }, 0, 3, 1));
        }
    }
}
