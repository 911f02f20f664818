/*
 * Handles link-button presses in the "dataView" matrix of the DORBEFEN_QCTR results form, opening
 * the record the clicked cell refers to. Each handled column reads one value from the form's
 * QCTRDT data table at the event's row. That value is either used directly or first turned into a
 * key by a database lookup or an item-details load. The matching form is then opened through
 * FormOpener. SetBubbleEvent(false) is called only after a form has been opened.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlReport.QCTResults
{
    /// <summary>
    /// Subscribes this handler to events from forms of type DORBEFEN_QCTR, the quality-control results
    /// report.
    /// </summary>
    [EnableEvent("DORBEFEN_QCTR")]
    internal class QCTResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Uses string.Equals, so the match is ordinal and case-sensitive: only the exact form type
        /// "DORBEFEN_QCTR" is handled.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_QCTR");
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "dataView")
                {
                    // The event's row index is used directly as the data-table row, so QCTRDT rows
                    // must stay in the same order as the matrix rows.
                    var dataSource = itemEvent.CurrentForm.DataSources.DataTables.Item("QCTRDT");
                    var rowIndex = itemEvent.Row;

                    string documentNo;

                    if (itemEvent.ColUID == "QCDocNum")
                    {
                        documentNo = dataSource.GetValue("QCTno", rowIndex);
                        // The int.Parse and ToString round trip normalizes the key, for example
                        // "0042" becomes "42". Non-numeric text throws, so no form opens and
                        // SetBubbleEvent(false) is never reached.
                        var QCTno = int.Parse(documentNo);
                        FormOpener.OpenDocumentForm("DORBEFEN_OQCT", QCTno.ToString(), ObjectTypes.otQualityControlDocument);
                        SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "QCTno")
                    {
                        documentNo = dataSource.GetValue("QCTno", rowIndex);
                        var QCTno = int.Parse(documentNo);
                        FormOpener.OpenDocumentForm("DORBEFEN_OQCT", QCTno.ToString(), ObjectTypes.otQualityControlDocument);
                        SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "TestProt")
                    {
                        string TestPrclId = dataSource.GetValue("TestProt", rowIndex);
                        // Passes the @DORBEFEN_OTCL table, the "Code" column, the "U_TestPrclCode"
                        // column and the row's TestProt value, and opens the returned string as
                        // the master-data key.
                        var TestPrclCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", TestPrclId);
                        FormOpener.OpenMasterDataForm("DORBEFEN_51", TestPrclCode, ObjectTypes.otTestProcedureCl, false);
                        SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "RevCode")
                    {
                        // The RevCode cell itself is not read; the item details are found from the
                        // row's ItemCode, and their Code becomes the form key.
                        IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemDetails);
                        string ItemCode = dataSource.GetValue("ItemCode", rowIndex);
                        itemDetails.GetByItemCode(ItemCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code, ObjectTypes.otItemDetails, false);
                        SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "InsCode")
                    {
                        string InsCode = dataSource.GetValue("InsCode", rowIndex);
                        // The lookup returns an int DocEntry, which is converted to a string to
                        // open the inspection document.
                        var InsEntry = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OINS", "DocEntry", "U_InsCode", InsCode);
                        FormOpener.OpenDocumentForm("DORBEFEN_46", InsEntry.ToString(), ObjectTypes.otInspectionDocument);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
