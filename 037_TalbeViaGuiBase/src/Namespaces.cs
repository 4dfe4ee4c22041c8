// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.GuiBase.Client.ExtentionMethods { }
namespace TalbeVia.GuiBase.Configuration { }
namespace TalbeVia.GuiBase.DocumentListView { }
namespace TalbeVia.GuiBase.Forms { }
namespace TalbeVia.GuiBase.Helpers { }
namespace TalbeVia.GuiBase.ObjectListViewExtension { }
namespace TalbeVia.GuiBase.Workspace { }
namespace TalbeVia.AppCore.AppObjects { }
namespace TalbeVia.GuiBase.Panel { }
namespace TalbeVia.CommonTypes.Loggers { }
namespace TalbeVia.CommonTypes.Session { }
namespace TalbeVia.CommonTypes.Storages.FileSystem { }
namespace TalbeVia.Common.Interfaces.CommandQueue { }
namespace TalbeVia.Common.Interfaces.CommonTypes.Threading { }
