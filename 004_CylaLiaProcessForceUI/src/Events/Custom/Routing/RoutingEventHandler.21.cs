/*
 * Event handler for the form whose event is tagged by the attribute below, with static helpers
 * that move grid data between the form's data tables and its database data sources and fill
 * display-name columns. The constructor sets the initial and current form size, the four grids
 * that take part in resizing, and the one item that is validated. SaveAllGridsToDBDataSource
 * copies three data tables into three database data sources and can then empty those tables. The
 * Fill helpers each walk one data table and write a looked-up name beside each non-empty code.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal class RoutingEventHandler : ApplicationItemEvent
    {
        public RoutingEventHandler()
        {
            SequenceSortType = BoGridSortType.gst_Ascending;

            // Default and current sizes start equal, at 505 by 600, so the form starts out at its
            // default size.
            isFormResizedForInitialization = true;
            defaultFormHeight = 505;
            defaultFormWidth = 600;
            currentFormHeight = 505;
            currentFormWidth = 600;

            // These grid item IDs are set before InitializeFormResizeInfo runs, since that call
            // follows them within this constructor.
            gridUids = new List<string>(new string[] { "rtgOprMtx", "rtgOPrGrd", "rtgRscGrd", "rtgRPrGrd" });
            InitializeFormResizeInfo();
            ItemsToValidate = new List<string>();

            ItemsToValidate.Add("rtgCodBox");

            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Each pair is read by name from the form, so the form must define all three data tables
        /// and all three database data sources. Only the listed columns are passed to each copy;
        /// for example, the resource table sends four, including U_RtgOprRscCode and U_RscCode.
        /// </summary>
        public static void SaveAllGridsToDBDataSource(SAPbouiCOM.Form frm, bool clear)
        {
            DataTable dtOprPrp = frm.DataSources.DataTables.Item("OprPrpDT");
            DBDataSource ddsOprPrp = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
            var cols = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOprPrp, ddsOprPrp, cols);

            DataTable dtOprRsc = frm.DataSources.DataTables.Item("OprRscDT");
            DBDataSource ddsOprRsc = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
            cols = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOprRsc, ddsOprRsc, cols);

            DataTable dtOprRPr = frm.DataSources.DataTables.Item("OprRPrDT");
            DBDataSource ddsOprRPr = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
            cols = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dtOprRPr, ddsOprRPr, cols);

            // The rows are cleared only after all three copies have read them, so the saved data
            // is not lost.
            if (clear)
            {
                dtOprPrp.Rows.Clear();
                dtOprRsc.Rows.Clear();
                dtOprRPr.Rows.Clear();
            }
        }

        /// <summary>
        /// Rows whose U_PrpCode is empty are skipped, so their prpNamCol keeps whatever value it
        /// already had.
        /// </summary>
        public static void FillOperationPrpNames(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string prpCode = DT.GetValue("U_PrpCode", i);

                if (!string.IsNullOrEmpty(prpCode))
                {
                    string operationPropertyName = API.Tools.ItemUtils.Technology.GetOperationPropertyName("", prpCode);
                    DT.SetValue("prpNamCol", i, operationPropertyName);
                }
            }
        }

        /// <summary>
        /// Same row walk, but it reads U_WordCode and writes the result of GetWordName into the
        /// WordName column.
        /// </summary>
        public static void FillWordCodesNames(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string wordCode = DT.GetValue("U_WordCode", i);

                if (!string.IsNullOrEmpty(wordCode))
                {
                    string operationPropertyName = API.Tools.ItemUtils.Technology.GetWordName("", wordCode);
                    DT.SetValue("WordName", i, operationPropertyName);
                }
            }
        }

        /// <summary>
        /// Looks up the Code column of tableName in the row where Field equals Value, passed as a
        /// parameter. The record set is disposed by the using block.
        /// </summary>
        private string GetCodeFor(string tableName, string Field, string Value)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { Field });
            using (var rec = qm.ExecuteSimpleParameters("", new object[] { Value }))
            {
                // No match yields an empty string rather than null. When several rows match, the
                // first one returned is used.
                if (rec.RecordCount == 0)
                    return "";
                return rec.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Uses the same columns as FillOperationPrpNames but looks the name up with
        /// GetResourcePropertyName.
        /// </summary>
        public static void FillResourcePrpNames(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string prpCode = DT.GetValue("U_PrpCode", i);

                if (!string.IsNullOrEmpty(prpCode))
                {
                    string operationPropertyName = API.Tools.ItemUtils.Technology.GetResourcePropertyName("", prpCode);
                    DT.SetValue("prpNamCol", i, operationPropertyName);
                }
            }
        }
    }
}
