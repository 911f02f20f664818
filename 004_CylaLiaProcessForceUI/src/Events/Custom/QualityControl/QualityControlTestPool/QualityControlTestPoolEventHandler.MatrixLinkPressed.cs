/*
 * Intercepts link-arrow clicks in the QctTsRMtx grid and opens a related record in place of the
 * default link action. Clicking the test protocol column reads that cell from SamplesDataTable,
 * looks up the matching Code in @DORBEFEN_OTCL and opens the test protocol master data form.
 * Clicking the sample, document number or status column reads U_QcTestNo from the same row, looks
 * up its DocEntry in @DORBEFEN_OQCT and opens the QC test document. Both branches fetch the same
 * chain of COM objects, show exceptions on the status bar, cancel bubbling and release those
 * objects in finally.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Layouts.QualityControl.QualityTest;
using CylaLia.Core.Translations;
using CylaLia.Core.Logging;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Models.Database;
using Microsoft.Win32;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    /// <summary>
    /// Handles item events only for forms of type DORBEFEN_QCPool.
    /// </summary>
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolEventHandler : ApplicationItemEvent
    {
        [Log("extreeme")]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clicks on any other item, or on any column not listed below, match no case, so
            // bubbling is left unchanged and the default link action still runs.
            if (itemEvent.ItemUID.Equals("QctTsRMtx"))
            {
                switch (itemEvent.ColUID)
                {
                    case "U_TestProtocolNo":
                        {
                            Form form = itemEvent.CurrentForm;
                            DataSource ds = form.DataSources;
                            DataTables dt = ds.DataTables;
                            Items items = form.Items;
                            DataTable samples = dt.Item("SamplesDataTable");
                            SAPbouiCOM.Item mtxItem = items.Item("QctTsRMtx");
                            // If the item is not a Grid, grd is null and the first call on it
                            // throws inside the try block, so the error reaches the status bar.
                            Grid grd = mtxItem.Specific as Grid;
                            try
                            {
                                string colUID = itemEvent.ColUID;
                                // Maps the clicked grid row to its data table row, so the value
                                // read below belongs to the row the user sees even if the display
                                // order differs.
                                int row = grd.GetDataTableRowIndex(itemEvent.Row);
                                // The grid column UID is used as the data table column name, so
                                // both must share the name U_TestProtocolNo.
                                dynamic ProcessCodeValue = samples.GetValue(colUID, row);
                                // An empty cell opens nothing, but the finally block still cancels
                                // the default action.
                                if (!string.IsNullOrEmpty(ProcessCodeValue))
                                {
                                    // Resolves the protocol number shown in the grid to the Code
                                    // key of @DORBEFEN_OTCL, which the master data form opens by.
                                    dynamic protocolCode = QueryManager.ExecuteSimpleQuery<string>("",
                                                    "@DORBEFEN_OTCL", "Code", "U_TestPrclCode",
                                                     ProcessCodeValue);
                                    // A protocol number with no matching row gives an empty
                                    // result, and nothing opens.
                                    if (!string.IsNullOrEmpty(protocolCode))
                                    {
                                        FormOpener.OpenMasterDataForm("DORBEFEN_51", protocolCode, API.Core.ObjectTypes.TestProtocol);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                                                                               BoMessageTime.bmt_Medium,
                                                                               BoStatusBarMessageType.smt_Error);
                            }
                            finally
                            {
                                // Runs on every path, including early exits and errors, so the
                                // default link action never runs and only this handler opens a
                                // form.
                                SetBubbleEvent(false);
                                // Released in finally so the COM references are freed even when
                                // the lookup or form opening throws.
                                Memory.ReleaseComObject(grd, mtxItem, samples, items, dt, ds, form);
                            }
                            break;
                        }
                    // These three columns all open the same QC test, found from the row's
                    // U_QcTestNo rather than from the clicked cell's own value.
                    case "U_SampleId":
                    case "DocNum":
                    case "U_TestStatus":
                        {
                            Form form = itemEvent.CurrentForm;
                            DataSource ds = form.DataSources;
                            DataTables dt = ds.DataTables;
                            Items items = form.Items;
                            DataTable samples = dt.Item("SamplesDataTable");
                            SAPbouiCOM.Item mtxItem = items.Item("QctTsRMtx");
                            Grid grd = mtxItem.Specific as Grid;

                            try
                            {
                                string colUID = "U_QcTestNo";
                                int row = grd.GetDataTableRowIndex(itemEvent.Row);
                                int qcTestNo;
                                qcTestNo = 0;
                                // Reading a value from an empty table would fail, so qcTestNo
                                // stays 0 and the warning below is shown instead.
                                if (samples.Rows.Count > 0)
                                {
                                    // TryParse leaves qcTestNo at 0 for blank or non-numeric text;
                                    // for example "15" gives 15 and a lookup, while "" gives 0 and
                                    // the warning.
                                    int.TryParse((string)samples.GetValue(colUID, row).ToString(), out qcTestNo);
                                }
                                // Zero or a negative number covers an empty table as well as a
                                // blank or unparsable test number, and each of these cases shows
                                // the lack-of-samples warning.
                                if (qcTestNo > 0)
                                {
                                    int docEntry = QueryManager.ExecuteSimpleQuery<int>(
                                                    "",
                                                    "@DORBEFEN_OQCT",
                                                    "DocEntry",
                                                    "U_QcTestNo",
                                                    qcTestNo.ToString()
                                                    );

                                    // A DocEntry of zero or less opens nothing and shows no
                                    // message.
                                    if (docEntry > 0)
                                    {
                                        // The document form is opened by its DocEntry, passed as a
                                        // string, not by the QC test number.
                                        FormOpener.OpenDocumentForm("DORBEFEN_OQCT", docEntry.ToString(), API.Core.ObjectTypes.QualityControlTest);
                                    }
                                }
                                else
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_QCPoolLackOfQCSamples"),
                                                                                   BoMessageTime.bmt_Medium,
                                                                                   BoStatusBarMessageType.smt_Warning);
                            }
                            catch (Exception ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                                                                               BoMessageTime.bmt_Medium,
                                                                               BoStatusBarMessageType.smt_Error);
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                                Memory.ReleaseComObject(grd, mtxItem, samples, items, dt, ds, form);
                            }
                            break;
                        }
                }
            }
        }
    }
}
