/*
 * Event handler for a Routing form in the SAP Business One UI. The constructor sets up grid
 * sorting, resize behaviour and field validation. Static helpers move the operation and resource
 * grid tables into their database data sources and fill name columns from stored codes. A private
 * helper looks up a Code value by one field.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;
using System.Data;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.MasterData;
using CylaLia.ProcessForce.Tools.Extensions;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal class RoutingEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Fixes the form to a 600 by 505 starting size, lists the four grids that take part in
        /// resizing, and then calls InitializeFormResizeInfo once those values are set.
        /// </summary>
        public RoutingEventHandler()
        {
            SequenceSortType = BoGridSortType.gst_Ascending;
            // Formularz nie ma ustawionych atrybutów Top, Left, Width, Height.Kiedy jest otwierany pierwszy raz na duzym monitorze jest mała czcionka.Jak zmieni się size to skaluje się poprawnie ze zmianą na ekranie
            // flaga ustawia taki sam skok resize jak manualny zmiana wymiarów formularza.Dzięki temu uzyskuje się poprawne skalowanie czcionek itemków, tak samo za pierwszym typem
            isFormResizedForInitialization = true;
            // Default and current sizes start equal, so the form begins with no recorded resize.
            defaultFormHeight = 505; defaultFormWidth = 600; currentFormHeight = 505; currentFormWidth = 600;
            gridUids = new List<string>(new string[] { "rtgOprMtx", "rtgOPrGrd", "rtgRscGrd", "rtgRPrGrd" });
            InitializeFormResizeInfo();
            // Only the routing code box is registered for validation.
            ItemsToValidate = new List<string>();
            ItemsToValidate.Add("rtgCodBox");

            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        /// <summary>
        /// for Routing refresh from DB, linesID wont be filled stright after change form mode
        /// use this function instead of DBDataSourceTools.SimpleCopyDataTableToDBDataSource
        /// </summary>
        public static void SaveAllGridsToDBDataSource(SAPbouiCOM.Form frm, bool clear)
        {
            // Each of the three blocks copies one grid DataTable into its own DB data source using
            // only the listed key columns: OprPrpDT into RTG2, OprRscDT into RTG3, and OprRPrDT
            // into RTG4.
            var oprprpDT = frm.DataSources.DataTables.Item("OprPrpDT");
            var dbDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
            var colls = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprprpDT, dbDS, colls, "");

            var oprRscDT = frm.DataSources.DataTables.Item("OprRscDT");
            dbDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
            colls = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRscDT, dbDS, colls, "");

            var oprRPrDT = frm.DataSources.DataTables.Item("OprRPrDT");
            dbDS = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
            colls = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPrDT, dbDS, colls, "");
            // Rows are cleared only after all three copies have run, so no grid is emptied before
            // its data reaches the data source.
            if (clear)
            {
                oprprpDT.Rows.Clear();
                oprRscDT.Rows.Clear();
                oprRPrDT.Rows.Clear();
            }
        }
        /// <summary>
        /// For each row with a non-empty U_PrpCode, looks up the operation property name and writes
        /// it to prpNamCol. Rows with an empty code keep their current name, and an empty table is
        /// left unchanged.
        /// </summary>
        public static void FillOperationPrpNames(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string value = DT.GetValue("U_PrpCode", i);
                if (!string.IsNullOrEmpty(value))
                {
                    var result = ItemUtils.Technology.GetOperationPropertyName("", value);
                    DT.SetValue("prpNamCol", i, result);
                }
            }
        }
        /// <summary>
        /// Works the same way for words: a non-empty U_WordCode is turned into its name in the
        /// WordName column.
        /// </summary>
        public static void FillWordCodesNames(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string value = DT.GetValue("U_WordCode", i);
                if (!string.IsNullOrEmpty(value))
                {
                    var result = ItemUtils.Technology.GetWordName("", value);
                    DT.SetValue("WordName", i, result);
                }
            }
        }
        /// <summary>
        /// Queries tableName for the Code column where Field equals Value. It returns an empty
        /// string when no record matches, and otherwise the Code of the recordset's current record.
        /// The using block disposes the recordset on both paths.
        /// </summary>
        private string GetCodeFor(string tableName, string Field, string Value)
        {
            var QM = new QueryManager();
            QM.SimpleTableName = tableName;
            QM.SetSimpleResultFields(new string[] { "Code" });
            QM.SetSimpleWhereFields(new string[] { Field });
            using (var RS = QM.ExecuteSimpleParameters("", Value))
            {
                if (RS.RecordCount == 0)
                {
                    return "";
                }
                else

                {
                    return RS.Fields.Item("Code").Value;
                }
            }
        }
        /// <summary>
        /// Same loop as FillOperationPrpNames, but it looks up resource property names and writes
        /// them to the same prpNamCol column.
        /// </summary>
        public static void FillResourcePrpNames(SAPbouiCOM.DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string value = DT.GetValue("U_PrpCode", i);
                if (!string.IsNullOrEmpty(value))
                {
                    var result = ItemUtils.Technology.GetResourcePropertyName("", value);
                    DT.SetValue("prpNamCol", i, result);
                }
            }
        }
    }
}
