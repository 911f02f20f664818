/*
 * Builds and shows the route parts of a plant maintenance schedule form. GetTemplateData copies a
 * maintenance order template into the schedule's route template, task, checklist, material and
 * tool lines. It links the child lines to their parent through line numbers read before each Add.
 * LoadMaterial and LoadTools later filter on those links (U_TemplateLineNo) to fill the CurrMat
 * and CurrTools matrices for one chosen route template line. ChangeFolder retargets the form
 * settings to the matrix of the tab being opened, and IsItemManagedBySerialNo reads an item's
 * serial-number flag. COM objects taken from the UI are released in finally blocks, in the reverse
 * order they were obtained.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using System;
using System.Globalization;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    internal partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the template by code, fills the route template line at templateRowNo from its
        /// header, then appends the template's tasks (each with its matching checklists), materials
        /// and tools to the schedule.
        /// </summary>
        private void GetTemplateData(string templateCode, ISchedule udo, int templateRowNo)
        {
            IMaintenanceOrderTemplate tmpl = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PF_MaintenanceOrderTemplate);
            // A nonzero GetByKey result is treated as "not found" and the method returns without
            // touching udo.
            if (tmpl.GetByKey(templateCode) != 0)
                return;

            udo.RouteTemplates.SetCurrentLine(templateRowNo);
            udo.RouteTemplates.U_Sequence = udo.RouteTemplates.Select(x => x.U_Sequence).Max() + 10;
            udo.RouteTemplates.U_TemplateCode = templateCode;
            udo.RouteTemplates.U_JobScope = tmpl.U_JobScope;
            udo.RouteTemplates.U_MICode = tmpl.U_MICode;
            udo.RouteTemplates.U_Description = tmpl.U_MIName;
            udo.RouteTemplates.U_MIExclude = tmpl.U_MIExclude;
            udo.RouteTemplates.U_Dependent = tmpl.U_MODependent;
            udo.RouteTemplates.U_Duration = tmpl.U_Duration;
            udo.RouteTemplates.U_HoursPerDay = tmpl.U_HoursPerDay;
            udo.RouteTemplates.U_MOPriority = tmpl.U_MOPriority;


            // Read before Add so it names the line just filled. This value becomes
            // U_TemplateLineNo on every task, material and tool copied below, and LoadMaterial and
            // LoadTools select rows by it.
            int templateLineNr = udo.RouteTemplates.U_LineNum;
            udo.RouteTemplates.Add();


            foreach (var task in tmpl.Tasks)
            {
                // Each child collection is filled the same way: the last line (Count - 1) is
                // written, then Add is called.
                udo.RouteTasks.SetCurrentLine(udo.RouteTasks.Count - 1);
                udo.RouteTasks.U_TemplateLineNo = templateLineNr;
                udo.RouteTasks.U_TaskCode = task.U_TaskCode;
                udo.RouteTasks.U_TaskName = task.U_TaskName;
                udo.RouteTasks.U_Trade = task.U_Trade;
                udo.RouteTasks.U_EstimatedDuration = task.U_EstimatedDuration;
                udo.RouteTasks.U_PeopleRequired = task.U_PeopleRequired;
                // Captured before Add so that checklists of this task can point at it through
                // U_RouteTaskLineNum.
                int tskLineNr = udo.RouteTasks.U_LineNum;
                udo.RouteTasks.Add();

                // The whole checklist collection is scanned once per task, keeping only entries
                // whose template task line matches this task. This maps the template's
                // task-to-checklist link onto the schedule's own task line numbers.
                foreach (var chcklist in tmpl.Checklists)
                {
                    if (chcklist.U_TaskLineNum != task.U_LineNum)
                        continue;

                    udo.RouteChecklists.SetCurrentLine(udo.RouteChecklists.Count - 1);
                    udo.RouteChecklists.U_RouteTaskLineNum = tskLineNr;
                    udo.RouteChecklists.U_CheckCode = chcklist.U_CheckCode;
                    udo.RouteChecklists.U_CheckScope = chcklist.U_CheckScope;
                    udo.RouteChecklists.U_Type = chcklist.U_Type;
                    udo.RouteChecklists.U_RequiredEntry = chcklist.U_RequiredEntry;
                    udo.RouteChecklists.U_MeterType = chcklist.U_MeterType;
                    udo.RouteChecklists.U_Findings = chcklist.U_Findings;
                    udo.RouteChecklists.U_Done = chcklist.U_Done;
                    udo.RouteChecklists.U_MICode = chcklist.U_MICode;
                    udo.RouteChecklists.U_FollowUp = chcklist.U_FollowUp;
                    udo.RouteChecklists.U_SourceFollowUp = chcklist.U_SourceFollowUp;
                    udo.RouteChecklists.U_MemoFollowUp = chcklist.U_MemoFollowUp;
                    udo.RouteChecklists.U_Remarks = chcklist.U_Remarks;
                    udo.RouteChecklists.Add();
                }
            }

            foreach (var material in tmpl.Materials)
            {
                udo.RouteMaterials.SetCurrentLine(udo.RouteMaterials.Count - 1);
                udo.RouteMaterials.U_TemplateLineNo = templateLineNr;
                // Material list code, name and class come from the template header, so every
                // material line of one template carries the same three values.
                udo.RouteMaterials.U_MaterialListCode = tmpl.U_MaterialListCode;
                udo.RouteMaterials.U_MaterialListDesc = tmpl.U_MaterialListName;
                udo.RouteMaterials.U_MaterialListClass = tmpl.U_MaterialListClass;
                udo.RouteMaterials.U_ItemCode = material.U_ItemCode;
                udo.RouteMaterials.U_RevisionCode = material.U_RevisionCode;
                udo.RouteMaterials.U_ItemName = material.U_ItemName;
                udo.RouteMaterials.U_Quantity = material.U_Quantity;
                udo.RouteMaterials.U_UoM = material.U_UoM;
                udo.RouteMaterials.U_WhsCode = material.U_WhsCode;
                udo.RouteMaterials.U_IssueType = material.U_IssueType;
                udo.RouteMaterials.Add();
            }

            foreach (var tool in tmpl.Tools)
            {
                udo.RouteTools.SetCurrentLine(udo.RouteTools.Count - 1);
                udo.RouteTools.U_TemplateLineNo = templateLineNr;
                udo.RouteTools.U_ItemCode = tool.U_ItemCode;
                udo.RouteTools.U_ItemName = tool.U_ItemName;
                udo.RouteTools.U_MICode = tool.U_MICode;
                udo.RouteTools.U_MIName = tool.U_MIName;
                udo.RouteTools.U_SerialNo = tool.U_SerialNo;
                udo.RouteTools.U_Description = tool.U_Description;
                udo.RouteTools.U_Quantity = tool.U_Quantity;
                udo.RouteTools.U_Hours = tool.U_Hours;
                udo.RouteTools.U_TotalHours = tool.U_TotalHours;
                udo.RouteTools.U_MO = tool.U_MO;
                udo.RouteTools.Add();
            }
        }

        /// <summary>
        /// Queries OITM for the ManSerNum of the given item code. It returns false when no row
        /// matches and true only when the flag equals "Y".
        /// </summary>
        private bool IsItemManagedBySerialNo(string itemCode)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "OITM";
            qm.SetSimpleResultFields("ManSerNum");
            qm.SetSimpleWhereFields("ItemCode");

            // The using block disposes the result set once the flag has been read.
            using (var r = qm.ExecuteSimpleParameters("", itemCode))
            {
                if (r.RecordCount == 0)
                    return false;
                return r.Fields.Item("ManSerNum").Value == "Y";
            }
        }

        /// <summary>
        /// Reports whether any of the three route subfolders (Route1Tab, Route2Tab, Route3Tab) is
        /// currently selected.
        /// </summary>
        private bool IsAnySelected(SAPbouiCOM.Items items)
        {
            var f1 = items.Item("Route1Tab");
            var f2 = items.Item("Route2Tab");
            var f3 = items.Item("Route3Tab");
            var fs1 = f1.Specific as SAPbouiCOM.Folder;
            var fs2 = f2.Specific as SAPbouiCOM.Folder;
            var fs3 = f3.Specific as SAPbouiCOM.Folder;

            try
            {
                // The result is computed before the finally block releases the folder and item
                // wrappers.
                return fs1.Selected || fs2.Selected || fs3.Selected;
            }
            finally
            {
                Memory.ReleaseComObject(fs3);
                Memory.ReleaseComObject(fs2);
                Memory.ReleaseComObject(fs1);
                Memory.ReleaseComObject(f3);
                Memory.ReleaseComObject(f2);
                Memory.ReleaseComObject(f1);
            }
        }

        /// <summary>
        /// Maps the tab being opened to the matrix that form settings act on. RouteTab is handled
        /// by selecting a route subfolder instead, and an id with no case changes nothing.
        /// </summary>
        private void ChangeFolder(SAPbouiCOM.Form form, string itemId)
        {
            var set = form.Settings;
            try
            {
                // Freeze(false) in the finally block runs for every id, including RouteTab and
                // unmatched ids that never froze the form.
                switch (itemId)
                {
                    case "SrvMITab":
                        form.Freeze(true);
                        set.Enabled = true;
                        set.MatrixUID = "DORBEFEN_PMS1";
                        break;
                    case "TaskTab":
                        form.Freeze(true);
                        set.Enabled = true;
                        set.MatrixUID = "DORBEFEN_PMS2";
                        break;
                    // RouteTab keeps an already selected subfolder. Only when none of the three is
                    // selected does it select Route1Tab, and it leaves the settings untouched.
                    case "RouteTab":
                        {
                            var itms = form.Items;
                            try
                            {
                                if (IsAnySelected(itms))
                                    break;
                                var tb1 = itms.Item("Route1Tab");
                                var f1 = tb1.Specific as SAPbouiCOM.Folder;
                                try
                                {
                                    f1.Select();
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(f1);
                                    Memory.ReleaseComObject(tb1);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(itms);
                            }
                        }
                        break;
                    case "MatTab":
                        form.Freeze(true);
                        set.Enabled = true;
                        set.MatrixUID = "DORBEFEN_PMS9";
                        break;
                    case "ToolTab":
                        form.Freeze(true);
                        set.Enabled = true;
                        set.MatrixUID = "CT_PFPMS10";
                        break;
                    // The remarks tab turns settings off and leaves MatrixUID as it was.
                    case "RmkTab":
                        form.Freeze(true);
                        set.Enabled = false;
                        break;
                    case "AttTab":
                        form.Freeze(true);
                        set.Enabled = true;
                        set.MatrixUID = "CT_PFPMS11";
                        break;
                    case "Route1Tab":
                        form.Freeze(true);
                        set.Enabled = true;
                        set.MatrixUID = "DORBEFEN_PMS4";
                        break;
                    case "Route2Tab":
                        form.Freeze(true);
                        set.Enabled = true;
                        set.MatrixUID = "CurrMat";
                        break;
                    case "Route3Tab":
                        form.Freeze(true);
                        set.Enabled = true;
                        set.MatrixUID = "CurrTools";
                        break;
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(set);
            }
        }

        /// <summary>
        /// Rebuilds the CurrMat data table and the RMLCode, RMLDesc and RMLClass user data sources
        /// from the schedule's material lines whose U_TemplateLineNo equals templateLineNo.
        /// </summary>
        private void LoadMaterial(SAPbouiCOM.Form form, int templateLineNo)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item onlyItem = items.Item("CurrMat");
            SAPbouiCOM.Matrix mtx = onlyItem.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSource dbs = form.DataSources;
            SAPbouiCOM.DataTables dts = dbs.DataTables;
            SAPbouiCOM.DataTable curr = dts.Item("CurrMat");
            SAPbouiCOM.DataRows cDBs = curr.Rows;
            SAPbouiCOM.UserDataSources uds = dbs.UserDataSources;
            SAPbouiCOM.UserDataSource code = uds.Item("RMLCode");
            SAPbouiCOM.UserDataSource desc = uds.Item("RMLDesc");
            SAPbouiCOM.UserDataSource cls = uds.Item("RMLClass");

            try
            {
                // Everything is cleared first, so a template line with no materials leaves an
                // empty matrix and blank header fields.
                cDBs.Clear();
                code.ValueEx = "";
                desc.ValueEx = "";
                cls.ValueEx = "";

                // A negative line number means no route template line is chosen, so the matrix is
                // reloaded from the now empty table.
                if (templateLineNo < 0)
                {
                    mtx.LoadFromDataSourceEx();
                    return;
                }


                // The schedule is read from the form itself, so the matrix reflects what the form
                // currently holds.
                ISchedule udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PF_PMSchedule);
                udo.LoadFromForm(form);
                for (int i = 0, n = udo.RouteMaterials.Count; i < n; i++)
                {
                    udo.RouteMaterials.SetCurrentLine(i);
                    if (udo.RouteMaterials.U_TemplateLineNo == templateLineNo)
                    {
                        // The header sources are overwritten on each matching row, so the last
                        // match wins. Rows copied from one template share these values, as
                        // GetTemplateData writes them from the template header.
                        code.ValueEx = udo.RouteMaterials.U_MaterialListCode;
                        desc.ValueEx = udo.RouteMaterials.U_MaterialListDesc;
                        cls.ValueEx = udo.RouteMaterials.U_MaterialListClass;
                        cDBs.Add();
                        // lrn is the index of the row just added, and RowNo shows it 1-based: the
                        // first match gets lrn 0 and RowNo 1.
                        int lrn = cDBs.Count - 1;
                        curr.SetValue("RowNo", lrn, lrn + 1);
                        curr.SetValue("ItemCode", lrn, udo.RouteMaterials.U_ItemCode);
                        curr.SetValue("RevCode", lrn, udo.RouteMaterials.U_RevisionCode);
                        curr.SetValue("ItemName", lrn, udo.RouteMaterials.U_ItemName);
                        curr.SetValue("UoM", lrn, udo.RouteMaterials.U_UoM);
                        // The quantity is converted with the invariant culture, so a string such
                        // as "2.5" reads as 2.5 under any user locale.
                        curr.SetValue("Qty", lrn, Convert.ToDouble(udo.RouteMaterials.U_Quantity, CultureInfo.InvariantCulture));
                        curr.SetValue("WhsCode", lrn, udo.RouteMaterials.U_WhsCode);
                        curr.SetValue("IssueType", lrn, udo.RouteMaterials.U_IssueType);
                    }
                }
                // Pushes the rebuilt data table into the matrix. Without this call, the matrix
                // would keep showing the previous rows.
                mtx.LoadFromDataSourceEx();
            }
            finally
            {
                Memory.ReleaseComObject(cls);
                Memory.ReleaseComObject(desc);
                Memory.ReleaseComObject(code);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(cDBs);
                Memory.ReleaseComObject(curr);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(dbs);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(onlyItem);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Works the same way as LoadMaterial, but for CurrTools and the schedule's tool lines. It
        /// has no header user data sources to reset.
        /// </summary>
        private void LoadTools(SAPbouiCOM.Form form, int templateLineNo)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item onlyItem = items.Item("CurrTools");
            SAPbouiCOM.Matrix mtx = onlyItem.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSource dbs = form.DataSources;
            SAPbouiCOM.DataTables dts = dbs.DataTables;
            SAPbouiCOM.DataTable curr = dts.Item("CurrTools");
            SAPbouiCOM.DataRows cDBs = curr.Rows;
            SAPbouiCOM.UserDataSources uds = dbs.UserDataSources;

            try
            {
                cDBs.Clear();

                // A negative line number leaves the tools matrix empty, since the rows were
                // cleared just above.
                if (templateLineNo < 0)
                {
                    mtx.LoadFromDataSourceEx();
                    return;
                }

                ISchedule udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PF_PMSchedule);
                udo.LoadFromForm(form);
                for (int i = 0, n = udo.RouteTools.Count; i < n; i++)
                {
                    udo.RouteTools.SetCurrentLine(i);
                    // Only tools copied for the chosen route template line are shown.
                    // GetTemplateData stamps each one with its template line number.
                    if (udo.RouteTools.U_TemplateLineNo == templateLineNo)
                    {
                        cDBs.Add();
                        int lrn = cDBs.Count - 1;
                        curr.SetValue("RowNo", lrn, lrn + 1);
                        curr.SetValue("ItemCode", lrn, udo.RouteTools.U_ItemCode);
                        curr.SetValue("ItemName", lrn, udo.RouteTools.U_ItemName);
                        curr.SetValue("MICode", lrn, udo.RouteTools.U_MICode);
                        curr.SetValue("MIName", lrn, udo.RouteTools.U_MIName);
                        curr.SetValue("SerialNo", lrn, udo.RouteTools.U_SerialNo);
                        curr.SetValue("Desc", lrn, udo.RouteTools.U_Description);
                        // Quantity, hours and total hours all go through the invariant-culture
                        // conversion so the decimal separator does not depend on the locale.
                        curr.SetValue("Qty", lrn, Convert.ToDouble(udo.RouteTools.U_Quantity, CultureInfo.InvariantCulture));
                        curr.SetValue("Hours", lrn, Convert.ToDouble(udo.RouteTools.U_Hours, CultureInfo.InvariantCulture));
                        curr.SetValue("TotalHours", lrn, Convert.ToDouble(udo.RouteTools.U_TotalHours, CultureInfo.InvariantCulture));
                        curr.SetValue("MO", lrn, udo.RouteTools.U_MO);
                    }
                }

                // Reloading the matrix here makes the filtered rows visible.
                mtx.LoadFromDataSourceEx();
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(cDBs);
                Memory.ReleaseComObject(curr);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(dbs);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(onlyItem);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
