/*
 * Handles SAP Business One UI events for one form type. On form load it merges an XML layout into
 * the form and fills two series pickers. When a particular combo changes, it switches between
 * those added pickers and two existing items. HandleEvent reports which form type these handlers
 * apply to.
 */
using CylaLia.Core.Common.Details;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Merging the XML layout comes first, so any items it adds are on the form before the
        /// lookups below.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
            var matrix = (Matrix)itemEvent.CurrentForm.Items.Item("540000019").Specific;
            // The matrix column and the header combo both receive the same series list, loaded in
            // add mode.
            matrix.Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
            var cmb = (ComboBox)itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific;
            cmb.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Selections in any other combo on the form are ignored.
            if (itemEvent.ItemUID == "540000014")
            {
                // This is an exact text match; any other selected value takes the else branch.
                if ((((ComboBox)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Selected.Value) == "Production Order")
                {
                    // The two branches mirror each other, so one header item and one matrix column
                    // of each pair stay visible.
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = true;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = false;
                    var matrix = (Matrix)itemEvent.CurrentForm.Items.Item("540000019").Specific;
                    matrix.Columns.Item("PFSeries").Visible = true;
                    matrix.Columns.Item("1320000129").Visible = false;
                }
                else
                {
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = false;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = true;
                    var matrix = (Matrix)itemEvent.CurrentForm.Items.Item("540000019").Specific;
                    matrix.Columns.Item("PFSeries").Visible = false;
                    matrix.Columns.Item("1320000129").Visible = true;
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)

        {
            var result = false;

            // Only form type "540010007" yields true; every other form type yields false.
            switch (itemEvent.FormTypeEx)
            {
                case "540010007":
                    {
                        result = true;
                        break;
                    }
            }
            return result;
        }
    }
}
