/*
 * Attaches an item-event handler to the ingredient category form type and overrides five
 * before-phase form events (unload, activate, deactivate, close, resize) with empty bodies, so
 * none of them runs code here or changes the by-ref event it receives.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models.ResourceModels;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.EditTables;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; events from other form types never
    /// reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No base call is made, so whatever ApplicationItemEvent does for this event is skipped on
        /// this form type.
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
