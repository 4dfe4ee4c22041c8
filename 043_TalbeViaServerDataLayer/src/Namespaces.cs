// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.Server.DataLayer.DocserverCompatibility { }
namespace TalbeVia.Server.DataLayer.Exceptions { }
namespace TalbeVia.Server.DataLayer.ExtensionInterfaces { }
namespace TalbeVia.Server.DataLayer.Internal { }
namespace TalbeVia.Server.DataLayer.Internal.Interfaces { }
namespace TalbeVia.Server.DataLayer.DataProvider.DocServer { }
namespace TalbeVia.DataLayers { }
namespace TalbeVia.DataLayer.Interfaces { }
namespace TalbeVia.DataLayer.Interfaces.Extensions { }
namespace TalbeVia.Common.Base.BaseTypes { }
namespace TalbeVia.Common.Extensibility { }
