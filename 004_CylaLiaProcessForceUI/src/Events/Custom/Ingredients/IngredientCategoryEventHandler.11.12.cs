using SAPbobsCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.Custom.CRM.Ingredient;
using CylaLia.ProcessForce.UI.Forms.ProcessHierarchy;
using CylaLia.ProcessForce.UI.Forms.WorkAllocation;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for events raised on the screen identified by "DORBEFEN_IdgCategory";
    /// the string must match that screen's identifier or none of these overrides is reached.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler:ApplicationItemEvent
    {
        /// <summary>
        /// Each override is left empty, so an added, updated, deleted or loaded record, or a picker
        /// click, gets no extra handling here.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
