/*
 * Opens the linked document when a user presses a link in the "results" matrix of the
 * DORBEFEN_OnPorReport form. The pressed order number is looked up to its DocEntry, that document
 * form opens, and the default link action is cancelled.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    using CylaLia.Core.Common;
    using CylaLia.Core.DI.Database;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.UI;
    using System.Runtime.InteropServices;

    [EnableEvent("DORBEFEN_OnPorReport")]
    internal class PickOrderBatchSelectorOnPorReportEventHandler : ApplicationItemEvent
    {
        public PickOrderBatchSelectorOnPorReportEventHandler() : base()
        {
            // Reads the resize layout from the form's XML, whose path is relative to the process's
            // current directory.
            this.InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            this.formresizer = new Core.UI.Tools.FormResizeInfo($@"{System.Environment.CurrentDirectory}/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_OnPorReport";
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "results" && itemEvent.ColUID == "PODocNum")
            {
                {
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    string docnum = dataTable.GetValue("PODocNum", itemEvent.Row);
                    // Finds the DocEntry of the @DORBEFEN_OPOR record with the row's DocNum,
                    // because the form is opened by that key.
                    string pickorderID = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OPOR", "DocEntry", "DocNum", docnum).ToString();
                    // The data table is a COM object, so its reference is released once the value
                    // is read.
                    Marshal.ReleaseComObject(dataTable);
                    FormOpener.OpenDocumentForm("DORBEFEN_24", pickorderID, ObjectTypes.PickOrder);
                    // Stops the press from going on to the default link handling.
                    this.SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "results" && itemEvent.ColUID == "MODocNum")
            {
                {
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    string docnum = dataTable.GetValue("MODocNum", itemEvent.Row);
                    // Same lookup, but against @DORBEFEN_OMOR for the manufacturing order column.
                    string workorderID = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocEntry", "DocNum", docnum).ToString();
                    Marshal.ReleaseComObject(dataTable);
                    FormOpener.OpenDocumentForm("DORBEFEN_6", workorderID, ObjectTypes.ManufacturingOrder);
                    this.SetBubbleEvent(false);
                }
            }
        }
    }
}
