/*
 * Customises one SAP Business One form, type "540010007", by reacting to its item events.
 * HandleEvent picks out that form type, and the load and combo hooks then act on the form carried
 * by the event. After load, an XML layout is applied and series lists are filled. Choosing a
 * document type in one combo then switches between two sets of series controls.
 */
using System;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    /// <summary>
    /// PostSharp's Log aspect adds diagnostic tracing to the methods of this class.
    /// </summary>
    [Log]
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            { 
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The layout update comes first, and the series loads after it look up
                // HeaderSeries and the PFSeries matrix column. Both get the series of
                // "DORBEFEN_ManufacOrd" in sf_Add mode, which means the series offered when adding
                // a document.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
                (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
                (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
            }
            catch (Exception e)
            {
                // A bare throw rethrows the exception with its original stack trace, so the caller
                // still sees every failure.
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a selection in combo 540000014 changes anything; selections in other combos
                // are ignored.
                if (itemEvent.ItemUID == "540000014")
                {
                    // The value must match "Production Order" exactly. That value shows the
                    // HeaderSeries combo and PFSeries column and hides 1320000058 and column
                    // 1320000129; any other value does the reverse.
                    if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox).Selected.Value == "Production Order")
                    {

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
            catch (Exception e)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler takes only events whose FormTypeEx is "540010007", the same form type
            // passed to UpdateFormEx.
            bool retVal = itemEvent.FormTypeEx == "540010007";
            return retVal;
        }
    }
}
