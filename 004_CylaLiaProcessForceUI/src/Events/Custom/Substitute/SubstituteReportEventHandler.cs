/*
 * When the link arrow in the SubRevCode column of the DataMtx matrix is pressed, this handler
 * reads the row's SubCode from the form's Data table, looks up a value for it in @DORBEFEN_OIDT
 * and opens the item master data form with that value. HandleEvent limits handling to the
 * DORBEFEN_SubRep form type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_SubRep")]
    [Log]
    internal class SubstituteReportEventHandler : ApplicationItemEvent
    {
        public SubstituteReportEventHandler() : base()
        {
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Link presses in any other matrix or column keep their default behaviour.
            if (itemEvent.ItemUID != "DataMtx" || itemEvent.ColUID != "SubRevCode")
                return;
            SAPbouiCOM.Form subForm = itemEvent.CurrentForm;
            var dataSource = subForm.DataSources;
            var dataTables = dataSource.DataTables;
            var dtSubData = dataTables.Item("Data");
            var rows = dtSubData.Rows;
            try
            {
                // Matrix rows count from 1 and data table rows from 0, so matrix row 3 reads table
                // row 2.
                if (itemEvent.Row - 1 >= rows.Count) return;
                var subCode = (string)dtSubData.GetValue("SubCode", itemEvent.Row - 1);
                if (string.IsNullOrEmpty(subCode)) return;
                var item = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OIDT", "Code", "U_ItemCode", subCode);
                if (string.IsNullOrEmpty(item)) return;
                FormOpener.OpenMasterDataForm("DORBEFEN_1", item, API.Core.ObjectTypes.Item, false);
                // The default link action is cancelled only after the form has been opened.
                SetBubbleEvent(false);
            }
            finally
            {
                // The COM objects are released in reverse order of acquisition, including on early
                // returns.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dtSubData);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(subForm);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_SubRep";
            }
            catch
            {
                throw;
            }
        }
    }
}
