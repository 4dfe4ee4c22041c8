// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.SmartForms.Providers { }
namespace TalbeVia.SmartForms.Plugins { }
namespace TalbeVia.SmartControls.Parts { }
namespace TalbeVia.GuiBase.Parts { }
namespace TalbeVia.CommonTypes.Data { }
