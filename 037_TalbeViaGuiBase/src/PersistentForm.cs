/*
 * Base form that, when constructed, registers a PersistenceProvider bound to itself under
 * IPersistenceProvider. Subclasses may override ConfigurationNode.
 */
using System;
using System.Reflection;
using log4net;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.GuiBase.Providers;

namespace TalbeVia.GuiBase
{
    public  class PersistentForm : LocalizableForm, IPersistentForm
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        public virtual string ConfigurationNode
        {
            // GetType gives the runtime subclass, so a form class OrderForm yields "ORDERFORM".
            get { return GetType().Name.ToUpper(); }
        }
        
        public PersistentForm()
        {
            Providers.Add<IPersistenceProvider>(new PersistenceProvider(this));
        }
    }
}
