/*
 * Handles item events for form type "540010007". After the form loads, it merges an XML definition
 * into the form and fills two series lists. When combo "540000014" changes, it swaps which series
 * controls are shown, custom or standard, depending on whether "Production Order" is selected.
 * HandleEvent decides which forms these handlers apply to.
 */
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        [Log(LogLevel.Debug)]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log(LogLevel.Debug)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the two series loads below, which look up "HeaderSeries" and the
            // "PFSeries" column on the form it has just updated.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
            (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
            (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
        }

        [Log(LogLevel.Debug)]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Selections in any other combo are ignored.
            if (itemEvent.ItemUID == "540000014")
            {
                // This is an exact, case-sensitive text match, so every other selected value goes
                // to the else branch.
                if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox).Selected.Value == "Production Order")
                {
                    // Each branch shows one header series item and hides the other, and does the
                    // same for the matrix columns.
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = true;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = false;


                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("PFSeries").Visible = true;
                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("1320000129").Visible = false;
                }
                else
                {
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = false;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = true;


                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("PFSeries").Visible = false;
                    (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("1320000129").Visible = true;
                }
            }
        }

        [Log(LogLevel.Debug)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool returnValue = false;
            // This is true only for that exact form type string.
            returnValue = itemEvent.FormTypeEx == "540010007";
            return returnValue;
        }
    }
}
