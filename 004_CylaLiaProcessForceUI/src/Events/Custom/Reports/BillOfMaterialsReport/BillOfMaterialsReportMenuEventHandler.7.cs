/*
 * Defines a context-menu event handler for the menu entry whose identifier is given to the
 * attribute on the class. It overrides the handlers for before and after a menu click, but both
 * have empty bodies, so neither step does any work.
 */
using System.Windows.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Infrastructure;
using SAPbouiCOM;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    [EnableEvent("DORBEFEN_BOMREP")]
    class BillOfMaterialsReportMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
