/*
 * Gives access to a designer loader and an option manager for its implementer.
 */
using System.ComponentModel.Design.Serialization;
using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.VisualControls.Interfaces 
{
	public interface ILoaderOwner
	{
	    DesignerLoader Loader { get; }
        IOptionManager OptionManager { get; }
	}
}
