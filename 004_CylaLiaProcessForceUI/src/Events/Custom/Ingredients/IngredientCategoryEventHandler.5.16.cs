/*
 * Handles before-events for the ingredient category form by overriding the key-down,
 * menu-highlight, print, print-data and edit-report hooks of ApplicationItemEvent with empty
 * bodies, so the base class code for these hooks does not run for that form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Views.Custom.Ingredients;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Subscribes this handler only to events of the form whose type is DORBEFEN_IdgCategory.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {   
        /// <summary>
        /// None of these overrides changes itemEvent, though it is passed by ref, so its fields
        /// stay as the caller passed them.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }       
        /// <summary>
        /// The fully qualified PItemEvent here is the same type as the imported one used by the
        /// other overrides.
        /// </summary>
        public override void OnFormMenuHighLightBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
