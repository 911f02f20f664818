/*
 * Subclasses ApplicationItemEvent and overrides five after-event callbacks for matrix links,
 * collapse, validation, matrix loading and data source loading, each with an empty body, so this
 * class takes no action for those events.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.Core.Helpers;
using SAP.TypeMappings;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Services.PrintParameters;
using CylaLia.ProcessForce.BO.GanttStorages;
using CylaLia.ProcessForce.Settings.Users;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Log applies PostSharp logging to the class, and CustomSource gives the message template with
    /// type, message, line and offset placeholders.
    /// </summary>
    [CustomSource( MessageFormat =" {type} {message} : {line}:{offset}")]
    [Log()]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
       

        /// <summary>
        /// The override does not call the base method.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
          
        }
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
           
        }
        public override void OnMatrixLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
           
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
           
        }
    }
   
}
