// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.Client.CommonTypes { }
namespace TalbeVia.Client.CommonTypes.Convertors { }
namespace TalbeVia.Client.CommonTypes.DataClasses { }
namespace TalbeVia.Client.CommonTypes.DataStorage { }
namespace TalbeVia.Client.CommonTypes.Interfaces.ServiceParameters { }
namespace TalbeVia.Client.CommonTypes.Utils { }
namespace Talbevia.Client.CommonTypes.CommonTypes { }
namespace Talbevia.Client.CommonTypes.Contracts { }
namespace Talbevia.Client.CommonTypes.Plugins { }
namespace Talbevia.Client.CommonTypes.ServerTypes { }
namespace Talbevia.Client.CommonTypes.ServerTypes.Exceptions { }
namespace Talbevia.Client.CommonTypes.Utils { }
namespace TalbeVia.Client.CommonTypes.CachedData { }
namespace TalbeVia.Client.CommonTypes.InitializeArguments { }
namespace TalbeVia.Client.CommonTypes.ProcessorData { }
namespace TalbeVia.Client.CommonTypes.ReasonForChange { }
namespace TalbeVia.Client.CommonTypes.Schedule { }
namespace TalbeVia.Client.CommonTypes.ScheduleKeyInfo { }
namespace TalbeVia.Client.CommonTypes.SendLocalChangesResult { }
