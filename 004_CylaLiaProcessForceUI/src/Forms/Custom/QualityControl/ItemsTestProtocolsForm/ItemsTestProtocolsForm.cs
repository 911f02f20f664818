/*
 * Loads and shows, read-only, the item test-protocol rows of the @DORBEFEN_OTCL table, filtered by
 * item code, revision code and ticked transaction check boxes. FillTestProtocolsMatrix reads the
 * filter values from the form's user data sources and builds a SQL WHERE clause through
 * AddWhereCondition. It then runs the query into the form's data table and styles the "TstProtMtx"
 * grid through SetGridState and SetGridColumnTranslation. The nested Controls and DataSources
 * structs supply the lists of column and check-box ids that drive those loops. The two static
 * dictionaries map grid columns to translation keys and check boxes to the flag fields they filter
 * on.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.StaticBusinessLogic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ItemsTestProtocolsForm
{
    [LoadForm("DORBEFEN_ItmsTestPrtls", @"UI/Forms/Custom/QualityControl/ItemsTestProtocols/DORBEFEN_ItemsTestProtocolsForm.xml", new string[] { "DORBEFEN_ItmsTestPrtls" }, RequiredLicenceType.CPF_FULL, RequiredLicenceType.CPF_FULL)]
    public partial class ItemsTestProtocolsForm : AbstractFormInitializer
    {
        public ItemsTestProtocolsForm(Application application) : base(application) { }

        // Returns as soon as the resize thread has started; the resize itself runs about 10 ms
        // later on that thread, so code after this call may still see the form at its loaded size.
        public override void InitializeForm(Form form)
        {
            try
            {
                // The quick freeze and unfreeze on the calling thread happens before the
                // background work starts, so it is done by the time the resize begins.
                form.Freeze(true);
                form.Freeze(false);
                void freezeFormThreadMethod()
                {
                    try
                    {
                        // The short sleep lets the caller's own setup of the form go first before
                        // this thread freezes and resizes it.
                        Thread.Sleep(10);
                        form.Freeze(true);
                        // Grows the form back to its XML size but never shrinks it; for example, a
                        // height of 400 with originalXmlHeight 500 becomes 500, while 600 stays
                        // 600.
                        int h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                        form.Resize(w, h);
                        form.Freeze(false);
                    }
                    catch { }
                }

                // Any exception in the thread body is swallowed by its empty catch, so a failed
                // resize leaves the form as it was and reports nothing.
                Thread thread = new Thread(freezeFormThreadMethod);
                thread.Start();
            }
            catch
            {
                // Rethrows with the original stack trace, so callers see the same exception the
                // freeze calls raised.
                throw;
            }
        }

        // Writes the same value into every cell of the column, from index 0 to Count - 1; a column
        // with no cells is left untouched.
        public static void SetColumnData(DataColumn selectColumn, string value)
        {
            DataCells dataCells = selectColumn.Cells;
            int count = dataCells.Count;

            for (int i = 0; i < count; i++)
            {
                DataCell dataCell = dataCells.Item(i);
                dataCell.Value = value;
            }
        }

        // Only columns whose UniqueID is a key of columnNameToTranslationMessageMapping are
        // renamed; other columns keep the caption they already have.
        public static void SetGridColumnTranslation(Grid grid)
        {
            foreach (GridColumn item in grid.Columns)
            {
                string key = item.UniqueID;
                if (TryGetValue(key))
                {
                    string translatedName = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[key]);
                    // A translated name that begins with "Translation" is not applied, so the
                    // existing caption stays in that case.
                    if (!translatedName.StartsWith("Translation"))
                        item.TitleObject.Caption = translatedName;
                }
            }
        }

        // Only checks whether the key exists; the caller then reads the value with the indexer.
        private static bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // Applies the column settings in a fixed order: hidden, check-box type with width 80,
        // read-only, sortable, then linked objects. Every id the lists return must be a column of
        // the grid, as each one is fetched by id.
        private static void SetGridState(Grid grid)
        {
            foreach (string columnId in Controls.TestProtocolsGrid.Columns.HidedColumns())
                SetColumnVisible(grid.Columns.Item(columnId), false);

            foreach (string columnId in Controls.TestProtocolsGrid.Columns.CheckBoxColumns())
            {
                SetColumnType(grid.Columns.Item(columnId), BoGridColumnType.gct_CheckBox);
                grid.Columns.Item(columnId).Width = 80;
            }

            foreach (string columnId in Controls.TestProtocolsGrid.Columns.NotEditabledColumns())
                SetColumnEditable(grid.Columns.Item(columnId), false);

            foreach (string columnId in Controls.TestProtocolsGrid.Columns.SortableColumns())
                SetColumnSortable(grid.Columns.Item(columnId), true);


            // Sets a linked-object type on these three columns.
            SetColumnLinkedObject(grid.Columns.Item("U_ItemCode"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_RevCode"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_TestPrclCode"), BoLinkedObject.lf_Items);
        }

        // The column must already be an edit-text column; the cast yields null for any other type,
        // and the next line then fails.
        private static void SetColumnLinkedObject(GridColumn gridColumn, BoLinkedObject boLinkedObject)
        {
            EditTextColumn editTextColumn = gridColumn as EditTextColumn;
            // LinkedObjectType takes a string, so the enum's numeric value is converted to its
            // decimal text.
            editTextColumn.LinkedObjectType = ((int)boLinkedObject).ToString();
        }

        public static void SetColumnSortable(GridColumn whsCodeColumn, bool sortable)
        {
            whsCodeColumn.TitleObject.Sortable = sortable;
        }

        public static void SetColumnVisible(GridColumn column, bool isVisible)
        {
            column.Visible = isVisible;
        }

        public static void SetColumnEditable(GridColumn column, bool isEditable)
        {
            column.Editable = isEditable;
        }

        public static void SetColumnType(GridColumn selectColumn, BoGridColumnType columnType)
        {
            selectColumn.Type = columnType;
        }

        // Must run after the filter fields and check boxes hold the user's choices. It replaces
        // the contents of TestProtocolsDataTable and restyles the grid, with the form frozen
        // meanwhile.
        public static void FillTestProtocolsMatrix(Form form)
        {
            try
            {
                form.Freeze(true);

                UserDataSources userDataSources = form.DataSources.UserDataSources;

                // Any failure while querying or setting up the grid is passed on to the caller;
                // the finally block still releases the data sources and unfreezes the
                // form so it never stays frozen.
                try
                {
                    List<string> whereConditionList = new List<string>();
                    DataTable dataTable = form.DataSources.DataTables.Item("TestProtocolsDataTable");

                    // ValueEx is read as text; an empty or whitespace value adds no condition, so
                    // that filter is skipped.
                    string itemCode = userDataSources.Item("ItmCodeDsc").ValueEx;
                    string revCode = userDataSources.Item("RevCodeDsc").ValueEx;

                    AddWhereCondition(whereConditionList, "U_ItemCode", itemCode);
                    AddWhereCondition(whereConditionList, "U_RevCode", revCode);

                    // The item behind each id must be a check box, since its Checked state is read
                    // through the cast.
                    foreach (string checkboxId in Controls.CheckBoxes.ToList())
                    {
                        if ((form.Items.Item(checkboxId).Specific as CheckBox).Checked)
                        {
                            // A ticked box whose id is not in transactionsFieldsDictionary, or
                            // that maps to a blank field, adds no condition.
                            string transactionField = "";
                            if (transactionsFieldsDictionary.TryGetValue(checkboxId, out transactionField) &&
                                !string.IsNullOrWhiteSpace(transactionField))
                                AddWhereCondition(whereConditionList, transactionField, "Y");
                        }
                    }

                    // With no conditions the WHERE clause is omitted and every row of @DORBEFEN_OTCL
                    // is returned; otherwise conditions are joined with "and", so every filled
                    // filter and every ticked transaction must match.
                    String queryString = string.Format(@"select ""U_ItemCode"", ""U_RevCode"", ""U_TestPrclCode"", ""U_TestPrclName"", ""U_FrqInputQuantityFrom"", ""U_FrqInputQuantityTo"", ""U_FrqQuantity"", ""U_FrqNumberOfSamples"", ""U_FrqAutoCreate"",
""U_FrqRefersTo"", ""U_TrsOprCode"", ""U_WhsCode"", ""U_BinCode"", ""U_FrqAcceptanceNumber"", ""U_FrqRejectionNumber"", ""U_FrqARObligatory"", ""U_FrqCreatePool""
from ""@DORBEFEN_OTCL""
{0}", whereConditionList.Count == 0 ? "" : string.Format("where {0}", string.Join(" and ", whereConditionList)));

                    // For example, item code "A1", a blank revision and one ticked box mapped to
                    // U_TrsPurGdsRcptPo give: where "U_ItemCode"=N'A1' and
                    // "U_TrsPurGdsRcptPo"=N'Y'.
                    dataTable.ExecuteQuery(queryString);

                    // Grid styling runs only after the query has filled the data table, and
                    // SetGridState looks up each column by id.
                    Grid grid = form.Items.Item("TstProtMtx").Specific as Grid;
                    SetGridState(grid);
                    SetGridColumnTranslation(grid);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Runs on success and on failure alike, together with the unfreeze below.
                    Memory.ReleaseComObject(userDataSources);
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        // Each quote in the value is doubled, so O'Neil becomes "U_ItemCode"=N'O''Neil'. The N
        // prefix makes the literal a Unicode string, and the field name is inserted as given
        // inside double quotes.
        private static void AddWhereCondition(List<string> whereConditionList, string field, String value)
        {
            if (!string.IsNullOrWhiteSpace(value))
                whereConditionList.Add($@"""{field}""=N'{value.Replace("'", "''")}'");
        }

        public partial struct Controls
        {
            public partial struct TestProtocolsGrid
            {
                public partial struct Columns
                {
                    /// <summary>
                    /// These columns are shown as check boxes; SetGridState also fixes their width
                    /// at 80.
                    /// </summary>
                    internal static List<String> CheckBoxColumns()
                    {
                        return new List<string>()
                        {
                            AutoCreate, ARObligatory, CreatePool
                        };
                    }
                    /// <summary>
                    /// Any column listed here is hidden by SetGridState; with an empty list, every
                    /// column stays visible.
                    /// </summary>
                    internal static List<String> HidedColumns()
                    {
                        return new List<string>()
                        {
                        };
                    }
                    /// <summary>
                    /// Lists every constant that AllColumns lists, so each column these name is
                    /// made read-only.
                    /// </summary>
                    internal static List<String> NotEditabledColumns()
                    {
                        return new List<string>()
                        {
                            ItemCode,
                            RevisionCode,
                            ProtocolCode,
                            ProtocolName,
                            QuantityFrom,
                            QuantityTo,
                            Quantity,
                            NumberOfSamples,
                            AutoCreate,
                            RefersTo,
                            OperatinCode,
                            WarehouseCode,
                            BinLocationCode,
                            AcceptanceNumber,
                            RejectionNumber,
                            ARObligatory,
                            CreatePool
                        };
                    }
                    /// <summary>
                    /// Lists the same constants again, so each of those columns can be sorted from
                    /// its title.
                    /// </summary>
                    internal static List<String> SortableColumns()
                    {
                        return new List<string>()
                        {
                            ItemCode,
                            RevisionCode,
                            ProtocolCode,
                            ProtocolName,
                            QuantityFrom,
                            QuantityTo,
                            Quantity,
                            NumberOfSamples,
                            AutoCreate,
                            RefersTo,
                            OperatinCode,
                            WarehouseCode,
                            BinLocationCode,
                            AcceptanceNumber,
                            RejectionNumber,
                            ARObligatory,
                            CreatePool
                        };
                    }
                    /// <summary>
                    /// Returns a new list on every call, as do the other list methods, so a caller
                    /// can change the result without affecting later calls.
                    /// </summary>
                    internal static List<String> AllColumns()
                    {
                        return new List<string>()
                        {
                            ItemCode,
                            RevisionCode,
                            ProtocolCode,
                            ProtocolName,
                            QuantityFrom,
                            QuantityTo,
                            Quantity,
                            NumberOfSamples,
                            AutoCreate,
                            RefersTo,
                            OperatinCode,
                            WarehouseCode,
                            BinLocationCode,
                            AcceptanceNumber,
                            RejectionNumber,
                            ARObligatory,
                            CreatePool
                        };
                    }
                }
            }

            public partial struct CheckBoxes
            {
                /// <summary>
                /// These ids drive the filter loop in FillTestProtocolsMatrix; each one is read as
                /// a check box and looked up in transactionsFieldsDictionary.
                /// </summary>
                internal static List<String> ToList()
                {
                    return new List<string>()
                    {
                        TrsPurGdsRcptPo,
                        TrsPurApInv,
                        TrsCpl,
                        TrsMnfPickRcpt,
                        TrsMnfGdsRcpt,
                        TrsMnfOrder,
                        TrsInvBtchReTest,
                        TrsInvSnReTest,
                        TrsStockTrans
                    };
                }
            }
        }
        internal class ChooseFromLists
        {
        }

        public partial struct DataSources
        {
            public partial struct CheckBoxes
            {
                /// <summary>
                /// Uses the same nine names as Controls.CheckBoxes, but they resolve to the
                /// constants of the DataSources struct.
                /// </summary>
                internal static List<String> ToList()
                {
                    return new List<string>()
                    {
                        TrsPurGdsRcptPo,
                        TrsPurApInv,
                        TrsCpl,
                        TrsMnfPickRcpt,
                        TrsMnfGdsRcpt,
                        TrsMnfOrder,
                        TrsInvBtchReTest,
                        TrsInvSnReTest,
                        TrsStockTrans
                    };
                }
            }
        }

        // Keys are grid column UniqueIDs, which are also the field names selected by the query;
        // values are the translation message keys passed to Translation.GetTranslatedColumnName.
        public static Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
        {
                { "U_ItemCode", "ItemsTestProtocolsItemCodeColumn" },
                { "U_RevCode", "ItemsTestProtocolsRevisionCodeColumn" },
                { "U_TestPrclCode", "ItemsTestProtocolsTestProtocolCodeColumn" },
                { "U_TestPrclName", "ItemsTestProtocolsTestProtocolNameColumn" },
                { "U_FrqInputQuantityFrom", "ItemsTestProtocolsInputQuantityFromColumn" },
                { "U_FrqInputQuantityTo", "ItemsTestProtocolsInputQuantityToColumn" },
                { "U_FrqQuantity", "ItemsTestProtocolsQuantityColumn" },
                { "U_FrqNumberOfSamples", "ItemsTestProtocolsNumberOfSamplesColumn" },
                { "U_FrqAutoCreate", "ItemsTestProtocolsAutoCreateColumn" },
                { "U_FrqRefersTo", "ItemsTestProtocolsRefersToColumn" },
                { "U_TrsOprCode", "ItemsTestProtocolsOperationCodeColumn" },
                { "U_WhsCode", "ItemsTestProtocolsWarehouseCodeColumn" },
                { "U_BinCode", "ItemsTestProtocolsBinLocationCodeColumn" },
                { "U_FrqAcceptanceNumber", "ItemsTestProtocolsAcceptanceNumberColumn" },
                { "U_FrqRejectionNumber", "ItemsTestProtocolsRejectionNumberColumn" },
                { "U_FrqARObligatory", "ItemsTestProtocolsARObligatoryColumn" },
                { "U_FrqCreatePool", "ItemsTestProtocolsCreatePoolColumn" }
        };
        // Maps a transaction check-box item id to the flag field filtered on when that box is
        // ticked; a value must be a field of @DORBEFEN_OTCL or the query fails and the grid is not
        // refreshed.
        public static Dictionary<string, string> transactionsFieldsDictionary = new Dictionary<string, string>()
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

    }
}
