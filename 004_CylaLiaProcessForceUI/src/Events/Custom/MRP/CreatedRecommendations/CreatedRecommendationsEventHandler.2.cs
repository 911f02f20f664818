/*
 * Handles link-button presses in the matrix of forms of type "DORBEFEN_CrOrders": HandleEvent
 * limits this handler to that form type. The before-press handler reads the clicked row from the
 * form's "Data" data table and opens the document that row points to, choosing the form by a
 * one-letter type code. The default link action is always cancelled, and the COM objects it
 * fetched are released in the reverse of the order they were taken.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;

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
            var Form = itemEvent.CurrentForm;
            var DataSource = Form.DataSources;
            var DataTables = DataSource.DataTables;
            var DataTable = DataTables.Item("Data");
            var Rows = DataTable.Rows;
            try
            {
                var RowsCount = Rows.Count;
                // The event row is one-based and the data table is zero-based, so matrix row 1
                // reads table row 0; a row past the table's end returns early.
                var RowId = itemEvent.Row - 1;
                if (RowId >= RowsCount)
                {
                    return;
                }

                string DocEntry = DataTable.GetValue("DocId", RowId).ToString();
                string LinkObjectType = DataTable.GetValue("DocType", RowId).ToString();

                // With no key or no type there is nothing to open; returning here still runs the
                // finally block.
                if (string.IsNullOrEmpty(DocEntry) || string.IsNullOrEmpty(LinkObjectType))
                {
                    return;
                }

                // "W" opens the custom form through FormOpener, the other codes open standard
                // forms by DocEntry, and any other code opens nothing.
                if (LinkObjectType == "W")
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_6", DocEntry, ObjectTypes.pf_IndividualOrder);
                }
                else if (LinkObjectType == "R")
                {
                    ConnectionHolder.Application.OpenForm((BoFormObjectEnum)BoLinkedObjectType.lf_PurchaseRequest, String.Empty, DocEntry);
                }
                else if (LinkObjectType == "Q")
                {
                    ConnectionHolder.Application.OpenForm((BoFormObjectEnum)BoLinkedObjectType.lf_PurchaseQuotation, String.Empty, DocEntry);
                }
                else if (LinkObjectType == "P")
                {
                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_PurchaseOrder, String.Empty, DocEntry);
                }
                else if (LinkObjectType == "T")
                {
                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_StockTransfersRequest, String.Empty, DocEntry);
                }
            }
            finally
            {
                // Sitting in finally, this suppresses the default link handling on every path,
                // including early returns and exceptions.
                SetBubbleEvent(false);
                Memory.ReleaseComObject(Rows);
                Memory.ReleaseComObject(DataTable);
                Memory.ReleaseComObject(DataTables);
                Memory.ReleaseComObject(DataSource);
                Memory.ReleaseComObject(Form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CrOrders";
        }
    }
}
