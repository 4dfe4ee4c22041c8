/*
 * Extends the internal view container with a custom filter form overload that takes a string,
 * custom contexts tied to an owner form, and delayed actions identified by a key.
 */
using System;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Repository;

namespace TalbeVia.VisualControls.Interfaces 
{
	public interface IFlexibleCardContainerInternal : IViewContainerInternal, IFlexibleCardContainer
	{
	    ICustomFilterEditForm GetCustomFilterEditForm(string customFilter, IEntity entity);
        void AddCustomContext(object customContext, Form owner);
        void ReleaseCustomContexts(Form owner);
        void Delayed(TimeSpan timeout, string key, Action action);
	}
}
