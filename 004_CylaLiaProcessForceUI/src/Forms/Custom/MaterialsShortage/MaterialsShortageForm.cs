/*
 * Builds a read-only materials-shortage grid for the item lines of the manufacturing order held in
 * the static udo field. InitializeForm walks those lines, keeps only lines with an item code whose
 * item is flagged as an inventory item, loads per-warehouse and all-warehouse stock figures into a
 * WhsInfo value and writes one DataTable row per kept line. Cells holding negative figures are
 * collected during filling and given font color 145 once every row exists. The form stays frozen
 * while the grid is filled and is made visible and unfrozen even if filling throws. Other helpers
 * read company admin settings, cached once in a static field, for number formats and separators,
 * and map column UIDs to translation keys.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MatrixLoad.MatrixConfig;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using System.Collections.Generic;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.DI;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MaterialsShortage
{
    [LoadForm("DORBEFEN_MORMS", @"UI/Forms/Custom/MaterialsShortage/MaterialsShortage.xml", new string[] { "MaterialsShortage" }, RequiredLicenceType.ProductionOrder, RequiredLicenceType.ProductionManager)]
    public class MaterialsShortageForm : AbstractFormInitializer
    {
        // Starts stringFormatting as a composite format whose placeholder receives the quantity
        // decimals; for example, 2 decimals turn "F{0}" into "F2".
        public MaterialsShortageForm(Application application) : base(application)
        {
            stringFormatting = "F{0}";
        }

        // udo must be assigned before this runs, because the loop reads udo.Items. The grid and
        // its DataTable are kept in fields so that SetColumnValue and GetColumnNumber can reach
        // them later.
        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            try
            {
                var grid = form.Items.Item("matShort").Specific as Grid;
                this.grid = grid;
                DataTable dt = grid.DataTable;
                this.dt = dt;
                DataColumns columns = dt.Columns;
                var rowNumber = 0;

                // Gives the item code and warehouse columns the linked object types "4" and "64",
                // so their cells act as links to those objects.
                SetColumnLinkedButton(GetColumn(grid, Controls.DataTable.Columns.ItemCode), "4");
                SetColumnLinkedButton(GetColumn(grid, Controls.DataTable.Columns.Whs), "64");

                RowHeaders rowHeader = grid.RowHeaders;
                rowHeader.TitleObject.Caption = "#";
                // Each entry is (column number, zero-based row) for a cell whose value came out
                // negative; FillItemData adds entries through the ref parameter.
                List<Tuple<int, int>> redColors = new List<Tuple<int, int> >();
                foreach (IManufacturingOrderItems item in udo.Items)
                {
                    // Lines without an item code and non-inventory items are skipped before a row
                    // is added, so rowNumber counts only rows actually written and the table has
                    // no gaps.
                    if (string.IsNullOrEmpty(item.U_ItemCode)) continue;
                    if (!IsInventoryItem(item)) continue;
                    // The row must exist before FillItemData calls SetValue at rowNumber.
                    dt.Rows.Add(1);
                    var whsinfo = GetWhsInfo(item.U_ItemCode, item.U_WhsCode);
                    FillItemData(item, whsinfo, rowNumber, dt, ref redColors);
                    rowNumber++;
                    // Labels zero-based row i with i + 1, so the first kept line is shown as "1".
                    rowHeader.SetText(rowNumber - 1, rowNumber.ToString());
                }

                foreach (var tuple in redColors)
                {
                    // Item2 is the row and Item1 the column, so the tuple order is reversed here.
                    // The row index is shifted by one, as SetColumnValue also does.
                    grid.CommonSetting.SetCellFontColor(tuple.Item2+1, tuple.Item1, 145);
                }
            }
            finally
            {
                // Runs whether or not filling threw, so the form never stays hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Holds one stock query result: figures for the line's warehouse plus the All* totals
        // across warehouses.
        internal struct WhsInfo
        {
            public string ItemCode;
            public double WhsQty;
            public double Ordered;
            public double Commited;
            public double AllCommited;
            public double AllWhsQty;
            public double AllOrdered;

           /// <summary>
           /// Returns the negative gap when stock does not cover the quantity, otherwise 0. For
           /// example, WhsQty 10 and itemQty 15 give -5, while WhsQty 20 gives 0. The result is
           /// never positive.
           /// </summary>
           public double GetShortage(double itemQty)
            {
                if ((WhsQty - itemQty) < 0)
                    return WhsQty - itemQty;
                else
                    return 0;
            }
            /// <summary>
            /// Same rule as GetShortage but against AllWhsQty; for example, AllWhsQty 40 and
            /// itemQty 55 give -15.
            /// </summary>
            public double GetAllShortage(double itemQty)
            {
                if ((AllWhsQty - itemQty) < 0)
                    return AllWhsQty - itemQty;
                else
                    return 0;
            }
            /// <summary>
            /// Stock plus ordered minus committed; for example, 10 + 4 - 6 = 8. The result can be
            /// negative.
            /// </summary>
            public double GetAvailble()
            {
                return WhsQty + Ordered - Commited;
            }
            public double GetAllAvailble()
            {
                return AllWhsQty + AllOrdered - AllCommited;
            }
        }

        // Runs the system warehouse query for one item and warehouse and copies the named fields
        // into a WhsInfo. The recordset is disposed when the using block ends.
        private WhsInfo GetWhsInfo(string itemCode, string whsCode)
        {
            using (var whsInfoRs = Query.SystemQueries.GetWhsInfo(string.Empty, itemCode, whsCode))
            {
                // ItemCode is taken from the class's static ItemCode field, not from the itemCode
                // parameter.
                return new WhsInfo()
                {
                    ItemCode = ItemCode,
                    WhsQty = whsInfoRs.Fields.Item("WhsQty").Value,
                    Ordered = whsInfoRs.Fields.Item("Ordered").Value,
                    Commited = whsInfoRs.Fields.Item("Commited").Value,
                    AllCommited = whsInfoRs.Fields.Item("AllCommited").Value,
                    AllWhsQty = whsInfoRs.Fields.Item("AllWshQty").Value,
                    AllOrdered = whsInfoRs.Fields.Item("AllOrdered").Value
                };
            }
        }

        // Writes every column of one row straight into the DataTable and records negative cells in
        // redColors instead of coloring them. The hard-coded column numbers (3, 5, 6, 9, 7, 8, 11,
        // 12, 10, 13, 14) are the positions used by InitializeForm when coloring, so they must
        // follow any change in the grid's column order.
        private void FillItemData(IManufacturingOrderItems item, WhsInfo whsinfo, int rowNumber, DataTable datatable, ref List<Tuple<int,int>> redColors)
        {
            var itemCode = whsinfo.ItemCode;
            datatable.SetValue(Controls.DataTable.Columns.ItemCode, rowNumber, item.U_ItemCode);

            var itemName = GetItemName(item);
            datatable.SetValue(Controls.DataTable.Columns.ItemName, rowNumber, itemName);

            // The quantity to issue is what remains of U_Result after actual and residual
            // quantities; for example, 100 - 60 - 5 = 35.
            var itemQuantity = GetItemQuantity(item);
            if (itemQuantity < 0)
                redColors.Add(new Tuple<int, int>(3, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.QtyToIssue, rowNumber, itemQuantity);

            var warehouse = GetWarehouse(item);
            datatable.SetValue(Controls.DataTable.Columns.Whs, rowNumber, warehouse);

            if (whsinfo.WhsQty < 0)
                redColors.Add(new Tuple<int, int>(5, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.InStock, rowNumber, whsinfo.WhsQty);

            if (whsinfo.Commited < 0)
                redColors.Add(new Tuple<int, int>(6, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.Commited, rowNumber, whsinfo.Commited);

            
            if (whsinfo.Ordered < 0)
                redColors.Add(new Tuple<int, int>(9, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.Ordered, rowNumber, whsinfo.Ordered);

            if (whsinfo.GetAvailble() < 0)
                redColors.Add(new Tuple<int, int>(7, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.Available, rowNumber, whsinfo.GetAvailble());

            // Shortage is measured against the full U_Result, not against the remaining quantity
            // written to QtyToIssue.
            if (whsinfo.GetShortage(item.U_Result ) < 0)
                redColors.Add(new Tuple<int, int>(8, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.Shortage, rowNumber, whsinfo.GetShortage(item.U_Result));

            if (whsinfo.AllWhsQty < 0)
                redColors.Add(new Tuple<int, int>(11, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.TotalInStock, rowNumber, whsinfo.AllWhsQty);

            if (whsinfo.AllCommited < 0)
                redColors.Add(new Tuple<int, int>(12, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.TotalCommited, rowNumber, whsinfo.AllCommited);

            if (whsinfo.AllOrdered < 0)
                redColors.Add(new Tuple<int, int>(10, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.AllOrdered, rowNumber, whsinfo.AllOrdered);

            if (whsinfo.GetAllAvailble() < 0)
                redColors.Add(new Tuple<int, int>(13, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.TotalAvailable, rowNumber, whsinfo.GetAllAvailble());

            if (whsinfo.GetAllShortage(item.U_Result ) < 0)
                redColors.Add(new Tuple<int, int>(14, rowNumber));
            datatable.SetValue(Controls.DataTable.Columns.TotalShortage, rowNumber, whsinfo.GetAllShortage(item.U_Result));

            // Lead time is written without any negative check, so it is never colored.
            datatable.SetValue(Controls.DataTable.Columns.LeadTime, rowNumber, ItemUtils.GetItemLeadTime(string.Empty, item.U_ItemCode));
        }



        // Fills the same columns as the DataTable overload, but it queries ItemUtils separately
        // for each figure and colors negative cells at once through SetColumnValue.
        private void FillItemData(IManufacturingOrderItems item, int rowNumber, DataColumns columns)
        {
            var itemCode = GetItemCode(item);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.ItemCode), rowNumber, itemCode);

            var itemName = GetItemName(item);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.ItemName), rowNumber, itemName);

            var itemQuantity = GetItemQuantity(item);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.QtyToIssue), rowNumber, itemQuantity);

            var warehouse = GetWarehouse(item);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.Whs), rowNumber, warehouse);

            var inStock = GetInStock(item);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.InStock), rowNumber, inStock);

            var commited = GetCommited(item);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.Commited), rowNumber, commited);

            var available = GetAvailable(item);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.Available), rowNumber, available);

            var shortage = GetShortage(item, available);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.Shortage), rowNumber, shortage);

            var totalInStock = GetTotalInStock(item);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.TotalInStock), rowNumber, totalInStock);

            var totalCommited = GetTotalCommited(item);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.TotalCommited), rowNumber, totalCommited);

            var totalAvailable = GetTotalAvailable(item, totalCommited);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.TotalAvailable), rowNumber, totalAvailable);

            var totalShortage = GetTotalShortage(item, totalAvailable);
            SetColumnValue(GetColumn(columns, Controls.DataTable.Columns.TotalShortage), rowNumber, totalShortage);

            SetLeadTime(columns.Item(Controls.DataTable.Columns.LeadTime), rowNumber, item);
        }

        // Subtracts the remaining quantity from the total available figure; for example, available
        // 50 with U_Result 100, actual 60 and residual 5 gives 50 - 35 = 15.
        private double GetTotalShortage(IManufacturingOrderItems item, double totalAvailable)
        {
            return totalAvailable - item.U_Result - item.U_ActualQty - item.U_ResidualQty;
        }

        // All-warehouse on-hand stock minus the committed total passed in by the caller; ordered
        // quantities are not added here.
        private double GetTotalAvailable(IManufacturingOrderItems item, double totalCommited)
        {
            return ItemUtils.GetItemOnHandAll(string.Empty, item.U_ItemCode) - totalCommited;
        }

        private double GetTotalCommited(IManufacturingOrderItems item)
        {
            return ItemUtils.GetItemCommitedAll(string.Empty, item.U_ItemCode);
        }

        private double GetTotalInStock(IManufacturingOrderItems item)
        {
            return ItemUtils.GetItemOnHandAll(string.Empty, item.U_ItemCode);
        }

        // Same formula as GetTotalShortage for the line's own warehouse; for example, available 20
        // and remaining 35 give -15.
        private double GetShortage(IManufacturingOrderItems item, double available)
        {
            
            return available - item.U_Result - item.U_ActualQty - item.U_ResidualQty;
        }

        // Warehouse on-hand minus warehouse committed, fetched with two separate ItemUtils calls.
        private double GetAvailable(IManufacturingOrderItems item)
        {
            return ItemUtils.GetItemOnHand(string.Empty, item.U_ItemCode, item.U_WhsCode) - ItemUtils.GetItemCommitedWhs(string.Empty, item.U_ItemCode, item.U_WhsCode);
        }

        private double GetCommited(IManufacturingOrderItems item)
        {
            return ItemUtils.GetItemCommitedWhs(string.Empty, item.U_ItemCode, item.U_WhsCode);
        }

        private double GetInStock(IManufacturingOrderItems item)
        {
            return ItemUtils.GetItemOnHand(string.Empty, item.U_ItemCode, item.U_WhsCode);
        }

        private string GetWarehouse(IManufacturingOrderItems item)
        {
            return item.U_WhsCode;
        }

        private double GetItemQuantity(IManufacturingOrderItems item)
        {
            return item.U_Result - item.U_ActualQty - item.U_ResidualQty;
        }

        private DataColumn GetColumn(DataColumns columns, string columnUid)
        {
            return columns.Item(columnUid);
        }

        private string GetItemName(IManufacturingOrderItems item)
        {
            return ItemUtils.GetItemName(string.Empty, item.U_ItemCode);
        }

        private string GetItemCode(IManufacturingOrderItems item)
        {
            return item.U_ItemCode;
        }

        // Replaces the placeholder in stringFormatting in place, so after one call the field no
        // longer holds "{0}" and a second call leaves it unchanged.
        private void SetStringFormatting(int accuracyOfQuantities)
        {
            stringFormatting = string.Format(stringFormatting, accuracyOfQuantities);
        }

        // Reads the quantity decimals from the cached company admin settings.
        private int GetAccuracyOfQuantities()
        {
            return GetAdminInfo().AccuracyofQuantities;
        }

        // Only string and double values are written; values of any other runtime type leave the
        // cell untouched. A negative double also gets font color 145 right away, at the row
        // shifted by one and the one-based column position from GetColumnNumber.
        private void SetColumnValue(DataColumn column, int rowNumber, dynamic value)
        {
            if (value.GetType() == typeof(string))
            {
                column.Cells.Item(rowNumber).Value = value;
            }
            else if (value.GetType() == typeof(double))
            {
                column.Cells.Item(rowNumber).Value = value;
                // Math.Sign returns -1 only for negative values, so zero and positive quantities
                // keep the default color.
                dynamic itemQty = Math.Sign(value);
                if (itemQty == -1)
                {
                    int columnNumber = GetColumnNumber(column);
                    grid.CommonSetting.SetCellFontColor(rowNumber+1, columnNumber, 145);
                }
            }
        }

        // Unlike SetStringFormatting, this returns the filled format and leaves stringFormatting
        // as it is.
        private string GetStringFormatting()
        {
            int accuracyOfQuantities = GetAccuracyOfQuantities();
            return string.Format(stringFormatting, accuracyOfQuantities);
        }

        // Swaps the current culture's decimal separator for the company's; for example, "1,5"
        // becomes "1.5" when the culture uses "," and the company uses ".". The value is returned
        // unchanged when both separators match.
        private string FixDecimalSeparator(string value)
        {
            var currentSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var decSeparator = GetDecimalSeparator();
            if (!currentSeparator.Equals(decSeparator))
            {
                value = value.Replace(currentSeparator, decSeparator);
                return value;
            }
            return value;
        }

        // Convert.ToChar needs the company decimal separator to be exactly one character,
        // otherwise it throws.
        private string FixThousandSeparator(string value)
        {
            var decimalSeparator = GetDecimalSeparator();
            var thousandSeparator = GetThousandSeparator();

            // Only the integer part is grouped, and only its last three digits are split off, so a
            // single thousands separator is inserted. For example, "12345.6" becomes "12" +
            // separator + "345" + decimal separator + "6". A leading "-" does not count toward the
            // length of the integer part.
            string[] str = value.Split(Convert.ToChar(decimalSeparator));
            if (str[0].TrimStart('-').Length > 3)
            {
                // Reversing the characters lets Take(3) grab the last three digits of the integer
                // part and Skip(3) the digits before them; each part is reversed back before
                // joining.
                var reverseHundred = str[0].Reverse().Take(3);
                var reverseHundredLeft = str[0].Reverse().Skip(3);
                // For a negative value the "-" is the last character of the reversed remainder, so
                // Skip(1) after reversing back drops it, and it is added again at the front; for
                // example, "-1234" gives "-1" + separator + "234".
                if(str[0].StartsWith("-"))
                    return "-"+ reverseHundredLeft.Reverse().Skip(1).Select(x=>x.ToString()).Aggregate((x,y)=> x+y) + thousandSeparator + reverseHundred.Reverse().Select(x => x.ToString()).Aggregate((x, y) => x + y) + (str.Length > 1 ? decimalSeparator + str[1] : string.Empty);
                else
                    return reverseHundredLeft.Reverse().Select(x => x.ToString()).Aggregate((x, y) => x + y) + thousandSeparator + reverseHundred.Reverse().Select(x => x.ToString()).Aggregate((x, y) => x + y) + (str.Length > 1 ? decimalSeparator + str[1] : string.Empty);
            }
            return value;
        }

        private string GetThousandSeparator()
        {
            return GetAdminInfo().ThousandsSeparator;
        }

        private string GetDecimalSeparator()
        {
            return GetAdminInfo().DecimalSeparator;
        }

        // Fetches the company admin info once and caches it in a static field, so every form
        // instance and later call uses the first result.
        private static AdminInfo GetAdminInfo()
        {
            if (adminInfo == null)
            {
                adminInfo = ConnectionHolder.Company.GetCompanyService().GetAdminInfo();
            }
            return adminInfo;
        }

        private void SetLeadTime(DataColumn dataColumn, int rowNumber, IManufacturingOrderItems item)
        {
            var leadtime = ItemUtils.GetItemLeadTime(string.Empty, item.U_ItemCode);
            dataColumn.Cells.Item(rowNumber).Value = leadtime;
        }

        private EditTextColumn GetColumn(Grid grid, string columnId)
        {
            return grid.Columns.Item(columnId) as EditTextColumn;
        }

        private void SetColumnLinkedButton(EditTextColumn column, string linkedObject)
        {
            column.LinkedObjectType = linkedObject;
        }

        // Returns the one-based position of the column in dt with the same name, or -1 when no
        // name matches; dt must already be set by InitializeForm.
        private int GetColumnNumber(DataColumn dataColumn)
        {
            int i = 1;
            foreach (DataColumn datatableColum in dt.Columns)
            {
                if (datatableColum.Name.Equals(dataColumn.Name)) return i;
                i++;
            }
            return -1;
        }

        // Looks up the item's InvntItem flag in OITM; only the exact value "Y" counts as an
        // inventory item.
        private bool IsInventoryItem(IManufacturingOrderItems item)
        {
            if (QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OITM", "InvntItem", "ItemCode", item.U_ItemCode).Equals("Y")) return true;
            else return false;
        }

        // Sets a column's caption only when its UID is a mapping key and the translation does not
        // start with "Translation"; otherwise the existing caption stays.
        private void TranslateGridColumns(Grid whsGrid)
        {
            foreach (GridColumn whsCol in whsGrid.Columns)
            {
                string uid = whsCol.UniqueID;
                if (TryGetValue(uid))
                {
                    string name = Translation.GetTranslatedColumnName(columnNameToTranslatedNameMapping[uid]);
                    if (!name.StartsWith("Translation"))
                    {
                        whsCol.TitleObject.Caption = name;
                    }
                }
            }
        }

        private bool TryGetValue(string id)
        {
            return columnNameToTranslatedNameMapping.ContainsKey(id);
        }

        // Column UIDs used by the DataTable and grid lookups; they are the same strings as the
        // keys of columnNameToTranslatedNameMapping, so a renamed column must change in both
        // places.
        public struct Controls
        {
            public struct DataTable
            {
                public static readonly string uid;

                static DataTable()
                {
                    uid = "matShortDT";
                }

                public struct Columns
                {
                    public static readonly string ItemCode;
                    public static readonly string ItemName;
                    public static readonly string QtyToIssue;
                    public static readonly string Whs;
                    public static readonly string InStock;
                    public static readonly string Ordered;
                    public static readonly string AllOrdered;
                    public static readonly string Commited;
                    public static readonly string Available;
                    public static readonly string Shortage;
                    public static readonly string TotalInStock;
                    public static readonly string TotalCommited;
                    public static readonly string TotalAvailable;
                    public static readonly string TotalShortage;
                    public static readonly string LeadTime;

                    static Columns()
                    {
                        ItemCode = "ItemCode";
                        ItemName = "ItemName";
                        QtyToIssue = "QtyToIssue";
                        Whs = "Whs";
                        InStock = "InStock";
                        Ordered = "Ordered";
                        AllOrdered = "AOrdered";
                        Commited = "Commited";
                        Available = "Available";
                        Shortage = "Shortage";
                        TotalInStock = "TotInStock";
                        TotalCommited = "TotCommited";
                        TotalAvailable = "TotAvail";
                        TotalShortage = "TotShort";
                        // This UID contains a space, and the mapping key for it has the same
                        // space.
                        LeadTime = "Lead Time";
                    }
                }
            }
        }

        // Format for quantities; it starts as "F{0}" and is filled by SetStringFormatting or read
        // through GetStringFormatting.
        private string stringFormatting;
        private Grid grid;
        private DataTable dt;
        // Shared by all instances and filled on first use by GetAdminInfo.
        private static AdminInfo adminInfo;

        // Static and public, so its value is shared by every instance; GetWhsInfo copies it into
        // each WhsInfo.
        public static string ItemCode = string.Empty;
        // Must be set to the order before the form is initialized; it stays null until then.
        public static IManufacturingOrderService udo = null;
        // Maps each grid column UID to the key passed to Translation.GetTranslatedColumnName.
        private static readonly Dictionary<string, string> columnNameToTranslatedNameMapping = new Dictionary<string, string>() {
            { "ItemCode", "MaterialShortageItemCodeColumn" },
            { "ItemName", "MaterialShortageItemNameColumn" },
            { "QtyToIssue", "MaterialShortageQuantityToIssueColumn" },
            { "Whs", "MaterialShortageWarehouseColumn" },
            { "InStock", "MaterialShortageInStockColumn" },
            { "Ordered", "MaterialShortageOrderedColumn" },
            { "AOrdered", "MaterialShortageAllOrderedColumn" },
            { "Commited", "MaterialShortageCommittedColumn"},
            { "Available", "MaterialShortageAvailableColumn"},
            { "Shortage", "MaterialShortageShortageColumn"},
            { "TotInStock", "MaterialShortageTotalInStockColumn"},
            { "TotCommited", "MaterialShortageTotalCommitted"},
            { "TotAvail", "MaterialShortageTotalAvailableColumn"},
            { "TotShort", "MaterialShortageTotalShortageColumn"},
            { "Lead Time", "MaterialShortageLeadTimeColumn"}
        };

    }
}
