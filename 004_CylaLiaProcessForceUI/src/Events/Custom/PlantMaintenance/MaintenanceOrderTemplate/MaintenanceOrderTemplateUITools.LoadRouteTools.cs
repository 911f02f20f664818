/*
 * Keeps the "CurrTools" matrix on a maintenance order template form in step with the template
 * document's route tool lines, so the grid lists only the tools of the template line whose number
 * sits in the "RTempMO" user data source. LoadRouteTools first writes whatever the grid was
 * showing back into the document, matching rows by their LineNo under the first row's
 * TemplateLineNo. It then refills the data table with the document lines of the current template
 * line and appends a blank entry row. Last, it pushes both the matrix and the document back to the
 * form. The form stays frozen for the whole run, and the COM objects fetched from it are released
 * in the finally block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Enumerators;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    partial class MaintenanceOrderTemplateUITools
    {
        /// <summary>
        /// When loadFromMatrix is false, the matrix is not flushed and the data table stays empty,
        /// so the write-back block is skipped; the flag is also passed on to LoadFromForm.
        /// </summary>
        internal static void LoadRouteTools(SAPbouiCOM.Form form, bool loadFromMatrix = true)
        {
            form.Freeze(true);
            var items = form.Items;
            var itemToolsMatrix = items.Item("CurrTools");
            var matrix = itemToolsMatrix.Specific as SAPbouiCOM.Matrix;
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("CurrTools");
            var rows = dataTable.Rows;
            var userDataSources = dataSources.UserDataSources;
            var currentTemplateUserDataSource = userDataSources.Item("RTempMO");

            try
            {
                // The table is emptied first; with loadFromMatrix true, the flush below refills it
                // from what the grid currently holds.
                rows.Clear();
                var currentTemplateNo = -1;
                // An empty or non-numeric value becomes -1, which means no template line is
                // selected.
                if (string.IsNullOrEmpty(currentTemplateUserDataSource.ValueEx) || !int.TryParse(currentTemplateUserDataSource.ValueEx, out currentTemplateNo))
                {
                    currentTemplateNo = -1;
                }

                if (currentTemplateNo < 0)
                {
                    // With no line selected, the matrix is loaded from the just-emptied table, so
                    // the grid shows no rows; the return still runs the finally block and
                    // unfreezes the form.
                    matrix.LoadFromDataSourceEx(false);
                    return;
                }
                if (loadFromMatrix)
                {
                    matrix.FlushToDataSource();
                }
                IMaintenanceOrderTemplate currentTemplate = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
                currentTemplate.LoadFromForm(form, loadFromMatrix);

                var rowCount = rows.Count;
                if (rowCount > 0)
                {
                    int firstRowLineNo = dataTable.GetValue("TemplateLineNo", 0);
                    if (firstRowLineNo != currentTemplateNo)
                    {
                        matrix.Clear();
                    }
                    // Rows tagged -1 belong to no template line, so nothing is written back for
                    // them.
                    if (firstRowLineNo != -1)
                    {
                        var currentTemplateNumberOfRouteTools = currentTemplate.RouteTools.Count;
                        // Maps each U_LineNum to its document index for the lines of that template
                        // line. Dictionary.Add throws if two such lines share a U_LineNum.
                        Dictionary<int, int> row2Index = new Dictionary<int, int>();
                        for (int j = currentTemplateNumberOfRouteTools - 1; j >= 0; j--)
                        {
                            currentTemplate.RouteTools.SetCurrentLine(j);
                            if (currentTemplate.RouteTools.U_TemplateLineNo == firstRowLineNo)
                            {
                                row2Index.Add(currentTemplate.RouteTools.U_LineNum, j);
                            }
                        }
                        for (int i = 0; i < rowCount; i++)
                        {
                            int row = -1;
                            int index = -1;
                            dynamic lineNoFromMatrix = dataTable.GetValue("LineNo", i);
                            // Rows with LineNo 0 are skipped and never reach the document.
                            if (!(lineNoFromMatrix == 0))
                            {
                                row = lineNoFromMatrix;

                                bool fetch = row2Index.TryGetValue(row, out index);


                                // A row whose LineNo matches no document line of that template
                                // line, such as the entry row once typed into, is written onto the
                                // last document line. Add() is then called after its fields are
                                // set.
                                if (!fetch)
                                    index = currentTemplate.RouteTools.Count - 1;

                                currentTemplate.RouteTools.SetCurrentLine(index);
                                (currentTemplate.RouteTools as RouteTool).U_TemplateLineNo = firstRowLineNo;
                                currentTemplate.RouteTools.U_ItemCode = dataTable.GetValue("ItemCode", i);
                                currentTemplate.RouteTools.U_RevisionCode = dataTable.GetValue("RevCode", i);
                                currentTemplate.RouteTools.U_ItemName = dataTable.GetValue("ItemName", i);
                                currentTemplate.RouteTools.U_MICode = dataTable.GetValue("MICode", i);
                                currentTemplate.RouteTools.U_MIName = dataTable.GetValue("MIName", i);
                                currentTemplate.RouteTools.U_SerialNo = dataTable.GetValue("SerialNo", i);
                                currentTemplate.RouteTools.U_EquipmentCard = dataTable.GetValue("EQCard", i);
                                currentTemplate.RouteTools.U_Description = dataTable.GetValue("Desc", i);
                                currentTemplate.RouteTools.U_Quantity = dataTable.GetValue("Quantity", i);
                                currentTemplate.RouteTools.U_UoM = dataTable.GetValue("UoM", i);
                                currentTemplate.RouteTools.U_WhsCode = dataTable.GetValue("WhsCode", i);
                                currentTemplate.RouteTools.U_IssueType = dataTable.GetValue("IssueType", i);
                                currentTemplate.RouteTools.U_Hours = dataTable.GetValue("Hours", i);
                                currentTemplate.RouteTools.U_TotalHours = dataTable.GetValue("TotalHours", i);
                                currentTemplate.RouteTools.U_MO = dataTable.GetValue("MO", i);
                                // The table keeps the duration as a string and Safety as "Y"/"N";
                                // any Safety value other than "Y" is stored as No.
                                currentTemplate.RouteTools.U_Duration = MaintenanceOrderTools.ConvertStringAsTimeSpan(dataTable.GetValue("MODuration", i));
                                currentTemplate.RouteTools.U_Safety = (dataTable.GetValue("Safety", i) == "Y") ? YesNoType.ynYes : YesNoType.ynNo;
                                if (!fetch)
                                    currentTemplate.RouteTools.Add();
                            }
                        }
                    }

                    // The table is emptied again so that it can be rebuilt for the current
                    // template line only.
                    rows.Clear();
                }

                var currentToolNumber = currentTemplate.RouteTools.Count;
                for (int i = 0; i < currentToolNumber; i++)
                {
                    currentTemplate.RouteTools.SetCurrentLine(i);
                    // Only lines tagged with the current template line become rows. RowNo is the
                    // 1-based position, so the third row added gets 3.
                    if (currentTemplate.RouteTools.U_TemplateLineNo == currentTemplateNo)
                    {
                        rows.Add(1);
                        var newLineIndex = rows.Count - 1;
                        dataTable.SetValue("RowNo", newLineIndex, (newLineIndex + 1));
                        dataTable.SetValue("LineNo", newLineIndex, currentTemplate.RouteTools.U_LineNum);
                        dataTable.SetValue("TemplateLineNo", newLineIndex, currentTemplate.RouteTools.U_TemplateLineNo);
                        dataTable.SetValue("ItemCode", newLineIndex, currentTemplate.RouteTools.U_ItemCode);
                        dataTable.SetValue("RevCode", newLineIndex, currentTemplate.RouteTools.U_RevisionCode);
                        dataTable.SetValue("ItemName", newLineIndex, currentTemplate.RouteTools.U_ItemName);
                        dataTable.SetValue("MICode", newLineIndex, currentTemplate.RouteTools.U_MICode);
                        dataTable.SetValue("MIName", newLineIndex, currentTemplate.RouteTools.U_MIName);
                        dataTable.SetValue("SerialNo", newLineIndex, currentTemplate.RouteTools.U_SerialNo);
                        dataTable.SetValue("EQCard", newLineIndex, currentTemplate.RouteTools.U_EquipmentCard);
                        dataTable.SetValue("Desc", newLineIndex, currentTemplate.RouteTools.U_Description);
                        // Quantity is converted with the invariant culture, so the result does not
                        // depend on the user's locale number format.
                        dataTable.SetValue("Quantity", newLineIndex, Convert.ToDouble(currentTemplate.RouteTools.U_Quantity, System.Globalization.CultureInfo.InvariantCulture));
                        dataTable.SetValue("UoM", newLineIndex, currentTemplate.RouteTools.U_UoM);
                        dataTable.SetValue("WhsCode", newLineIndex, currentTemplate.RouteTools.U_WhsCode);
                        dataTable.SetValue("IssueType", newLineIndex, currentTemplate.RouteTools.U_IssueType);
                        dataTable.SetValue("Hours", newLineIndex, currentTemplate.RouteTools.U_Hours);
                        dataTable.SetValue("TotalHours", newLineIndex, currentTemplate.RouteTools.U_TotalHours);
                        dataTable.SetValue("MO", newLineIndex, currentTemplate.RouteTools.U_MO);
                        dataTable.SetValue("MODuration", newLineIndex, MaintenanceOrderTools.ConvertTimeSpanAsString(currentTemplate.RouteTools.U_Duration));
                        dataTable.SetValue("Safety", newLineIndex, (currentTemplate.RouteTools.U_Safety == YesNoType.ynYes) ? "Y" : "N");
                    }
                }


                // Moves the document cursor to its last line before SetEntryLine works on the
                // collection.
                currentTemplate.RouteTools.SetCurrentLine(currentTemplate.RouteTools.Count - 1);

                string lastItemCodeLine = "";
                if (rows.Count > 0)
                {
                    lastItemCodeLine = dataTable.GetValue("ItemCode", rows.Count - 1);
                }
                // A blank row is added only if the table is empty or its last row has an item
                // code, so repeated calls don't stack blank rows. For example, with rows whose
                // ItemCodes are "A" and "", no row is added.
                if (rows.Count == 0 || !string.IsNullOrEmpty(lastItemCodeLine))// NOT EMPTY
                {
                    // The blank row takes its LineNo from the entry line (SetEntryLine). That line is tagged
                    // with the current template line so that a later write-back can match it.
                    SetEntryLine(currentTemplate.RouteTools);
                    currentTemplate.RouteTools.U_TemplateLineNo = currentTemplateNo;
                    rows.Add(1);
                    var newLineIndex = rows.Count - 1;
                    dataTable.SetValue("LineNo", newLineIndex, currentTemplate.RouteTools.U_LineNum);
                    dataTable.SetValue("TemplateLineNo", newLineIndex, currentTemplate.RouteTools.U_TemplateLineNo);
                }


                // The matrix is loaded from the rebuilt table, then the document is written to the
                // form, so the changes from the write-back reach the form as well.
                matrix.LoadFromDataSourceEx(false);
                currentTemplate.LoadToForm(form);
            }
            finally
            {
                // These releases run even when an exception is thrown, and the form is unfrozen
                // last so that it redraws in every case.
                Memory.ReleaseComObject(currentTemplateUserDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(itemToolsMatrix);
                Memory.ReleaseComObject(items);
                form.Freeze(false);
            }
        }

    }
}
