/*
 * Handles choose-from-list picks on a bill-of-materials technology form for operation overlap
 * codes, operation properties and resource properties. Each handler calls
 * SaveAllDataTablesToDbDataSource, builds a fresh bill-of-materials document from the form, edits
 * its routing lines in memory, and writes the document back to the form. The two property handlers
 * then clear their grid's data table and refill it from the matching DB data source. The refill is
 * limited to rows with the picked row's routing and operation keys. Name columns are then filled
 * through lookup callbacks.
 */
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using System.Collections.Generic;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Matches the grid row against routing operation lines on routing code, routing-operation
        /// number and operation code. The first matching line gets the first picked operation as
        /// its overlay code. If no line matches, the document is written back unchanged.
        /// </summary>
        private void CFLOperationOverlaping(ChooseFromListEvent cflEvent, DataTable dt)
        {
            IBillOfMaterial bean = (IBillOfMaterial)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
            Form form = ConnectionHolder.Application.Forms.Item(cflEvent.FormUID);
            SaveAllDataTablesToDbDataSource(form);

            (bean as API.Core.UIUDOBean).LoadFromForm(form);

            // The event row indexes OprGrdDT, so the keys below come from the grid line the user
            // picked from.
            int row = cflEvent.Row;

            SAPbouiCOM.DataTable OprGrdDT = form.DataSources.DataTables.Item("OprGrdDT");

            string U_RtgCode = OprGrdDT.GetValue("U_RtgCode", row);
            string U_OprCode = OprGrdDT.GetValue("U_OprCode", row);
            int U_RtgOprCode = (int)OprGrdDT.GetValue("U_RtgOprCode", row);

            for (int i = 0; i < bean.RoutingOperations.Count; i++)
            {
                bean.RoutingOperations.SetCurrentLine(i);
                if (bean.RoutingOperations.U_RtgCode == U_RtgCode && bean.RoutingOperations.U_RtgOprCode == U_RtgOprCode && bean.RoutingOperations.U_OprCode == U_OprCode)
                {
                    // Only row 0 of the chosen rows is read, even when several operations were
                    // picked.
                    bean.RoutingOperations.U_OprOverlayCode = dt.GetValue("U_OprCode", 0);
                    break;
                }
            }

            (bean as API.Core.UIUDOBean).LoadToForm(form);
            // Runs after LoadToForm so the routing refresh sees the new overlay code.
            RefreshSelectedRouting(form);
        }
        /// <summary>
        /// Places each picked property as a property line of the grid row's routing operation.
        /// Example with picks P1, P2, P3: P1 fills the first blank matching line. P2 goes to the
        /// last line of the whole collection; if that line already has a code, a new line is
        /// appended first. P3 follows the same rule. If no blank matching line exists, P1 is not
        /// written.
        /// </summary>
        private void CFLOperationProperties(ChooseFromListEvent cflEvent, DataTable dt)
        {
            IBillOfMaterial bean = (IBillOfMaterial)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
            Form form = ConnectionHolder.Application.Forms.Item(cflEvent.FormUID);
            SaveAllDataTablesToDbDataSource(form);

            SAPbouiCOM.DataTable OperPrpDT = form.DataSources.DataTables.Item("OperPrpDT");

            string U_RtgCode = OperPrpDT.GetValue("U_RtgCode", cflEvent.Row);
            string U_OprCode = OperPrpDT.GetValue("U_OprCode", cflEvent.Row);
            int U_RtgOprCode = (int)OperPrpDT.GetValue("U_RtgOprCode", cflEvent.Row);

            (bean as API.Core.UIUDOBean).LoadFromForm(form);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string U_PrpCode = dt.GetValue("U_OprPrpCode", i);
                if (i == 0)
                {
                    for (int j = 0; j < bean.RoutingOperationProperties.Count; j++)
                    {
                        bean.RoutingOperationProperties.SetCurrentLine(j);
                        if (bean.RoutingOperationProperties.U_RtgCode == U_RtgCode && bean.RoutingOperationProperties.U_OprCode == U_OprCode && string.IsNullOrEmpty(bean.RoutingOperationProperties.U_PrpCode) && bean.RoutingOperationProperties.U_RtgOprCode == U_RtgOprCode)
                        {
                            // If the setter throws a UDOException, the message goes to the status
                            // bar and the loop tries the next blank matching line. Only a
                            // successful assignment stops the search.
                            try
                            {
                                bean.RoutingOperationProperties.U_PrpCode = U_PrpCode;
                            }
                            catch (UDOException ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                continue;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // This is the last line of the whole collection, not of this operation. If its
                    // property code is empty it is reused and given this operation's keys.
                    bean.RoutingOperationProperties.SetCurrentLine(bean.RoutingOperationProperties.Count - 1);
                    if (!string.IsNullOrEmpty(bean.RoutingOperationProperties.U_PrpCode))
                    {
                        bean.RoutingOperationProperties.Add();
                    }
                    bean.RoutingOperationProperties.U_RtgCode = U_RtgCode;
                    bean.RoutingOperationProperties.U_OprCode = U_OprCode;
                    bean.RoutingOperationProperties.U_RtgOprCode = U_RtgOprCode;
                    bean.RoutingOperationProperties.U_PrpCode = U_PrpCode;
                }
            }
            
            // The grid is emptied and rebuilt below, so it shows only this operation's property
            // lines.
            OperPrpDT.Rows.Clear();

            SAPbouiCOM.DBDataSource dbds = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM13");

            // The filter values are strings, so the integer routing-operation number is converted
            // with ToString.
            Dictionary<string, string> keys = new Dictionary<string, string>();
            keys.Add("U_RtgCode", U_RtgCode);
            keys.Add("U_OprCode", U_OprCode);
            keys.Add("U_RtgOprCode", U_RtgOprCode.ToString());

            (bean as API.Documents.BillOfMaterials.IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);
            
            // Runs after the document is loaded to the form, so the data source already holds the
            // newly added property lines.
            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(OperPrpDT, dbds, keys);

            // Fills the name columns from each row's property code and word code, using the lookup
            // methods passed in.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(OperPrpDT, "U_PrpCode", "PrpName", GetOperationPropertyName);
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(OperPrpDT, "U_WordCode", "WordName", GetWordNames);
        }

        private void CFLResourceProperties(ChooseFromListEvent cflEvent, DataTable dt)
        {
            IBillOfMaterial bean = (IBillOfMaterial)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
            Form form = ConnectionHolder.Application.Forms.Item(cflEvent.FormUID);
            SaveAllDataTablesToDbDataSource(form);

            SAPbouiCOM.DataTable ResPropDT = form.DataSources.DataTables.Item("ResPropDT");

            string U_RtgCode = ResPropDT.GetValue("U_RtgCode", cflEvent.Row);
            string U_OprCode = ResPropDT.GetValue("U_OprCode", cflEvent.Row);
            int U_RtgOprCode = ResPropDT.GetValue("U_RtgOprCode", cflEvent.Row);
            int U_RtOpRscCode = ResPropDT.GetValue("U_RtOpRscCode", cflEvent.Row);

            (bean as API.Core.UIUDOBean).LoadFromForm(form);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string U_PrpCode = dt.GetValue("U_RscPrpCode", i);
                if (i == 0)
                {
                    for (int j = 0; j < bean.RoutingsOperationResourceProperties.Count; j++)
                    {
                        bean.RoutingsOperationResourceProperties.SetCurrentLine(j);
                        // A line qualifies only when all four keys match and its property code is
                        // still empty.
                        if (bean.RoutingsOperationResourceProperties.U_RtgCode == U_RtgCode && bean.RoutingsOperationResourceProperties.U_OprCode == U_OprCode && string.IsNullOrEmpty(bean.RoutingsOperationResourceProperties.U_PrpCode) && bean.RoutingsOperationResourceProperties.U_RtgOprCode == U_RtgOprCode && bean.RoutingsOperationResourceProperties.U_RtOpRscCode == U_RtOpRscCode)
                        {
                            // On a UDOException the message is shown and the search moves to the
                            // next qualifying line.
                            try
                            {
                                bean.RoutingsOperationResourceProperties.U_PrpCode = U_PrpCode;
                            }
                            catch (UDOException ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                continue;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // Same rule as for operation properties: reuse the collection's last line if
                    // its code is empty, otherwise append one.
                    bean.RoutingsOperationResourceProperties.SetCurrentLine(bean.RoutingsOperationResourceProperties.Count - 1);
                    if (!string.IsNullOrEmpty(bean.RoutingsOperationResourceProperties.U_PrpCode))
                    {
                        bean.RoutingsOperationResourceProperties.Add();
                    }
                    bean.RoutingsOperationResourceProperties.U_RtgCode = U_RtgCode;
                    bean.RoutingsOperationResourceProperties.U_OprCode = U_OprCode;
                    bean.RoutingsOperationResourceProperties.U_RtgOprCode = U_RtgOprCode;
                    bean.RoutingsOperationResourceProperties.U_RtOpRscCode = U_RtOpRscCode;
                    bean.RoutingsOperationResourceProperties.U_PrpCode = U_PrpCode;
                }
            }
            // Cleared so the refill below leaves only this resource's property lines in ResPropDT.
            ResPropDT.Rows.Clear();

            SAPbouiCOM.DBDataSource dbds = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");

            Dictionary<string, string> keys = new Dictionary<string, string>();
            keys.Add("U_RtgCode", U_RtgCode);
            keys.Add("U_OprCode", U_OprCode);
            keys.Add("U_RtgOprCode", U_RtgOprCode.ToString());
            // The resource code is the fourth filter key, narrowing the grid to the picked
            // resource's lines.
            keys.Add("U_RtOpRscCode", U_RtOpRscCode.ToString());

            (bean as API.Documents.BillOfMaterials.IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);

            // Copies the filtered rows from the updated data source back into the grid table.
            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(ResPropDT, dbds, keys);
            
            // Fills the name columns from the property codes and word codes via the passed
            // lookups.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(ResPropDT, "U_PrpCode", "PrpName", GetResourcePropertyName);
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(ResPropDT, "U_WordCode", "WordName", GetWordNames);
        }
    }
}
