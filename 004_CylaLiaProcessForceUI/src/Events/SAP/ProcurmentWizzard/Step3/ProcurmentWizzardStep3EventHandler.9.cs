/*
 * Adds production-order series choices to form type 540010007 and switches which series controls
 * are shown. HandleEvent limits handling to that form type. After load, the form is extended from
 * an XML layout, and both the matrix column PFSeries and the HeaderSeries combo are filled with
 * series. When item 540000014 changes, picking "Production Order" shows these series controls and
 * hides item 1320000058 and column 1320000129. Any other pick reverses that.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    public class ProcurmentWizzardStep3EventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Runs before the series loads below, which look up PFSeries and HeaderSeries on the
            // same form.
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");

            (itemEvent.CurrentForm.Items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
            (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", SAPbouiCOM.BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "540000014")
            {
                // The match is an exact string comparison, so any other value takes the else
                // branch.
                if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ComboBox).Selected.Value == "Production Order")
                {
                    SAPbouiCOM.Items items = itemEvent.CurrentForm.Items;
                    items.Item("HeaderSeries").Visible = true;
                    items.Item("1320000058").Visible = false;
                    SAPbouiCOM.Columns columns = (items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns;
                    columns.Item("PFSeries").Visible = true;
                    columns.Item("1320000129").Visible = false;
                }
                else
                {
                    // Mirror of the branch above, so each selection leaves exactly one pair of
                    // series controls visible.
                    SAPbouiCOM.Items items = itemEvent.CurrentForm.Items;
                    items.Item("HeaderSeries").Visible = false;
                    items.Item("1320000058").Visible = true;
                    SAPbouiCOM.Columns columns = (items.Item("540000019").Specific as SAPbouiCOM.Matrix).Columns;
                    columns.Item("PFSeries").Visible = false;
                    columns.Item("1320000129").Visible = true;
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only forms of this type reach the overrides above.
            return itemEvent.FormTypeEx == "540010007";
        }
    }
}
