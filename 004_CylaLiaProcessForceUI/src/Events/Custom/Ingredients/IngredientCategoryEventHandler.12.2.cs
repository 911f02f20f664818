/*
 * Attaches an ApplicationItemEvent subclass to the "DORBEFEN_IdgCategory" key through EnableEvent
 * and overrides five after-event callbacks, all with empty bodies, so each returns with itemEvent
 * unchanged.
 */
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns at once and leaves itemEvent as it came in, even though it is passed by ref.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }



        /// <summary>
        /// Right-click and menu-click callbacks likewise run no code.
        /// </summary>
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
