/*
 * Reacts to UI events for the form type enabled by the EnableEvent attribute. Only the after-close
 * event does work: it wraps the closed form and passes the event on to that wrapper's Close. The
 * resize, key-down, menu highlight and print events are overridden with empty bodies.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    // Ingredient Category

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    [Log(AttributePriority = LoggingPriority.SourceLevelPriority)]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A new wrapper is built on each call from the object code and the form UID, so this
            // handler keeps no form state between events.
            CylaLia.ProcessForce.UI.Forms.Registered.Inventory.MasterData.Ingredients.IngredientCategory.IngredientCategory MyForm = new CylaLia.ProcessForce.UI.Forms.Registered.Inventory.MasterData.Ingredients.IngredientCategory.IngredientCategory(CylaLia.Core.UI.Forms.Registered.SAPObjectCode.IngredientCategory, FormUID);
            MyForm.Close(itemEvent);
        }
        /// <summary>
        /// This empty override and the ones below it leave these events with no handling in this
        /// class.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        { 
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
