/*
 * Gives access to the workflow support plugin.
 */
using TalbeVia.Common.Workflow.Servers;

namespace TalbeVia.Server.DataLayer.Interfaces.Plugins
{
   public interface IPluginManager
   {
      ITalbeViaWorkflowSupport WorkflowPlugin { get; }
   }
}
