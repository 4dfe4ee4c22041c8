// Пространства имен, которые подключаются директивами using, но типов из которых
// вызывающий код не использует.
namespace TalbeVia.BusinessObjects.Base.Cards { }
namespace TalbeVia.BusinessObjects.Base.Providers { }
namespace TalbeVia.BusinessObjects.Base.SecureDataMessages { }
namespace TalbeVia.BusinessObjects.Base.SecureEncoding { }
namespace TalbeVia.BusinessObjects.Base.XmlSerialization { }
