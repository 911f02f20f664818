/*
 * Around menu clicks "1281" and "1282", stores the current form in mForm before the menu action
 * runs. After the action, it moves focus to that form's "CodBox" edit text, so the before-step
 * must run first for each click.
 */
#pragma warning disable 108

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using API.UI.Forms.Custom;
    using CylaLia.Core;
    using CylaLia.Core.UI.Events;
    using Forecasting.Events.ItemEvents;
    using SAPbouiCOM;
    using CylaLia.Core.DI.Database;
    using API.UI.Events.Data;
    using API.UI.Tools;
    using Account;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_RWReasonCodes")]
    internal class ReworkReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Other menu IDs leave the stored form unchanged.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // This reads the mForm value that OnMenuClickBefore stored for the same click.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
        }
    }
}

#pragma warning restore 108
