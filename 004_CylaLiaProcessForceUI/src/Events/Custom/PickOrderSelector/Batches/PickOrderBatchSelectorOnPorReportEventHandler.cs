/*
 * Handles item events for forms of type DORBEFEN_OnPorReport. Construction loads the form's resize
 * layout from XML. HandleEvent claims only events from that form type. On a link-arrow press in
 * the results grid's pick order or manufacturing order number column, it reads the row's DocNum
 * from the "Data" table and looks up its DocEntry in the matching user table. It then opens that
 * document's form and cancels default handling.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_OnPorReport")]
    class PickOrderBatchSelectorOnPorReportEventHandler : ApplicationItemEvent
    {
        public PickOrderBatchSelectorOnPorReportEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the current working directory, and any exception from
                // loading is rethrown, so it escapes the constructor.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"/UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
            }
            catch (Exception exception)
            {
                throw;
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Ordinal, case-sensitive match: a form type differing only in case is not
                // handled.
                bool result = itemEvent.FormTypeEx == "DORBEFEN_OnPorReport";

                return result;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the pick order column of the results grid is redirected; other
                // columns keep the default link behaviour.
                if (itemEvent.ItemUID == "results" && itemEvent.ColUID == "PODocNum")
                {
                    SAPbouiCOM.DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    // itemEvent.Row is used directly as the DataTable row index.
                    string docNum = dataTable.GetValue("PODocNum", itemEvent.Row);
                    // Finds the DocEntry whose DocNum equals the clicked value; the opener below
                    // takes DocEntry, not DocNum, as the document key.
                    int docEntry = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>("",
                        "@DORBEFEN_OPOR",
                        "DocEntry", "DocNum", docNum);
                    string id = docEntry.ToString();
                    // The COM data table is released once its value has been read, before the form
                    // opens.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dataTable);
                    FormOpener.OpenDocumentForm("DORBEFEN_24", id, ObjectTypes.PickOrder);
                    // Stops the default link action from also running for this click.
                    SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "results" && itemEvent.ColUID == "MODocNum")
                {
                    SAPbouiCOM.DataTable dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    string docNum = dataTable.GetValue("MODocNum", itemEvent.Row);
                    // Same lookup as for pick orders, against the manufacturing order table.
                    int docEntry = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>("",
                        "@DORBEFEN_OMOR",
                        "DocEntry", "DocNum", docNum);
                    string id = docEntry.ToString();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dataTable);
                    FormOpener.OpenDocumentForm("DORBEFEN_6", id, ObjectTypes.ManufacturingOrder);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }
    }
}
