/*
 * Forwards the after-events of one form type to the form object that FormsCache holds for that
 * FormUID and FormTypeEx. Every override follows the same two-step pattern. It calls the form's
 * matching After method, and only when that returns true does it call Selected with the same
 * event.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Classes;
using CylaLia.ProcessForce.UI.Forms.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using IForm = CylaLia.Core.UI.IForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Routes item events for the form type "DORBEFEN_IdgCategory" to this handler; the cached form
    /// registered under each FormUID must implement IActionHandler, or every cast below throws
    /// InvalidCastException.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// When OnCloseAfter returns false, Selected is never called; itemEvent is passed by
        /// reference but is not reassigned here.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // FormsCache.Get runs a second time for Selected, and the result of the first lookup
            // is not kept.
            if (((IActionHandler)FormsCache.Get(FormUID, itemEvent.FormTypeEx)).OnCloseAfter(itemEvent))
                ((IActionHandler)FormsCache.Get(FormUID, itemEvent.FormTypeEx)).Selected(itemEvent);
        }

        /// <summary>
        /// A resize uses the same gate, and Selected receives the unchanged itemEvent.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (((IActionHandler)FormsCache.Get(FormUID, itemEvent.FormTypeEx)).OnResizeAfter(itemEvent))
                ((IActionHandler)FormsCache.Get(FormUID, itemEvent.FormTypeEx)).Selected(itemEvent);
        }

        /// <summary>
        /// Every key-down after-event is forwarded here, so any filtering by key must happen inside
        /// OnKeyDownAfter.
        /// </summary>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (((IActionHandler)FormsCache.Get(FormUID, itemEvent.FormTypeEx)).OnKeyDownAfter(itemEvent))
                ((IActionHandler)FormsCache.Get(FormUID, itemEvent.FormTypeEx)).Selected(itemEvent);
        }


        /// <summary>
        /// Menu highlight and print share this dispatch pattern, so a change to the rule must be
        /// repeated in each override.
        /// </summary>
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (((IActionHandler)FormsCache.Get(FormUID, itemEvent.FormTypeEx)).OnMenuHighLightAfter(itemEvent))
                ((IActionHandler)FormsCache.Get(FormUID, itemEvent.FormTypeEx)).Selected(itemEvent);
        }

        /// <summary>
        /// Print uses the same cache key of FormUID and FormTypeEx as the form events above.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (((IActionHandler)FormsCache.Get(FormUID, itemEvent.FormTypeEx)).OnPrintAfter(itemEvent))
                ((IActionHandler)FormsCache.Get(FormUID, itemEvent.FormTypeEx)).Selected(itemEvent);
        }
    }
}
