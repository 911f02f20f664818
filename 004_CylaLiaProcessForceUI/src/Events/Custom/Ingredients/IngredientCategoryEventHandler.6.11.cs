/*
 * Handles item events for the form named in the EnableEvent attribute by subclassing
 * ApplicationItemEvent and overriding five before/after hooks with empty bodies.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    [Log(AttributePriority = 99)]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The empty body never calls base, so any ApplicationItemEvent behaviour for this hook is
        /// skipped. The same holds for the other four overrides.
        /// </summary>
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
