/*
 * Closes the DORBEFEN_MORMS form after its Ok or Cancel item is pressed. The EnableEvent attribute
 * registers this handler, and HandleEvent passes on only events from forms of that type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.MaterialsShortage;
using System;

using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MaterialsShortage
{
    [EnableEvent("DORBEFEN_MORMS")]
    public class MaterialsShortageEventHandler : ApplicationItemEvent
    {
        
        public MaterialsShortageEventHandler()
        {

        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string ItemUID = itemEvent.ItemUID;
            // String.Equals is ordinal and case-sensitive, so only item ids spelled exactly "Ok"
            // or "Cancel" close the form.
            if (ItemUID.Equals("Ok") || ItemUID.Equals("Cancel"))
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
