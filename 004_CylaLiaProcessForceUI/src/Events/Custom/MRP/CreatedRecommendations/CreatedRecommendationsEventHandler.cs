/*
 * Opens the document behind a clicked matrix link on the "DORBEFEN_CrOrders" form. It reads the
 * clicked row's DocId and DocType from the form's "Data" data table. It then opens a production
 * document form for "W", or a purchase request, purchase quotation, purchase order or stock
 * transfer request form for "R", "Q", "P" or "T". HandleEvent limits the handler to this form
 * type.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.CreatedRecommendations
{
    [EnableEvent("DORBEFEN_CrOrders")]
    class CreatedRecommendationsEventHandler : ApplicationItemEvent
    {
        public CreatedRecommendationsEventHandler()
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Data");
            var dataRows = dataTable.Rows;
            try
            {
                var rowCount = dataRows.Count;
                // itemEvent.Row is treated as one-based, so row 1 reads table index 0. A row past
                // the table's end returns early, but the finally block still runs.
                var row = itemEvent.Row - 1;
                if (row >= rowCount) return;
                string docId = dataTable.GetValue("DocId", row).ToString();
                string docType = dataTable.GetValue("DocType", row).ToString();

                // A row with an empty id or type opens nothing.
                if (String.IsNullOrEmpty(docId) || string.IsNullOrEmpty(docType)) return;

                // Any DocType other than these five letters opens nothing.
                if (docType == "W")
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_6", docId, API.Core.ObjectTypes.Production);
                }
                else if (docType == "R")
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_PurchaseRequest, "", docId);
                }
                else if (docType == "Q")
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_PurchaseQuotation, "", docId);
                }
                else if (docType == "P")
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_PurchaseOrder, "", docId);
                }
                else if (docType == "T")
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_StockTransfersRequest, "", docId);
                }
            }
            finally
            {
                // This runs on every path, including early returns, so the default link action is
                // always cancelled.
                SetBubbleEvent(false);
                // COM objects are released child-first, in reverse order of how they were obtained
                // from the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for the form type named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_CrOrders";
        }
    }
}
