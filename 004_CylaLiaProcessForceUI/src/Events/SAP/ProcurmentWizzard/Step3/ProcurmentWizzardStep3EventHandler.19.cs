/*
 * Extends the SAP Business One form of type 540010007 when it loads, and toggles between its own
 * series controls and the built-in ones based on a combo choice. HandleEvent limits dispatch to
 * that form type. On load, the form is merged with an XML layout, and both the PFSeries matrix
 * column and the HeaderSeries combo are filled with add-mode series for the same object code.
 * Selecting a value in combo 540000014 then decides which set of controls is visible.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProcurmentWizzard.Step3
{
    public class ProcurmentWizzardStep3EventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the lookups below, which expect HeaderSeries and the PFSeries column to
            // exist on the form.
            Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "540010007", "UI/Forms/SAP/ProcurmentWizzard/procurmentWizzardForm.xml", "procWizzard");

            (itemEvent.CurrentForm.Items.Item("540000019").Specific as Matrix).Columns.Item("PFSeries").ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
            (itemEvent.CurrentForm.Items.Item("HeaderSeries").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_Add);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "540000014")
            {
                // Any value other than "Production Order" takes the else branch, which shows the
                // built-in header item 1320000058 and matrix column 1320000129 again.
                if ((itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as ComboBox).Selected.Value == "Production Order")
                {
                    var formItems = itemEvent.CurrentForm.Items;
                    formItems.Item("HeaderSeries").Visible = true;
                    formItems.Item("1320000058").Visible = false;
                    var poMatrixColumns = (formItems.Item("540000019").Specific as Matrix).Columns;
                    poMatrixColumns.Item("PFSeries").Visible = true;
                    poMatrixColumns.Item("1320000129").Visible = false;
                }
                else
                {
                    var formItems = itemEvent.CurrentForm.Items;
                    formItems.Item("HeaderSeries").Visible = false;
                    formItems.Item("1320000058").Visible = true;
                    var poMatrixColumns = (formItems.Item("540000019").Specific as Matrix).Columns;
                    poMatrixColumns.Item("PFSeries").Visible = false;
                    poMatrixColumns.Item("1320000129").Visible = true;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type 540010007 reach the handlers above.
            return itemEvent.FormTypeEx == "540010007";
        }
    }
}
