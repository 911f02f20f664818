/*
 * Adds production order series selection to form type 540010007. When the form loads, it passes
 * the form to FormUpdater with a layout XML, then fills two series selectors with the add-mode
 * series of DORBEFEN_ManufacOrd. Choosing a value in combo 540000014 switches which series
 * controls are shown. HandleEvent limits all of this to that one form type.
 */
using CylaLia.Core2.UI.Events;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.Tools.Attributes.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core2.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    [TraceAspect]
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Intentionally empty: nothing needs to happen before the form loads.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is updated from the layout XML before the HeaderSeries and PFSeries lookups
            // below; both lookups use the same form instance.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007",
                "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");

            // Both new selectors offer the add-mode series of the DORBEFEN_ManufacOrd object, so the
            // user picks a production order numbering series rather than a standard one.
            var xPurchaseWithProductionSeries = (((itemEvent.CurrentForm.Items.Item("540000019")).Specific) as Matrix).Columns.Item("PFSeries");
            xPurchaseWithProductionSeries.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);

            var xHeaderSeries = ((itemEvent.CurrentForm.Items.Item("HeaderSeries")).Specific) as ComboBox;
            xHeaderSeries.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only combo 540000014 is acted on; selections in any other combo are ignored.
            if (itemEvent.ItemUID == "540000014")
            {
                var xValue = ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific) as ComboBox).Selected.Value;

                // The comparison is exact and case-sensitive, so any other value, including a
                // different casing, falls into the else branch.
                if (xValue == "Production Order")
                {
                    // This branch and the else branch are mirror images, so exactly one control of
                    // each pair is visible: HeaderSeries or 1320000058 in the header, and PFSeries
                    // or 1320000129 in matrix 540000019.
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = true;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = false;

                    var xPurchaseWithProductionSeries = (((itemEvent.CurrentForm.Items.Item("540000019")).Specific) as Matrix).Columns.Item("PFSeries");
                    xPurchaseWithProductionSeries.Visible = true;

                    var xPurchaseWithProductionSeriesM = (((itemEvent.CurrentForm.Items.Item("540000019")).Specific) as Matrix).Columns.Item("1320000129");
                    xPurchaseWithProductionSeriesM.Visible = false;

                }
                else
                {
                    itemEvent.CurrentForm.Items.Item("HeaderSeries").Visible = false;
                    itemEvent.CurrentForm.Items.Item("1320000058").Visible = true;

                    var xPurchaseWithProductionSeries = (((itemEvent.CurrentForm.Items.Item("540000019")).Specific) as Matrix).Columns.Item("PFSeries");
                    xPurchaseWithProductionSeries.Visible = false;

                    var xPurchaseWithProductionSeriesM = (((itemEvent.CurrentForm.Items.Item("540000019")).Specific) as Matrix).Columns.Item("1320000129");
                    xPurchaseWithProductionSeriesM.Visible = true;

                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only when FormTypeEx is 540010007, the same type ID that is passed to
            // UpdateFormEx, so these overrides run for that form alone.
            return itemEvent.FormTypeEx == "540010007";
        }
    }
}
