/*
 * Supplies an item event handler whose five overridden before-event hooks (print, print data, edit
 * report, choose-from-list and right-click) all have empty bodies, so those events do nothing in
 * this handler.
 */
using CylaLia.Core.UI.Events;
using System.Windows.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of the overrides call base, so any base-class behaviour for these five hooks does not
    /// run here, while every other hook keeps its inherited behaviour.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <inheritdoc />
        public override void OnPrintBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <inheritdoc />
        public override void OnPrintDataBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <inheritdoc />
        public override void OnEditReportBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        
        /// <inheritdoc />        
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        /// <inheritdoc />        
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
