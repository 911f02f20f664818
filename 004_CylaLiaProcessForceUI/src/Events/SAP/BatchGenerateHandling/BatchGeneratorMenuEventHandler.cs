/*
 * Before a context-menu click is processed, gathers batch information from the current form when
 * the clicked menu matches one of three identifiers.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Any other menu UID falls through with no action.
                if (menuEvent.MenuUID == "6034"
                   || menuEvent.MenuUID == SAPOpenBatchMenuItem
                   || menuEvent.MenuUID == "5946")
                {
                    ObtainBatchInformations(menuEvent.CurrentForm);
                }

            }
            catch
            {
                // The bare rethrow keeps the original stack trace.
                throw;
            }
        }
    }
}
