/*
 * For the form type named in its attribute, reacts to clicks on menus 1281 and 1282: before the
 * click is handled it remembers the current form, and afterwards it moves focus to that form's
 * grpCodBox edit field. The after-handler relies on the before-handler having stored mForm for the
 * same click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom.BusinessPartner;
using CylaLia.ProcessForce.Model;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Application.Controls.Services.Models;
using CylaLia.Core;
using CylaLia.Core.Application.MessageBox;
using SAPbouiCOM;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent(FormType: "DORBEFEN_ResourceGroup")]
    class ResourceGroupContextHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Kept in mForm because the after-handler reads the form from this field, not from
                // its own event.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form captured by the before-handler for the same menu click.
                FormTools.SetFocusOnEditTextItem(mForm, "grpCodBox");
            }
        }
    }
}
