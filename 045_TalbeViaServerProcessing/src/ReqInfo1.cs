/*
 * Holds the element name, element ID, action and parent-child value of one request item, and logs
 * them at debug level when it is constructed.
 */
using System;
using System.Reflection;
using log4net;

using TalbeVia.Server.DataLayer;

namespace TalbeVia.Server.Processing
{
	/// <summary>
	/// After construction, only Element can be changed; the other three values are read-only.
	/// </summary>
	public class ReqInfo1
	{
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public ReqInfo1(string element,
			string iDElement,
			string action,
			string parentChild)
		{
            log.Debug("Конструктор, вход");

			this.element = element;
			this.iDElement = iDElement;
			this.action=action;
			this.parentChild = parentChild;

            // Records all four values, even null ones, so the creation of each item can be traced.
            log.DebugFormat("name=[{0}], ID=[{1}], action=[{2}], parentChild=[{3}]", element, iDElement, action, parentChild);
            log.Debug("Конструктор, выход");
        }

		private string element;

		/// <summary>
		/// Имя элемента запроса
		/// </summary>
		public string Element
		{
			get
			{
				return element; 
			}
			set
			{
				element = value;
			}
		}

		private string iDElement;
		public string IDElement
		{
			get{return iDElement;}
		}

		private string action;
		public string Action
		{
			get{return action;}
		}

		private string parentChild;
		public string ParentChild
		{
			get{return parentChild;}
		}
	}
}
