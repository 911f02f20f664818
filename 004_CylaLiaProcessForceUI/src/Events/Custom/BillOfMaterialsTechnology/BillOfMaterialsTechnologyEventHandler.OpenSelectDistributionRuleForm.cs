/*
 * Opens the select-distribution-rule form for one row of the operation-resources grid on a
 * bill-of-materials technology form and fills it from that row. The grid's data table is first
 * copied into the parent form's main DB data source, and the BOM is then loaded from the form so
 * the row's resource can be found by U_LineNum. The opened form gets the parent form UID, the
 * resource position and the object type in its user data sources. The row's five distribution
 * codes then go to SelectDistributionRuleEventHandler.LoadDistributionRules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        
        /// <summary>
        /// row is a grid row index and ParentForm is the UID of the BOM technology form that holds
        /// the grid.
        /// </summary>
        void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm)
        {
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
            // The form active right after LoadForm is the one whose user data sources are written
            // below.
            var PrevForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                var OldBOMForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(ParentForm);
                PrevForm.Freeze(true);
                PrevForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;

                List<string> cflCharge = new List<string>();

                var mainBOMDBDataSource = OldBOMForm.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
                var oprResourcesGridDataTable = OldBOMForm.DataSources.DataTables.Item("OprRscGrdDT");
                
                var ignoreFields = new List<string>
                                   {
                                       "U_RtgCode",
                                       "U_OprCode",
                                       "U_RscCode",
                                       "U_RtgOprCode",
                                       "U_RtgOprRscCode"
                                   };
                // Runs before LoadFromForm, so that load sees the grid's current values, apart
                // from the five listed code columns.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprResourcesGridDataTable,
                                                                       mainBOMDBDataSource,
                                                                       ignoreFields);

                var oprResourcesGrd = OldBOMForm.Items.Item("OprRscGrd").Specific as SAPbouiCOM.Grid;
                // Converts the grid row to a data table row, since the two can differ.
                var currentRowInGrid = oprResourcesGrd.GetDataTableRowIndex(row);
                SAPbouiCOM.DataTable oprResourcesDataTable = oprResourcesGrd.DataTable;
                IBillOfMaterial oldBOM = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials);
                oldBOM.LoadFromForm(OldBOMForm);
                var lineNum = oprResourcesDataTable.GetValue("U_LineNum", currentRowInGrid);

                var rscs = oldBOM.RoutingOperationResources.FirstOrDefault(p => p.U_LineNum == lineNum);

                // If no resource matches, this throws, and the finally block still unfreezes the
                // form.
                if (rscs == null)
                    throw new Exception("Somethings wrong");

                // Stores the resource's CurrentPos plus one, so position 2 is written as "3".
                var BaseRow = (rscs as ChildBeans).CurrentPos + 1;
                PrevForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = BaseRow.ToString();
                // Adds the five codes in fixed order and keeps empty ones, so each array slot
                // lines up with one dimension.
                cflCharge.Add(oprResourcesDataTable.GetValue("U_OcrCode", currentRowInGrid).Trim());
                cflCharge.Add(oprResourcesDataTable.GetValue("U_OcrCode2", currentRowInGrid).Trim());
                cflCharge.Add(oprResourcesDataTable.GetValue("U_OcrCode3", currentRowInGrid).Trim());
                cflCharge.Add(oprResourcesDataTable.GetValue("U_OcrCode4", currentRowInGrid).Trim());
                cflCharge.Add(oprResourcesDataTable.GetValue("U_OcrCode5", currentRowInGrid).Trim());

                PrevForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.BillOfMaterialsTechnology.ToString();

                SelectDistributionRuleEventHandler.LoadDistributionRules(PrevForm, cflCharge.ToArray());
            }
            finally
            {
                PrevForm.Freeze(false);
                // Runs even when an exception escapes, so the event is always marked as not
                // bubbling.
                SetBubbleEvent(false);
            }
        }
    }
}
