// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.Common.Interfaces.Additional { }
namespace TalbeVia.Common.Interfaces.Client { }
namespace TalbeVia.Common.Interfaces.ClientTypes { }
namespace TalbeVia.Common.Interfaces.CommonConstants.System { }
namespace TalbeVia.Common.Interfaces.CommonConstants.Users { }
namespace TalbeVia.Common.Interfaces.CommonTypes.Definitions { }
namespace TalbeVia.Common.Interfaces.CommonTypes.Documents { }
namespace TalbeVia.Common.Interfaces.CommonTypes.Extensions { }
namespace TalbeVia.Common.Interfaces.CommonTypes.Interfaces { }
namespace TalbeVia.Common.Interfaces.CommonTypes.Logging { }
namespace TalbeVia.Common.Interfaces.CommonTypes.ObjectProps { }
namespace TalbeVia.Common.Interfaces.CommonTypes.OperationInstructions { }
namespace TalbeVia.Common.Interfaces.CommonTypes.Security { }
namespace TalbeVia.Common.Interfaces.CommonTypes.UserControl { }
namespace TalbeVia.Common.Interfaces.Data { }
namespace TalbeVia.Common.Interfaces.Data.Entities { }
namespace TalbeVia.Common.Interfaces.FieldTypes { }
namespace TalbeVia.Common.Interfaces.Interop { }
namespace TalbeVia.Common.Interfaces.ModelEvents { }
namespace TalbeVia.Common.Interfaces.OperationHandler { }
namespace TalbeVia.Common.Interfaces.SearchServer { }
namespace TalbeVia.Common.Interfaces.Users.Adapter { }
namespace TalbeVia.Common.Interfaces.Users.Rights { }
