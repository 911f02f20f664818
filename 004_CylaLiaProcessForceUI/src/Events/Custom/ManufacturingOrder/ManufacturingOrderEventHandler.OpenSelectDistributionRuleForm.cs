/*
 * Handles a distribution-rule choose-from-list on a manufacturing order form. It first reads OCR
 * codes already typed into the header field or matrix cell and tries to write them into the
 * document and show them. Only when nothing was typed, or that write returned false, does it open
 * the selection form. It then records the base form and row on that form, loads the order from the
 * parent form into a document bean, and collects the five OCR code fields of the header or chosen
 * line for LoadDistributionRules.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Helpers;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Common;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.Core.UI.Attributes;
using SdkDataSource = CylaLia.Core.UI.Tools.DataTableDbDataSourceTools;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.Core.DI.Database;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {


        /// <summary>
        /// cflUID chooses header, input item, co-product, resource or scrap; row is the 1-based
        /// matrix or grid row; ParentForm is the unique ID of the manufacturing order form.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID , int row, string ParentForm, ref PItemEvent itemEvent)
        {
            Form form = application.Forms.Item(ParentForm);
            string ocrCode = "";
            // "dstRulBox" is the header field; any other item is read as a matrix cell.
            if (itemEvent.ItemUID.Equals("dstRulBox"))
            {
                ocrCode = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromHeader(itemEvent);
            }
            else
            {
                ocrCode = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            }

            Boolean result = false;
            // An empty string means nothing was typed, so the direct write is skipped and result
            // stays false. An ItemUID other than the four listed also leaves result false.
            if (!(String.IsNullOrEmpty(ocrCode)))
            {
                if (itemEvent.ItemUID.Equals("dstRulBox"))
                {
                    result = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnHeader(ObjectTypes.ManufacturingOrder, itemEvent.Row, form, ocrCode);
                }
                else if (itemEvent.ItemUID.Equals("Items"))
                {
                    result = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.ManufacturingOrder, "Items", itemEvent.Row, form, ocrCode);
                }
                else if (itemEvent.ItemUID.Equals("CoProducts"))
                {
                    result = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.ManufacturingOrder, "CoProducts", itemEvent.Row, form, ocrCode);
                }
                else if (itemEvent.ItemUID.Equals("Scraps"))
                {
                    result = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.ManufacturingOrder, "Scraps", itemEvent.Row, form, ocrCode);
                }
            }
            // The selection form opens when nothing was typed or when writing the typed codes did
            // not succeed.
            if ((String.IsNullOrEmpty(ocrCode) || result == false))
            {
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                // This relies on LoadForm leaving the new selection form active, so activeForm is
                // that form and not the parent.
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    Form cflSourceForm = ConnectionHolder.Application.Forms.Item(ParentForm);
                    // The form stays frozen while its data sources are filled, and the finally
                    // block unfreezes it even if a step throws.
                    activeForm.Freeze(true);
                    // BaseFormDS and BaseRowDS tell the selection form which form and row to write
                    // its choice back to.
                    activeForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = form.UniqueID;
                    activeForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();

                    List<string> OrderedOcrCodes = new List<string>();
                    // An empty key gives a new bean that LoadFromForm then fills from the parent
                    // form's data sources.
                    IManufacturingOrder manufacturingOrder = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                    // Resource lines are edited in a grid bound to a DataTable, not to the DB data
                    // source. They are copied into "@DORBEFEN_MOR16" before LoadFromForm so the bean
                    // sees the current grid values. The routing and operation key columns are left
                    // out of the copy.
                    if (cflUID == "CFLOcrCodeR")
                    {
                        DataTable srcDataTable = cflSourceForm.DataSources.DataTables.Item("OprRscGrdDT");
                        DBDataSource srcDBDataSource = cflSourceForm.DataSources.DBDataSources.Item("@DORBEFEN_MOR16");
                        List<string> ExcludeColumns = new List<string>() { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
                        SdkDataSource.CopyDataTableToDBDataSource(srcDataTable, srcDBDataSource, ExcludeColumns);
                    }
                    (manufacturingOrder as UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));

                    // Each case sets BaseObjDS to the object type of the chosen part and adds
                    // U_OcrCode through U_OcrCode5 in that order, one per dimension. A cflUID
                    // matching no case leaves the list empty and BaseObjDS unset.
                    switch (cflUID)
                    {
                        case "CFLOcrCodeH":
                            activeForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.ManufacturingOrder.ToString();
                            OrderedOcrCodes.Add(manufacturingOrder.U_OcrCode);
                            OrderedOcrCodes.Add(manufacturingOrder.U_OcrCode2);
                            OrderedOcrCodes.Add(manufacturingOrder.U_OcrCode3);
                            OrderedOcrCodes.Add(manufacturingOrder.U_OcrCode4);
                            OrderedOcrCodes.Add(manufacturingOrder.U_OcrCode5);
                            break;
                        case "CFLOcrCodeI":
                            activeForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.ManufacturingOrderInputItem.ToString();
                            manufacturingOrder.Items.SetCurrentLine(row - 1);
                            OrderedOcrCodes.Add(manufacturingOrder.Items.U_OcrCode);
                            OrderedOcrCodes.Add(manufacturingOrder.Items.U_OcrCode2);
                            OrderedOcrCodes.Add(manufacturingOrder.Items.U_OcrCode3);
                            OrderedOcrCodes.Add(manufacturingOrder.Items.U_OcrCode4);
                            OrderedOcrCodes.Add(manufacturingOrder.Items.U_OcrCode5);
                            break;
                        case "CFLOcrCodeC":
                            activeForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.ManufacturingOrderCoItem.ToString();
                            manufacturingOrder.Coproducts.SetCurrentLine(row - 1);
                            OrderedOcrCodes.Add(manufacturingOrder.Coproducts.U_OcrCode);
                            OrderedOcrCodes.Add(manufacturingOrder.Coproducts.U_OcrCode2);
                            OrderedOcrCodes.Add(manufacturingOrder.Coproducts.U_OcrCode3);
                            OrderedOcrCodes.Add(manufacturingOrder.Coproducts.U_OcrCode4);
                            OrderedOcrCodes.Add(manufacturingOrder.Coproducts.U_OcrCode5);
                            break;
                        case "CFLOcrCodeR":
                            Grid grid = cflSourceForm.Items.Item("OprRscGrd").Specific as SAPbouiCOM.Grid;
                            DataTable dataTable = grid.DataTable;
                            // The grid row shown to the user can differ from the DataTable row, so
                            // it is mapped first; the DataTable's U_LineNum then links the grid
                            // line to the bean line.
                            int gridRow = grid.GetDataTableRowIndex(row);
                            int formline = dataTable.GetValue("U_LineNum", gridRow);
                            // Picks the first resource line in the bean whose U_LineNum equals the
                            // grid line's number.
                            IManufacturingOrderRoutingOperationResources item = (from p in manufacturingOrder.RoutingOperationResources
                                                                                 where (p as IUDOChildBean).U_LineNum == formline
                                                                                 select p).FirstOrDefault();
                            // For resources BaseRowDS is overwritten with the bean's current
                            // position plus one, because the grid row does not give the line's
                            // place in the bean; for example CurrentPos 4 stores "5".
                            int currentPos = (item as ChildBeans).CurrentPos + 1;
                            activeForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = currentPos.ToString();
                            OrderedOcrCodes.Add(item.U_OcrCode);
                            OrderedOcrCodes.Add(item.U_OcrCode2);
                            OrderedOcrCodes.Add(item.U_OcrCode3);
                            OrderedOcrCodes.Add(item.U_OcrCode4);
                            OrderedOcrCodes.Add(item.U_OcrCode5);
                            // BaseObjDS is set after the codes here, unlike the other cases; it is
                            // still written before LoadDistributionRules runs.
                            activeForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.ManufacturingOrderRoutingOprRes.ToString();
                            break;
                        case "CFLOcrCodeS":
                            activeForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.ManufacturingOrderScrap.ToString();
                            manufacturingOrder.Scraps.SetCurrentLine(row - 1);
                            OrderedOcrCodes.Add(manufacturingOrder.Scraps.U_OcrCode);
                            OrderedOcrCodes.Add(manufacturingOrder.Scraps.U_OcrCode2);
                            OrderedOcrCodes.Add(manufacturingOrder.Scraps.U_OcrCode3);
                            OrderedOcrCodes.Add(manufacturingOrder.Scraps.U_OcrCode4);
                            OrderedOcrCodes.Add(manufacturingOrder.Scraps.U_OcrCode5);
                            break;
                    }
                    // The array keeps the order built above, so its first element is dimension 1
                    // and its fifth is dimension 5.
                    SelectDistributionRuleEventHandler.LoadDistributionRules(activeForm, OrderedOcrCodes.ToArray());
                }
                finally
                {
                    activeForm.Freeze(false);
                    // Setting the bubble flag to false stops the choose-from-list event from going
                    // on to default processing; this happens only on the path that opened the
                    // selection form.
                    SetBubbleEvent(false);
                }

            }

        }
    }
}
