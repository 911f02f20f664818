/*
 * Hooks five "before" events (matrix load, data source load, form load, form unload and form
 * activate) of an ApplicationItemEvent handler for the print-parameters area. Each override only
 * hands the form UID and the event record on to the base implementation, so this class handles
 * these events exactly as its base does.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Old.WindsorConfiguration;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Database;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.ArgumentTypes;
using CylaLia.ProcessForce.UI.Events.Custom.JobExport;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters;
using CylaLia.ProcessForce.Database.Cache;
using CylaLia.Core.UI.Events.MatrixEventsArgType;
using CylaLia.ProcessForce.Models.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// No access modifier is given, so the class is internal and visible only within its own
    /// assembly.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Since itemEvent is passed by ref, any change the base makes to it reaches this
            // method's caller.
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);

            

        }
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadBefore(FormUID, ref itemEvent);

           
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);

           
         }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormUnLoadBefore(FormUID, ref itemEvent);


        }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateBefore(FormUID, ref itemEvent);
           
        }

       
    }
}
