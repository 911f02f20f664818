/*
 * Forwards after-event item notifications for the ingredient-category form to the shared
 * CustomEventTools helpers, typed with IIngredientCategory so one generic implementation handles
 * double-click, matrix link, collapse and load. Each override passes the form ID and the event by
 * reference, so the helper's changes to the event reach the caller.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Events.Custom.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CustomEventTools.OnDoubleClickAfter<IIngredientCategory>(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CustomEventTools.OnMatrixLinkPressedAfter<IIngredientCategory>(FormUID, ref itemEvent);
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CustomEventTools.OnMatrixCollapsePressedAfter<IIngredientCategory>(FormUID, ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Validation takes no document type; it relies on the inherited validatingControls
            // member, which this class never sets.
            CustomEventTools.OnValidateAfter(this.validatingControls, FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Loading matrix rows needs the line type IIngredientCategoryLine as well as the
            // header type.
            CustomEventTools.OnMatrixLoadAfter<IIngredientCategory, IIngredientCategoryLine>(FormUID, ref itemEvent);
        }
    }
}
