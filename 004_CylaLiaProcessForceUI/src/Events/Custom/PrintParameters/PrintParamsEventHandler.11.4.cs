/*
 * Handles print-parameter form events by overriding five after-event hooks (data update, delete,
 * load, picker click and grid sort). All five have empty bodies, so these events do nothing in
 * this class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.UI.StandardFormsCustomization.Controls.Grids;
using CylaLia.ProcessForce.UI.StandardFormsCustomization.Controls.Grids.ColumnManagement;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Only these five hooks are overridden, so every other event keeps whatever behaviour
    /// ApplicationItemEvent gives it.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
