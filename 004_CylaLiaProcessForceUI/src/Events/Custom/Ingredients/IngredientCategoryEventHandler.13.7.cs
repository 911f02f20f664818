/*
 * Subscribes to after-events for add, update, delete, load and picker clicks on one form type, and
 * answers each with an empty override, so this handler does no work on any of them.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.ApplicationHelpers;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Database.Extensions;
using CylaLia.ProcessForce.Licensing;
using CylaLia.ProcessForce.Forms;
using CylaLia.Core.Helpers;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; events from other forms do not
    /// reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region Overrides

        /// <summary>
        /// The body neither calls the base implementation nor acts itself, so nothing from the base
        /// class runs for this event.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }


        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// An empty load handler leaves the form's loaded data as it was.
        /// </summary>
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Picker clicks get no follow-up, so any chosen value stays as the form set it.
        /// </summary>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion
    }
}
