/*
 * Sets up a form that lists item test protocols from the @DORBEFEN_OTCL table, filtered by the
 * item and revision codes held in two user data sources and by a set of transaction checkboxes.
 * InitializeForm only adjusts the form's size, on a background thread, so the form is never
 * smaller than originalXmlWidth by originalXmlHeight. FillTestProtocolsMatrix does the main work:
 * it builds a where clause, runs the query into the TestProtocolsDataTable data table, then calls
 * SetGridState and SetGridColumnTranslation to style the TstProtMtx grid. Two static dictionaries
 * map grid column UIDs to translation keys and checkbox UIDs to Y/N table fields, and the nested
 * structs supply the name lists that these loops walk.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ItemsTestProtocolsForm
{
    [LoadForm("DORBEFEN_ItmsTestPrtls", "UI/Forms/Custom/QualityControl/ItemsTestProtocols/DORBEFEN_ItemsTestProtocolsForm.xml", new string[] { "DORBEFEN_ItmsTestPrtls" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.QualityControl)]
    public partial class ItemsTestProtocolsForm : AbstractFormInitializer
    {
        public ItemsTestProtocolsForm(global::SAPbouiCOM.Application application) : base(application)
        {
        }
        // Freezes and unfreezes the form at once, then starts a background thread that waits 10 ms
        // and grows the form to at least its original XML size. InitializeForm returns without
        // waiting for that thread, so the resize can land after setup code that runs later on the
        // UI side.
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                form.Freeze(false);

                new Thread(() =>
                {
                    // Exceptions from the resize are caught and dropped below. Left unhandled on
                    // this thread, they would end the process instead of reaching InitializeForm's
                    // caller.
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);

                        // Each side is only raised to its minimum, never shrunk. With form.Height
                        // 300 and originalXmlHeight 450 the height becomes 450, while a width of
                        // 900 against originalXmlWidth 700 stays 900.
                        var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);

                        form.Freeze(false);
                    }
                    catch
                    {
                    }
                }).Start();


            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #region metody statyczne

        // Writes the same text into every cell of the data column by index, from 0 to Cells.Count
        // - 1. A column with no cells is left unchanged, and any COM error is rethrown to the
        // caller.
        public static void SetColumnData(SAPbouiCOM.DataColumn selectColumn, string value)
        {
            try
            {
                var dataColumn = selectColumn.Cells;
                var j = dataColumn.Count;
                for (var i = 0; i < j; i++)
                {
                    dataColumn.Item(i).Value = value;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        // Gives a new caption to each grid column whose UniqueID is a key in
        // columnNameToTranslationMessageMapping, using the translated name of the mapped message
        // key. Columns without a mapping keep their caption.
        public static void SetGridColumnTranslation(Grid grid)
        {
            try
            {
                foreach (GridColumn column in grid.Columns)
                {
                    string uniqueID = column.UniqueID;

                    if (TryGetValue(uniqueID))
                    {
                        string nameTranslation = CylaLia.Core.Translations.Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[uniqueID]);
                        // A translated name that begins with "Translation" is not applied, and the
                        // current caption stays. Any other result replaces it.
                        if (!nameTranslation.StartsWith("Translation"))
                        column.TitleObject.Caption = nameTranslation;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        // Reports only whether a mapping exists. Unlike Dictionary.TryGetValue it hands back no
        // value, so the caller reads the entry with a second lookup.
        private static bool TryGetValue(string id)
        {
            if (columnNameToTranslationMessageMapping.ContainsKey(id))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        // Maps the 17 grid column UIDs, which match the field names selected by
        // FillTestProtocolsMatrix, to translation message keys. The static constructor assigns a
        // new dictionary with the same 17 pairs after this initializer runs, so editing this list
        // alone does not change the mapping seen at run time.
        private static readonly Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
        {
            {"U_ItemCode", "ItemsTestProtocolsItemCodeColumn" },
            {"U_RevCode", "ItemsTestProtocolsRevisionCodeColumn" },
            {"U_TestPrclCode", "ItemsTestProtocolsTestProtocolCodeColumn" },
            {"U_TestPrclName", "ItemsTestProtocolsTestProtocolNameColumn" },
            {"U_FrqInputQuantityFrom", "ItemsTestProtocolsInputQuantityFromColumn" },
            {"U_FrqInputQuantityTo", "ItemsTestProtocolsInputQuantityToColumn" },
            {"U_FrqQuantity", "ItemsTestProtocolsQuantityColumn" },
            {"U_FrqNumberOfSamples", "ItemsTestProtocolsNumberOfSamplesColumn" },
            {"U_FrqAutoCreate", "ItemsTestProtocolsAutoCreateColumn" },
            {"U_FrqRefersTo", "ItemsTestProtocolsRefersToColumn" },
            {"U_TrsOprCode", "ItemsTestProtocolsOperationCodeColumn" },
            {"U_WhsCode", "ItemsTestProtocolsWarehouseCodeColumn" },
            {"U_BinCode", "ItemsTestProtocolsBinLocationCodeColumn" },
            {"U_FrqAcceptanceNumber", "ItemsTestProtocolsAcceptanceNumberColumn" },
            {"U_FrqRejectionNumber", "ItemsTestProtocolsRejectionNumberColumn" },
            {"U_FrqARObligatory", "ItemsTestProtocolsARObligatoryColumn" },
            {"U_FrqCreatePool", "ItemsTestProtocolsCreatePoolColumn" }
        };

        // Styles the grid after each query. It hides the listed columns, turns the three flag
        // columns into checkboxes of width 80, makes every listed column read-only and sortable,
        // and sets a linked-object type on the U_ItemCode, U_RevCode and U_TestPrclCode columns.
        // Each name must be a column UID of the grid, or Columns.Item throws.
        private static void SetGridState(global::SAPbouiCOM.Grid grid)
        {
            // HidedColumns returns an empty list, so this loop hides nothing.
            foreach (var columnName in ItemsTestProtocolsForm.Controls.TestProtocolsGrid.Columns.HidedColumns())
            {
                SetColumnVisible(grid.Columns.Item(columnName), false);
            }
            foreach (var columnName in ItemsTestProtocolsForm.Controls.TestProtocolsGrid.Columns.CheckBoxColumns())
            {
                var column = grid.Columns.Item(columnName);

                SetColumnType(column, global::SAPbouiCOM.BoGridColumnType.gct_CheckBox);
                column.Width = 80;
            }
            foreach (var columnName in ItemsTestProtocolsForm.Controls.TestProtocolsGrid.Columns.NotEditabledColumns())
            {
                SetColumnEditable(grid.Columns.Item(columnName), false);
            }
            foreach (var columnName in ItemsTestProtocolsForm.Controls.TestProtocolsGrid.Columns.SortableColumns())
            {
                SetColumnSortable(grid.Columns.Item(columnName), true);
            }

            SetColumnLinkedObject(grid.Columns.Item("U_ItemCode"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_RevCode"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_TestPrclCode"), BoLinkedObject.lf_Items);
        }

        // The column must be an edit-text column. For any other type the as cast yields null and
        // the assignment throws a NullReferenceException. The link type is stored as the enum's
        // integer value converted to text.
        private static void SetColumnLinkedObject(GridColumn gridColumn, BoLinkedObject boLinkedObject)
        {
            (gridColumn as EditTextColumn).LinkedObjectType = ((int)boLinkedObject).ToString();
        }
        // This setter and the next three each set one COM property and rethrow any error
        // unchanged.
        public static void SetColumnSortable(global::SAPbouiCOM.GridColumn whsCodeColumn, bool sortable)
        {
            try
            {
                whsCodeColumn.TitleObject.Sortable = sortable;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public static void SetColumnVisible(global::SAPbouiCOM.GridColumn column, bool isVisible)
        {
            try
            {
                column.Visible = isVisible;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public static void SetColumnEditable(global::SAPbouiCOM.GridColumn column, bool isEditable)
        {
            try
            {
                column.Editable = isEditable;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public static void SetColumnType(GridColumn selectColumn, global::SAPbouiCOM.BoGridColumnType columnType)
        {
            try
            {
                selectColumn.Type = columnType;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        // Reloads the grid from @DORBEFEN_OTCL. Filters come from the ItmCodeDsc and RevCodeDsc
        // user data sources and from each checked transaction checkbox, all joined with and; with
        // no filter the query returns every row. The form stays frozen while the table is refilled
        // and the grid restyled. The finally block releases the user data sources and unfreezes
        // the form even when a step throws, before the exception goes to the caller.
        public static void FillTestProtocolsMatrix(global::SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                var usds = form.DataSources.UserDataSources;
                try
                {
                    #region Reading Data
                    var whereConditionList = new List<string>();
                    var table = form.DataSources.DataTables.Item("TestProtocolsDataTable");


                    // A blank or whitespace value adds no condition for that field.
                    var itmCodeDsc = usds.Item("ItmCodeDsc").ValueEx;
                    var revCodeDsc = usds.Item("RevCodeDsc").ValueEx;

                    AddWhereCondition(whereConditionList, "U_ItemCode", itmCodeDsc);
                    AddWhereCondition(whereConditionList, "U_RevCode", revCodeDsc);

                    // Each name must be the UID of a checkbox item on the form. Otherwise Specific
                    // or the "as CheckBox" cast fails, and the exception is passed on to the caller
                    // by the catch below.
                    foreach (var checkBoxName in ItemsTestProtocolsForm.Controls.CheckBoxes.ToList())
                    {
                        var checkbox = form.Items.Item(checkBoxName).Specific as CheckBox;

                        if (checkbox.Checked)
                        {
                            var field = "";
                            // A checkbox UID missing from transactionsFieldsDictionary leaves
                            // field null. The whitespace check then skips it, so that box filters
                            // nothing even when checked.
                            transactionsFieldsDictionary.TryGetValue(checkBoxName, out field);
                            if (!string.IsNullOrWhiteSpace(field))
                            {
                                // A checked box keeps only protocols whose mapped field is Y. For
                                // example, checking trsGRPOChk adds "U_TrsPurGdsRcptPo"=N'Y'.
                                AddWhereCondition(whereConditionList, field, "Y");
                            }
                        }
                    }


                    // The table name fills {0} and the joined conditions fill {1}. For item A1 and
                    // revision R2 the tail reads from "@DORBEFEN_OTCL" where "U_ItemCode"=N'A1'
                    // and "U_RevCode"=N'R2'. An empty condition list leaves {1} blank.
                    var sql = string.Format(@"select ""U_ItemCode"", ""U_RevCode"", ""U_TestPrclCode"", ""U_TestPrclName"", ""U_FrqInputQuantityFrom"", ""U_FrqInputQuantityTo"", ""U_FrqQuantity"", ""U_FrqNumberOfSamples"", ""U_FrqAutoCreate"",
""U_FrqRefersTo"", ""U_TrsOprCode"", ""U_WhsCode"", ""U_BinCode"", ""U_FrqAcceptanceNumber"", ""U_FrqRejectionNumber"", ""U_FrqARObligatory"", ""U_FrqCreatePool""
from ""{0}""
{1}",
"@DORBEFEN_OTCL",
whereConditionList.Count == 0 ? "" : $"where {string.Join(" and ", whereConditionList)}");
                    #endregion

                    // ExecuteQuery refills the TestProtocolsDataTable data table with the selected
                    // columns.
                    table.ExecuteQuery(sql);

                    #region Setting Grid Items
                    var grid = (form.Items.Item("TstProtMtx").Specific as Grid);
                    // Errors in reading, querying or grid setup are passed on to the caller by the
                    // catch below.
                    SetGridState(grid);
                    SetGridColumnTranslation(grid);
                    #endregion
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {
                    // The user data sources collection goes to the release helper only after its
                    // last use above. The form is unfrozen in the same finally block, so a failed
                    // query never leaves it frozen.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(usds);
                    form.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        // Adds one equality test, and only for a non-blank value. Single quotes in the value are
        // doubled and the value is written as an N-prefixed literal, so A'1 for U_ItemCode becomes
        // "U_ItemCode"=N'A''1'. The field name is quoted but not escaped, and every caller here
        // passes a fixed field name.
        private static void AddWhereCondition(List<string> whereConditionList, string field, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                whereConditionList.Add(string.Format(@"""{0}""=N'{1}'", field, value.Replace("'", "''")));
            }
        }
        #endregion
        #region mapping

        // Keys are checkbox UIDs on the form. Values are Y/N fields of @DORBEFEN_OTCL that mark which
        // transaction type a protocol applies to.
        private static readonly Dictionary<string, string> transactionsFieldsDictionary = new Dictionary<string, string>()
        {
            { "trsGRPOChk", "U_TrsPurGdsRcptPo" },
            { "trsApIChk", "U_TrsPurApInv" },
            { "trsCplChk", "U_TrsCpl" },
            { "trsPRcChk", "U_TrsMnfPickRcpt" },
            { "trsMGRChk", "U_TrsMnfGdsRcpt" },
            { "trsMOrChk", "U_TrsMnfOrder" },
            { "trsBRTChk", "U_TrsInvBtchReTest" },
            { "trsSRTChk", "U_TrsInvSnReTest" },
            { "stTranChk", "U_StockTrans" }
        };

        #endregion
        #region Structures
        // These nested structs group the static name lists that the grid and filter loops walk.
        public struct Controls
        {
            public struct TestProtocolsGrid
            {
                public struct Columns
                {
                    /// <summary>
                    /// The three flag columns that SetGridState shows as checkboxes. Each method
                    /// here builds a new list on every call, so a caller may change the result
                    /// freely.
                    /// </summary>
                    internal static List<string> CheckBoxColumns()
                    {
                        try
                        {
                            return new List<string>() { AutoCreate, ARObligatory, CreatePool };
                        }
                        catch (Exception ex)
                        {
                            throw;
                        }
                    }

                    /// <summary>
                    /// Empty, so SetGridState hides no column.
                    /// </summary>
                    internal static List<string> HidedColumns()
                    {
                        try
                        {
                            return new List<string>() { };
                        }
                        catch (Exception ex)
                        {
                            throw;
                        }
                    }

                    /// <summary>
                    /// Lists the same 17 columns as AllColumns, so every grid column is made
                    /// read-only.
                    /// </summary>
                    internal static List<string> NotEditabledColumns()
                    {
                        try
                        {
                            return new List<string>() { ItemCode, RevisionCode, ProtocolCode, ProtocolName, QuantityFrom, QuantityTo, Quantity, NumberOfSamples, AutoCreate, RefersTo, OperatinCode, WarehouseCode, BinLocationCode, AcceptanceNumber, RejectionNumber, ARObligatory, CreatePool };
                        
                        }
                        catch (Exception ex)
                        {
                            throw;
                        }
                    }

                    /// <summary>
                    /// Also all 17 columns, so each one gets a sortable title.
                    /// </summary>
                    internal static List<string> SortableColumns()
                    {
                        try
                        {
                            return new List<string>() { ItemCode, RevisionCode, ProtocolCode, ProtocolName, QuantityFrom, QuantityTo, Quantity, NumberOfSamples, AutoCreate, RefersTo, OperatinCode, WarehouseCode, BinLocationCode, AcceptanceNumber, RejectionNumber, ARObligatory, CreatePool };
                        }
                        catch (Exception ex)
                        {
                            throw;
                        }
                    }

                    /// <summary>
                    /// Lists all 17 columns in the same order that NotEditabledColumns and
                    /// SortableColumns use.
                    /// </summary>
                    internal static List<string> AllColumns()
                    {
                        try
                        {
                            return new List<string>() { ItemCode, RevisionCode, ProtocolCode, ProtocolName, QuantityFrom, QuantityTo, Quantity, NumberOfSamples, AutoCreate, RefersTo, OperatinCode, WarehouseCode, BinLocationCode, AcceptanceNumber, RejectionNumber, ARObligatory, CreatePool };
                        }
                        catch (Exception ex)
                        {
                            throw;
                        }
                    }
                }
            }
            public struct CheckBoxes
            {
                /// <summary>
                /// The nine transaction checkbox UIDs that FillTestProtocolsMatrix reads. Each
                /// should also be a key of transactionsFieldsDictionary, or checking it has no
                /// effect on the query.
                /// </summary>
                internal static List<string> ToList()
                {
                    try
                    {
                        return new List<string>() { TrsPurGdsRcptPo, TrsPurApInv, TrsCpl, TrsMnfPickRcpt, TrsMnfGdsRcpt, TrsMnfOrder, TrsInvBtchReTest, TrsInvSnReTest, TrsStockTrans };
                        
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }

        }
        public struct DataSources
        {
            public struct CheckBoxes
            {
                /// <summary>
                /// Returns the same nine names, in the same order, as Controls.CheckBoxes.ToList.
                /// </summary>
                internal static List<string> ToList()
                {
                    try
                    {
                        return new List<string>() { TrsPurGdsRcptPo, TrsPurApInv, TrsCpl, TrsMnfPickRcpt, TrsMnfGdsRcpt, TrsMnfOrder, TrsInvBtchReTest, TrsInvSnReTest, TrsStockTrans };
                        
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }
            }
        }
        #endregion
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            { }
        }

        // Runs after the static field initializers and assigns fresh dictionaries, with the same
        // entries, to both readonly fields. C# allows this assignment only here. The dictionaries
        // built here are the ones every later lookup sees.
        static ItemsTestProtocolsForm()
        {
            columnNameToTranslationMessageMapping = new Dictionary<string, string>()
            {
                {"U_ItemCode", "ItemsTestProtocolsItemCodeColumn"},
                {"U_RevCode", "ItemsTestProtocolsRevisionCodeColumn"},
                {"U_TestPrclCode", "ItemsTestProtocolsTestProtocolCodeColumn"},
                {"U_TestPrclName", "ItemsTestProtocolsTestProtocolNameColumn"},
                {"U_FrqInputQuantityFrom", "ItemsTestProtocolsInputQuantityFromColumn"},
                {"U_FrqInputQuantityTo", "ItemsTestProtocolsInputQuantityToColumn"},
                {"U_FrqQuantity", "ItemsTestProtocolsQuantityColumn"},
                {"U_FrqNumberOfSamples", "ItemsTestProtocolsNumberOfSamplesColumn"},
                {"U_FrqAutoCreate", "ItemsTestProtocolsAutoCreateColumn"},
                {"U_FrqRefersTo", "ItemsTestProtocolsRefersToColumn"},
                {"U_TrsOprCode", "ItemsTestProtocolsOperationCodeColumn"},
                {"U_WhsCode", "ItemsTestProtocolsWarehouseCodeColumn"},
                {"U_BinCode", "ItemsTestProtocolsBinLocationCodeColumn"},
                {"U_FrqAcceptanceNumber", "ItemsTestProtocolsAcceptanceNumberColumn"},
                {"U_FrqRejectionNumber", "ItemsTestProtocolsRejectionNumberColumn"},
                {"U_FrqARObligatory", "ItemsTestProtocolsARObligatoryColumn"},
                {"U_FrqCreatePool", "ItemsTestProtocolsCreatePoolColumn"},
            };

            transactionsFieldsDictionary = new Dictionary<string, string>()
            {
                {"trsGRPOChk", "U_TrsPurGdsRcptPo"},
                {"trsApIChk", "U_TrsPurApInv"},
                {"trsCplChk", "U_TrsCpl"},
                {"trsPRcChk", "U_TrsMnfPickRcpt"},
                {"trsMGRChk", "U_TrsMnfGdsRcpt"},
                {"trsMOrChk", "U_TrsMnfOrder"},
                {"trsBRTChk", "U_TrsInvBtchReTest"},
                {"trsSRTChk", "U_TrsInvSnReTest"},
                {"stTranChk", "U_StockTrans"},
            };
        }
    }
}
