/*
 * Hooks the form named in the EnableEvent attribute into the item-event pipeline; every override
 * has an empty body, so a call only gets the entry and exit logging that PostSharp's Log aspect
 * adds around it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    //EnableEvent on form
    //  DORBEFEN_IdgCategory
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The ref itemEvent is left untouched, here and in the overrides below.
        /// </summary>
        [Log]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }



        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
