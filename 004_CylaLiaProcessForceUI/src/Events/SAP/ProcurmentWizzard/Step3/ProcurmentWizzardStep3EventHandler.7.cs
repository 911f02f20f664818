/*
 * Adds series selection to SAP Business One forms of type "540010007" and toggles which series
 * controls are visible. HandleEvent claims only that form type. After load, the form is updated
 * from the XML layout, then series for "DORBEFEN_ManufacOrd" in add mode are loaded into both the
 * matrix column "PFSeries" and the combo "HeaderSeries". Later selections in combo "540000014"
 * switch between those two controls and items "1320000058" and column "1320000129".
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    using global::PostSharp.Patterns.Diagnostics;

    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        #region Event Handlers

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This update runs before the two lookups below that fetch "540000019" and
            // "HeaderSeries" by ID.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", @"UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
            (itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
            (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "540000014")
            {
                // The match is exact and case-sensitive, so any other value takes the else branch.
                if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as ComboBox).Selected.Value == "Production Order")
                {
                    Items items = itemEvent.CurrentForm.Items;
                    items.Item("HeaderSeries").Visible = true;
                    // Each branch shows one header control and hides the other, keeping exactly
                    // one of the pair visible.
                    items.Item("1320000058").Visible = false;

                    Columns columns = (items.Item("540000019").Specific as Matrix).Columns;
                    columns.Item("PFSeries").Visible = true;
                    columns.Item("1320000129").Visible = false;
                }
                else
                {
                    Items items = itemEvent.CurrentForm.Items;
                    items.Item("HeaderSeries").Visible = false;
                    items.Item("1320000058").Visible = true;

                    Columns columns = (items.Item("540000019").Specific as Matrix).Columns;
                    columns.Item("PFSeries").Visible = false;
                    columns.Item("1320000129").Visible = true;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The type string compared here is the same one passed to UpdateFormEx.
            return itemEvent.FormTypeEx == "540010007";
        }
        #endregion
    }
}
