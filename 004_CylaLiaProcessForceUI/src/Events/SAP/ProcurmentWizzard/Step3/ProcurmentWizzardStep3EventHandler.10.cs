/*
 * Adds series handling to the form whose type is "540010007" and no other, as HandleEvent selects.
 * After the form loads, its layout is updated from an XML file and the "DORBEFEN_ManufacOrd"
 * series are loaded into a header combo box and a matrix column. Later, choosing an order type
 * switches between this series pair and a second header item and matrix column.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.HelperClasses;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.WindowsManagement;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Does nothing here, so all setup happens in OnFormLoadAfter.
        /// </summary>
        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the series loads below, so those loads act on the updated form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", @"UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
            // by default order type is Production Order
            (itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
            (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
        }

        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            //choose series depends on Order type
            if (itemEvent.ItemUID == "540000014")
            {
                // Compares the selected value's text exactly, so any other value, whatever the
                // order type, takes the else branch.
                if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as ComboBox).Selected.Value == "Production Order")
                {
                    // Both branches are mirror images: each shows one header item and one matrix
                    // column and hides the other pair, so only one series choice is visible at a
                    // time.
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = true;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = false;

                    var matrix = itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix;
                    var seriesPFColumn = matrix.Columns.Item("PFSeries");
                    seriesPFColumn.Visible = true;

                    var seriesSAPColumn = matrix.Columns.Item("1320000129");
                    seriesSAPColumn.Visible = false;
                }
                else
                {
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = false;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = true;

                    var matrix = itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix;
                    var seriesPFColumn = matrix.Columns.Item("PFSeries");
                    seriesPFColumn.Visible = false;

                    var seriesSAPColumn = matrix.Columns.Item("1320000129");
                    seriesSAPColumn.Visible = true;
                }
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose form type equals "540010007" reach the overrides above.
            return itemEvent.FormTypeEx == "540010007";
        }
    }
}
