// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.CommonConstants.DbSchema { }
namespace TalbeVia.CommonConstants.System { }
namespace TalbeVia.CommonTypes.Attributes { }
namespace TalbeVia.CommonTypes.BaseTypes { }
namespace TalbeVia.CommonTypes.Client { }
namespace TalbeVia.CommonTypes.Collections { }
namespace TalbeVia.CommonTypes.DBSchemaInfo { }
namespace TalbeVia.CommonTypes.DTO { }
namespace TalbeVia.CommonTypes.Discovery { }
namespace TalbeVia.CommonTypes.Documents { }
namespace TalbeVia.CommonTypes.Helpers { }
namespace TalbeVia.CommonTypes.Interfaces { }
namespace TalbeVia.CommonTypes.Lib { }
namespace TalbeVia.CommonTypes.LocalDatabase { }
namespace TalbeVia.CommonTypes.ReportFR { }
namespace TalbeVia.CommonTypes.ServerTypes.Management { }
namespace TalbeVia.CommonTypes.Statistics { }
namespace TalbeVia.CommonTypes.TransportLayer { }
namespace TalbeVia.CommonTypes.Utils.Cache { }
namespace TalbeVia.CommonTypes.Utils.CachingServices { }
namespace TalbeVia.CommonTypes.UtilsExt { }
