/*
 * Lays out label/value control pairs in a vertical column on a form. PreviewArranger keeps a
 * running top coordinate that starts 5 below the given form top. ArrangeList stacks each visible
 * pair there and hides the others, then puts every visible value control in one column to the
 * right of the widest visible label. ResizeTexts can then stretch visible value controls to their
 * parent's width and close vertical gaps between consecutive visible rows.
 */
using System.Collections;
using System.Windows.Forms;
using TalbeVia.SmartControls.Interfaces.Preview;
using log4net;
using System.Reflection;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Структура, называть и значение свойства.
	/// </summary>
	public struct TwoControls
	{
		public readonly Control Name;
		public readonly Control Value;
		public readonly bool Visible;
		
		public TwoControls(Control contName, Control contValue, bool visible)
		{
			Name = contName;
			Value = contValue;
			Visible = visible;
		}
	}

	/// <summary>
	/// Выравнивание вложенных свойств и называний.
	/// </summary>
	public class PreviewArranger
	{
		private readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Running y-coordinate shared by ArrangeList and PlaceControls; it is never reset, so a
		/// second ArrangeList call continues below earlier rows.
		/// </summary>
		private int top;

		//Конструктор
		public PreviewArranger(int topForm)
		{
			log.Debug("Конструктор PreviewArranger");
			// For example, topForm 100 puts the first row at 105.
			top = topForm + 5;
		}

		//расставляет параметры и называние в компонентах
		public int ArrangeList(ArrayList twoControlsList)
		{
			log.Debug("Метод ArrangeList, вход");
			int maxWidth = 0;
			for (int i = 0; i < twoControlsList.Count; i++)
			{
				if (((TwoControls)twoControlsList[i]).Visible)
				{
					PlaceControls(((TwoControls)twoControlsList[i]));
					((TwoControls)twoControlsList[i]).Name.Visible = true;
					((TwoControls)twoControlsList[i]).Value.Visible = true;
					// Only visible labels count toward the column width.
					if (maxWidth < ((TwoControls)twoControlsList[i]).Name.Width)
					{
						maxWidth = ((TwoControls)twoControlsList[i]).Name.Width;
					}
				}
				else
				{
					((TwoControls)twoControlsList[i]).Name.Visible = false;
					((TwoControls)twoControlsList[i]).Value.Visible = false;
				}
			}
			// A second pass is needed because maxWidth is known only after every visible label is
			// seen; a widest label of 80 gives Left 100.
			for (int i = 0; i < twoControlsList.Count; i++)
			{
				if (((TwoControls)twoControlsList[i]).Visible)
				{
					((TwoControls)twoControlsList[i]).Value.Left = 10 + maxWidth + 10;
				}
			}
			log.Debug("Метод ArrangeList, выход");
			// Returns 5 below the next free row position.
			return top + 5;
		}

		//растягивает по длине все тексбоксы
		public void ResizeTexts(ArrayList twoControlsList)
		{
			if (twoControlsList == null) return;
			// The empty pair means no previous visible row yet, so the first visible row keeps its
			// top.
			TwoControls thisTwoControls = new TwoControls(null, null, false);
			for (int i = 0; i < twoControlsList.Count; i++)
			{
				if (((TwoControls)twoControlsList[i]).Value.Visible == true)
				{
					((TwoControls)twoControlsList[i]).Value.Width = ((TwoControls)twoControlsList[i]).Value.Parent.Width - ((TwoControls)twoControlsList[i]).Value.Left - 10;
					// A row is moved to sit 5 below the previous visible value control; a previous
					// bottom of 140 gives top 145.
					if ((thisTwoControls.Value != null) && (thisTwoControls.Name != null) && (thisTwoControls.Value.Bottom + 5 != ((TwoControls)twoControlsList[i]).Name.Top))
					{
						((TwoControls)twoControlsList[i]).Name.Top = thisTwoControls.Value.Bottom + 5;
						((TwoControls)twoControlsList[i]).Value.Top = ((TwoControls)twoControlsList[i]).Name.Top;
					}
					thisTwoControls = ((TwoControls)twoControlsList[i]);
				}
			}
		}

		
		//Располагает два контрола.
		private void PlaceControls(TwoControls conts)
		{
			log.Debug("Метод PlaceControls");
			conts.Name.Top = top;
			conts.Value.Top = conts.Name.Top;
			// The value control's bottom, not the label's, sets the next row's top.
			top = conts.Value.Bottom + 5;
		}
	}
}
