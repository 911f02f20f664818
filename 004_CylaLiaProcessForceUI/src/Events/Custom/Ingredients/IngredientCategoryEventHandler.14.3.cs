/*
 * Item-event handler for forms whose FormTypeEx is "DORBEFEN_IdgCategory". Its grid-sort and
 * every-event overrides only call the base class, so the form-type check in HandleEvent is the
 * only logic it adds.
 */
using CylaLia.ProcessForce.UI.Forms;


using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.FormEnums;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using CylaLia.ProcessForce.API.Documents.Ingredients.Belts;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortAfter(FormUID, ref itemEvent);
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEveryEvent(FormUID, ref itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This is an exact, case-sensitive match, so every other form type returns false.
            return itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
