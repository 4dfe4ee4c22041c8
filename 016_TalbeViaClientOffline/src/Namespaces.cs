// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.Client.Offline.Collections { }
namespace TalbeVia.Client.Offline.Config { }
namespace TalbeVia.Client.Offline.Converters { }
namespace TalbeVia.Client.Offline.Core { }
namespace TalbeVia.Client.Offline.DB { }
namespace TalbeVia.Client.Offline.Data.ADO { }
namespace TalbeVia.Client.Offline.Data.Commands { }
namespace TalbeVia.Client.Offline.Data.DataQueue { }
namespace TalbeVia.Client.Offline.Data.ObjectBuilders { }
namespace TalbeVia.Client.Offline.Data.Scheduler { }
namespace TalbeVia.Client.Offline.Extensions { }
namespace TalbeVia.Client.Offline.Model { }
namespace TalbeVia.Client.Offline.Productions { }
namespace TalbeVia.Client.Offline.Schedule { }
namespace TalbeVia.Client.Offline.Tools { }
namespace TalbeVia.Client.Offline.Utils { }
namespace TalbeVia.Offline.Core { }
namespace TalbeVia.Offline.Tools.Helpers { }
namespace TalbeVia.Offline.Tools.History { }
namespace TalbeVia.Licensing { }
namespace Talbevia.Common.Client.Interfaces { }
namespace TalbeviaOfflineSchema { }
namespace TalbeVia.Client.Offline.Common { }
