/*
 * Receives item events for the key in its EnableEvent attribute and, in each of its five
 * overrides, hands them unchanged to the ApplicationItemEvent base, so it adds no behaviour of its
 * own beyond being registered.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Help;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.CylaLia.ProcessForce;
using CylaLia.ProcessForce.UI.Menu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler: ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so whatever the base sets on it reaches the caller; this
        /// override leaves it untouched.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportAfter(FormUID, ref itemEvent);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
            base.OnChooseFromListAfter(FormUID, ref itemEvent);
           
        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Like the other overrides, this one only calls the base with the same arguments.
        /// </summary>
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }
    }
}
