// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.BusinessObjects.ClientOperations { }
namespace TalbeVia.BusinessObjects.CommonFormulas { }
namespace TalbeVia.BusinessObjects.EntityRequests { }
namespace TalbeVia.BusinessObjects.Exceptions { }
namespace TalbeVia.BusinessObjects.IDL { }
namespace TalbeVia.BusinessObjects.Import { }
namespace TalbeVia.BusinessObjects.Management { }
namespace TalbeVia.BusinessObjects.Properties { }
namespace TalbeVia.BusinessObjects.Queries { }
namespace TalbeVia.BusinessObjects.QueryParser { }
namespace TalbeVia.BusinessObjects.SchemeDependent { }
namespace TalbeVia.BusinessObjects.TableAdapters { }
namespace TalbeVia.BusinessObjects.Types { }
namespace TalbeVia.BusinessObjects.Workflow { }
namespace Talbevia.BusinessObjects.Utils { }
namespace TalbeVia.Client.Utils { }
namespace TalbeVia.Client.Plugins.Interfaces { }
namespace TalbeVia.OFPlugins { }
namespace TalbeVia.Utilities.Bindings { }
namespace Library.ParallelExtensions.Extras { }
namespace TalbeVia.Common.Media { }
namespace TalbeVia.Common.Transformation { }
namespace TalbeVia.Common.Types { }
namespace TalbeVia.BusinessObjects.Instructions.InstructionPageTypes { }
namespace TalbeVia.BusinessObjects.TalbeviaStrings { }
namespace TalbeVia.BusinessObjects.Security { }
