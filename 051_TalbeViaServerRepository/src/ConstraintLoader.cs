/*
 * Turns constraint definitions written as XML into IConstraint objects. Constraint text from a
 * string is checked for content and for a leading CONSTRAINTS element, then read by the
 * client-side loader through the reader overload. Repository XML nodes go to the server-side
 * loader instead.
 */
using System;
using System.Xml;
using System.IO;

using TalbeVia.Repository;
using TalbeVia.Repository.Constraints;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.CommonTypes.Utils;


namespace TalbeVia.Server.Repository
{
  /// <summary>
  /// Загрузка ограничений из XML.
  /// </summary>
  public class ConstraintLoader
  {
    private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public static IConstraint LoadXmlConstraints(string constraint)
    {
      // Null, empty or whitespace-only text skips parsing and falls through to return null.
      if ( ( constraint != null ) && ( constraint.Trim() != String.Empty ) )
      {
        StringReader strReader = new StringReader(constraint);
        XmlTextReader reader = new XmlTextReader(strReader );
        // External DTDs and entities are not fetched while reading the constraint text.
        reader.XmlResolver = null;
        reader.WhitespaceHandling = WhitespaceHandling.All;
        // A false result is treated as unreadable XML and raises a loading error.
        bool hasSubTree = CommonUtils.MoveToNextElement(reader);
        if ( !hasSubTree )
        {
          throw new RepositoryLoadingException("Не удалось корректно прочитать XML-строку ограничения", log);
        }
        else
        {
          if ( reader.Name != "CONSTRAINTS" )
          {
            throw new RepositoryLoadingException("Первый узел в XML-строке ограничения должен быть CONSTRAINTS", log);
          }
          return LoadXmlConstraints(reader);
        }
      }
      return null;
    }

    public static IConstraint LoadXmlConstraints(XmlReader reader)
    {
          // Only the null check guards this entry point, so a caller passing a reader must
          // position it itself.
          if ( reader == null )
          {
            throw new RepositoryLoadingException("Метод LoadXmlConstraints, нулевой XmlReader", log);
          }
          ClientSideLoader loader = new ClientSideLoader();
          return loader.Load(reader);
    }
    /// <summary>
    /// загружает ограничения добавленные в репозитори
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    internal static IConstraint LoadRepositoryConstraints(XmlNode node)
    {
      XmlNodeReader reader = new XmlNodeReader(node);
      // The result is ignored here, and no CONSTRAINTS root check is made, unlike the string path.
      CommonUtils.MoveToNextElement(reader);
      ServerSideLoader loader = new ServerSideLoader();
      return loader.Load(reader);
    }


  }
}
