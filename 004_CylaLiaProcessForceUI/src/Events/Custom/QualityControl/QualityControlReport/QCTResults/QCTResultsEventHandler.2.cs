/*
 * Handles link-arrow presses in the dataView grid of the DORBEFEN_QCTR form. It reads the clicked
 * row of the QCTRDT data table and opens the linked document or master data form for the pressed
 * column. Each handled column cancels the default link action with SetBubbleEvent(false) after
 * opening its form. Any exception is caught and ignored, so a failed lookup leaves the event
 * bubbling unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlReport.QCTResults
{
    [EnableEvent("DORBEFEN_QCTR")]
    class QCTResultsEventHandler : ApplicationItemEvent
    {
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
                    DataTable dt = itemEvent.CurrentForm.DataSources.DataTables.Item("QCTRDT");
                    var row = itemEvent.Row;

                    string value = string.Empty;
                    if (itemEvent.ColUID == "QCTno")
                    {
                        // The cell is parsed as an integer and passed back as text; a non-numeric
                        // cell makes int.Parse throw, which the empty catch absorbs.
                        int code = int.Parse(dt.GetValue("QCTno", row));
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_OQCT", code.ToString(), ObjectTypes.pf_QCT);
                        base.SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "TestProt")
                    {
                        value = dt.GetValue("TestProt", row);
                        var findcolumn = "Code";
                        var queryfield = "U_TestPrclCode";
                        // The grid holds the protocol's U_TestPrclCode, and the master form is
                        // keyed by Code, so the code is translated through @DORBEFEN_OTCL first.
                        string masterCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", findcolumn, queryfield, value);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_51", masterCode, ObjectTypes.pf_TestPrcl, false);
                        base.SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "RevCode")
                    {
                        // The RevCode column opens the item master. The item is looked up by the
                        // row's ItemCode cell, not by the RevCode value, and its Code is used as
                        // the form key.
                        IItemDetails item = (IItemDetails)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_Item);
                        value = dt.GetValue("ItemCode", row);
                        item.GetByItemCode(value);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", item.Code, ObjectTypes.pf_Item, false);
                        base.SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "InsCode")
                    {
                        value = dt.GetValue("InsCode", row);
                        // The inspection code is translated to a DocEntry of @DORBEFEN_OINS by
                        // matching U_InsCode, and that DocEntry opens the result document form.
                        var docEntry = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OINS", "DocEntry", "U_InsCode", value);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_46", docEntry.ToString(), ObjectTypes.pf_Result);
                        base.SetBubbleEvent(false);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
