/*
 * Handles item events for form type "540010007". After the form loads, it applies an XML form
 * update and loads the same series into two pickers. When combo "540000014" changes, it switches
 * which series controls are visible. HandleEvent filters by form type, so the other overrides run
 * only for that form.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form update runs before the series lookups below, which address "HeaderSeries"
            // and column "PFSeries" by UID.
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
            (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
            (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "540000014")
            {
                SAPbouiCOM.Items items = itemEvent.CurrentForm.Items;
                // Only the exact value "Production Order" shows the "HeaderSeries" and "PFSeries"
                // pickers. Any other selection hides them and shows item "1320000058" and column
                // "1320000129" instead.
                if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox).Selected.Value == "Production Order")
                {
                    items.Item("HeaderSeries").Visible = true;
                    items.Item("1320000058").Visible = false;
                    SAPbouiCOM.Columns cols = (items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns;
                    cols.Item("PFSeries").Visible = true;
                    cols.Item("1320000129").Visible = false;
                }
                else
                {
                    items.Item("HeaderSeries").Visible = false;
                    items.Item("1320000058").Visible = true;

                    SAPbouiCOM.Columns cols = (items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns;
                    cols.Item("PFSeries").Visible = false;
                    cols.Item("1320000129").Visible = true;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The match depends on the form type alone, not on the item UID.
            bool result = (itemEvent.FormTypeEx == "540010007");

            return result;
        }
    }
}
