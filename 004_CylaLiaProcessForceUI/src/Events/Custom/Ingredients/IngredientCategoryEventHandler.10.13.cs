using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Services.Interfaces;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute binds this handler to the form type DORBEFEN_IdgCategory, so events from other
    /// forms never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
	internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Each After override is empty, so these events get no extra handling here.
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

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }


    }
}
