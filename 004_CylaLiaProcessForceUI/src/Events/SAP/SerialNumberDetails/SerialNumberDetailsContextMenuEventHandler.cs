/*
 * Sends clicks on two quality-control context-menu entries to the shared quality-control tools
 * before the base handler runs. Menu IDs are matched by prefix, so suffixed variants of either ID
 * take the same path. Each call passes the code "ST".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
  [EnableEvent("65051")]
  internal class SerialNumberDetailsContextMenuEventHandler : ApplicationContextMenuEvent
  {
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
      // The "open existing tests" prefix is checked first, so a UID matching both prefixes would
      // take this branch. Any other UID goes only to the base handler.
      if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTest"))
      {
        QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "ST");
      }
      else if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTest"))
      {
        // The form's static QualityControlData is passed by reference, so the tools method can
        // replace the shared instance.
        QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref SerialNumberDetailsForm.QualityControlData, "ST");
      }
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
    }
  }
}
