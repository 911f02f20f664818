/*
 * Customizes a SAP Business One form of type "540010007". When the form loads, it applies an XML
 * form update and fills the "PFSeries" matrix column and the "HeaderSeries" combo with
 * "DORBEFEN_ManufacOrd" series in add mode. When combo "540000014" changes, it swaps which series
 * controls are visible.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The next two lines look up "PFSeries" and "HeaderSeries" by ID, so they need those
            // items to exist on the form once this update has run.
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", @"UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
            ((Matrix)itemEvent.CurrentForm.Items.Item("540000019").Specific).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
            ((ComboBox)itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "540000014")
            {
                ComboBox combo = (ComboBox)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                // Only the exact text "Production Order" shows the custom series controls and
                // hides items "1320000058" and "1320000129"; any other selection does the reverse.
                if (combo.Selected.Value == "Production Order")
                {
                    Items items = itemEvent.CurrentForm.Items;
                    items.Item("HeaderSeries").Visible = true;
                    items.Item("1320000058").Visible = false;
                    Columns columns = ((Matrix)items.Item("540000019").Specific).Columns;
                    columns.Item("PFSeries").Visible = true;
                    columns.Item("1320000129").Visible = false;
                }
                else
                {
                    Items items = itemEvent.CurrentForm.Items;
                    items.Item("HeaderSeries").Visible = false;
                    items.Item("1320000058").Visible = true;
                    Columns columns = ((Matrix)items.Item("540000019").Specific).Columns;
                    columns.Item("PFSeries").Visible = false;
                    columns.Item("1320000129").Visible = true;
                }
            }
        }

        /// <summary>
        /// Events from any other form type are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "540010007";
    }
}
