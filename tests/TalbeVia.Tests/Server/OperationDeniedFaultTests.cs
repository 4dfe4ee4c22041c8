namespace TalbeVia.Tests.Server
{
    using log4net;
    using TalbeVia.Common.Interfaces.Exceptions;
    using TalbeVia.Common.Interfaces.Faults;
    using Xunit;

    /// <summary>
    /// A denied operation reaches the client with its reason: the enum member name the server wrote.
    /// </summary>
    public class OperationDeniedFaultTests
    {
        [Fact]
        public void FaultCarriesTheReasonUnderTheNameTheServerGave()
        {
            var log = LogManager.GetLogger(typeof(OperationDeniedFaultTests));
            var exception = new OperationDeniedException(OperationDeniedReason.TypesNotMatch.ToString(), "Типы не совпадают", log);

            var fault = new OperationDeniedFault(exception);

            Assert.Equal("TypesNotMatch", fault.Reason);
        }
    }
}
