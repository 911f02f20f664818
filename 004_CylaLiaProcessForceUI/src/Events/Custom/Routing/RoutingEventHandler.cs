/*
 * Sets up and serves the event handler for the routing form, along with static helpers that work
 * on the form's DataTables. The constructor sets the grid sort order, the form size defaults, the
 * four grids it manages, the items to validate and a restore-adjust helper.
 * SaveAllGridsToDBDataSource copies three grid DataTables into their DB data sources in a fixed
 * order. The Fill helpers walk a DataTable and write looked-up names beside the codes.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.Forms.BaseClasses;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    class RoutingEventHandler : ApplicationItemEvent
    {
        public RoutingEventHandler()
            : base()
        {
            SequenceSortType = BoGridSortType.gst_Ascending;
            // Default and current sizes start equal at 600 by 505, and the grid list is filled
            // before InitializeFormResizeInfo is called.
            isFormResizedForInitialization=true;
            defaultFormHeight = 505;
            defaultFormWidth = 600;
            currentFormHeight = 505;
            currentFormWidth = 600;
            gridUids = new List<string>() { "rtgOprMtx", "rtgOPrGrd", "rtgRscGrd", "rtgRPrGrd" };
            InitializeFormResizeInfo();

            // Only the routing code box is listed for validation.
            ItemsToValidate = new List<string>();
            ItemsToValidate.Add("rtgCodBox");

            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Copies operation properties, then operation resources, then resource properties, each
        /// paired by name with its own DataTable and passed its own list of field names.
        /// </summary>
        public static void SaveAllGridsToDBDataSource(SAPbouiCOM.Form frm, bool clear)
        {
                        var oprPrpDT = frm.DataSources.DataTables.Item("OprPrpDT");
                        var dBOprPrpDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                        var wasBound = new List<String>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                        CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrpDT, dBOprPrpDS, wasBound);

                        var oprRscDT = frm.DataSources.DataTables.Item("OprRscDT");
                        var dBOprRscDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                        wasBound = new List<String>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode","U_RscCode" };
                        CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDT, dBOprRscDS, wasBound);

                        var oprRPrDT = frm.DataSources.DataTables.Item("OprRPrDT");
                        var dBOprRPrDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                        wasBound = new List<String>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                        CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrDT, dBOprRPrDS, wasBound);

            // Clearing runs only after all three copies, so no table is emptied before its rows
            // have been copied; with clear false the tables keep their rows.
            if (clear)
            {
                oprPrpDT.Rows.Clear();
                oprRscDT.Rows.Clear();
                oprRPrDT.Rows.Clear();
            }
        }

        /// <summary>
        /// Rows whose U_PrpCode is null or empty keep their current prpNamCol value; each other row
        /// gets a fresh name lookup.
        /// </summary>
        public static void FillOperationPrpNames(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                var prpCode = (string)DT.GetValue("U_PrpCode", i);
                if (!string.IsNullOrEmpty(prpCode))
                {
                    var prpName = ItemUtils.Technology.GetOperationPropertyName("", prpCode);
                    DT.SetValue("prpNamCol", i, prpName);
                }
            }
        }

        /// <summary>
        /// Fills WordName from U_WordCode row by row, skipping rows with an empty code.
        /// </summary>
        public static void FillWordCodesNames(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                var wordCode = (string)DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(wordCode))
                {
                    var wordName = ItemUtils.Technology.GetWordName("", wordCode);
                    DT.SetValue("WordName", i, wordName);
                }
            }
        }

        
        /// <summary>
        /// Builds a query that selects Code from tableName where Field equals Value, and returns
        /// the first record's Code, or an empty string when nothing matches.
        /// </summary>
        string GetCodeFor(string tableName, string Field, string Value)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { Field});
            // The using block disposes the recordset on both return paths.
            using (var rst = qm.ExecuteSimpleParameters("",new object[] { Value}))
            {
              if (rst.RecordCount==0)return "";
              return rst.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Same loop as FillOperationPrpNames, but it resolves names as resource properties and
        /// writes them into the same prpNamCol column.
        /// </summary>
        public static void FillResourcePrpNames(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                var prpCode = (string)DT.GetValue("U_PrpCode", i);
                if (!string.IsNullOrEmpty(prpCode))
                {
                    var prpName = ItemUtils.Technology.GetResourcePropertyName("", prpCode);
                    DT.SetValue("prpNamCol", i, prpName);
                }
            }
        }
       
    }
}
