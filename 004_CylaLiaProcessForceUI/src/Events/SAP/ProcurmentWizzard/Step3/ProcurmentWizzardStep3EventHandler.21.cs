/*
 * Adapts the procurement wizard's step 3 form. After the form loads, it merges an XML form
 * definition into the form. It then fills two series pickers, the HeaderSeries combo and the
 * PFSeries matrix column, with the "DORBEFEN_ManufacOrd" series in add mode. A later combo
 * selection switches between these two pickers and the standard controls 1320000058 and
 * 1320000129, so only one set is visible at a time. HandleEvent limits all of this to form type
 * "540010007".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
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
            //Update Form
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007",
                "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");

            (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("PFSeries")
                .ValidValues
                .LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
            (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries(
                "DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the combo with UID 540000014 drives the switch. Selections in any other combo
            // are ignored.
            if (itemEvent.ItemUID == "540000014")
            {
                // The match is an exact string comparison. Any value other than "Production Order"
                // goes to the else branch and restores the standard series controls.
                if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox)
                    .Selected.Value == "Production Order")
                {
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = true;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = false;
                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns
                        .Item("PFSeries").Visible = true;
                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns
                        .Item("1320000129").Visible = false;
                }
                else
                {
                    // This mirrors the branch above item for item, so the two pickers and the two
                    // standard controls are never visible together.
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = false;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = true;
                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns
                        .Item("PFSeries").Visible = false;
                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns
                        .Item("1320000129").Visible = true;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The base event code calls this to decide whether the overrides run for an event.
            return itemEvent.FormTypeEx == "540010007";
        }
    }
}
