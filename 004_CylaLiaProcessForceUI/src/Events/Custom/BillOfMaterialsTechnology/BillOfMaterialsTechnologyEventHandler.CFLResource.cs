/*
 * Handles a resource choice from a choice list on the operation-resource grid of a bill of
 * materials technology form. It pushes the form's grid data into its DB data sources, loads a bill
 * of materials from the form, and puts the first chosen resource on the clicked row's line. Each
 * further chosen resource goes on a new line of the same routing operation. It then writes the
 * document back to the form and rebuilds the grid. A failure on a single line shows a short status
 * bar warning and does not stop the other lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using Core = CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using BoEventTypes = SAPbouiCOM.BoEventTypes;
using Form = SAPbouiCOM.Form;
using Resources = CylaLia.ProcessForce.API.Resources;
using CylaLia.Forms.ManyMany.API;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionOrder.Helpers;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// dt holds the rows picked in the choice list, and itemEvent.Row is the index of the grid
        /// row whose resource cell opened it.
        /// </summary>
        private void CFLResource(PItemEvent itemEvent, SAPbouiCOM.DataTable dt)
        {
            IBillOfMaterial bean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterials);
            var form = itemEvent.CurrentForm;

            // Runs before LoadFromForm so that edits still held only in the grid's data tables
            // reach the loaded document.
            SaveAllDataTablesToDbDataSource(form, false);

            bean.LoadFromForm(form);

            var rowIndex = itemEvent.Row;
            var dtOperationResourceDT = form.DataSources.DataTables.Item("OprRscGrdDT");
            string RtgName = dtOperationResourceDT.GetValue("U_RtgCode", rowIndex).Trim();
            string OprCode = dtOperationResourceDT.GetValue("U_OprCode", rowIndex).Trim();
            int RtgOprCode = dtOperationResourceDT.GetValue("U_RtgOprCode", rowIndex);
            int RtgOprRscCode = dtOperationResourceDT.GetValue("U_RtgOprRscCode", rowIndex);
            int LineNum = dtOperationResourceDT.GetValue("U_LineNum", rowIndex);
            string RscCode = dtOperationResourceDT.GetValue("U_RscCode", rowIndex).Trim();

            if (!String.IsNullOrEmpty(RscCode) && RtgOprRscCode == 0)
            {
                RscCode = string.Empty;
            }
            else if (bean.RoutingOperationResources.Count(p => p.U_RtgOprCode == RtgOprCode && p.U_RtgCode == RtgName && p.U_OprCode == OprCode && p.U_RscCode == RscCode && p.U_RtgOprRscCode == RtgOprRscCode) == 0)
            {
                RscCode = bean.RoutingOperationResources.FirstOrDefault(p => p.U_RtgOprCode == RtgOprCode && p.U_RtgCode == RtgName && p.U_OprCode == OprCode && p.U_RtgOprRscCode == RtgOprRscCode).U_RscCode;
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The first picked row overwrites the resource on the existing line whose
                // U_LineNum equals the clicked row's line number; every later picked row is
                // handled by the else branch.
                if (i == 0)
                {
                    for (int j = 0; j < bean.RoutingOperationResources.Count; j++)
                    {
                        bean.RoutingOperationResources.SetCurrentLine(j);
                        if (bean.RoutingOperationResources.U_LineNum == LineNum)
                        {
                            try
                            {
                                string newRscCode = dt.GetValue("U_RscCode", i);
                                // When the picked code equals the current one, the code is blanked
                                // first, so the assignment below changes the value from empty
                                // rather than setting it to itself.
                                if (bean.RoutingOperationResources.U_RscCode == newRscCode)
                                {
                                    bean.RoutingOperationResources.U_RscCode = "";
                                }
                                bean.RoutingOperationResources.U_RscCode = newRscCode;
                            }
                            catch (Exception e)
                            {
                                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            }
                            // Stops at the first matching line, so only one line is changed even
                            // if several share that U_LineNum.
                            break;
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Moves to the last line and adds a new one only if that line already has
                        // a resource, so an empty trailing line is reused; for lines A, B, blank,
                        // the blank line takes the code.
                        bean.RoutingOperationResources.SetCurrentLine(bean.RoutingOperationResources.Count - 1);
                        if (!string.IsNullOrEmpty(bean.RoutingOperationResources.U_RscCode))
                            bean.RoutingOperationResources.Add();
                        // The routing, operation and routing-operation codes are copied from the
                        // clicked row, so the new line belongs to the same routing operation;
                        // U_LineNum and U_RtgOprRscCode are not set here.
                        bean.RoutingOperationResources.U_RtgCode = RtgName;
                        bean.RoutingOperationResources.U_OprCode = OprCode;
                        bean.RoutingOperationResources.U_RtgOprCode = RtgOprCode;
                        bean.RoutingOperationResources.U_RscCode = dt.GetValue("U_RscCode", i);
                    }
                    catch (Exception e)
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
                }
            }

            // The grid is cleared and rebuilt from @DORBEFEN_BOM16, keeping only the lines of this
            // routing operation, so newly added lines show up.
            dtOperationResourceDT.Rows.Clear();
            // The document is written back to the form first, so the DB data source read below
            // holds the lines changed above.
            bean.LoadToForm(form);
            var fillValues = new Dictionary<string, string>();
            fillValues.Add("U_RtgCode", RtgName);
            fillValues.Add("U_OprCode", OprCode);
            // Filter values are compared as text, so routing-operation code 3 is passed as "3".
            fillValues.Add("U_RtgOprCode", RtgOprCode.ToString());
            var formDBDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM16");
            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dtOperationResourceDT, formDBDataSource, fillValues);
            // Fills the RresourceName column of each rebuilt row by passing its U_RscCode to
            // GetResourceName.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dtOperationResourceDT, "U_RscCode", "RresourceName", GetResourceName);
        }
    }
}
