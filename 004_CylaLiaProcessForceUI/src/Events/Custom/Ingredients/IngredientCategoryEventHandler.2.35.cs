/*
 * Handles SAP Business One UI item events by deriving from ApplicationItemEvent, and is marked
 * with the EnableEvent attribute. It overrides five "before" callbacks: lost focus, combo select,
 * click, double click and matrix link press. Every override only forwards to the base
 * implementation, so its behaviour matches the base class.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.UserInterface;
using CylaLia.Core.UI.Events.ObjectEvents.Args;
using CylaLia.ProcessForce.UI.Forms.Ingredient;
using CylaLia.Core.UI.ObjectManagement.MetaData;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {


        /// <summary>
        /// Each override passes the form UID and the same ref event to the base handler, so any
        /// change the base makes to itemEvent stays visible to the caller.
        /// </summary>
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusBefore(FormUID, ref itemEvent);
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnComboSelectBefore(FormUID, ref itemEvent);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickBefore(FormUID, ref itemEvent);
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }
    }
}
