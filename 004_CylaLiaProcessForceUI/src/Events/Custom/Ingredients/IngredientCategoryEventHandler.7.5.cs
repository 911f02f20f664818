/*
 * Handles item events for the form type named in the attribute by overriding four before-event
 * hooks and one after-event hook of ApplicationItemEvent with empty bodies that do not call the
 * base implementations.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.BeforeEventsHandlers;
using CylaLia.ProcessForce.UI.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler only to forms of type "DORBEFEN_IdgCategory"; other forms never reach these
    /// overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides changes itemEvent despite the ref parameter, so the caller gets
        /// the event back exactly as it passed it.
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
