using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; every override below only forwards
    /// an after-event to the matching IdgCategory grid class, so behaviour changes belong in those
    /// classes.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UI.Events.Grids.PrintData.IdgCategory.PrintToScreen(FormUID);
        }
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UI.Events.Grids.PrintData.IdgCategory.EditReport(FormUID);
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so changes the grid logic makes to it reach the caller.
            UI.Events.Grids.ChooseFromList.IdgCategory.AfterChooseFromList(FormUID, ref itemEvent);
        }
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UI.Events.Grids.RightClick.IdgCategory.OnRightClickAfter(FormUID, ref itemEvent);
        }
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UI.Events.Grids.MenuClick.IdgCategory.MenuAfterClick(FormUID, ref itemEvent);
        }
    }
}
