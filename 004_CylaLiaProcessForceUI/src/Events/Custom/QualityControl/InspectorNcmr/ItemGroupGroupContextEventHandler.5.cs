/*
 * Puts focus back on the code edit of the inspector NCMR form after either of two menu commands.
 * The before event stores the current form in mForm, and the after event uses that stored form to
 * focus the insCodTbx edit, so the after step depends on the before step having run for the same
 * click.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Services.Interfaces.UDO;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using Exceptions = CylaLia.Core.Exceptions;
using Tools = CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.ItemGroup;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// Handles menu events on forms of type "DORBEFEN_InsNcmr".
    /// </summary>
    [EnableEvent("DORBEFEN_InsNcmr")]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only these two menu ids are tracked, and the after event checks the same pair.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "insCodTbx");
            }
        }
    }
}
