/*
 * Reads material lines for a given code from the @DORBEFEN_MLT1 user table and resets the schedule
 * form's material-list user data sources, template combo, and data-table-bound matrices.
 * GetMaterialData returns plain MaterialData objects. The form helpers each obtain their COM
 * wrappers (data sources, items, combo, matrix) at the top and release them in a finally block, so
 * releases run on both normal exit and exceptions. No state is kept between calls.
 */
using System;
using System.Collections.Generic;

using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.DI.Database;

using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    partial class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds one MaterialData per row whose Code equals the given code; for example, three
        /// matching rows yield a list of three items in recordset order.
        /// </summary>
        public static List<MaterialData> GetMaterialData(string code)
        {
            List<MaterialData> list = new List<MaterialData>(1);
            // A null or empty code skips the database entirely and returns the empty list.
            if (string.IsNullOrEmpty(code))
                return list;

            QueryManager qm = new QueryManager
            {
                SimpleTableName = "@DORBEFEN_MLT1"
            };

            qm.SetSimpleResultFields(new string[]
            {
                "U_ItemCode","U_Description","U_RevisionCode","U_Quantity","U_UoM","U_WhsCode","U_IssueType"
            });
            qm.SetSimpleWhereFields(new String[]
            {
                "Code"
            });
            // The recordset is disposed by the using block on every return path, including the
            // zero-row early return.
            using (CTRecordset ctr = qm.ExecuteSimpleParameters("", code))
            {
                int cnt = ctr.RecordCount;

                // With no matches the empty list is returned before any field is read.
                if (cnt == 0)
                    return list;

                for (int i = 0; i < cnt; ++i)
                {
                    MaterialData item = new MaterialData();
                    item.ItemCode = ctr.Fields.Item("U_ItemCode").Value;
                    item.ItemName = ctr.Fields.Item("U_Description").Value;
                    item.RevisionCode = ctr.Fields.Item("U_RevisionCode").Value;
                    item.Quantity = ctr.Fields.Item("U_Quantity").Value;
                    item.UnitOfMeasure = ctr.Fields.Item("U_UoM").Value;
                    item.WarehouseCode = ctr.Fields.Item("U_WhsCode").Value;
                    item.IssueType = ctr.Fields.Item("U_IssueType").Value;

                    list.Add(item);
                    // Advancing after each row is what moves the loop through the records; without
                    // it every item would copy the first row.
                    ctr.MoveNext();
                }

                return list;
            }
        }

        // Moved here from ScheduleEventHandler.ConstructorAndCombo.cs (not compiling yet), for the data handler that calls them.
        internal static void ClearMaterialListData(Form form)
        {
            var ds = form.DataSources;
            var userDataSources = ds.UserDataSources;
            var rTempMO = userDataSources.Item("RTempMO");
            var rMLCode = userDataSources.Item("RMLCode");
            var rMLDesc = userDataSources.Item("RMLDesc");
            var rMLClass = userDataSources.Item("RMLClass");

            // The four user data sources are blanked together; the finally then releases them and
            // their parents in reverse order of acquisition.
            try
            {
                rTempMO.ValueEx = "";
                rMLCode.ValueEx = "";
                rMLDesc.ValueEx = "";
                rMLClass.ValueEx = "";
            }
            finally
            {
                Memory.ReleaseComObject(rMLClass);
                Memory.ReleaseComObject(rMLDesc);
                Memory.ReleaseComObject(rMLCode);
                Memory.ReleaseComObject(rTempMO);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(ds);
            }
        }


        internal static void LoadMaterialTemplates(Form form, ISchedule udo)
        {
            var items = form.Items;
            var item = items.Item("RTempMoCmb");
            var combo = item.Specific as ComboBox;
            var validities = combo.ValidValues;
            try
            {
                // Removing by index from the last entry down keeps the remaining indexes valid;
                // removing upward would shift entries and skip every other one.
                for (int i = (validities.Count - 1); i >= 0; i--)
                {
                    validities.Remove(i, BoSearchKey.psk_Index);
                }

                foreach (IScheduleRouteTemplates rt in udo.RouteTemplates)
                {
                    // Templates with an empty code are left out, so the combo can end up with
                    // fewer entries than the route template collection.
                    if (!String.IsNullOrEmpty(rt.U_TemplateCode))
                    {
                        // The stored value is the template's line number as text and the shown
                        // description is the template code.
                        validities.Add(rt.U_LineNum.ToString(), rt.U_TemplateCode);
                    }
                }

            }
            finally
            {
                Memory.ReleaseComObject(validities);
                Memory.ReleaseComObject(combo);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        internal static void ClearDataTable(global::SAPbouiCOM.Form form, string dataTableId, string matrixId)
        {
            var ds = form.DataSources;
            var dt = ds.DataTables;
            var ndt = dt.Item(dataTableId);
            var rows = ndt.Rows;

            var items = form.Items;
            var item = items.Item(matrixId);
            var ov = item.Specific as SAPbouiCOM.Matrix;
            try
            {
                // Rows are cleared first and the matrix is then reloaded from its data source, so
                // the emptied table is what the matrix shows.
                rows.Clear();
                ov.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(ov);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(ndt);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(ds);

            }
        }

        private string GetDataTableValue(global::SAPbouiCOM.Form form, string dataTableId, string columnId, int rowNo)
        {
            var ds = form.DataSources;
            var dt = ds.DataTables;
            var ndt = dt.Item(dataTableId);
            var rows = ndt.Rows;
            try
            {
                // Asking for a row at or past the row count returns an empty string instead of
                // reading the table; with 2 rows, row 2 gives "".
                if (rowNo >= rows.Count)
                    return "";

                // The cell value is converted to its string form whatever the column type.
                return ndt.GetValue(columnId, rowNo).ToString();
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(ndt);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(ds);

            }
        }
    }
}
