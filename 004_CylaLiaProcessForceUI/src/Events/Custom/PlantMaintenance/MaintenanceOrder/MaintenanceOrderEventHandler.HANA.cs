/*
 * Copies a maintenance order template into one route line of a maintenance order, and appends the
 * template's tasks, checklists, materials and tools as route rows. Each child row is tied back by
 * a line number rather than by row position: tasks, materials and tools carry the route line's
 * number, and checklists carry their route task's number. The route template combo on the form
 * takes those same route line numbers as its keys, and a companion helper blanks the route
 * material data sources. Folder changes pick the matrix the form's settings dialog works on. Every
 * SAP UI COM object fetched here is released in a finally block once it is used.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills the existing route line at routeRowNo from template docId, then adds rows to the
        /// four child collections of udo; nothing is saved here. If the template cannot be loaded,
        /// udo is left untouched.
        /// </summary>
        private void GetTemplateData(string docId, IMaintenanceOrder udo, int routeRowNo)
        {
            IMaintenanceOrderTemplate doc = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);
            // The code treats any nonzero result as a failed lookup and returns quietly, so the
            // caller gets no error for an unknown template.
            if (doc.GetByKey(docId) != 0)
                return;

            // Taken over all route lines before moving the cursor; with lines numbered 1, 2 and 3
            // this gives 3, so an unnumbered line becomes 4.
            var lastRouteMOLineNum = (from x in udo.RouteMaintenanceOrders select x.U_LineNum).Max();
            udo.RouteMaintenanceOrders.SetCurrentLine(routeRowNo);
            // A route line not yet saved has no number: it takes the next one now, which the save
            // keeps, so the task, material and tool rows below point to it after a Find too.
            if (udo.RouteMaintenanceOrders.U_LineNum == 0)
                ((ChildBeans)udo.RouteMaintenanceOrders).FieldDictionary["LineId"].Value = lastRouteMOLineNum + 1;
            // Sequence is the highest of all route lines, this one included, plus 10; lines at 10
            // and 20 give 30, so the new line sorts last.
            udo.RouteMaintenanceOrders.U_Sequence = (from x in udo.RouteMaintenanceOrders
                                                     select x.U_Sequence).Max() + 10;
            udo.RouteMaintenanceOrders.U_Code = doc.Code;
            udo.RouteMaintenanceOrders.U_MICode = doc.U_MICode;
            udo.RouteMaintenanceOrders.U_MIName = doc.U_MIName;
            udo.RouteMaintenanceOrders.U_ProblemCode = doc.U_ProblemCode;
            udo.RouteMaintenanceOrders.U_MIClassCode = doc.U_MIClassCode;
            udo.RouteMaintenanceOrders.U_MICategoryCode = doc.U_MICategoryCode;
            udo.RouteMaintenanceOrders.U_MIExclude = doc.U_MIExclude;
            udo.RouteMaintenanceOrders.U_MOClassCode = doc.U_MOClassCode;
            udo.RouteMaintenanceOrders.U_MOCategoryCode = doc.U_MOCategoryCode;
            udo.RouteMaintenanceOrders.U_MOType = doc.U_MOType;
            // Fields the template does not supply are forced to fixed defaults (No flags, empty
            // strings, zero percent), overwriting whatever the row held before.
            udo.RouteMaintenanceOrders.U_MI = YesNoType.ynNo;
            udo.RouteMaintenanceOrders.U_JobScope = doc.U_JobScope;
            udo.RouteMaintenanceOrders.U_HasAdvRelation = YesNoType.ynNo;
            udo.RouteMaintenanceOrders.U_AdvRelationType = "";
            udo.RouteMaintenanceOrders.U_MOPriority = doc.U_MOPriority;
            udo.RouteMaintenanceOrders.U_Duration = doc.U_Duration;
            udo.RouteMaintenanceOrders.U_HoursPerDay = doc.U_HoursPerDay;
            udo.RouteMaintenanceOrders.U_Remaining = "";
            udo.RouteMaintenanceOrders.U_Warranty = YesNoType.ynNo;
            udo.RouteMaintenanceOrders.U_Complete = YesNoType.ynNo;
            udo.RouteMaintenanceOrders.U_Percent = 0;
            udo.RouteMaintenanceOrders.U_Dependent = YesNoType.ynNo;
            udo.RouteMaintenanceOrders.U_Branch = "";
            udo.RouteMaintenanceOrders.U_MO = "";
            udo.RouteMaintenanceOrders.U_Print = YesNoType.ynNo;

            // Read after the numbering above and before Add, so the child rows below all store the
            // number this route line ends up with.
            var currRouteMOLineNum = udo.RouteMaintenanceOrders.U_LineNum;
            udo.RouteMaintenanceOrders.Add();

            // Template tasks are copied in ascending template sequence; each one fills the
            // collection's last line and then calls Add, the same pattern the checklist, material
            // and tool loops use.
            foreach (var task in from x in doc.Tasks orderby x.U_Sequence select x)
            {
                udo.RouteTasks.SetCurrentLine(udo.RouteTasks.Count - 1);
                udo.RouteTasks.U_Sequence = task.U_Sequence;
                udo.RouteTasks.U_MainOrderLineNo = currRouteMOLineNum;
                udo.RouteTasks.U_TaskCode = task.U_TaskCode;
                udo.RouteTasks.U_TaskName = task.U_TaskName;
                udo.RouteTasks.U_Trade = task.U_Trade;
                udo.RouteTasks.U_EstimatedDuration = task.U_EstimatedDuration;
                udo.RouteTasks.U_PeopleRequired = task.U_PeopleRequired;
                udo.RouteTasks.U_Done = YesNoType.ntNo;
                // A line not yet saved has no number: it takes the next one of its table now, which the save
                // keeps, so the route grids' rows find it and the checklist lines below point to it.
                ((ChildBeans)udo.RouteTasks).NumberLines("LineId");
                // Kept before Add so every checklist copied for this task points to the route
                // task's own number, not the template's.
                var currRouteTaskLineNum = udo.RouteTasks.U_LineNum;
                udo.RouteTasks.Add();

                // All template checklists are scanned for every task and only those whose task
                // line number equals this template task's line are copied; with template task 2
                // becoming route task 7, each checklist of task 2 gets 7.
                foreach (var checkList in from x in doc.Checklists orderby x.U_Sequence select x)
                {
                    if (checkList.U_TaskLineNum != task.U_LineNum)
                        continue;

                    udo.RouteChecklists.SetCurrentLine(udo.RouteChecklists.Count - 1);
                    udo.RouteChecklists.U_Sequence = checkList.U_Sequence;
                    udo.RouteChecklists.U_RouteTaskLineNum = currRouteTaskLineNum;
                    udo.RouteChecklists.U_CheckCode = checkList.U_CheckCode;
                    udo.RouteChecklists.U_CheckScope = checkList.U_CheckScope;
                    udo.RouteChecklists.U_Type = checkList.U_Type;
                    udo.RouteChecklists.U_RequiredEntry = checkList.U_RequiredEntry;
                    udo.RouteChecklists.U_MeterType = checkList.U_MeterType;
                    udo.RouteChecklists.U_Aspect = checkList.U_Aspect;
                    udo.RouteChecklists.U_AspectDescription = checkList.U_AspectDescription;
                    udo.RouteChecklists.U_PointType = checkList.U_PointType;
                    udo.RouteChecklists.U_PointTypeDescription = checkList.U_PointTypeDescription;
                    udo.RouteChecklists.U_Findings = checkList.U_Findings;
                    udo.RouteChecklists.U_Done = checkList.U_Done;
                    udo.RouteChecklists.U_MICode = checkList.U_MICode;
                    udo.RouteChecklists.U_FollowUp = checkList.U_FollowUp;
                    udo.RouteChecklists.U_TemplateMO = checkList.U_TemplateMO;
                    udo.RouteChecklists.U_MainOrderStatus = checkList.U_MainOrderStatus;
                    udo.RouteChecklists.U_MainOrderPriority = checkList.U_MainOrderPriority;

                    ((ChildBeans)udo.RouteChecklists).NumberLines("LineId");
                    udo.RouteChecklists.Add();
                }
            }

            // Materials keep the template's stored order, unsorted; the list code, name and class
            // come from the template header, so every material row gets the same three values.
            foreach (var material in doc.Materials)
            {
                udo.RouteMaterials.SetCurrentLine(udo.RouteMaterials.Count - 1);
                udo.RouteMaterials.U_MainOrderLineNo = currRouteMOLineNum;
                udo.RouteMaterials.U_MaterialListCode = doc.U_MaterialListCode;
                udo.RouteMaterials.U_MaterialListDesc = doc.U_MaterialListName;
                udo.RouteMaterials.U_MaterialListClass = doc.U_MaterialListClass;
                udo.RouteMaterials.U_ItemCode = material.U_ItemCode;
                udo.RouteMaterials.U_RevisionCode = material.U_RevisionCode;
                udo.RouteMaterials.U_Quantity = material.U_Quantity;
                udo.RouteMaterials.U_UoM = material.U_UoM;
                udo.RouteMaterials.U_WhsCode = material.U_WhsCode;
                udo.RouteMaterials.U_IssueType = material.U_IssueType;

                ((ChildBeans)udo.RouteMaterials).NumberLines("LineId");
                udo.RouteMaterials.Add();
            }

            // Tools, like materials, are tied to the route line through currRouteMOLineNum and
            // copied in the template's order.
            foreach (var tool in doc.Tools)
            {
                udo.RouteTools.SetCurrentLine(udo.RouteTools.Count - 1);
                udo.RouteTools.U_MainOrderLineNo = currRouteMOLineNum;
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

                ((ChildBeans)udo.RouteTools).NumberLines("LineId");
                udo.RouteTools.Add();
            }
        }

        /// <summary>
        /// Blanks the four route material user data sources: template, list code, description and
        /// class. Release runs in reverse order of fetching and also happens when a value
        /// assignment throws.
        /// </summary>
        internal static void ClearMaterialListDataSourcess(Form form)
        {
            var fromData = form.DataSources;
            var uData = fromData.UserDataSources;
            var udsTemplateMO = uData.Item("RTempMO");
            var udsMLCode = uData.Item("RMLCode");
            var udsMLDesc = uData.Item("RMLDesc");
            var udsMLClass = uData.Item("RMLClass");

            try
            {
                udsTemplateMO.ValueEx = "";
                udsMLCode.ValueEx = "";
                udsMLDesc.ValueEx = "";
                udsMLClass.ValueEx = "";
            }
            finally
            {
                Memory.ReleaseComObject(udsMLClass);
                Memory.ReleaseComObject(udsMLDesc);
                Memory.ReleaseComObject(udsMLCode);
                Memory.ReleaseComObject(udsTemplateMO);
                Memory.ReleaseComObject(uData);
                Memory.ReleaseComObject(fromData);
            }
        }

        /// <summary>
        /// Rebuilds the route template combo from the current route lines of udo; the form's other
        /// items are left alone.
        /// </summary>
        internal static void LoadMaterialTemplatesComboValues(Form form, IMaintenanceOrder udo)
        {
            var items = form.Items;
            var item = items.Item("RTempMoCmb");
            var comboBox = item.Specific as ComboBox;
            var validValues = comboBox.ValidValues;
            try
            {
                // Removal goes from the last index down to zero, so each index removed is still
                // valid; removing upward would shift later entries and skip them.
                for (int i = validValues.Count - 1; i >= 0; i--)
                    validValues.Remove(i, BoSearchKey.psk_Index);

                foreach (var mo in udo.RouteMaintenanceOrders)
                {
                    // Route lines with no template code are left out of the combo.
                    if (string.IsNullOrEmpty(mo.U_Code))
                        continue;

                    // In Add mode only the template code is shown; in any other mode the linked MO
                    // document is appended, such as "PM01 (MO Document: 15)".
                    var value = form.Mode == BoFormMode.fm_ADD_MODE ? mo.U_Code : $"{mo.U_Code} (MO Document: {mo.U_MODoc})";

                    // The key is the route line's number, the same number GetTemplateData writes
                    // into the route task, material and tool rows.
                    validValues.Add(mo.U_LineNum.ToString(), value);
                }
            }
            finally
            {
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Sets the form's settings object for the folder with id itemId: whether it is enabled
        /// and, for folders with a grid, which matrix it targets. An id not listed changes nothing,
        /// though the form is still unfrozen.
        /// </summary>
        private void ChangeFolder(Form form, string itemId)
        {
            var settings = form.Settings;

            try
            {
                switch (itemId)
                {
                    case "TaskTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MTR1";
                        break;

                    // The route folder turns settings off and selects its first sub-folder, so the
                    // route maintenance order grid opens with it.
                    case "RouteTab":
                        form.Freeze(true);
                        settings.Enabled = false;
                        var items = form.Items;
                        var item = items.Item("RMOTab");
                        var folder = item.Specific as Folder;
                        try
                        {
                            // The folder object is released in its own finally, before the outer
                            // block unfreezes the form and releases settings.
                            folder.Select();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(folder);
                            Memory.ReleaseComObject(item);
                            Memory.ReleaseComObject(items);
                        }
                        break;

                    case "MatTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MTR3";
                        break;

                    case "ToolsTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MTR4";
                        break;

                    case "ActTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MTR6";
                        break;

                    case "DocTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MTR7";
                        break;

                    case "AttTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MTR5";
                        break;

                    case "RMOTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "DORBEFEN_MTR9";
                        break;

                    case "RMatTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        // The route material and tool sub-folders name their matrices CurrMat and
                        // CurrTools, unlike the grids of the other folders.
                        settings.MatrixUID = "CurrMat";
                        break;

                    case "RToolTab":
                        form.Freeze(true);
                        settings.Enabled = true;
                        settings.MatrixUID = "CurrTools";
                        break;

                    // These folders have no matrix, so settings are only disabled and MatrixUID
                    // keeps its last value.
                    case "DetTab":
                    case "CloseTab":
                    case "RmkTab":
                        form.Freeze(true);
                        settings.Enabled = false;
                        break;
                }
            }
            finally
            {
                // Runs for every itemId, and even when a step above throws, so the form is never
                // left frozen after a folder change.
                form.Freeze(false);
                Memory.ReleaseComObject(settings);
            }
        }
    }
}
