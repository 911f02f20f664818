/*
 * Reads the cost categories stored in the "@DORBEFEN_OCCT" table into CostCategoryData lists and
 * shows them in the "CstCatDTb" data table behind the "CstCatMtx" matrix. It also writes an edited
 * list back through cost category documents. LoadCostCategories fills the data table and appends
 * one blank entry row. SetBindings ties the matrix columns to the data table and loads them, and
 * LoadPriceLists fills each row's price list combo box. UpdateCostCategories takes a list such as
 * the one GetCostCategories(form) reads from the data table. It deletes stored categories missing
 * from that list, then adds rows without a Code and updates rows with one. Two static fields keep
 * the cost code and name of the last row it handled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostCategory
{
    /// <summary>
    /// All members are static, and most form-based methods act only when form.TypeEx is
    /// "DORBEFEN_CostCategory", otherwise doing nothing or returning an empty list.
    /// </summary>
    internal class CostCategoryTools
    {
        [Log]
        public static List<CostCategoryData> GetCostCategories()
        {

            try
            {
                var manager = new CylaLia.Core.DI.Database.QueryManager();
                manager.SimpleTableName = "@DORBEFEN_OCCT";
                manager.SetSimpleResultFields(new string[] { "Code", "U_CostCode", "U_CostName", "U_Active", "U_Default", "U_DfltCostPriceList" });
                // The using block disposes the recordset on every exit, including the early return
                // for zero records.
                using (CTRecordset recordset = manager.ExecuteSimpleParameters("", new object[] { "1234" }))
                {
                    int recordsCount = recordset.RecordCount;
                    if(recordsCount == 0)
                    {
                        return new List<CostCategoryData>();
                    }
                    // counter advances with i, so the first record gets RowNo 0;
                    // LoadCostCategories adds 1 when showing it.
                    int counter = 0;


                    List<CostCategoryData> retList = new List<CostCategoryData>();
                    for (int i = 0; i < recordsCount; i++)
                    {
                        retList.Add(new CostCategoryData
                        (
                            counter++,
                            recordset.Fields.Item("Code").Value,
                            recordset.Fields.Item("U_CostCode").Value,
                            recordset.Fields.Item("U_CostName").Value,
                            recordset.Fields.Item("U_Active").Value,
                            recordset.Fields.Item("U_Default").Value,
                            recordset.Fields.Item("U_DfltCostPriceList").Value
                        ));
                        // MoveNext must follow each read, or every entry would repeat the first
                        // record's values.
                        recordset.MoveNext();
                    }
                    return retList;
                }
            }
            catch (Exception ex) { throw new Exception("Cost category data could not be retrieved.", ex); }
        }

        /// <summary>
        /// Copies every data table row, including the blank entry row appended by
        /// LoadCostCategories, so the result usually holds one row without a Code. RowNo comes from
        /// the table as shown, which is 1-based after loading.
        /// </summary>
        [Log]
        public static List<CostCategoryData> GetCostCategories (SAPbouiCOM.Form form)
        {
            try
            {
                if (form.TypeEx == "DORBEFEN_CostCategory")
                {
                    SAPbouiCOM.DataTable dataTable = form.DataSources.DataTables.Item("CstCatDTb");
                    List<CostCategoryData> retList = new List<CostCategoryData>();
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        retList.Add(new CostCategoryData
                        (
                            dataTable.GetValue("RowNo", i),
                            dataTable.GetValue("Code", i),
                            dataTable.GetValue("CostCode", i),
                            dataTable.GetValue("CostName", i),
                            dataTable.GetValue("Active", i),
                            dataTable.GetValue("Default", i),
                            dataTable.GetValue("PrList", i)
                        ));
                    }
                    return retList;
                }
                else
                {
                    return new List<CostCategoryData>();
                }
            }
            catch (Exception ex) { throw new Exception("Cost category data could not be retrieved.", ex); }
        }

        /// <summary>
        /// Returns the codes currently stored, which GetToBeDeletedCategories uses as its starting
        /// set.
        /// </summary>
        private static List<string> GetCostCategoryCodes()
        {
            try
            {
                return CylaLia.ProcessForce.API.Documents.Costing.CostingTools.GetCostCategoryTableCodes();
            }
            catch (Exception ex) { throw new Exception("Cost category codes could not be retrieved.", ex); }
        }

        /// <summary>
        /// Skips null or empty codes, so rows not yet stored never stop a stored category from
        /// being deleted.
        /// </summary>
        private static List<string> GetCostCategoryCodes(List<CostCategoryData> categories)
        {
            List<string> retList = new List<string>();
            foreach (CostCategoryData category in categories)
            {
                if (!String.IsNullOrEmpty(category.Code))
                {
                    retList.Add(category.Code);
                }
            }
            return retList;
        }

        /// <summary>
        /// Rebuilds the data table from the database on each call: it clears the rows, copies each
        /// stored category with RowNo shifted to 1-based, then appends an empty row. With 3 stored
        /// categories, indexes 0 to 2 get RowNo 1 to 3, and the blank row at index 3 gets RowNo 4.
        /// </summary>
        [Log]
        public static void LoadCostCategories(SAPbouiCOM.Form form)
        {
            try
            {
                if (form.TypeEx == "DORBEFEN_CostCategory")
                {
                    SAPbouiCOM.DataTable dataTable = form.DataSources.DataTables.Item("CstCatDTb");
                    dataTable.Rows.Clear();
                    List<CostCategoryData> categories = GetCostCategories();
                    for (int i = 0; i < categories.Count; i++)
                    {
                        dataTable.Rows.Add();
                        dataTable.SetValue("RowNo", i, categories[i].RowNo + 1);
                        dataTable.SetValue("Code", i, categories[i].Code);
                        dataTable.SetValue("CostCode", i, categories[i].CostCode);
                        dataTable.SetValue("CostName", i, categories[i].CostName);
                        dataTable.SetValue("Active", i, categories[i].Active);
                        dataTable.SetValue("Default", i, categories[i].Default);
                        dataTable.SetValue("PrList", i, categories[i].PriceList);
                    }

                    // The trailing row has no Code, so UpdateCostCategories treats it as new. It
                    // is added only if both cost code and cost name were typed in, starting from
                    // Active "Y", Default "N" and price list "PP".
                    dataTable.Rows.Add();
                    int j = dataTable.Rows.Count - 1;
                    dataTable.SetValue("RowNo", j, j + 1);
                    dataTable.SetValue("Code", j, string.Empty);
                    dataTable.SetValue("CostCode", j, string.Empty);
                    dataTable.SetValue("CostName", j, string.Empty);
                    dataTable.SetValue("Active", j, "Y");
                    dataTable.SetValue("Default", j, "N");
                    dataTable.SetValue("PrList", j, "PP");
                }
            }
            catch (Exception ex) { throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_CostCategories_CostCategoryDataCouldNotBeLoadedError"), ex); }
        }

        /// <summary>
        /// Each add or update step sets these to the row's cost code and name just before the row
        /// is handled. They are reset at the start of every UpdateCostCategories call. After an
        /// exception they still hold the row that was being processed, and being static they are
        /// shared by every caller.
        /// </summary>
        public static string LastCostCategoryCodeProcessed = "";
        public static string LastCostCategoryNameProcessed = "";

        /// <summary>
        /// An empty list returns right after the reset, so nothing is deleted or shown then.
        /// Otherwise deletions run first, then one add or update per row. Every document call
        /// returning nonzero throws at once, which stops the remaining rows.
        /// </summary>
        [Log]
        public static void UpdateCostCategories(List<CostCategoryData> categories)
        {
            bool isError = false;
            try
            {
                LastCostCategoryCodeProcessed = LastCostCategoryNameProcessed = "";
                if (categories.Count > 0)
                {
                    try
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_CostCategories_Update_Start");
                        // This check comes before any delete, so an open transaction stops the
                        // method before it changes anything.
                        if (ConnectionHolder.InTransaction())
                        {
                            throw new Exception("An opened transaction exists.");
                        }
                        // Stored codes minus the list's codes: stored {A, B, C} and list codes {A,
                        // C} give {B}, so only B is deleted.
                        List<string> removableCategories = GetToBeDeletedCategories(GetCostCategoryCodes(categories));
                        foreach (string removableCategory in removableCategories)
                        {
                            CylaLia.ProcessForce.API.Documents.Costing.CostCategory.ICostCategory category = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                            CylaLia.ProcessForce.API.Core.ObjectTypes.CostCategory);
                            // A fresh document is created per code, and a nonzero result from
                            // GetByKey or Delete is treated as failure.
                            if (category.GetByKey(removableCategory) != 0)
                            {
                                throw new Exception(string.Format("The following cost category could not be retrieved: {0}.", removableCategory));
                            }
                            if (category.Delete() != 0)
                            {
                                throw new Exception(string.Format("The following cost category could not be deleted: {0}.", category.U_CostCode));
                            }
                        }

                        foreach (CostCategoryData item in categories)
                        {
                            LastCostCategoryCodeProcessed = item.CostCode;
                            LastCostCategoryNameProcessed = item.CostName;
                            CylaLia.ProcessForce.API.Documents.Costing.CostCategory.ICostCategory category = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                            CylaLia.ProcessForce.API.Core.ObjectTypes.CostCategory);
                            // A row without a Code is new. It is added only when both CostCode and
                            // CostName are non-empty, so the blank entry row is skipped silently.
                            // A new category always gets Default "N", whatever the row holds.
                            if (string.IsNullOrEmpty(item.Code))
                            {
                                if (!string.IsNullOrEmpty(item.CostCode) && !string.IsNullOrEmpty(item.CostName))
                                {
                                    category.U_CostCode = item.CostCode;
                                    category.U_CostName = item.CostName;
                                    category.U_Active = item.Active;
                                    category.U_Default = "N";
                                    category.U_DfltCostPriceList = item.PriceList;
                                    if (category.Add() != 0)
                                    {
                                        throw new Exception(string.Format("The following cost category could not be added: {0}.", item.CostCode));
                                    }
                                }
                            }
                            else
                            {
                                // An existing row is loaded by its Code, and all five fields are
                                // overwritten from the row, Default included.
                                if (category.GetByKey(item.Code) != 0)
                                {
                                    throw new Exception(string.Format("The following cost category could not be added: {0}.", item.Code));
                                }
                                category.U_CostCode = item.CostCode;
                                category.U_CostName = item.CostName;
                                category.U_Active = item.Active;
                                category.U_Default = item.Default;
                                category.U_DfltCostPriceList = item.PriceList;
                                if (category.Update() != 0)
                                {
                                    throw new Exception(string.Format("The following cost category could not be updated: {0}.", item.CostCode));
                                }
                            }
                        }
                    }
                    catch (Exception ex) { isError = true; throw new Exception(ex.Message, ex); }
                    finally
                    {
                        // The finally block runs on success and failure alike, showing the status
                        // text and a message box. isError is set only by the inner catch, so the
                        // box reports the outcome of the delete and save steps.
                        string message = isError ? "DORBEFEN_CostCategories_Update_Error" : "DORBEFEN_CostCategories_Update_OK";
                        StatusBarTools.DisplayMessage(message);
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage(message, 1, "", "", ""), 1, "Ok", "", "");
                    }
                }
            }
            catch (Exception ex) { throw new Exception(ex.Message, ex); }
        }

        /// <summary>
        /// Returns the stored codes that are not in formCodes; codes in formCodes that are not
        /// stored are ignored. Errors are rethrown with the same message, wrapping the original.
        /// </summary>
        [Log]
        public static List<string> GetToBeDeletedCategories(List<string> formCodes)
        {
            try
            {
                List<string> dbCodes = GetCostCategoryCodes();
                foreach (string code in formCodes)
                {
                    if (dbCodes.Contains(code))
                    {
                        dbCodes.Remove(code);
                    }
                }
                return dbCodes;
            }
            catch (Exception ex) { throw new Exception(ex.Message, ex); }
        }

        /// <summary>
        /// Binds seven matrix columns to data table columns of matching meaning, then loads the
        /// matrix from the table. Rows set in the table after this call need another load to
        /// appear.
        /// </summary>
        [Log]
        public static void SetBindings(SAPbouiCOM.Form form)
        {
            try
            {
                if (form.TypeEx == "DORBEFEN_CostCategory")
                {
                    SAPbouiCOM.Matrix mtx = form.Items.Item("CstCatMtx").Specific as SAPbouiCOM.Matrix;
                    mtx.Columns.Item("rowNoCol").DataBind.Bind("CstCatDTb", "RowNo");
                    mtx.Columns.Item("codeCol").DataBind.Bind("CstCatDTb", "Code");
                    mtx.Columns.Item("cstCodCol").DataBind.Bind("CstCatDTb", "CostCode");
                    mtx.Columns.Item("cstNamCol").DataBind.Bind("CstCatDTb", "CostName");
                    mtx.Columns.Item("activeCol").DataBind.Bind("CstCatDTb", "Active");
                    mtx.Columns.Item("defaultCol").DataBind.Bind("CstCatDTb", "Default");
                    mtx.Columns.Item("dfltPL").DataBind.Bind("CstCatDTb", "PrList");
                    mtx.LoadFromDataSourceEx();
                }
            }
            catch (Exception ex) { throw new Exception("Cost category data could not be bound.", ex); }
        }

        /// <summary>
        /// Locks two cells of the first row whose Default is "Y". Matrix rows are 1-based, hence i
        /// + 1, and the columns are given by index 2 and 5. The loop stops at the first match, and
        /// any error is ignored.
        /// </summary>
        [Log]
        public static void DisableDefaultCostCategoryCell(SAPbouiCOM.Form form)
        {
            try
            {
                if (form.TypeEx == "DORBEFEN_CostCategory")
                {
                    SAPbouiCOM.DataTable dataTable = form.DataSources.DataTables.Item("CstCatDTb");
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        if (dataTable.GetValue("Default", i) == "Y")
                        {
                            // The matrix is fetched only when a row matches, so tables without a
                            // "Y" row never touch the matrix.
                            SAPbouiCOM.Matrix mtx = form.Items.Item("CstCatMtx").Specific as SAPbouiCOM.Matrix;
                            mtx.CommonSetting.SetCellEditable(i + 1, 2, false);
                            mtx.CommonSetting.SetCellEditable(i + 1, 5, false);
                            break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the combo box choices for each of the matrix's current rows, so it only reaches
        /// rows already loaded into the matrix. It does not check the form type. The matrix COM
        /// object is released in finally even when an error occurs, and errors pass through
        /// unwrapped.
        /// </summary>
        [Log]
        public static void LoadPriceLists(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Matrix mtx = form.Items.Item("CstCatMtx").Specific as SAPbouiCOM.Matrix;
            try
            {
                var priceLists = ItemCostingTools.GetPriceList();
                mtx.Columns.Item("dfltPL").DisplayDesc = true;
                for (int i = 0; i < mtx.RowCount; i++)
                {
                    var cb = (mtx.GetCellSpecific("dfltPL", i + 1) as SAPbouiCOM.ComboBox);
                    cb.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                    SAPbouiCOM.ValidValues validValues = cb.ValidValues;
                    // Removing index 0 until Count is 0 empties the list, because the remaining
                    // entries shift down after each removal.
                    while (validValues.Count > 0)
                        validValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
                    // The resulting order is an empty "not selected" entry, one entry per price
                    // list keyed by its Id as text, then the fixed keys "PP" and "EP". The "PP"
                    // key matches the default set on the blank row by LoadCostCategories.
                    validValues.Add("", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_PriceListNotSelected"));
                    foreach (var pl in priceLists)
                        validValues.Add((pl.Id).ToString(), pl.Name);
                    validValues.Add("PP", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastPurchasePrice"));
                    validValues.Add("EP", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastEvaluatedPrice"));
                }
            }
            finally
            {
                Memory.ReleaseComObject(mtx);
            }
        }
    }
}
