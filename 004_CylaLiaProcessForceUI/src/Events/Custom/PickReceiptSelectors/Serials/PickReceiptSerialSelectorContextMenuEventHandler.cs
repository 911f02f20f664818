/*
 * Handles menu clicks on the serial selector form. Before a click, if the chosen entry is the
 * delete-row entry, it deletes the grid row that the right-click initializer stored in its shared
 * static through PickReceiptHelper.DeleteSerialRow. After any menu click it resets that stored row
 * to -1. The two classes therefore coordinate only through those static fields.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials;
#pragma warning disable CS0168 // Variable is declared but never used
namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials
{
  [EnableEvent(PickReceiptSerialSelectorContextMenuInitializator.formType)]
  class PickReceiptSerialSelectorContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
  {
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      try
      {
        if (menuEvent.MenuUID == PickReceiptSerialSelectorContextMenuInitializator.delMenuUid)
        {
          PickReceiptHelper.DeleteSerialRow(menuEvent.CurrentForm, PickReceiptSerialSelectorContextMenuInitializator.mxtMenuPosition);
        }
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

        // This runs after every menu click, not only the delete entry, so the row stored at
        // right-click time is cleared whichever entry was chosen.
        PickReceiptSerialSelectorContextMenuInitializator.mxtMenuPosition = -1;
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }

}
