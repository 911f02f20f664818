/*
 * Refreshes a maintenance order template form's current-materials grid so it lists the route
 * materials of the template line whose number is held in the RTempMO user data source. Edits in
 * the grid for the previously shown template line are first merged into a document object read
 * from the form. The data table is then rebuilt from that document's route material lines for the
 * selected line, and a blank entry row is appended when needed. Finally the document is written
 * back to the form. The form stays frozen throughout, and the COM objects fetched here are
 * released before it unfreezes.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Enumerators;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CT = CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    partial class MaintenanceOrderTemplateUITools
    {
        /// <summary>
        /// When loadFromMatrix is false the grid is not flushed, so the data table stays empty
        /// after the clear below and no grid edits are merged; the flag is also passed on to
        /// LoadFromForm.
        /// </summary>
        internal static void LoadRouteMaterials(Form form, bool loadFromMatrix = true)
        {
            // Freezing stops repaints while the matrix and table are rebuilt; the finally block
            // unfreezes even on the early return or an exception.
            form.Freeze(true);
            Items items = form.Items;
            Item item = items.Item("CurrMat");
            Matrix routeMatrix = item.Specific as Matrix;

            DataSources dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable matDS = dataTables.Item("CurrMat");
            DataRows rows = matDS.Rows;

            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource uRMLCode = userDataSources.Item("RMLCode");
            UserDataSource uRMLDesc = userDataSources.Item("RMLDesc");
            UserDataSource uRMLClass = userDataSources.Item("RMLClass");
            UserDataSource uRTempMO = userDataSources.Item("RTempMO");

            try
            {
                // Code and description are blanked up front so they stay empty when the selected
                // line has no materials; the class value is only overwritten when a first matching
                // row is found.
                uRMLCode.ValueEx = "";
                uRMLDesc.ValueEx = "";
                rows.Clear();
                int tempLineNo = -1;
                // A missing or non-numeric value yields -1, meaning no template line is selected;
                // for example "3" gives 3 and "abc" gives -1.
                if (string.IsNullOrEmpty(uRTempMO.ValueEx) || !int.TryParse(uRTempMO.ValueEx, out tempLineNo))
                {
                    tempLineNo = -1;
                }

                // With no selection the matrix is reloaded from the just-cleared table, so it
                // shows empty, and nothing is merged into the document.
                if (tempLineNo < 0)
                {
                    routeMatrix.LoadFromDataSourceEx(false);
                    return;
                }

                if (loadFromMatrix)
                {
                    // The table was cleared above, so after this flush it holds exactly the rows
                    // shown in the grid, which belong to the previously selected template line.
                    routeMatrix.FlushToDataSource();
                }

                IMaintenanceOrderTemplate maintenance = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
                // Grid rows below are merged into this document, which LoadToForm writes back to
                // the form at the end.
                maintenance.LoadFromForm(form, loadFromMatrix);

                if (rows.Count > 0)
                {
                    // The first grid row's TemplateLineNo tells which template line the grid was
                    // showing before this call.
                    int currentTempLine = matDS.GetValue("TemplateLineNo", 0);
                    // Switching to another template line clears the matrix control only; the data
                    // table keeps the flushed rows for the merge below.
                    if (currentTempLine != tempLineNo)
                    {
                        routeMatrix.Clear();
                    }

                    // A grid tagged -1 belongs to no template line, so its rows are not merged.
                    if (currentTempLine != -1)
                    {
                        int cnt = maintenance.RouteMaterials.Count;
                        Dictionary<int, int> lineNumberToUDOLineIndex = new Dictionary<int, int>();
                        // The map goes from each line's U_LineNum to its document index, for that
                        // template line only; Dictionary.Add throws if two such lines share a
                        // U_LineNum.
                        for (var i = cnt - 1; i >= 0; i--)
                        {
                            maintenance.RouteMaterials.SetCurrentLine(i);

                            if (maintenance.RouteMaterials.U_TemplateLineNo == currentTempLine)
                            {
                                lineNumberToUDOLineIndex.Add(maintenance.RouteMaterials.U_LineNum, i);
                            }
                        }

                        var rowsCount = rows.Count;
                        for (var i = 0; i < rowsCount; i++)
                        {
                            int lineNo = -1;
                            int udoLine = -1;
                            var lineIdValue = matDS.GetValue("LineNo", i);
                            // Rows whose LineNo is 0 are skipped and never copied to the document.
                            if (!(lineIdValue == 0))
                            {
                                lineNo = lineIdValue;
                                var result = lineNumberToUDOLineIndex.TryGetValue(lineNo, out udoLine);
                                if (!result)
                                {
                                    // A row with no matching document line is written into the
                                    // document's last line, and Add is called once its fields are
                                    // set; for example with six lines and LineNo 9 unmapped, index
                                    // 5 is filled and then Add runs.
                                    udoLine = maintenance.RouteMaterials.Count - 1;
                                }
                                maintenance.RouteMaterials.SetCurrentLine(udoLine);
                                RouteMaterial rm = maintenance.RouteMaterials as RouteMaterial;
                                rm.U_TemplateLineNo = currentTempLine;
                                rm.U_ItemCode = matDS.GetValue("ItemCode", i);
                                rm.U_RevisionCode = matDS.GetValue("RevCode", i);
                                rm.U_ItemName = matDS.GetValue("ItemName", i);
                                rm.U_MICode = matDS.GetValue("MICode", i);
                                rm.U_MIName = matDS.GetValue("MIName", i);
                                rm.U_SerialNo = matDS.GetValue("SerialNo", i);
                                rm.U_EquipmentCard = matDS.GetValue("EQCard", i);
                                rm.U_Quantity = matDS.GetValue("Quantity", i);
                                rm.U_UoM = matDS.GetValue("UoM", i);
                                rm.U_WhsCode = matDS.GetValue("WhsCode", i);
                                rm.U_IssueType = matDS.GetValue("IssueType", i);
                                rm.U_Hours = matDS.GetValue("Hours", i);
                                rm.U_TotalHours = matDS.GetValue("TotalHours", i);

                                // Any Safety value other than "Y", including an empty one, is
                                // stored as tNO.
                                rm.U_Safety = matDS.GetValue("Safety", i) == "Y" ? YesNoType.tYES : YesNoType.tNO;

                                if (!result) 
                                {
                                    maintenance.RouteMaterials.Add();
                                }
                            }
                        }
                    }

                    // The table is emptied so it can be refilled from the document for the newly
                    // selected template line.
                    rows.Clear();
                }

                // Each document line tagged with tempLineNo becomes one table row, in document
                // order.
                int UDORCount = maintenance.RouteMaterials.Count;
                for (var i = 0; i < UDORCount; i++)
                {
                    maintenance.RouteMaterials.SetCurrentLine(i);
                    if (maintenance.RouteMaterials.U_TemplateLineNo == tempLineNo)
                    {
                        rows.Add();
                        int ri = rows.Count - 1;
                        // The material list code, description and class come from the first
                        // matching line only.
                        if (ri == 0) 
                        {
                            uRMLCode.ValueEx = maintenance.RouteMaterials.U_MaterialListCode;
                            uRMLDesc.ValueEx = maintenance.RouteMaterials.U_MaterialListDesc;
                            uRMLClass.ValueEx = maintenance.RouteMaterials.U_MaterialListClass;
                        }
                        // RowNo is 1-based, so the third matching line gets RowNo 3.
                        matDS.SetValue("RowNo", ri, ri + 1);
                        matDS.SetValue("LineNo", ri, maintenance.RouteMaterials.U_LineNum);
                        matDS.SetValue("TemplateLineNo", ri, maintenance.RouteMaterials.U_TemplateLineNo);
                        matDS.SetValue("ItemCode", ri, maintenance.RouteMaterials.U_ItemCode);
                        matDS.SetValue("RevCode", ri, maintenance.RouteMaterials.U_RevisionCode);
                        matDS.SetValue("ItemName", ri, maintenance.RouteMaterials.U_ItemName);
                        matDS.SetValue("MICode", ri, maintenance.RouteMaterials.U_MICode);
                        matDS.SetValue("MIName", ri, maintenance.RouteMaterials.U_MIName);
                        matDS.SetValue("SerialNo", ri, maintenance.RouteMaterials.U_SerialNo);
                        matDS.SetValue("EQCard", ri, maintenance.RouteMaterials.U_EquipmentCard);
                        // The invariant culture makes the conversion independent of the user's
                        // regional number format.
                        matDS.SetValue("Quantity", ri, Convert.ToDouble(maintenance.RouteMaterials.U_Quantity, System.Globalization.CultureInfo.InvariantCulture));
                        matDS.SetValue("UoM", ri, maintenance.RouteMaterials.U_UoM);
                        matDS.SetValue("WhsCode", ri, maintenance.RouteMaterials.U_WhsCode);
                        matDS.SetValue("IssueType", ri, maintenance.RouteMaterials.U_IssueType);
                        matDS.SetValue("Hours", ri, maintenance.RouteMaterials.U_Hours);
                        matDS.SetValue("TotalHours", ri, maintenance.RouteMaterials.U_TotalHours);
                        matDS.SetValue("Safety", ri, maintenance.RouteMaterials.U_Safety == YesNoType.tYES ? "Y" : "N");
                    }
                }
                maintenance.RouteMaterials.SetCurrentLine(maintenance.RouteMaterials.Count - 1);
                string lastItemCode = "";
                if (rows.Count > 0)
                    lastItemCode = matDS.GetValue("ItemCode", rows.Count - 1);
                // A blank entry row is appended when the table is empty or its last row has an
                // item code; if the last row's item code is already empty, no row is added.
                if (rows.Count == 0 || !string.IsNullOrEmpty(lastItemCode))
                {
                    SetEntryLine(maintenance.RouteMaterials);
                    // The document's entry line is tagged with the selected template line, so an
                    // entry typed into the blank row is later saved under that template line.
                    maintenance.RouteMaterials.U_TemplateLineNo = tempLineNo;
                    rows.Add();
                    int ri = rows.Count - 1;
                    // The new row gets only its line number and template line; its other columns
                    // are left for the user to fill in.
                    matDS.SetValue("LineNo", ri, maintenance.RouteMaterials.U_LineNum);
                    matDS.SetValue("TemplateLineNo", ri, maintenance.RouteMaterials.U_TemplateLineNo);
                }

                // The matrix shows the rebuilt table, and the merged document is then written back
                // so grid edits made for the previous template line remain on the form.
                routeMatrix.LoadFromDataSourceEx(false);
                maintenance.LoadToForm(form);
            }
            finally
            {
                // COM objects are released roughly in reverse order of how they were obtained, and
                // the form is unfrozen last, on the return and exception paths too.
                CT.Memory.ReleaseComObject(uRTempMO);
                CT.Memory.ReleaseComObject(uRMLClass);
                CT.Memory.ReleaseComObject(uRMLDesc);
                CT.Memory.ReleaseComObject(uRMLCode);
                CT.Memory.ReleaseComObject(userDataSources);
                CT.Memory.ReleaseComObject(rows);
                CT.Memory.ReleaseComObject(matDS);
                CT.Memory.ReleaseComObject(dataTables);
                CT.Memory.ReleaseComObject(dataSources);
                CT.Memory.ReleaseComObject(routeMatrix);
                CT.Memory.ReleaseComObject(item);
                CT.Memory.ReleaseComObject(items);
                form.Freeze(false);
            }
        }
    }
}
