/*
 * Declares an item-event handler for print parameters whose five "before" overrides, covering
 * print, print data, report editing, choose-from-list and right-click, all have empty bodies, so
 * this class acts on none of those events.
 */
using PostSharp.Patterns.Diagnostics;


using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement;
using System.Windows.Forms;
using CylaLia.Core.UI.ConditionalFormatting;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Externals;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Each override receives itemEvent by ref but never reads or assigns it.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Like the other overrides, this right-click handler runs no code.
        /// </summary>
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
