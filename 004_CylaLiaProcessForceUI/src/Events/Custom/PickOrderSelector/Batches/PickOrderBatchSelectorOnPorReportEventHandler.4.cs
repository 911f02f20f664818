/*
 * Opens the linked pick order or manufacturing order when a document-number link in the "results"
 * matrix is pressed. The clicked row's document number is read from the "Data" table and turned
 * into a DocEntry by a query. The matching document form is opened and the default link action is
 * cancelled.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_OnPorReport")]
    class PickOrderBatchSelectorOnPorReportEventHandler : ApplicationItemEvent
    {
        public PickOrderBatchSelectorOnPorReportEventHandler() : base()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_OnPorReport";
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "results" && itemEvent.ColUID=="PODocNum")
            {
                // The doc number is read from the "Data" DataTable at the clicked row, not from
                // the matrix cell.
                string docN;
                DataTable grid = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                docN = grid.GetValue("PODocNum",(int)itemEvent.Row);
                // Looks up DocEntry in @DORBEFEN_OPOR where DocNum equals the clicked number. The
                // int result becomes the key for FormOpener.
                string DocEntry = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OPOR", "DocEntry", "DocNum", docN).ToString();
                // The DataTable COM reference is released as soon as the number has been read.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(grid);

                FormOpener.OpenDocumentForm("DORBEFEN_24", DocEntry, ObjectTypes.PickOrder);

                // Cancels the default link action so only the form opened here appears.
                base.SetBubbleEvent(false);
            }

            // Same steps as the pick order link, but for the MODocNum column against
            // @DORBEFEN_OMOR, opening a manufacturing order form.
            if (itemEvent.ItemUID == "results" && itemEvent.ColUID == "MODocNum")
            {
                string docN;
                DataTable grid = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                docN = grid.GetValue("MODocNum", (int)itemEvent.Row);
                string DocEntry = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocEntry", "DocNum", docN).ToString();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(grid);

                FormOpener.OpenDocumentForm("DORBEFEN_6", DocEntry, ObjectTypes.ManufacturingOrder);

                base.SetBubbleEvent(false);
            }
        }
    }
}
