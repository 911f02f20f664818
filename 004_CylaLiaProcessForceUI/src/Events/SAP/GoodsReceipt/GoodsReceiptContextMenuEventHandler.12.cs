/*
 * Handles menu clicks on the form registered as type 721 before the click's action runs. Two
 * quality-control menu entries are routed to QualityControlTestTools with the tag "GR".
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [Core.UI.Attributes.EnableEvent("721")]
    internal class GoodsReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // StartsWith means any menu UID that begins with this prefix opens the list of
                // existing tests, not only an exact match.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
                {
                    QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
                }
                
                // This is a separate if, not an else-if, so a UID matching both prefixes would
                // open both lists.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
                {
                    // GoodsReceiptForm.QualityControlData is a shared static passed by reference,
                    // so the called method can replace it for later use.
                    QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent,
                        ref GoodsReceiptForm.QualityControlData, "GR");
                }

            }
            catch (Exception ex)
            {
                // The bare throw rethrows the exception with its original stack trace, so this
                // handler adds no recovery.
                throw;
            }
        }
    }
}
