/*
 * Lists item test protocol rows and lets the user filter them. FillTestProtocolsMatrix builds a
 * select over the @DORBEFEN_OTCL table from the item and revision code user data sources and from
 * each checked transaction check box. It runs the query into TestProtocolsDataTable, then formats
 * the TstProtMtx grid through SetGridState and sets its captions through SetGridColumnTranslation.
 * Nested Columns and CheckBoxes structs supply the name lists those steps loop over. Two static
 * dictionaries, filled once by the static constructor, map grid column IDs to translation keys and
 * check box IDs to database fields.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ItemsTestProtocolsForm
{
    [LoadForm(@"UI/Forms/Custom/QualityControl/ItemsTestProtocols/DORBEFEN_ItemsTestProtocolsForm.xml", new string[] { "DORBEFEN_ItmsTestPrtls" }, RequiredLicenceType.QualityControl, RequiredLicenceType.BaseLayerCF)]
    public partial class ItemsTestProtocolsForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public partial struct Controls
        {
            public partial struct TestProtocolsGrid
            {
                public partial struct Columns
                {
                    /// <summary>
                    /// Columns named here are turned into check box columns 80 pixels wide by
                    /// SetGridState.
                    /// </summary>
                    internal static List<string> CheckBoxColumns()
                    {
                        return new List<string>()
                        {
                            AutoCreate,
                            ARObligatory,
                            CreatePool,
                        };
                    }

                    /// <summary>
                    /// Returns an empty list, so the hiding loop in SetGridState changes no column.
                    /// </summary>
                    internal static List<string> HidedColumns()
                    {
                        return new List<string>();

                    }
                    /// <summary>
                    /// Holds the same 17 names as AllColumns, so SetGridState makes every grid
                    /// column read-only.
                    /// </summary>
                    internal static List<string> NotEditabledColumns()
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
                            CreatePool,
                        };
                    }

                    /// <summary>
                    /// Holds the same names as AllColumns, so every column gets a sortable title.
                    /// </summary>
                    internal static List<string> SortableColumns()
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
                            CreatePool,
                        };
                    }

                    internal static List<string> AllColumns()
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
                            CreatePool,
                        };
                    }

                }

            }
            public partial struct CheckBoxes
            {
                /// <summary>
                /// Item IDs of the transaction check boxes; FillTestProtocolsMatrix reads each one
                /// and uses the ID as its key into transactionsFieldsDictionary.
                /// </summary>
                internal static List<string> ToList()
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
                        TrsStockTrans,
                    };
                }
            }
        }

        public partial struct DataSources
        {
            public partial struct CheckBoxes
            {
                /// <summary>
                /// Lists the same member names as the Controls version but takes its values from
                /// the DataSources.CheckBoxes constants.
                /// </summary>
                internal static List<string> ToList()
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
                        TrsStockTrans,
                    };
                }
            }
        }

        internal class ChooseFromLists { }

        public ItemsTestProtocolsForm(Application application) : base(application)
        {
        }

        // The resize runs on a background thread after a 10 ms pause and is not awaited, so
        // InitializeForm returns before it happens. It grows the form to at least its original XML
        // size: with a height of 300 and an XML height of 450, the form is resized to a height of
        // 450, and each larger dimension is kept. Any exception in the thread is discarded.
        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            form.Freeze(false);
            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(10);
                    form.Freeze(true);
                    var originH = form.Height < this.originalXmlHeight ? this.originalXmlHeight : form.Height;
                    var originW = form.Width < this.originalXmlWidth ? this.originalXmlWidth : form.Width;
                    form.Resize(originW, originH);
                    form.Freeze(false);
                }
                catch
                {
                }
            });
            thread.Start();
        }

        // Fills both lookup tables once, before the class is first used. The first maps each grid
        // column UniqueID to its translation message key. The second maps each check box item ID
        // to the user field that must equal 'Y' when that box is ticked.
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

        // Writes the same value into every row of the column, by index from 0 to Cells.Count - 1;
        // a column with zero rows is left untouched.
        public static void SetColumnData(DataColumn selectColumn, string value)
        {
            DataCells dataCells = selectColumn.Cells;
            int amountOfDatabaseRows = dataCells.Count;
            for (int i = 0; i < amountOfDatabaseRows; i++)
            {
                var dataCell = dataCells.Item(i);
                dataCell.Value = value;
            }
        }
        // Loops over all grid columns by index and changes only those whose UniqueID has a
        // mapping. A translated caption beginning with "Translation" is not applied, so that
        // column keeps the caption it already has.
        public static void SetGridColumnTranslation(SAPbouiCOM.Grid grid)
        {
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                GridColumn column = grid.Columns.Item(i);
                var id = column.UniqueID;
                if (TryGetValue(id))
                {
                    var caption = Core.Translations.Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[id]);
                    if (!caption.StartsWith("Translation"))
                        column.TitleObject.Caption = caption;
                }
            }
        }

        // Only reports whether the ID is a key; the looked-up value is thrown away and read again
        // by the caller.
        private static bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.TryGetValue(id, out string value);
        }

        // Applies the column settings in a fixed order: hide, check box type and width, read-only,
        // sortable, then linked objects for three columns. Grid.Columns.Item throws for a name the
        // grid does not have.
        private static void SetGridState(Grid grid)
        {
            foreach (var column in Controls.TestProtocolsGrid.Columns.HidedColumns())
            {
                SetColumnVisible(grid.Columns.Item(column), false);
            }
            foreach (var column in Controls.TestProtocolsGrid.Columns.CheckBoxColumns())
            {
                var _column = grid.Columns.Item(column);
                SetColumnType(_column, BoGridColumnType.gct_CheckBox);
                _column.Width = 80;
            }
            foreach (var column in Controls.TestProtocolsGrid.Columns.NotEditabledColumns())
            {
                SetColumnEditable(grid.Columns.Item(column), false);
            }
            foreach (var column in Controls.TestProtocolsGrid.Columns.SortableColumns())
            {
                SetColumnSortable(grid.Columns.Item(column), true);
            }
            SetColumnLinkedObject(grid.Columns.Item("U_ItemCode"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_RevCode"), BoLinkedObject.lf_Items);
            SetColumnLinkedObject(grid.Columns.Item("U_TestPrclCode"), BoLinkedObject.lf_Items);
        }

        // The linked object type is stored as the enum's numeric value in string form. The as-cast
        // gives null for a column that is not an EditTextColumn, and the assignment then throws.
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
        // Rebuilds the grid from the current filters. Failures are swallowed, and the finally
        // block releases the UserDataSources wrapper and unfreezes the form in every case.
        public static void FillTestProtocolsMatrix(Form form)
        {
            form.Freeze(true);
            UserDataSources userDataSources = form.DataSources.UserDataSources;
            try
            {
                List<string> whereConditionList = new List<string>();
                var testProtocolsDataTable = form.DataSources.DataTables.Item("TestProtocolsDataTable");

                var itemCodeDsc = userDataSources.Item("ItmCodeDsc").ValueEx;
                var revitionCodeDsc = userDataSources.Item("RevCodeDsc").ValueEx;
                // A blank item or revision code adds no condition, so that field does not narrow
                // the result.
                AddWhereCondition(whereConditionList, "U_ItemCode", itemCodeDsc);
                AddWhereCondition(whereConditionList, "U_RevCode", revitionCodeDsc);

                // Each ticked box whose ID maps to a non-blank field adds a condition that the
                // field equals 'Y'; unticked or unmapped boxes add nothing.
                foreach (var checkBox in Controls.CheckBoxes.ToList())
                {
                    if ((form.Items.Item(checkBox).Specific as CheckBox).Checked == true)
                    {
                        string databaseColumn;
                        if (transactionsFieldsDictionary.TryGetValue(checkBox, out databaseColumn) && !string.IsNullOrWhiteSpace(databaseColumn))
                            AddWhereCondition(whereConditionList, databaseColumn, "Y");
                    }
                }
                // The conditions are joined with and; with no conditions the where clause is left
                // out and every row of the table is returned. For item A1 with the goods-receipt
                // box ticked, the query ends with where "U_ItemCode"=N'A1' and
                // "U_TrsPurGdsRcptPo"=N'Y'.
                var query = $@"select ""U_ItemCode"", ""U_RevCode"", ""U_TestPrclCode"", ""U_TestPrclName"", ""U_FrqInputQuantityFrom"", ""U_FrqInputQuantityTo"", ""U_FrqQuantity"", ""U_FrqNumberOfSamples"", ""U_FrqAutoCreate"",
""U_FrqRefersTo"", ""U_TrsOprCode"", ""U_WhsCode"", ""U_BinCode"", ""U_FrqAcceptanceNumber"", ""U_FrqRejectionNumber"", ""U_FrqARObligatory"", ""U_FrqCreatePool""
from ""@DORBEFEN_OTCL""
{(whereConditionList.Count == 0 ? "" : $@"where {string.Join(" and ", whereConditionList)}")}";
                testProtocolsDataTable.ExecuteQuery(query);

                // Grid formatting and captions are applied after each query, so every refill gets
                // the same column settings.
                Grid grid = form.Items.Item("TstProtMtx").Specific as Grid;
                SetGridState(grid);
                SetGridColumnTranslation(grid);
            }
            catch (Exception)
            {
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                form.Freeze(false);
            }
        }

        // Writes an N-prefixed string equality on a quoted field name and doubles each single
        // quote, so O'Neil becomes "U_ItemCode"=N'O''Neil'. Null or whitespace values are skipped.
        private static void AddWhereCondition(List<string> whereConditionList, string field, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
                whereConditionList.Add($@"""{field}""=N'{value.Replace("'", "''")}'");
        }
    }

}
