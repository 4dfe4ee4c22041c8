/*
 * A form that plug-ins work with, extending IForm and IDisposable with familiar WinForms members:
 * modal and modeless display, sizing, border style, caption, accept and cancel buttons, owner,
 * closing and a FormClosed event.
 */
using System;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using System.Drawing;

namespace TalbeVia.Common.Client.Plugins
{
	public interface IPluginForm : IForm, IDisposable
	{
		/// <summary>
		/// The class constraint limits this lookup to reference types.
		/// </summary>
		T GetProviderReference<T>() where T : class;
		DialogResult ShowDialog();
		DialogResult ShowDialog(IWin32Window owner);
		void Show();
		void Show(IWin32Window owner);

		Size MinimumSize
		{
			get;
			set;
		}

		Size Size
		{
			get;
			set;
		}


		FormBorderStyle FormBorderStyle
		{
			get;
			set;
		}

		string Text
		{
			get;
			set;
		}

		IButtonControl AcceptButton { get; set; }
		IButtonControl CancelButton { get; set; }

		event FormClosedEventHandler FormClosed;

		void BringToFront();
		IWin32Window Owner { get; set; }

		void Close();

		bool ControlBox { get; set; }
	}
}
