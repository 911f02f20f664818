/*
 * Adds series selection for a procurement wizard form: on load it applies an XML form update and
 * fills a matrix column and a header combo with document series. When combo 540000014 changes, it
 * shows either those series controls or items 1320000058 and column 1320000129. HandleEvent limits
 * all of this to form type 540010007.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The XML update runs first, and the series loads below then look up items by UID on
            // the updated form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");

            (itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
            (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {           
            // Selections in other combos are ignored.
            if (itemEvent.ItemUID == "540000014")
            {
                // Only an exact match on "Production Order" shows the series controls; any other
                // value takes the else branch.
                if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox).Selected.Value == "Production Order")
                {
                    // Each branch shows one pair and hides the other, so only one set of series
                    // controls is visible at a time.
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = true;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = false;
                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix).Columns.Item("PFSeries").Visible = true;
                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix).Columns.Item("1320000129").Visible =false;
                }
                else
                {
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = false;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = true;
                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix).Columns.Item("PFSeries").Visible = false;
                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix).Columns.Item("1320000129").Visible = true;
                }

            }

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Returns true only for form type 540010007, the same type passed to UpdateFormEx on
            // load.
            return (itemEvent.FormTypeEx == "540010007");
        }
    }
}
