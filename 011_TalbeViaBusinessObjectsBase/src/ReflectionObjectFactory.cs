/*
 * Creates business objects from a DataRow by invoking the type's DataRow constructor, which is
 * found once by reflection when the factory is built and reused on each Create call. If no such
 * constructor exists, Create returns null.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Utils;
using log4net;

namespace TalbeVia.BusinessObjects.Base
{
    /// <summary>
    /// Fallback business object factory that creates objects through their DataRow constructor
    /// </summary>
    public sealed class ReflectionObjectFactory : IBusinessObjectBuilder
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private ConstructorInfo _constructor;

        public ReflectionObjectFactory(Type businessObjectType)
        {
            log.InfoFormat("ctor. Create fallback factory for {0}", businessObjectType);
            // Only public instance constructors are searched, so a non-public DataRow constructor
            // is not found.
            _constructor = businessObjectType.GetConstructor(new[] { typeof(DataRow) });
            // A missing constructor is only logged, not thrown, so building the factory still
            // succeeds.
            if( _constructor == null)
            {
                log.WarnFormat("ctor( DataRow) is not found in {0}", businessObjectType);
            }
        }

        public IRuntimeBusinessObject Create(DataRow objectData)
        {
            if( _constructor != null)
            {
                return CommonUtils.Cast<IRuntimeBusinessObject>(_constructor.Invoke(new object[] { objectData }));
            }
            return null;
        }
    }
}
