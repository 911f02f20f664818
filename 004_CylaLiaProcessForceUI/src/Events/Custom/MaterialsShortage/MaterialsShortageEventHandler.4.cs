/*
 * Closes a DORBEFEN_MORMS form once its Ok or Cancel item has been pressed, and does nothing else
 * on either button; HandleEvent accepts only that form type, and the UID match is exact and
 * case-sensitive.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.MaterialsShortage
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("DORBEFEN_MORMS")]
    public class MaterialsShortageEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var eventItemUID = itemEvent.ItemUID;
            
            if (eventItemUID.Equals("Ok") || eventItemUID.Equals("Cancel"))
                itemEvent.CurrentForm.Close();
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_MORMS");
        }
    }
}
