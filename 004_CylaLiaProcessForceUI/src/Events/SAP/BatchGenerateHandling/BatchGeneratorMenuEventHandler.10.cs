/*
 * Sets the menu handler's shared static starting state and gives each new batch item empty number
 * strings.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    using System.Collections.Generic;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent]
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
    {
        static BatchGeneratorMenuEventHandler()
        {
            OpenungAuto = false;
            batchesFormAuto = null;
            // Static, so one list is shared by every handler instance rather than held per
            // handler.
            OnOpenBatchSelectorData = new List<BatchGenerateItem>();
        }

        internal partial class BatchGenerateItem
        {
            public BatchGenerateItem()
            {
                MorNumber = string.Empty;
                PickNumer = string.Empty;
            }
        }
    }
}
