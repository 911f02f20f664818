/*
 * Handles the Add and Find menu clicks on a form by storing the current form in mForm before the
 * click and moving focus to its oprCodBox edit text after it, so the before-handler must run first
 * for the same click.
 */
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Application;
using CylaLia.Core.UI;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.ProcessForce.API.MasterData.OperationCards;
using CylaLia.ProcessForce.API.Items;


namespace CylaLia.ProcessForce.UI.Events.Custom.OperationIOProperty
{
    [EnableEvent("DORBEFEN_OIOP_CODE")]
    class OperationIOPropertyContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") // Add or Find
                {
                    // The form is kept in a shared field so that OnMenuClickAfter can reach it.
                    mForm = menuEvent.CurrentForm;

                }
            }
            catch (Exception)
            {
                throw;
            }

        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") // Add or Find
                {
                    // Uses the form stored by OnMenuClickBefore rather than reading
                    // menuEvent.CurrentForm again.
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                  
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


    }
}
