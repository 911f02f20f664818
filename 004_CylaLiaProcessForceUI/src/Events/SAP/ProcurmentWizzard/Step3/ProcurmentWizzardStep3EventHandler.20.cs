/*
 * Adds series selection to forms of type "540010007". HandleEvent claims only events from that
 * form type. After the form loads, the form is updated from an XML layout, and two series pickers
 * are filled from the "DORBEFEN_ManufacOrd" object in add mode: the "PFSeries" column of matrix
 * "540000019" and the "HeaderSeries" combo. When combo "540000014" changes, "Production Order"
 * shows these pickers and hides item "1320000058" and column "1320000129". Any other value
 * reverses this.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    [Log]
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This runs before the series loading below, which looks up "HeaderSeries" and
            // "PFSeries" on the same form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007",
                "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
            ((SAPbouiCOM.Matrix) itemEvent.CurrentForm.Items
                .Item("540000019")
                .Specific).Columns
                .Item("PFSeries")
                .ValidValues.LoadSeries("DORBEFEN_ManufacOrd",
                    SAPbouiCOM.BoSeriesMode.sf_Add);
            ((SAPbouiCOM.ComboBox) itemEvent.CurrentForm.Items
                .Item("HeaderSeries")
                .Specific).ValidValues.LoadSeries("DORBEFEN_ManufacOrd",
                    SAPbouiCOM.BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "540000014")
            {
                // The test matches the exact text "Production Order". Every other selected value
                // takes the else branch.
                if (((SAPbouiCOM.ComboBox) itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific)
                    .Selected.Value == "Production Order")
                {
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = true;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = false;
                    ((SAPbouiCOM.Matrix) itemEvent.CurrentForm.Items.Item("540000019").Specific).Columns
                        .Item("PFSeries").Visible = true;
                    ((SAPbouiCOM.Matrix) itemEvent.CurrentForm.Items.Item("540000019").Specific).Columns
                        .Item("1320000129").Visible = false;
                }
                else
                {
                    // Each branch sets all four visibilities, so the form never shows both pickers
                    // for a row or for the header.
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = false;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = true;
                    ((SAPbouiCOM.Matrix) itemEvent.CurrentForm.Items.Item("540000019").Specific).Columns
                        .Item("PFSeries").Visible = false;
                    ((SAPbouiCOM.Matrix) itemEvent.CurrentForm.Items.Item("540000019").Specific).Columns
                        .Item("1320000129").Visible = true;
                }
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var retValue = false;
            // The comparison is exact and case-sensitive, so only this form type reaches the
            // handlers above.
            retValue = itemEvent.FormTypeEx == "540010007";
            return retValue;
        }
    }
}
