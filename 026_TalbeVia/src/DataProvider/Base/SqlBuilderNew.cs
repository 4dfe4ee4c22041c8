/*
 * Declares a sealed subclass of SqlBuilder that adds only a class logger and a constructor passing
 * its dependencies straight to the base, so all SQL building behaviour comes from SqlBuilder.
 */
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.DataProvider.Base;
using TalbeVia.DataProvider.Interface;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using System.Collections.Generic;
using System.Reflection;
using System.Data.Common;
using System.Data;
namespace TalbeVia.DataProvider.Base
{
    public sealed class SqlBuilderNew : SqlBuilder
    {
        /// <summary>
        /// The logger is named from the declaring type through reflection, so its entries carry
        /// this class's name. It is static and shared by every instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// All ten arguments go to the base constructor unchanged and in the same order. This
        /// constructor checks none of them itself.
        /// </summary>
        public SqlBuilderNew(DataRequest request, IDbCommand command, IMacroResolver resolver, IDataProvider provider, ISqlVendorHelper sqlVendorHelper, IUnicodeHelper unicodeHelper, TalbeVia.Server.DataLayer.Interfaces.IFilterManager filterManager, TalbeVia.Server.DataLayer.Interfaces.IFullTextSearchProvider fullTextSearchProvider, IOperationRightProvider operationRightProvider, ICollection<long> tracedUsers) :
            base(request, command, resolver, provider, sqlVendorHelper, unicodeHelper, filterManager, fullTextSearchProvider, operationRightProvider, tracedUsers)
        {

        }
    }
}
