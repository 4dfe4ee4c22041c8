// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace Talbevia.Rbl.Document { }
namespace TalbeVia.UserInterface.Contracts { }
namespace TalbeVia.BusinessObjects.Database { }
namespace TalbeVia.BusinessObjects.Processes { }
