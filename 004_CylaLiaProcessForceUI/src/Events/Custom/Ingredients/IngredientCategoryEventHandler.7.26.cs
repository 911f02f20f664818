/*
 * Declares an item-event handler class enabled under the key given in its attribute; its five
 * after-event overrides (key-down, focus gained, focus lost, combo select and click) all have
 * empty bodies, so none of them acts on the event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Pools;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.BusinessObjects.Repositories.SQL;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event is passed by ref, so any handler here that reassigns itemEvent would change
        /// what the caller holds.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
