/*
 * Moves input focus to the "CodBox" edit text after menu 1281 or 1282 runs on the rework reason
 * codes form. The before-click handler stores the current form in mForm, and the after-click
 * handler reads that stored form, so the two calls must run in that order.
 */
using System;
using CylaLia.Core.Composition.Utils;
using CylaLia.Core.Locator;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using Application = CylaLia.Core.UI.Application;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.RecordBuilders;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonsContextEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Stores the form before the menu action runs, so the after-click handler can
                    // reach the same form.
                    mForm = menuEvent.CurrentForm;
                }

            }
            catch (Exception ex)
            {
            
                throw;
            }
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Relies on OnMenuClickBefore having set mForm for the same menu UID; if it did
                // not run, mForm still holds whatever form it held before.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // try setting focus 
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }

            }
            catch (Exception ex)
            {
            
                throw;
            }
        }
    }
}
