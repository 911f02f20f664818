/*
 * Handles the before-phase of form unload, activate, deactivate, close and resize events for the
 * event ID named in the EnableEvent attribute. All five overrides pass the event straight to the
 * ApplicationItemEvent base, so their behaviour matches the base class.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Because itemEvent is passed by ref, any value the base assigns to it is seen by the
            // caller.
            base.OnFormUnLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormActivateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormCloseBefore(FormUID, ref itemEvent);
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeBefore(FormUID, ref itemEvent);
        }


    }
}
