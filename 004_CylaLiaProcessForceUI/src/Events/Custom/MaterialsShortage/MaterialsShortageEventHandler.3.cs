/*
 * Closes the materials shortage form when its Ok or Cancel item is pressed. It acts only on events
 * whose form type matches the one named in the attribute.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.Custom.MaterialsShortage
{
    [EnableEvent("DORBEFEN_MORMS")]
    public class MaterialsShortageEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string itemUID = itemEvent.ItemUID;
            // Item UIDs are compared case-sensitively, and a press on any other item is ignored.
            if (itemUID.Equals("Ok") || itemUID.Equals("Cancel"))
            {
                itemEvent.CurrentForm.Close();
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_MORMS");
        }
    }
}
