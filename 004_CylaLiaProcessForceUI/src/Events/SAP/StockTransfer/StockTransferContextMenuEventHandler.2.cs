/*
 * Reacts to menu clicks on form type "940" by matching the clicked menu UID against two prefixes.
 * One prefix opens the list of existing quality control tests. The other opens the test protocol
 * list and hands over the QualityControlData dictionary shared with
 * StockTransferContextMenuInitializer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;

namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
    [EnableEvent("940")]
    class StockTransferContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public StockTransferContextMenuEventHandler()
            : base()
        {
        }

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Matching is by prefix, so a UID that carries extra text after the prefix still
            // triggers the branch; any other UID does nothing.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
            {
                QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "IT");
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                // The shared dictionary is passed by reference, so the tools can read or replace
                // the static field itself.
                QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref StockTransferContextMenuInitializer.QualityControlData, "IT");
            }
        }
    }
}
