/*
 * Handles five "before" form events for the form named in the EnableEvent attribute, and each
 * override has an empty body, so none of them acts on or changes the event it gets.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu.Attributes;
using CylaLia.Core.Menu;
using CylaLia.ProcessForce.SboForms.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler: ApplicationItemEvent
    {          
        /// <summary>
        /// itemEvent comes by ref, so an override could change what the caller sees afterwards;
        /// these empty bodies hand it back untouched.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
