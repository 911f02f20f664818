using System;
using System.Collections.Generic;
using System.Globalization;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    /// <summary>
    /// Shared helpers of the plant maintenance screens: the lists their combo boxes show, filling and
    /// showing those combo boxes, and durations entered as text ("h:mm").
    /// </summary>
    public static partial class MaintenanceOrderTools
    {
        /// <summary>Priorities of maintenance orders (Code, Name of the priority table).</summary>
        public static Dictionary<string, string> GetMOPriorities(string token = "")
        {
            return ReadPairs(token, "SELECT \"Code\", \"Name\" FROM \"@DORBEFEN_OPRI\" ORDER BY \"Code\"", false);
        }

        /// <summary>
        /// Employees (empID, first and last name). The list holds no empty key whatever addEmpty says:
        /// the release maintenance orders screen asks with addEmpty true and then adds its own empty
        /// key ("All") before these entries.
        /// </summary>
        public static Dictionary<string, string> GetEmployees(bool addEmpty = true)
        {
            return ReadPairs("", "SELECT \"empID\", COALESCE(\"firstName\", '') || ' ' || COALESCE(\"lastName\", '') FROM \"OHEM\" ORDER BY \"empID\"", false);
        }

        /// <summary>Users (USER_CODE, U_NAME).</summary>
        public static Dictionary<string, string> GetUsers()
        {
            return ReadPairs("", "SELECT \"USER_CODE\", \"U_NAME\" FROM \"OUSR\" ORDER BY \"USER_CODE\"", false);
        }

        /// <summary>Codes of the classes of an entity (MI, MO, MP, ...) that are in service.</summary>
        public static List<string> GetClasses(string token, string entity)
        {
            return ReadCodes(token, "SELECT \"Code\" FROM \"@DORBEFEN_OCLS\" T0 WHERE COALESCE(\"U_OutOfService\", 'N') <> 'Y'",
                new[] { "U_Entity" }, new[] { entity }, false);
        }

        /// <summary>Codes of the categories of an entity in service, of the class when one is given.</summary>
        public static List<string> GetCategories(string token, string classCode, string entity)
        {
            return ReadCodes(token, "SELECT \"Code\" FROM \"@DORBEFEN_OCTG\" T0 WHERE COALESCE(\"U_OutOfService\", 'N') <> 'Y'",
                new[] { "U_Entity", "U_ClassCode" }, new[] { entity, classCode }, false);
        }

        /// <summary>The class of the point type (the point types' U_ClassCode).</summary>
        public static List<string> GetPointTypeClasses(string token, string pointType)
        {
            return ReadCodes(token, "SELECT T0.\"U_ClassCode\" FROM \"@DORBEFEN_OIPT\" T0 WHERE T0.\"U_ClassCode\" IS NOT NULL", new[] { "Code" }, new[] { pointType }, false);
        }

        /// <summary>Codes of the maintainable items of the class, category, effective meter type and code given (each filter only when set); inactive items (U_Inactive Y) only when asked.</summary>
        public static List<string> GetMaintainableItems(string token, bool addEmpty, string classCode, string categoryCode, string emType = "", string miCode = "", bool includeInactive = true)
        {
            string sql = "SELECT T0.\"Code\" FROM \"@DORBEFEN_OMIT\" T0 WHERE 1 = 1";
            if (!includeInactive)
                sql += " AND IFNULL(T0.\"U_Inactive\", 'N') <> 'Y'";
            if (!string.IsNullOrWhiteSpace(emType))
                sql += " AND EXISTS (SELECT 1 FROM \"@DORBEFEN_MIT1\" T1 WHERE T1.\"Code\" = T0.\"Code\" AND T1.\"U_EMType\" = @emType)";
            return ReadCodes(token, sql, new[] { "U_MIClass", "U_MICategory", "Code", "emType" }, new[] { classCode, categoryCode, miCode, emType }, addEmpty);
        }

        /// <summary>Effective meter types of the maintainable items of the class, category and code given.</summary>
        public static List<string> GetEMTypes(string token, string miClassCode, string miCategoryCode, string miCode)
        {
            return ReadCodes(token, "SELECT DISTINCT T1.\"U_EMType\" FROM \"@DORBEFEN_OMIT\" T0 JOIN \"@DORBEFEN_MIT1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T1.\"U_EMType\" IS NOT NULL",
                new[] { "U_MIClass", "U_MICategory", "Code" }, new[] { miClassCode, miCategoryCode, miCode }, false);
        }

        /// <summary>Codes of the material lists of the class (all when no class is given).</summary>
        public static List<string> GetMaterialsList(string token, string classCode)
        {
            return ReadCodes(token, "SELECT \"Code\" FROM \"@DORBEFEN_OMLT\" T0 WHERE 1 = 1", new[] { "U_Class" }, new[] { classCode }, false);
        }

        /// <summary>Codes of the maintenance order templates of the order class, category and code given.</summary>
        public static List<string> GetMaintenanceOrderTemplates(string token, string classCode, string categoryCode, string templateCode = "")
        {
            return ReadCodes(token, "SELECT \"Code\" FROM \"@DORBEFEN_OMOT\" T0 WHERE 1 = 1",
                new[] { "U_MOClassCode", "U_MOCategoryCode", "Code" }, new[] { classCode, categoryCode, templateCode }, false);
        }

        /// <summary>Statuses of maintenance orders (the valid values of the orders' U_MOStatus).</summary>
        public static Dictionary<string, string> GetMOStatuses(string token = "")
        {
            return GetFieldValidValues(token, "@DORBEFEN_OMTR", "MOStatus");
        }

        /// <summary>Types of maintenance orders (the valid values of the orders' U_MOType).</summary>
        public static Dictionary<string, string> GetMOTypes(string token = "")
        {
            return GetFieldValidValues(token, "@DORBEFEN_OMTR", "MOType");
        }

        /// <summary>Types of PM schedules (the valid values of the schedules' U_PMType), as the orders' U_PmSchType holds them.</summary>
        public static Dictionary<string, string> GetPMScheduleTypes(string token = "")
        {
            return GetFieldValidValues(token, "@DORBEFEN_OPMS", "PMType");
        }

        /// <summary>How material lines are issued: the items' issue methods (B backflush, M manual).</summary>
        public static Dictionary<string, string> GetIssueTypes()
        {
            return new Dictionary<string, string> { { "B", "Backflush" }, { "M", "Manual" } };
        }

        /// <summary>The valid values (value, description) of the user field of the table, as installed.</summary>
        private static Dictionary<string, string> GetFieldValidValues(string token, string table, string field)
        {
            var qm = new QueryManager();
            qm.CommandText = "SELECT T1.\"FldValue\", T1.\"Descr\" FROM \"CUFD\" T0 JOIN \"UFD1\" T1 ON T1.\"TableID\" = T0.\"TableID\" AND T1.\"FieldID\" = T0.\"FieldID\" "
                + "WHERE T0.\"TableID\" = @table AND T0.\"AliasID\" = @field ORDER BY T1.\"IndexID\"";
            qm.AddParameter("table", table);
            qm.AddParameter("field", field);
            var result = new Dictionary<string, string>();
            using (CTRecordset rs = qm.Execute(token))
            {
                while (!rs.EoF)
                {
                    string code = Convert.ToString(rs.Fields.Item(0).Value);
                    if (!result.ContainsKey(code))
                        result.Add(code, Convert.ToString(rs.Fields.Item(1).Value));
                    rs.MoveNext();
                }
            }
            return result;
        }

        /// <summary>Runs sql with one "AND T0.field = @field" per filled filter (a name without "U_"/"Code" is a parameter the sql uses itself) and returns the first column.</summary>
        private static List<string> ReadCodes(string token, string sql, string[] fields, string[] values, bool addEmpty)
        {
            var qm = new QueryManager();
            for (int i = 0; i < fields.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(values[i]))
                    continue;
                if (fields[i].StartsWith("U_") || fields[i] == "Code")
                    sql += " AND T0.\"" + fields[i] + "\" = @" + fields[i];
                qm.AddParameter(fields[i], values[i]);
            }
            qm.CommandText = sql;
            var result = new List<string>();
            if (addEmpty)
                result.Add(string.Empty);
            using (CTRecordset rs = qm.Execute(token))
            {
                while (!rs.EoF)
                {
                    string code = Convert.ToString(rs.Fields.Item(0).Value);
                    if (!result.Contains(code))
                        result.Add(code);
                    rs.MoveNext();
                }
            }
            return result;
        }

        private static Dictionary<string, string> ReadPairs(string token, string sql, bool addEmpty)
        {
            var result = new Dictionary<string, string>();
            if (addEmpty)
                result.Add(string.Empty, string.Empty);
            using (CTRecordset rs = new CTRecordset(token))
            {
                rs.DoQuery(sql);
                while (!rs.EoF)
                {
                    string code = Convert.ToString(rs.Fields.Item(0).Value);
                    if (!result.ContainsKey(code))
                        result.Add(code, Convert.ToString(rs.Fields.Item(1).Value));
                    rs.MoveNext();
                }
            }
            return result;
        }

        /// <summary>Removes the order's route material lines of the route order line mainOrderLineNo; the other lines stay.</summary>
        public static void DeleteRouteMaterialsFromUdo(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder.IMaintenanceOrder maintenanceOrder, int mainOrderLineNo)
        {
            var routeMaterials = maintenanceOrder.RouteMaterials;
            for (int line = routeMaterials.Count - 1; line >= 0; line--)
            {
                routeMaterials.SetCurrentLine(line);
                if (routeMaterials.U_MainOrderLineNo == mainOrderLineNo)
                    routeMaterials.DelRowAtPos(line);
            }
        }

        /// <summary>Removes the template's route material lines of the route template line templateLineNo (U_TemplateLineNo); the other lines stay.</summary>
        public static void DeleteRouteMaterialsFromUdo(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate.IMaintenanceOrderTemplate template, int templateLineNo)
        {
            var routeMaterials = template.RouteMaterials;
            for (int line = routeMaterials.Count - 1; line >= 0; line--)
            {
                routeMaterials.SetCurrentLine(line);
                if (routeMaterials.U_TemplateLineNo == templateLineNo)
                    routeMaterials.DelRowAtPos(line);
            }
        }

        /// <summary>Replaces the valid values of the combo box itemId with values (value, description) and selects selectedValue if given.</summary>
        public static void LoadValidValues(SAPbouiCOM.Items items, string itemId, IDictionary<string, string> values, string selectedValue = null)
        {
            ComboBox comboBox = (ComboBox)items.Item(itemId).Specific;
            Fill(comboBox.ValidValues, values);
            if (selectedValue != null)
                comboBox.Select(selectedValue, BoSearchKey.psk_ByValue);
        }

        /// <summary>As above, each value its own description.</summary>
        public static void LoadValidValues(SAPbouiCOM.Items items, string itemId, IEnumerable<string> values, string selectedValue = null)
        {
            LoadValidValues(items, itemId, AsPairs(values), selectedValue);
        }

        /// <summary>Replaces the valid values of the combo box column columnId of the matrix matrixId.</summary>
        public static void LoadValidValuesToColumnComboBox(Form form, string matrixId, string columnId, IDictionary<string, string> values)
        {
            Matrix matrix = (Matrix)form.Items.Item(matrixId).Specific;
            Fill(matrix.Columns.Item(columnId).ValidValues, values);
        }

        public static void LoadValidValuesToColumnComboBox(Form form, string matrixId, string columnId, IEnumerable<string> values)
        {
            LoadValidValuesToColumnComboBox(form, matrixId, columnId, AsPairs(values));
        }

        public static void SetComboBoxExpandType(SAPbouiCOM.Items items, string itemId, BoExpandType expandType)
        {
            ((ComboBox)items.Item(itemId).Specific).ExpandType = expandType;
        }

        public static void SetComboBoxExpandTypeToColumn(Form form, string matrixId, string columnId, BoExpandType expandType)
        {
            Matrix matrix = (Matrix)form.Items.Item(matrixId).Specific;
            matrix.Columns.Item(columnId).ExpandType = expandType;
        }

        private static void Fill(ValidValues validValues, IDictionary<string, string> values)
        {
            while (validValues.Count > 0)
                validValues.Remove(0, BoSearchKey.psk_Index);
            foreach (var pair in values)
                validValues.Add(pair.Key, pair.Value);
        }

        private static Dictionary<string, string> AsPairs(IEnumerable<string> values)
        {
            var pairs = new Dictionary<string, string>();
            foreach (string value in values)
                if (!pairs.ContainsKey(value))
                    pairs.Add(value, value);
            return pairs;
        }

        /// <summary>Hours per day are valid when above zero and at most a day.</summary>
        public static bool CheckHoursPerDayValue(TimeSpan hoursPerDay)
        {
            return hoursPerDay > TimeSpan.Zero && hoursPerDay <= TimeSpan.FromHours(24);
        }

        public static bool CheckHoursPerDayValue(TimeSpan? hoursPerDay)
        {
            return hoursPerDay.HasValue && CheckHoursPerDayValue(hoursPerDay.Value);
        }

        /// <summary>Reads a duration written "h:mm" or "h:mm:ss" (hours may pass 24) or as a number of hours.</summary>
        public static bool ConvertStringAsTimeSpan(string text, out TimeSpan value)
        {
            value = TimeSpan.Zero;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            string[] parts = text.Trim().Split(':');
            if (parts.Length == 1)
            {
                double hours;
                if (!double.TryParse(parts[0], NumberStyles.Float, CultureInfo.CurrentCulture, out hours) || hours < 0)
                    return false;
                value = TimeSpan.FromHours(hours);
                return true;
            }
            int h, m, sec = 0;
            if (parts.Length > 3 || !int.TryParse(parts[0], out h) || !int.TryParse(parts[1], out m) || h < 0 || m < 0 || m > 59
                || (parts.Length == 3 && (!int.TryParse(parts[2], out sec) || sec < 0 || sec > 59)))
                return false;
            value = new TimeSpan(h, m, sec);
            return true;
        }

        public static bool ConvertStringAsTimeSpan(string text, ref TimeSpan? value)
        {
            TimeSpan parsed;
            if (!ConvertStringAsTimeSpan(text, out parsed))
                return false;
            value = parsed;
            return true;
        }

        /// <summary>A duration from a data table cell; zero when it can't be read.</summary>
        public static TimeSpan ConvertStringAsTimeSpan(object text)
        {
            TimeSpan value;
            ConvertStringAsTimeSpan(Convert.ToString(text), out value);
            return value;
        }

        /// <summary>A duration written "h:mm" (whole hours, hours may pass 24).</summary>
        public static string ConvertTimeSpanAsString(TimeSpan value)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", (int)value.TotalHours, Math.Abs(value.Minutes));
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    public static partial class MaintenanceOrderTools
    {
        /// <summary>What triggered a scheduled order (the valid values of the orders' U_PmSchTriggeredBy, as installed).</summary>
        public static Dictionary<string, string> GetTriggeredBy(string token = "")
        {
            return GetFieldValidValues(token, "@DORBEFEN_OMTR", "PmSchTriggeredBy");
        }

        /// <summary>
        /// Moves the given maintenance orders (by DocEntry) from the status fromStatus to toStatus
        /// (codes of U_MOStatus). An order in another status is left as it is (a warning); an order
        /// that cannot be read or saved gives an error.
        /// </summary>
        public static Result UpdateMOStatuses(string token, List<string> docEntries, string fromStatus, string toStatus)
        {
            var result = new Result();
            var newStatus = (MaintenanceOrderStatus)FieldValueConverter.ToFieldType(toStatus, typeof(MaintenanceOrderStatus));
            foreach (string docEntry in docEntries)
            {
                IMaintenanceOrder order = UdoFactoryClass.CreateDocument(token, ObjectTypes.MaintenanceOrder);
                if (order.GetByKey(docEntry) != 0)
                {
                    result.Add(new Error(order.ErrorDescription));
                    continue;
                }
                if ((string)FieldValueConverter.ToDatabase(order.U_MOStatus) != fromStatus)
                {
                    result.Add(new Error(string.Format("Maintenance order {0} is not in status {1}.", order.DocNum, fromStatus)) { IsWarning = true });
                    continue;
                }
                order.U_MOStatus = newStatus;
                if (order.Update() != 0)
                {
                    result.Add(new Error(order.ErrorDescription));
                }
            }
            return result;
        }

        /// <summary>Removes the template's checklist lines of the task line taskLineNum (U_TaskLineNum); the other lines stay.</summary>
        public static void DeleteChecklistFromUdo(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate.IMaintenanceOrderTemplate template, int taskLineNum)
        {
            var checklists = template.Checklists;
            for (int line = checklists.Count - 1; line >= 0; line--)
            {
                checklists.SetCurrentLine(line);
                if (checklists.U_TaskLineNum == taskLineNum)
                    checklists.DelRowAtPos(line);
            }
        }

        /// <summary>Removes the template's route checklist lines of the route task line routeTaskLineNum (U_RouteTaskLineNum); the other lines stay.</summary>
        public static void DeleteRouteChecklistFromUdo(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate.IMaintenanceOrderTemplate template, int routeTaskLineNum)
        {
            var routeChecklists = template.RouteChecklists;
            for (int line = routeChecklists.Count - 1; line >= 0; line--)
            {
                routeChecklists.SetCurrentLine(line);
                if (routeChecklists.U_RouteTaskLineNum == routeTaskLineNum)
                    routeChecklists.DelRowAtPos(line);
            }
        }

        /// <summary>
        /// Removes the template's route template line whose line number is templateLineNum with the
        /// lines that belong to it: its route tasks (U_TemplateLineNo) and their route checklist
        /// lines, its route materials and route tools.
        /// </summary>
        public static void DeleteRouteTemplateFromUdo(CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate.IMaintenanceOrderTemplate template, int templateLineNum)
        {
            var routeTasks = template.RouteTasks;
            for (int line = routeTasks.Count - 1; line >= 0; line--)
            {
                routeTasks.SetCurrentLine(line);
                if (routeTasks.U_TemplateLineNo == templateLineNum)
                {
                    DeleteRouteChecklistFromUdo(template, routeTasks.U_LineNum);
                    routeTasks.DelRowAtPos(line);
                }
            }
            DeleteRouteMaterialsFromUdo(template, templateLineNum);
            var routeTools = template.RouteTools;
            for (int line = routeTools.Count - 1; line >= 0; line--)
            {
                routeTools.SetCurrentLine(line);
                if (routeTools.U_TemplateLineNo == templateLineNum)
                    routeTools.DelRowAtPos(line);
            }
            var routeTemplates = template.RouteTemplates;
            for (int line = routeTemplates.Count - 1; line >= 0; line--)
            {
                routeTemplates.SetCurrentLine(line);
                if (routeTemplates.U_LineNum == templateLineNum)
                    routeTemplates.DelRowAtPos(line);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    public static partial class MaintenanceOrderTools
    {
        /// <summary>Codes of the maintainable items of the class and category given (the form the maintainable item screen's linked-item look-up calls).</summary>
        public static List<string> GetMaintainableItems(string classCodes, string categoryCodes)
        {
            return GetMaintainableItems("", false, classCodes, categoryCodes);
        }

        /// <summary>Codes of the maintainable items of the class, category and effective meter type given (each filter only when set); inactive items (U_Inactive Y) only when asked.</summary>
        public static List<string> GetMaintainableItems(bool includeInactive, string miClass, string miCategory, string meterType)
        {
            return GetMaintainableItems("", false, miClass, miCategory, meterType, "", includeInactive);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common
{
    // The maintenance order's counterparts of the template's line removals, as the order's context
    // menu handler calls them (route lines name their route template line by U_MainOrderLineNo).
    public static partial class MaintenanceOrderTools
    {
        /// <summary>Removes the order's checklist lines of the task line taskLineNum (U_TaskLineNum); the other lines stay.</summary>
        public static void DeleteChecklistFromUdo(IMaintenanceOrder order, int taskLineNum)
        {
            var checklists = order.Checklists;
            for (int line = checklists.Count - 1; line >= 0; line--)
            {
                checklists.SetCurrentLine(line);
                if (checklists.U_TaskLineNum == taskLineNum)
                    checklists.DelRowAtPos(line);
            }
        }

        /// <summary>Removes the order's route checklist lines of the route task line routeTaskLineNum; the other lines stay.</summary>
        public static void DeleteRouteChecklistFromUdo(IMaintenanceOrder order, int routeTaskLineNum)
        {
            var routeChecklists = order.RouteChecklists;
            for (int line = routeChecklists.Count - 1; line >= 0; line--)
            {
                routeChecklists.SetCurrentLine(line);
                if (routeChecklists.U_RouteTaskLineNum == routeTaskLineNum)
                    routeChecklists.DelRowAtPos(line);
            }
        }

        /// <summary>
        /// Removes the order's route template line (route order line) whose line number is lineNum with
        /// its route tasks and their route checklist lines, its route materials and route tools.
        /// </summary>
        public static void DeleteRouteTemplateFromUdo(IMaintenanceOrder order, int lineNum)
        {
            var routeTasks = order.RouteTasks;
            for (int line = routeTasks.Count - 1; line >= 0; line--)
            {
                routeTasks.SetCurrentLine(line);
                if (routeTasks.U_MainOrderLineNo == lineNum)
                {
                    DeleteRouteChecklistFromUdo(order, routeTasks.U_LineNum);
                    routeTasks.DelRowAtPos(line);
                }
            }
            DeleteRouteMaterialsFromUdo(order, lineNum);
            var routeTools = order.RouteTools;
            for (int line = routeTools.Count - 1; line >= 0; line--)
            {
                routeTools.SetCurrentLine(line);
                if (routeTools.U_MainOrderLineNo == lineNum)
                    routeTools.DelRowAtPos(line);
            }
            var routeOrders = order.RouteMaintenanceOrders;
            for (int line = routeOrders.Count - 1; line >= 0; line--)
            {
                routeOrders.SetCurrentLine(line);
                if (routeOrders.U_LineNum == lineNum)
                    routeOrders.DelRowAtPos(line);
            }
        }
    }
}
