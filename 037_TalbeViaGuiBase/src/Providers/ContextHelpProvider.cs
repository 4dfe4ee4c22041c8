/*
 * Shows help for a Windows Forms form. F1 with no modifiers, or a click on the bar item named
 * "barButtonHelp", opens the configured help file. It opens at the topic of the nearest focused
 * control or ancestor implementing IHelpContext, or at the table of contents when none exists.
 * OnFormInitialized finds the button and attaches the handlers, and OnRemove detaches them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Configuration;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.GuiBase.Providers
{
	public class ContextHelpProvider : IInitializableProvider, IContextHelpProvider
	{
		private readonly Form _form;
		/// <summary>
		/// Null when the form has no bar manager or no item of that name; subscribe and unsubscribe
		/// then skip it.
		/// </summary>
		private BarItem _barItemHelp;

		public ContextHelpProvider(Form form)
		{
			_form = form;

			if (form == null)
			{
				throw new ArgumentNullException("form");
			}
		}

		#region IInitializableProvider Members

		bool IInitializableProvider.InitializeOnce
		{
			get
			{
				return true;
			}
		}

		void IInitializableProvider.OnFormInitialized()
		{
			FindHelpButton();
			SubscribeHelpEvents();
		}

		void IInitializableProvider.OnCollectionChanged()
		{
		}

		void IInitializableProvider.OnRemove()
		{
			UnsubscribeHelpEvents();
		}

		#endregion

		#region IContextHelpProvider Members

		public void ShowHelpContext()
		{
			ShowHelpTopic(GetHelpContextTopicID());
		}

		public void ShowHelpTopic(int topicID)
		{
			string helpFile = AppSettingsHelper.GetAppSettingsString(ConfigurationConstants.HelpFile, ConfigurationConstants.DefaultHelpFile);

			// Zero comes from GetHelpContextTopicID when no control in the focus chain implements
			// IHelpContext, so the contents page opens instead.
			if (topicID == 0)
			{
				Help.ShowHelp(_form, helpFile, HelpNavigator.TableOfContents);
			}
			else
			{
				Help.ShowHelp(_form, helpFile, HelpNavigator.TopicId, topicID.ToString());
			}
		}

		public void ShowHelpIndex()
		{
			string helpFile = AppSettingsHelper.GetAppSettingsString(ConfigurationConstants.HelpFile, ConfigurationConstants.DefaultHelpFile);
			Help.ShowHelpIndex(_form, helpFile);
		}

		#endregion

		#region Private Methods

		private void FindHelpButton()
		{
			IFormWithBars formWithBars = _form as IFormWithBars;

			if (formWithBars == null || formWithBars.Manager == null)
			{
				_barItemHelp = null;
				return;
			}

			_barItemHelp = formWithBars.Manager.Items.OfType<BarItem>().Where(item => item.Name == "barButtonHelp").FirstOrDefault();
		}

		private void SubscribeHelpEvents()
		{
			// KeyPreview lets the form receive F1 before the focused child control does.
			_form.KeyPreview = true;
			_form.KeyDown += FormKeyDown;

			if (_barItemHelp != null)
			{
				_barItemHelp.ItemClick += ButtonHelpClick;
			}
		}

		private void UnsubscribeHelpEvents()
		{
			_form.KeyDown -= FormKeyDown;

			if (_barItemHelp != null)
			{
				_barItemHelp.ItemClick -= ButtonHelpClick;
			}
		}

		private void FormKeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.F1) && (e.Modifiers == Keys.None))
			{
				ShowHelpContext();
				// Marking the key handled stops the focused control from also processing F1.
				e.Handled = true;
			}
		}

		private void ButtonHelpClick(object sender, ItemClickEventArgs e)
		{
			ShowHelpContext();
		}

		private int GetHelpContextTopicID()
		{
			Control activeControl = _form.ActiveControl;

			// For example, a text box inside a panel that implements IHelpContext yields the
			// panel's topic.
			while (activeControl != null)
			{
				if (activeControl is IHelpContext)
				{
					break;
				}

				activeControl = activeControl.Parent;
			}

			IHelpContext helpContext = activeControl as IHelpContext;

			if (helpContext != null)
			{
				return helpContext.HelpTopicID;
			}
			else
			{
				return 0;
			}
		}

		#endregion
	}
}
