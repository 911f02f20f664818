/*
 * Before a menu click is handled, reads batch information from the form that was current when one
 * of three menus was clicked.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UserQuery;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Utilities;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Any other menu ID passes through with no action.
            if (menuEvent.MenuUID == "6034" || menuEvent.MenuUID == SAPOpenBatchMenuItem || menuEvent.MenuUID == "5946")
            {
                // Works on the form that was active at the click.
                ObtainBatchInformations(menuEvent.CurrentForm);
            }
        }
    }
}
