/*
 * Covers the ingredient category form's before-phase item events: choose-from-list, right-click,
 * menu click, and data add and update. Each override sits in the shared ApplicationItemEvent
 * pipeline and passes the event straight to the base handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.UI.Forms.Custom.Forms.Ingredients.IngredientCategories;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the form type "DORBEFEN_IdgCategory"; every override below only
    /// forwards to the base class, so behaviour matches the default item-event handling.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed on by ref, so anything the base writes into itemEvent reaches the
        /// caller that raised it.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Add and update are separate overrides, so logic for new records and for edits can be
        /// changed here independently.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }
    }
}
