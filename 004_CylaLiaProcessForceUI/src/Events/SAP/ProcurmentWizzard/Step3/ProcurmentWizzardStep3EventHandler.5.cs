/*
 * Customises a procurement wizard form in the SAP Business One UI. HandleEvent limits this handler
 * to form type "540010007". After the form loads, the handler applies an XML form layout and fills
 * series choices for "DORBEFEN_ManufacOrd". When combo "540000014" changes, it switches between
 * the production series controls and the standard ones.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    [Log(AttributeExclude = true)]
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        [Log(AttributeExclude = false, SubscribeLevel = LogLevel.Warning, UnsubscribeLevel = LogLevel.Debug, Exclude = false)]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

        [Log(AttributeExclude = false, SubscribeLevel = LogLevel.Warning, UnsubscribeLevel = LogLevel.Debug, Exclude = false)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This runs first, so the "PFSeries" column and "HeaderSeries" combo are only looked
            // up after it.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
            var matrix = itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix;
            var pfSeriesColumn = matrix.Columns.Item("PFSeries");
            // sf_Add loads the series that are valid in add mode, and the matrix column and the
            // header combo get the same list.
            pfSeriesColumn.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);

            var srderserComboBox = itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as ComboBox;
            srderserComboBox.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
        }

        [Log(AttributeExclude = false, SubscribeLevel = LogLevel.Warning, UnsubscribeLevel = LogLevel.Debug, Exclude = false)]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "540000014")
            {
                var plannedOrderType = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as ComboBox).Selected.Value;
                // The selected Value, not its description, is compared with this literal, so any
                // other value counts as non-production.
                var isProduction = plannedOrderType == "Production Order";
                var items = itemEvent.CurrentForm.Items;
                // When production is selected, HeaderSeries and PFSeries are shown and
                // "1320000058" and "1320000129" are hidden; otherwise it is the reverse.
                items.Item("HeaderSeries").Visible = isProduction;
                items.Item("1320000058").Visible = !isProduction;

                var matrix = items.Item("540000019").Specific as Matrix;
                var columns = matrix.Columns;
                columns.Item("PFSeries").Visible = isProduction;
                columns.Item("1320000129").Visible = !isProduction;
            }
        }

        [Log(AttributeExclude = false, SubscribeLevel = LogLevel.Warning, UnsubscribeLevel = LogLevel.Debug, Exclude = false)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from form type "540010007" reach the overrides above, the same type that
            // is passed to UpdateFormEx.
            return itemEvent.FormTypeEx == "540010007";
        }
    }
}
