/*
 * Adds series selection to the form with type 540010007, and HandleEvent limits this handler to
 * that form type. After the form loads, extra items from an XML layout are merged in and two
 * series pickers are filled. Choosing a value in combo 540000014 then switches which pickers are
 * visible. The combo handler relies on the HeaderSeries combo and the PFSeries matrix column,
 * which the load step also uses.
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
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the series loads below, which look up the HeaderSeries and PFSeries
            // controls.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", @"UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");

            (itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
            (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "540000014")
            {
                // This is an exact, case-sensitive string match. Any other selected value shows
                // the standard controls instead.
                if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as ComboBox).Selected.Value == "Production Order")
                {
                    var items = itemEvent.CurrentForm.Items;
                    items.Item("HeaderSeries").Visible = true;
                    items.Item("1320000058").Visible = false;


                    var columns = (items.Item("540000019").Specific as Matrix).Columns;
                    columns.Item("PFSeries").Visible = true;
                    columns.Item("1320000129").Visible = false;
                }
                else
                {
                    var items = itemEvent.CurrentForm.Items;
                    items.Item("HeaderSeries").Visible = false;
                    items.Item("1320000058").Visible = true;


                    var columns = (items.Item("540000019").Specific as Matrix).Columns;
                    columns.Item("PFSeries").Visible = false;
                    columns.Item("1320000129").Visible = true;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returning true sends events to this handler only for this one form type.
            return itemEvent.FormTypeEx == "540010007";
        }
    }
}
