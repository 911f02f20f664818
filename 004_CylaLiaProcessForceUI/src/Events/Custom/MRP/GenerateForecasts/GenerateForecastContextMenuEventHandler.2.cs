/*
 * Marks a context-menu event handler with the "DORBEFEN_GenForcst" key. Its before-click override
 * and its constructor have empty bodies, so menu clicks pass through with nothing done here.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.GenerateForecasts
{
    [EnableEvent("DORBEFEN_GenForcst")]
    class GenerateForecastContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }
        public GenerateForecastContextMenuEventHandler()
        {
        }
    }
}
