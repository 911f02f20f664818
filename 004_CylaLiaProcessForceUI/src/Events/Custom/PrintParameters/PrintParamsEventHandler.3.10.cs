/*
 * Overrides five before-event callbacks of ApplicationItemEvent with empty bodies, so none of
 * these events runs custom logic here and the itemEvent passed by reference leaves unchanged.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.ProcessForce.Core;
using CylaLia.ProcessForce.UI.Controls;
using CylaLia.ProcessForce.UI.Controls.MenuItems;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// The PostSharp Log aspect weaves logging into these methods, so calls to the empty handlers
    /// are still traced.
    /// </summary>
    [Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        
        public override void OnMatrixLoadBefore(string FormUID,ref PItemEvent itemEvent)
        {
            
        }
        public override void OnDataSourceLoadBefore(string FormUID,ref PItemEvent itemEvent)
        {
            
        }
        
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            

        }
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
