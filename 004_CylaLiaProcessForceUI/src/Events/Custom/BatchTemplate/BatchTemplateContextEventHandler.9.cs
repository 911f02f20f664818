/*
 * Handles context menu clicks on the batch template form. Before the menu action runs it stores
 * the current form in mForm, and afterwards it moves focus to the CodeEdt edit text on that stored
 * form. Both steps act only on menu UIDs 1281 and 1282.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ProductionOrders.ProductionBatch;
using CylaLia.ProcessForce.API.Objects.ProductionOrders;
using System;
using CylaLia.ProcessForce.API.UI.Tools;
using SapExtensions;
using CylaLia.Core.Services.Extensions;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    class BatchTemplateContextEventHandler : ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The form is stored here so that OnMenuClickAfter can work on the same form
                    // for the same menu UID.
                    mForm = menuEvent.CurrentForm;
                }

            }
            catch (Exception)
            {

                // Rethrows the caught exception with its original stack trace.
                throw;
            }

        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {

                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Uses the form that OnMenuClickBefore stored, not menuEvent.CurrentForm.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }

            }
            catch (Exception)
            {

                throw;
            }

        }
    }
}
