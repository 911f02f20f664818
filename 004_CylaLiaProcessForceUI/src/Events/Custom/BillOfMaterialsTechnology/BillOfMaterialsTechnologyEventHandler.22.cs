/*
 * Adds the rows picked in the output grid of the Bill of Materials Technology form as output lines
 * of the chosen routing operation. The form is loaded into a bill-of-materials document, one line
 * is appended per selected row with a ratio that fills what remains of that item's share, and the
 * ratios are passed to CalculateRatioAuto. The document is then written back to the form and the
 * selected-outputs table is rebuilt from the document's data source. The form stays frozen
 * throughout, and its COM wrappers are released at the end.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using System.Linq;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    /// <summary>
    /// OBOMTech - Bill Of Materials  Technology
    /// </summary>
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        #region Button

        #region Inputs

        #region AddSelected

        /// <summary>
        /// Needs a routing, a routing operation and at least one selected grid row, and warns on
        /// the status bar and stops if any is missing. The finally block still runs on these early
        /// returns, so the form is unfrozen.
        /// </summary>
        private void AddItemToSelectedItemsOUT(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items formItems = null;
            SAPbouiCOM.Item selOutItem = null;
            Grid selOut = null;
            try
            {
                // Freezing stops the form from redrawing while the grid, data tables and form mode
                // are changed, and the finally block undoes it.
                form.Freeze(true);

                formItems = form.Items;
                selOutItem = formItems.Item("OBOutGrd");
                selOut = selOutItem.Specific as Grid;
                UserDataSource d_RtgOprDS = form.DataSources.UserDataSources.Item("RtgOprDS");

                if (String.IsNullOrEmpty(form.DataSources.UserDataSources.Item("OBRtgUDS").Value))
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectRoutingFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                if (String.IsNullOrEmpty(d_RtgOprDS.Value))
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectOperationFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                if (selOut.Rows.SelectedRows.Count == 0) {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                // The document is filled from the form's current data, so the new lines join any
                // lines already on the form and are not saved to the database here.
                var doc = UdoFactoryClass.CreateDocument(
                   String.Empty,
                   CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                (doc as UIUDOBean).LoadFromForm(form);

                // Collects one routing, item type and base line key per added line and hands them
                // to CalculateRatioAuto. Selecting two rows with the same key adds that key twice.
                List<Tuple<string, ManufacturingComponentType, int>> KeyListInput = new  List<Tuple<string, ManufacturingComponentType, int>>();           
                // The operation data source holds the routing code and the operation number joined
                // by a semicolon. The part after it is trimmed and parsed as an integer.
                var RtgOpr = d_RtgOprDS.Value.Split(';');
                string rtgCode = RtgOpr[0];
                int RtgOprCode = Convert.ToInt32(RtgOpr[1].Trim());

                // Moves to the last input/output line and appends a fresh one only if that line is
                // already filled, so an empty trailing line is reused, not left blank.
                doc.RoutingsOperationInputOutput.SetCurrentLine(doc.RoutingsOperationInputOutput.Count - 1);


                if (doc.RoutingsOperationInputOutput.IsRowFilled())
                {
                    doc.RoutingsOperationInputOutput.Add();
                }

                DataTable dt_SelOut = selOut.DataTable;

                for (int i = 0; i< selOut.Rows.SelectedRows.Count; i++)
                {
                    // Selected rows are read in the order the user picked them, and each is mapped
                    // to its data table row because grid rows and data table rows can differ.
                    int row = selOut.GetDataTableRowIndex(selOut.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder));
                    string itemCode = dt_SelOut.GetValue("U_ItemCode", row);
                    int baseLine = dt_SelOut.GetValue("U_BaseLine", row);
                    string itemTypeStr = dt_SelOut.GetValue("ItemType", row);

                    // Maps the grid's type codes to component types. Any code outside the four
                    // listed keeps the MainItem default.
                    ManufacturingComponentType itemType = ManufacturingComponentType.MainItem;
                    switch (itemTypeStr)
                    {
                        case "CP":
                            itemType = ManufacturingComponentType.ConfigurableItem;
                            break;
                        case "SC":
                            itemType = ManufacturingComponentType.ScrapItem;
                            break;
                        case "PH":
                            itemType = ManufacturingComponentType.ByProductItem;
                            break;
                        case "IT":
                            itemType = ManufacturingComponentType.MainItem;
                            break;
                    }
                // The operation code comes from the routing operation whose routing and operation
                // number match the selection.
                string oprCode = doc.RoutingOperations.FirstOrDefault(p => p.U_RtgOprCode == RtgOprCode && p.U_RtgCode == rtgCode).U_OprCode ;
                // Sums the ratios already given to lines with the same item type, base line and
                // routing, across all operations, including lines added earlier in this loop.
                double currentRatioSum = doc.RoutingsOperationInputOutput.Where(x => x.U_ItemType == itemType && x.U_BaseLine == baseLine && x.U_RtgCode == rtgCode).Sum(q => q.U_Ratio);

                doc.RoutingsOperationInputOutput.U_RtgCode = rtgCode;
                doc.RoutingsOperationInputOutput.U_OprCode = oprCode;
                doc.RoutingsOperationInputOutput.U_RtgOprCode = RtgOprCode;
                doc.RoutingsOperationInputOutput.U_ItemCode = itemCode;
                doc.RoutingsOperationInputOutput.U_Direction = ItemDirection.Output;
                doc.RoutingsOperationInputOutput.U_BaseLine = baseLine;
                // The new line takes whatever share is left. An existing sum of 0.4 gives a ratio
                // of 0.6, and any sum above 1 or below 0 gives 0.
                doc.RoutingsOperationInputOutput.U_Ratio = (currentRatioSum > 1 || currentRatioSum < 0 ) ? 0 : 1-currentRatioSum;
                // The quantity is the component's full quantity for this base line scaled by the
                // same remaining share. With a full quantity of 50 and a sum of 0.4, the result is
                // 30, or 0 when the sum is out of range.
                doc.RoutingsOperationInputOutput.U_Quantity = (currentRatioSum > 1 || currentRatioSum < 0 ) ? 0 : doc.GetFullQuantityOfMOComponent(itemTypeStr, baseLine) * ( 1 - currentRatioSum );
                doc.RoutingsOperationInputOutput.U_ItemType = itemType;
                KeyListInput.Add(Tuple.Create(doc.RoutingsOperationInputOutput.U_RtgCode, doc.RoutingsOperationInputOutput.U_ItemType, doc.RoutingsOperationInputOutput.U_BaseLine));
                // Adding after the fields are set leaves the next iteration working on a new line.
                doc.RoutingsOperationInputOutput.Add();

            }

                // Runs after all lines are added so every affected key is handled in one pass.
                CalculateRatioAuto(doc, KeyListInput);


                (doc as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);

                // The selected-outputs table is cleared and refilled only with this routing's,
                // this operation's output lines ("O") from the document's data source, so it
                // matches the document just loaded to the form.
                DataTable dt_SelOutput = form.DataSources.DataTables.Item("OBSelOut");
                Dictionary<string, string> DictFillInput = new  Dictionary<string, string>();
                DictFillInput.Add("U_RtgCode", rtgCode);
                DictFillInput.Add("U_RtgOprCode", RtgOprCode.ToString());
                DictFillInput.Add("U_Direction", "O");
                DBDataSource UDO_DBDS_Output = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM14");

                dt_SelOutput.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt_SelOutput, UDO_DBDS_Output, DictFillInput);
                
                int rowsOut = dt_SelOutput.Rows.Count;
                // Fills the sequence number and item name that the data source copy does not
                // provide. Rows whose type is not one of the four codes keep their copied values.
                for (int i = 0; i < rowsOut; i++)
                {
                    string itemCode = dt_SelOutput.GetValue("U_ItemCode", i);
                    string itemTypeStr = dt_SelOutput.GetValue("U_ItemType", i);
                    int baseLine = dt_SelOutput.GetValue("U_BaseLine", i);

                    switch (itemTypeStr)
                    {
                        case "CP":
                            Tuple<int, string> NumberAtSequence    = GetSequence(doc, baseLine, itemCode, itemTypeStr);
                            dt_SelOutput.SetValue("U_Sequence", i, NumberAtSequence.Item1.ToString());
                            dt_SelOutput.SetValue("ItemName",i,NumberAtSequence.Item2.ToString());
                            break;
                        case "SC":
                            Tuple<int, string> NumberAtSequence2    = GetSequence(doc, baseLine, itemCode, itemTypeStr);
                            dt_SelOutput.SetValue("U_Sequence", i, NumberAtSequence2.Item1.ToString());
                            dt_SelOutput.SetValue("ItemName",i,NumberAtSequence2.Item2.ToString());
                            break;
                        case "PH":
                            Tuple<int, string> NumberAtSequence3    = GetSequence(doc, baseLine, itemCode, itemTypeStr);
                            dt_SelOutput.SetValue("U_Sequence", i, NumberAtSequence3.Item1.ToString());
                            dt_SelOutput.SetValue("ItemName",i,NumberAtSequence3.Item2.ToString());
                            break;
                        case "IT":
                            Tuple<int, string> NumberAtSequence4    = GetSequence(doc, baseLine, itemCode, itemTypeStr);
                            dt_SelOutput.SetValue("U_Sequence", i, NumberAtSequence4.Item1.ToString());
                            dt_SelOutput.SetValue("ItemName",i,NumberAtSequence4.Item2.ToString());
                            break;
                    }
                };

                // Moving from OK to update mode marks the form as changed so the new lines can be
                // saved. Other modes, such as add mode, are left as they are.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                form.Freeze(false);
                // Releases the grid, its item and the items collection, and skips any that were
                // never obtained because an earlier step failed.
                if (selOut != null) CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selOut);
                if (selOutItem != null) CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selOutItem);
                if (formItems != null) CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItems);
            }
        }

        #endregion AddSelected

        #endregion Inputs

        #endregion Button
    }
}
