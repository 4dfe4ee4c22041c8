namespace TalbeVia.Repository
{
	using System.Reflection;
	using System.Xml;
	using TalbeVia.Common.Interfaces.CommonTypes.Utils;
	using TalbeVia.Repository.Constraints;
	using log4net;
	
	/// <summary>
	/// Предоставляет метод для загрузки ограничений постростроением объекта IConstraint из входного представления
	/// </summary>
	public class ConstraintLoader
	{
		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Метод для преобразования XML-строки ограничения в объект ограничения
		/// </summary>
		/// <param name="constraint">XML-строка ограничения</param>
		public static IConstraint LoadXmlConstraints(string constraint)
		{
			// Null or whitespace-only text means no constraint and returns null.
			if(constraint != null && constraint.Trim() != string.Empty)
			{
				System.IO.StringReader sr = new System.IO.StringReader(constraint);
				XmlTextReader xtr = new XmlTextReader(sr);
				// External entities and DTDs are not resolved while reading.
				xtr.XmlResolver = null;
				// Whitespace nodes are passed through to the loader unchanged.
				xtr.WhitespaceHandling = WhitespaceHandling.All;
				bool readOK = xtr.MoveToNextElement();
				if(!readOK)
					throw new RepositoryLoadingException("Не удалось корректно прочитать XML-строку ограничения", log);
				// The string form must have CONSTRAINTS as its first element; otherwise loading
				// fails.
				if(xtr.Name != "CONSTRAINTS")
					throw new RepositoryLoadingException("Первый узел в XML-строке ограничения должен быть CONSTRAINTS", log);

				return LoadXmlConstraints(xtr);
			}
			else
				return null;
		}

		/// <summary>
		/// Метод для преобразования XML-строки ограничения в объект ограничения
		/// </summary>
		/// <param name="reader">reader для чтения с позиции ограничения в xml-строке</param>
		public static IConstraint LoadXmlConstraints(XmlReader reader)
		{
			if(reader == null)
				throw new RepositoryLoadingException("Метод LoadXmlConstraints, нулевой XmlReader", log);

			ClientSideLoader loader = new ClientSideLoader();
			IConstraint constr = loader.Load(reader);
			
			return constr;
		}

		/// <summary>
		/// Positions the reader on the first element of the node. Unlike the string overload, the
		/// root element name is not checked here.
		/// </summary>
		internal static IConstraint LoadRepositoryConstraints(System.Xml.XmlNode node)
		{
			XmlNodeReader xnr = new XmlNodeReader(node);
			xnr.MoveToNextElement();
			ClientSideLoader loader = new ClientSideLoader();
			IConstraint constr = loader.Load(xnr);

			return constr;
		}
	}
}
