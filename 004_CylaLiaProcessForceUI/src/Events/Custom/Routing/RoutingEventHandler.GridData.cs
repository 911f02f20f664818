/*
 * Provides the constructor and grid utilities for the routing form's item-event handler. The
 * constructor sets ascending sequence sort, a 505 by 600 default and current form size, four grid
 * ids and "rtgCodBox" as the item to validate. The save helper copies the three grid DataTables
 * (operation properties, resources, resource properties) into their DB data sources and can then
 * empty them. The fill helpers walk a DataTable row by row, look up a name or issue method for
 * each non-empty code through the Technology tools, and write it into a display column. GetCodeFor
 * looks up a Code by one field value.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Routing;

using System;
using System.Collections.Generic;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using Company = SAPbobsCOM.Company;
using Application = SAPbouiCOM.Framework.Application;
using static System.Math;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Tools;

internal partial class RoutingEventHandler : ApplicationItemEvent 
{
    /// <summary>
    /// Sizes and gridUids are assigned before InitializeFormResizeInfo runs, so they are already
    /// set when it is called.
    /// </summary>
    public RoutingEventHandler()
    {
        SequenceSortType = BoGridSortType.gst_Ascending;
        isFormResizedForInitialization = true;
        defaultFormHeight = 505;
        defaultFormWidth = 600;
        currentFormHeight = 505;
        currentFormWidth = 600;
        // These four grid ids are the grids tracked for form resize handling.
        gridUids = new List<string>(new[] { "rtgOprMtx","rtgOPrGrd","rtgRscGrd", "rtgRPrGrd" });
        InitializeFormResizeInfo();
        ItemsToValidate = new List<string>();
        ItemsToValidate.Add("rtgCodBox");
        formRestoreAdjHelper = new ProcessForce.Tools.FormRestoreAdjustHelper();
    }

    #region Utils

    /// <summary>
    /// Each DataTable is copied to the DB data source of the same role; with clear set, the
    /// DataTables are emptied only after all three copies are done, so no grid rows are lost before
    /// they are saved.
    /// </summary>
    public static void SaveAllGridsToDBDataSource(Form frm, bool clear)
    {
        DataTable DT = frm.DataSources.DataTables.Item("OprPrpDT");
        DBDataSource DBDs = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
        // The columns in each skip list are left out of the copy into the DB data source.
        var skipFields = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
        Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(DT, DBDs, skipFields);

        DataTable DT2 = frm.DataSources.DataTables.Item("OprRscDT");
        DBDataSource DBDs2 = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
        var skipFields2 = new List<string> { "U_RtgCode", "U_RtgOprCode","U_RtgOprRscCode", "U_RscCode" };
        Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(DT2, DBDs2, skipFields2);


        DataTable DT3 = frm.DataSources.DataTables.Item("OprRPrDT");
        DBDataSource DBDs3 = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
        var skipFields3 = new List<string> { "U_RtgCode", "U_RtgOprCode","U_RtgOprRscCode", "U_PrpCode" };
        Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(DT3, DBDs3, skipFields3);

        // Clearing removes only the DataTable rows; the DB data sources keep the copied values.
        if (clear)
        {
            DT.Rows.Clear();
            DT2.Rows.Clear();
            DT3.Rows.Clear();
        }
    }


    /// <summary>
    /// Rows with an empty U_PrpCode are skipped, so their prpNamCol keeps whatever value it already
    /// had.
    /// </summary>
    public static void FillOperationPrpNames(DataTable DT)
    {
        for (int i = 0; i < DT.Rows.Count; i += 1)
        {
            string PrpCode = DT.GetValue("U_PrpCode", i);
            if (!string.IsNullOrEmpty(PrpCode))
            {
                string PrpName = ProcessForce.API.Tools.ItemUtils.Technology.GetOperationPropertyName("", PrpCode);
                DT.SetValue("prpNamCol", i, PrpName);
            }

        }
    }
    /// <summary>
    /// Same row walk as the property fill, reading U_WordCode and writing the looked-up name into
    /// WordName.
    /// </summary>
    public static void FillWordCodesNames(DataTable DT)
    {
        for (int i = 0; i < DT.Rows.Count; i += 1)
        {
            string WordCode = DT.GetValue("U_WordCode", i);
            if (!string.IsNullOrEmpty(WordCode))
            {
                string WordName = ProcessForce.API.Tools.ItemUtils.Technology.GetWordName("", WordCode);
                DT.SetValue("WordName", i, WordName);
            }

        }
    }
    /// <summary>
    /// Returns an empty string when no record matches; otherwise returns the Code of the record the
    /// recordset is positioned on.
    /// </summary>
    private string GetCodeFor(string tableName, string Field, string Value)
    {
        var qm = new QueryManager();
        qm.SimpleTableName = tableName;
        qm.SetSimpleResultFields(new[] { "Code" });
        qm.SetSimpleWhereFields(new[] { Field });
        using (var rs = qm.ExecuteSimpleParameters("", new object[] { Value }))
        {
            if (rs.RecordCount == 0) return "";
            else
                return rs.Fields.Item("Code").Value;
        }
    }
    /// <summary>
    /// Writes into the same prpNamCol column as the operation version, but resolves the name with
    /// the resource-property lookup.
    /// </summary>
    public static void FillResourcePrpNames(DataTable DT)
    {
        for (int i = 0; i < DT.Rows.Count; i += 1)
        {
            string PrpCode = DT.GetValue("U_PrpCode", i);
            if (!string.IsNullOrEmpty(PrpCode))
            { 
                string PrpName = ProcessForce.API.Tools.ItemUtils.Technology.GetResourcePropertyName("", PrpCode);
                DT.SetValue("prpNamCol", i, PrpName);
            }
        }
    }
    /// <summary>
    /// Rows without U_RscCode are left untouched.
    /// </summary>
    public static void FillResourceNames(DataTable DT)
    {
        for (int i = 0; i < DT.Rows.Count; i += 1)
        {
            string RscCode = DT.GetValue("U_RscCode", i);
            if (!string.IsNullOrEmpty(RscCode))
            {
                string RscName = ProcessForce.API.Tools.ItemUtils.Technology.GetResourceName("", RscCode);
                DT.SetValue("rscNamCol", i, RscName);
            }
        }
    }
    /// <summary>
    /// U_IssueType is overwritten only when the lookup returns a non-empty method, so a row keeps
    /// its existing issue type when none is found.
    /// </summary>
    public static void FillIssueMethod(DataTable DT)
    {
        for (int i = 0; i < DT.Rows.Count; i += 1)
        {
            string RscCode = DT.GetValue("U_RscCode", i);
            if (!string.IsNullOrEmpty(RscCode))
            {
                string IssueMethod = ProcessForce.API.Tools.ItemUtils.Technology.GetIssueMethod("", RscCode);
                if (!string.IsNullOrEmpty(IssueMethod))
                {
                    DT.SetValue("U_IssueType", i,IssueMethod);
                }
            }
        }
    }
    #endregion


}
