/*
 * Sets up the routing form handler and provides static helpers for the form's data tables. The
 * constructor seeds grid sorting, form sizes, the grid list and validation items.
 * SaveAllGridsToDBDataSource copies three data tables (operation properties, resources and
 * resource properties) into their matching database sources and can then empty them. The Fill
 * helpers write display names beside codes in a data table, and GetCodeFor looks up a Code by one
 * field's value.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Forms;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.DataEvents.ActionEvents;
using CylaLia.ProcessForce.UI.Events.Grid.SortHandler;
using CylaLia.ProcessForce.UI.Exceptions;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.ProcessForce.UI.UDO.Routing;
using CylaLia.ProcessForce.UI.UiEvents;
using CylaLia.ProcessForce.UI.UiEvents.Mode;
using SAPbobsCOM;
using SAPbouiCOM;
using BoEventTypes = SAPbouiCOM.BoEventTypes;
using Exception = System.Exception;


namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    /// <summary>
    /// Binds this handler to events of the form type "DORBEFEN_Routing".
    /// </summary>
    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingEventHandler : ApplicationItemEvent
    {

        public RoutingEventHandler()
        {
            // Sequence grids start out sorted ascending.
            this.SequenceSortType = BoGridSortType.gst_Ascending;
            isFormResizedForInitialization = true;
            // The current size starts equal to the default size, 600 wide by 505 high.
            defaultFormHeight = 505;
            defaultFormWidth = 600;
            currentFormHeight = 505;
            currentFormWidth = 600;
            // Grid item IDs for this form, spelled exactly as they appear on the form.
            this.gridUids = new List<String>() { "rtgOprMtx", "rtgOPrGrd", "rtgRscGrd", "rtgRPrGrd" };
            InitializeFormResizeInfo();
            ItemsToValidate = new List<String>();
            // Only the routing code box is listed for validation.
            this.ItemsToValidate.Add("rtgCodBox");
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();

        }

        public static void SaveAllGridsToDBDataSource(Form frm, bool clear)
        {
            var OprPrpDT = frm.DataSources.DataTables.Item("OprPrpDT");
            var OprPrpDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
            // Each column list names the fields to copy, and all three lists start with U_RtgCode
            // and U_RtgOprCode. The resource and resource-property tables also carry
            // U_RtgOprRscCode.
            var dt1Colums = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprPrpDT, OprPrpDBDS, dt1Colums, "");

            var OprRscDT = frm.DataSources.DataTables.Item("OprRscDT");
            var OprRscDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
            var dt2Colums = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprRscDT, OprRscDBDS, dt2Colums, "");

            var OprRPrDT = frm.DataSources.DataTables.Item("OprRPrDT");
            var OprRPrDBDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
            var dt3Colums = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(OprRPrDT, OprRPrDBDS, dt3Colums, "");

            // Clearing comes after all three copies, so the rows already sit in the database
            // sources when the tables are emptied. With clear false, the tables keep their rows.
            if (clear)
            {
                OprPrpDT.Rows.Clear();
                OprRscDT.Rows.Clear();
                OprRPrDT.Rows.Clear();
            }
        }

        public static void FillOperationPrpNames(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string code = DT.GetValue("U_PrpCode", i);
                // Rows with a null or empty U_PrpCode are skipped and keep whatever prpNamCol
                // already holds.
                if (!string.IsNullOrEmpty(code))
                {
                    string name = ItemUtils.Technology.GetOperationPropertyName("", code);
                    DT.SetValue("prpNamCol", i, name);
                }

            }

        }

        public static void FillWordCodesNames(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                // Rows with no U_WordCode keep their current WordName value.
                string code = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(code))
                {
                    string name = ItemUtils.Technology.GetWordName("", code);
                    DT.SetValue("WordName", i, name);
                }
            }
        }

        private string GetCodeFor(string tableName, string Field, string Value)
        {
            // Builds a query on tableName that returns only Code where Field equals Value, which
            // is passed as a parameter.
            var qm = new QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields(Field);
            using (var rs = qm.ExecuteSimpleParameters("", Value))
            {
                // When no row matches, the result is an empty string rather than null. Otherwise
                // the Code of the current record is returned, and the record set is disposed when
                // the using block ends.
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                return rs.Fields.Item("Code").Value;
            }
        }


        public static void FillResourcePrpNames(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                // Works like the operation version but uses the resource property lookup, writing
                // into the same prpNamCol column.
                string code = DT.GetValue("U_PrpCode", i);
                if (!string.IsNullOrEmpty(code))
                {
                    string name = ItemUtils.Technology.GetResourcePropertyName("", code);
                    DT.SetValue("prpNamCol", i, name);
                }

            }

        }
    }
}
