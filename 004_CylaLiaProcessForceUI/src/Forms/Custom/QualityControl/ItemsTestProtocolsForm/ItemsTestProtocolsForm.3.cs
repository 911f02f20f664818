/*
 * Loads and displays item test protocol rows from the @DORBEFEN_OTCL table in a grid, filtered by
 * the item and revision codes and the transaction checkboxes on the form. FillTestProtocolsMatrix
 * reads the filter values and builds an and-joined where clause through AddWhereCondition. It then
 * runs the query into TestProtocolsDataTable, applies column states through SetGridState, and
 * replaces captions through SetGridColumnTranslation. Column and checkbox identifiers come from
 * the nested Controls lists, and two static dictionaries map them to translation keys and flag
 * fields. InitializeForm enlarges the form to a minimum size on a background thread.
 */
using CylaLia.Core.Messages.Readers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Native;
using CylaLia.ProcessForce.API.LicenceManager;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ItemsTestProtocolsForm
{
    [LoadForm("UI/Forms/Custom/QualityControl/ItemsTestProtocols/DORBEFEN_ItemsTestProtocolsForm.xml", new string[] { "DORBEFEN_ItmsTestPrtls" }, RequiredLicenceType.Tier2, RequiredLicenceType.LaboratoryBasic)]
    public partial class ItemsTestProtocolsForm : AbstractFormInitializer
    {
        public ItemsTestProtocolsForm(Application application) : base(application) {}

        // The resize runs on a separate thread after a 10 ms pause, so InitializeForm returns
        // before it happens and callers cannot rely on the final size right after the call.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                form.Freeze(false);

                new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension is only ever raised, never reduced. If the original XML
                        // height is 400, a 300-high form grows to 400 while a 500-high form stays
                        // at 500; width follows the same rule.
                        var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch { }
                }).Start();
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        // Writes the same string into every cell of the column in index order; a column with zero
        // cells is left unchanged.
        public static void SetColumnData(DataColumn selectColumn, string value)
        {
            var cells = selectColumn.Cells;
            for (int i = 0; i < cells.Count; i++)
            {
                cells.Item(i).Value = value;
            }
        }


        // Only columns whose UniqueID is a key of columnNameToTranslationMessageMapping are
        // touched, and all other captions stay as they are. The translated text replaces the
        // caption unless it starts with "Translation", in which case the existing caption is kept.
        public static void SetGridColumnTranslation(Grid grid)
        {
            foreach (var gridColumn in grid.Columns)
            {
                var column = gridColumn as GridColumn;
                var uniqueId = column.UniqueID;

                if (TryGetValue(uniqueId))
                {
                    var translatedColumnName = Core.Translations.Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[uniqueId]);
                    if (!translatedColumnName.StartsWith("Translation"))
                        column.TitleObject.Caption = translatedColumnName;
                }
            }
        }

        // Keys are the column names selected by the query in FillTestProtocolsMatrix, which become
        // the grid column UniqueIDs. The map covers all 17 selected columns, so a column added to
        // the select list needs an entry here or it keeps its untranslated caption.
        static Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>() {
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

        // Only checks whether the key exists; the value is read separately by the caller.
        private static bool TryGetValue(string id) => columnNameToTranslationMessageMapping.ContainsKey(id);

        // Looks up each column by the IDs from the Controls lists, so every listed ID must be a
        // column the last query returned. HidedColumns is empty, so the first loop does nothing.
        // The checkbox columns switch to check box type with a width of 80, the listed columns
        // become read-only and sortable, and the three code columns get link arrows.
        private static void SetGridState(Grid grid)
        {
            foreach (var item in Controls.TestProtocolsGrid.Columns.HidedColumns())
            {
                SetColumnVisible(grid.Columns.Item(item), false);
            }

            foreach (var item in Controls.TestProtocolsGrid.Columns.CheckBoxColumns())
            {
                var gridColumn = grid.Columns.Item(item);
                SetColumnType(gridColumn, BoGridColumnType.gct_CheckBox);
                gridColumn.Width = 80;
            }

            foreach (var item in Controls.TestProtocolsGrid.Columns.NotEditabledColumns())
            {
                SetColumnEditable(grid.Columns.Item(item), false);
            }

            foreach (var item in Controls.TestProtocolsGrid.Columns.SortableColumns())
            {
                SetColumnSortable(grid.Columns.Item(item), true);
            }
            // All three columns receive the same item master link type.
            SetColumnLinkedObject(grid.Columns.Item("U_ItemCode"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_RevCode"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_TestPrclCode"), BoLinkedObject.lf_Items);
        }

        // The cast needs the column to still be an edit text column. The enum's integer value is
        // written as a string because LinkedObjectType takes a string.
        private static void SetColumnLinkedObject(GridColumn gridColumn, BoLinkedObject boLinkedObject)
        {
            (gridColumn as EditTextColumn).LinkedObjectType = ((int)boLinkedObject).ToString();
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

        // Freezes the form for the whole reload so the user never sees a half-built grid. The
        // finally block releases the UserDataSources COM object and unfreezes the form even when
        // the query or the grid setup fails.
        public static void FillTestProtocolsMatrix(Form form)
        {
            try
            {
                form.Freeze(true);
                var UserDataSources = form.DataSources.UserDataSources;

                // Exceptions raised while querying or configuring the grid are caught here and not
                // passed on, so the outer handler only sees failures from Freeze or from reading
                // DataSources.
                try
                {
                    var whereConditionList = new List<string>();
                    var testProtocolsDataTable = form.DataSources.DataTables.Item("TestProtocolsDataTable");

                    // ValueEx is read from the bound user data sources, and an empty or whitespace
                    // value adds no filter for that field.
                    var itemCode = UserDataSources.Item("ItmCodeDsc").ValueEx;
                    var revisionCode = UserDataSources.Item("RevCodeDsc").ValueEx;

                    AddWhereCondition(whereConditionList, "U_ItemCode", itemCode);
                    AddWhereCondition(whereConditionList, "U_RevCode", revisionCode);

                    // Boxes are combined with "and". Ticking both the goods receipt PO box and the
                    // A/P invoice box returns only rows where both flags are 'Y', not rows where
                    // either one is. A checked box with no entry in transactionsFieldsDictionary
                    // adds nothing.
                    foreach (var checkboxName in Controls.CheckBoxes.ToList())
                    {
                        if ((form.Items.Item(checkboxName).Specific as CheckBox).Checked)
                        {
                            var field = "";
                            if (transactionsFieldsDictionary.TryGetValue(checkboxName, out field) && !string.IsNullOrWhiteSpace(field))
                            {
                                AddWhereCondition(whereConditionList, field, "Y");
                            }
                        }
                    }

                    // With item code A100 and only the goods receipt PO box ticked, the clause is
                    // where "U_ItemCode"=N'A100' and "U_TrsPurGdsRcptPo"=N'Y'. With no filters at
                    // all there is no where clause, and every row is returned.
                    var command =
$@"select ""U_ItemCode"", ""U_RevCode"", ""U_TestPrclCode"", ""U_TestPrclName"", ""U_FrqInputQuantityFrom"", ""U_FrqInputQuantityTo"", ""U_FrqQuantity"", ""U_FrqNumberOfSamples"", ""U_FrqAutoCreate"",
""U_FrqRefersTo"", ""U_TrsOprCode"", ""U_WhsCode"", ""U_BinCode"", ""U_FrqAcceptanceNumber"", ""U_FrqRejectionNumber"", ""U_FrqARObligatory"", ""U_FrqCreatePool""
from ""@DORBEFEN_OTCL""
{(whereConditionList.Count == 0 ? "" : $@"where {string.Join(" and ", whereConditionList)}")}";

                    // Grid settings are applied after this call because SetGridState and
                    // SetGridColumnTranslation address columns by the names this query returns.
                    testProtocolsDataTable.ExecuteQuery(command);

                    // Item "TstProtMtx" is used as a Grid, and the as-cast depends on that item
                    // type.
                    var matrix = form.Items.Item("TstProtMtx").Specific as Grid;
                    SetGridState(matrix);
                    SetGridColumnTranslation(matrix);
                }
                catch (Exception e)
                { }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        // Blank values add nothing. Single quotes are doubled and the value is sent as an
        // N-prefixed Unicode literal, so O'Brien becomes N'O''Brien'. The field name is placed
        // inside double quotes exactly as given.
        private static void AddWhereCondition(List<string> whereConditionList, string field, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
                whereConditionList.Add($@"""{field}""=N'{value.Replace("'", "''")}'");
        }

        // Keys are the checkbox item IDs on the form and values are the flag columns of
        // @DORBEFEN_OTCL that each box filters on. A new transaction checkbox needs an entry here as
        // well as in Controls.CheckBoxes, or ticking it has no effect on the query.
        private static Dictionary<string, string> transactionsFieldsDictionary = new Dictionary<string, string>() {
            { "trsGRPOChk", "U_TrsPurGdsRcptPo" },
            { "trsApIChk", "U_TrsPurApInv" },
            { "trsCplChk", "U_TrsCpl" },
            { "trsPRcChk", "U_TrsMnfPickRcpt" },
            { "trsMGRChk", "U_TrsMnfGdsRcpt" },
            { "trsMOrChk", "U_TrsMnfOrder" },
            { "trsBRTChk", "U_TrsInvBtchReTest" },
            { "trsSRTChk", "U_TrsInvSnReTest" },
            { "stTranChk", "U_StockTrans" },
        };

        public partial struct DataSources
        {
            public partial struct CheckBoxes
            {
                /// <summary>
                /// Holds the same checkbox constant names as Controls.CheckBoxes.ToList;
                /// FillTestProtocolsMatrix iterates the Controls version.
                /// </summary>
                internal static List<string> ToList() => new List<string>()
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

        public partial struct Controls
        {
            public partial struct TestProtocolsGrid
            {
                public partial struct Columns
                {
                    /// <summary>
                    /// These three columns are shown as check boxes in SetGridState.
                    /// </summary>
                    internal static List<string> CheckBoxColumns() => new List<string>()
                    {
                        AutoCreate,
                        ARObligatory,
                        CreatePool
                    };

                    /// <summary>
                    /// Empty, so SetGridState hides no columns.
                    /// </summary>
                    internal static List<string> HidedColumns() => new List<string>() {
                    };

                    /// <summary>
                    /// Lists all 17 query columns, so SetGridState makes the whole grid read-only,
                    /// including the check box columns.
                    /// </summary>
                    internal static List<string> NotEditabledColumns() => new List<string>()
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

                    /// <summary>
                    /// Makes the title of each of the 17 columns sortable.
                    /// </summary>
                    internal static List<string> SortableColumns() => new List<string>()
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

                    /// <summary>
                    /// Holds the same 17 names as NotEditabledColumns and SortableColumns.
                    /// </summary>
                    internal static List<string> AllColumns() => new List<string>()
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

            public partial struct CheckBoxes
            {
                /// <summary>
                /// FillTestProtocolsMatrix iterates this list. Each entry must be a form item whose
                /// Specific is a CheckBox, and it needs a key in transactionsFieldsDictionary to
                /// affect the query.
                /// </summary>
                internal static List<string> ToList() => new List<string>()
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

        internal class ChooseFromLists
        {
            public ChooseFromLists() {}
        }
    }
}
