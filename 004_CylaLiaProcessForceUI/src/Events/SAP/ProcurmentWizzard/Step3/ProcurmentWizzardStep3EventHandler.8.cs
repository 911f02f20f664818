/*
 * Adds series selection to forms of type 540010007 and toggles which series controls are shown.
 * HandleEvent matches events to that form type. After load, the form is updated from an XML
 * definition and both the HeaderSeries combo and the matrix column PFSeries get their series
 * lists. When combo 540000014 changes, its selected value decides whether those series controls or
 * the items 1320000058 and column 1320000129 are visible.
 */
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

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
            Items items = itemEvent.CurrentForm.Items;
            Matrix matrix = items.Item("540000019").Specific as Matrix;
            // The matrix column and the header combo are both filled from the same series key in
            // add mode, so both offer the same choices.
            matrix.Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
            ComboBox headerSeries = items.Item("HeaderSeries").Specific as ComboBox;
            headerSeries.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "540000014")
            {
                ComboBox comboBox = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as ComboBox;
                // This is an exact, case-sensitive string match, so any other value takes the else
                // branch.
                if (comboBox.Selected.Value == "Production Order")
                {
                    Items items = itemEvent.CurrentForm.Items;
                    items.Item("HeaderSeries").Visible = true;
                    items.Item("1320000058").Visible = false;
                    Matrix matrix = items.Item("540000019").Specific as Matrix;
                    matrix.Columns.Item("PFSeries").Visible = true;
                    matrix.Columns.Item("1320000129").Visible = false;
                }
                else
                {
                    // This mirrors the branch above with each visibility flag inverted.
                    var items = itemEvent.CurrentForm.Items;
                    items.Item("HeaderSeries").Visible = false;
                    items.Item("1320000058").Visible = true;
                    var matrix = items.Item("540000019").Specific as Matrix;
                    matrix.Columns.Item("PFSeries").Visible = false;
                    matrix.Columns.Item("1320000129").Visible = true;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only when the form's type string is exactly 540010007.
            return itemEvent.FormTypeEx == "540010007";
        }
    }
}
