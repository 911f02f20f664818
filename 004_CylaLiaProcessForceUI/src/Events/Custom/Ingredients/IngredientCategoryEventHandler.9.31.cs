using inf = CylaLia.ProcessForce.Constants;
using qf = CylaLia.ProcessForce.QueriesFactory;
using db = CylaLia.ProcessForce.UI.Database;
using pf = CylaLia.ProcessForce.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.UserControls.Basic.Interface;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Ties this handler to the screen registered as "DORBEFEN_IdgCategory"; every override below runs
    /// only after the host has finished the matching event, and each body is empty, so none changes
    /// that screen's behaviour.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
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
