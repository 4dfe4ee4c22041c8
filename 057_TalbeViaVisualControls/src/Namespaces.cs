// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.BusinessObjectInterfaces { }
namespace TalbeVia.Client2.BusinessObjects { }
namespace TalbeVia.Client2.UtilityClasses { }
namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Controllers { }
namespace TalbeVia.Common.Interfaces.ClientData { }
namespace TalbeVia.Common.Interfaces.CommonTypes.PresentationLayer.Interfaces { }
namespace TalbeVia.Common.Interfaces.VDOShell { }
namespace TalbeVia.CommonTypes.Utils.Client { }
namespace TalbeVia.VisualControls.BaseControls { }
namespace TalbeVia.VisualControls.Interfaces.AttributeControlTypes.Base { }
