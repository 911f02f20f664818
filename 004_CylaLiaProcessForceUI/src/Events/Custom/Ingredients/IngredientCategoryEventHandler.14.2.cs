using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Interfaces;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Events are taken only for the DORBEFEN_IdgCategory form type; the empty overrides below leave
    /// sort and other item events unhandled.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler: ApplicationItemEvent
    {
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
        /// <summary>
        /// Filters on the exact form type string, so other screens never reach these overrides.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
