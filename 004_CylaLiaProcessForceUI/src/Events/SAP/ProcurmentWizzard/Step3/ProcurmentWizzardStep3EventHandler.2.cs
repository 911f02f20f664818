/*
 * Handles SAP Business One item events for form type "540010007". After the form loads, it applies
 * an XML form layout, then fills the custom series lists from the "DORBEFEN_ManufacOrd" object.
 * When the combo "540000014" changes, it swaps which series controls are visible. HandleEvent
 * decides whether this handler receives events at all.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    [Log]
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This runs before the series lookups below, which need the form to have a
                // "HeaderSeries" item and a "PFSeries" matrix column.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");

                var matrix = (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns;
                // Series are loaded in add mode for the "DORBEFEN_ManufacOrd" object, so the lists
                // match what a new production order could be numbered with.
                matrix.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);

                // The header combo gets the same add-mode series as the matrix column, so the
                // header and the rows offer the same numbering choices.
                var headerSeries = (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as SAPbouiCOM.ComboBox);

                headerSeries.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "540000014")
                {
                    // Choosing "Production Order" shows the custom series controls and hides the
                    // pair "1320000058" and "1320000129". Any other value, such as a purchase
                    // document type, reverses this, so only one pair is visible at a time.
                    if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox).Selected.Value == "Production Order")
                    {
                        var items = itemEvent.CurrentForm.Items;
                        items.Item("HeaderSeries").Visible = true;
                        items.Item("1320000058").Visible = false;
                        var matrixCol = ((items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns);
                        matrixCol.Item("PFSeries").Visible = true;
                        matrixCol.Item("1320000129").Visible = false;
                    }
                    else
                    {
                        var items = itemEvent.CurrentForm.Items;
                        items.Item("HeaderSeries").Visible = false;
                        items.Item("1320000058").Visible = true;
                        var matrixCol = ((items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns);
                        matrixCol.Item("PFSeries").Visible = false;
                        matrixCol.Item("1320000129").Visible = true;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from form type "540010007" reach the handlers above.
            return itemEvent.FormTypeEx == "540010007";
        }

    }
}
