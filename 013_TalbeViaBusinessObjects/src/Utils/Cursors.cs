/*
 * Loads custom mouse cursors once from byte resources wrapped in memory streams and exposes them
 * as shared static fields.
 */
using System.Windows.Forms;
using System.IO;
using TalbeVia.BusinessObjects.Utils.Properties;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// The type initializer builds every field the first time any member of the class is touched,
	/// so all nineteen cursors load together; if one resource fails to load, that access and every
	/// later one throw TypeInitializationException.
	/// </summary>
	public static class Cursors
	{
		/// <summary>
		/// Each cursor reads its image from the resource bytes through the Cursor(Stream)
		/// constructor; the fields are not readonly, so assigning one replaces the cursor for all
		/// callers.
		/// </summary>
		public static Cursor CreateShortcutForDocument = new Cursor(new MemoryStream(Resources.создать_ярлык_к_документу));
		public static Cursor CreateShortcutForProject = new Cursor(new MemoryStream(Resources.создать_ярлык_к_проекту));
		public static Cursor CreateProjectFromDocument = new Cursor(new MemoryStream(Resources.создать_проект_из_документа));
		public static Cursor CreateDocumentFromDocument = new Cursor(new MemoryStream(Resources.создать_документ_из_документа));
		public static Cursor MoveDocumentToJournal = new Cursor(new MemoryStream(Resources.переместить_документ_в_журнал));
		public static Cursor CreateInstructionByDocument = new Cursor(new MemoryStream(Resources.создать_поручение_по_документу));
		public static Cursor MoveFolder = new Cursor(new MemoryStream(Resources.переместить_папку));
		public static Cursor CopyFolder = new Cursor(new MemoryStream(Resources.копировать_папку));
		public static Cursor CreateDocumentFromProject = new Cursor(new MemoryStream(Resources.создать_документ_из_проекта));
		public static Cursor CreateInstructionByProject = new Cursor(new MemoryStream(Resources.создать_поручение_по_проекту));
		public static Cursor MoveDocumentToArchive = new Cursor(new MemoryStream(Resources.переместить_документ_в_архив));
		public static Cursor MoveProjectToArchive = new Cursor(new MemoryStream(Resources.переместить_проект_в_архив));
		public static Cursor MoveProjectToFolder = new Cursor(new MemoryStream(Resources.переместить_проект_в_папку));
		public static Cursor CreateProjectFromProject = new Cursor(new MemoryStream(Resources.создать_проект_из_проекта));
		public static Cursor MoveDocumentShortcut = new Cursor(new MemoryStream(Resources.переместить_ярлык_документа));
		public static Cursor CopyDocumentShortcut = new Cursor(new MemoryStream(Resources.копировать_ярлык_документа));
		public static Cursor MoveProjectShortcut = new Cursor(new MemoryStream(Resources.переместить_ярлык_проекта));
		public static Cursor CopyProjectShortcut = new Cursor(new MemoryStream(Resources.копировать_ярлык_проекта));
		/// <summary>
		/// Initializers run in declaration order, so this is the last cursor created.
		/// </summary>
		public static Cursor MoveInstructionOrReport = new Cursor(new MemoryStream(Resources.переместить_поручение_или_отчет_по_заданию));
	}
}
