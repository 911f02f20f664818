/*
 * Extends the form of type "540010007" when it loads and then switches which header control and
 * which matrix column are shown, depending on a combo selection. HandleEvent limits the handler to
 * that form type. OnFormLoadAfter applies an XML form update and fills the "HeaderSeries" combo
 * and the matrix "PFSeries" column with series for "DORBEFEN_ManufacOrd" in add mode.
 * OnComboSelectAfter then shows either those two controls or the other pair.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3

{
    using PostSharp.Patterns.Diagnostics;

    [Log(ApplicationArea = "UI.Events.SAP.PW.St3")]
    public class ProcurmentWizzardStep3EventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");
            var matrix = itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix;
            // The column and the header combo get the same series list, so either one offers the
            // same choices.
            matrix.Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);

            var comboBox = itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as SAPbouiCOM.ComboBox;
            comboBox.ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Only a selection in combo "540000014" acts; selects in any other combo return
            // without changing the form.
            if (itemEvent.ItemUID != "540000014")
                return;
            var comboBox = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox;
            // The match is on the exact value text; any other value takes the else branch and
            // restores the other header item and column.
            if (comboBox.Selected.Value == "Production Order")
            {
                var items = itemEvent.CurrentForm.Items;
                items.Item("HeaderSeries").Visible = true;
                items.Item("1320000058").Visible = false;

                var columns = (items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns;
                columns.Item("PFSeries").Visible = true;
                columns.Item("1320000129").Visible = false;
            }
            else
            {
                var items = itemEvent.CurrentForm.Items;
                items.Item("HeaderSeries").Visible = false;
                items.Item("1320000058").Visible = true;

                var columns = (items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns;
                columns.Item("PFSeries").Visible = false;
                columns.Item("1320000129").Visible = true;
            }
        }

        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            // True only for form type "540010007", so the overrides above run only for that form.
            return itemEvent.FormTypeEx == "540010007";
        }
    }
}
