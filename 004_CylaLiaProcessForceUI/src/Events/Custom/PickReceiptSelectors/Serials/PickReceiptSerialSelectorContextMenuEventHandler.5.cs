/*
 * Deletes a row from the serial grid of the pick receipt serial selector form when the context
 * entry added by PickReceiptSerialSelectorContextMenuInitializator is clicked. The row index comes
 * from that class's static mxtMenuPosition, which is recorded at right-click and reset here after
 * the click, so this shared field links the two classes.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Services.Comunication;
using CylaLia.Core.Support;
using CylaLia.Core.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UserObjectsMD;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.UserObjectsMD;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials
{
    [EnableEvent("DORBEFEN_PReceiptSerSel")]
    class PickReceiptSerialSelectorContextMenuEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {

                // Other menu clicks pass through untouched; only the added entry's UID triggers
                // the delete.
                if (menuEvent.MenuUID == PickReceiptSerialSelectorContextMenuInitializator.delMenuUid)
                    PickReceiptHelper.DeleteSerialRow(menuEvent.CurrentForm, PickReceiptSerialSelectorContextMenuInitializator.mxtMenuPosition);


            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Clears the recorded row after any menu click on this form, not only after the
                // delete entry.
                PickReceiptSerialSelectorContextMenuInitializator.mxtMenuPosition = -1;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
