/*
 * Overrides five before-event handlers of ApplicationItemEvent with empty bodies on a class marked
 * with the EnableEvent key, so none of these form events does any work here.
 */
using CylaLia.Core.Translation;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models.OtherOperations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any base behaviour for these events is
        /// skipped and itemEvent stays unchanged.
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
