/*
 * Sets up the license plate form: inside a freeze of the form, it spreads the widths of the
 * "Items", "batchNum" and "serialNum" items evenly across their visible columns, then loads a
 * licence plate document created with an empty key into the form. ResizeColumns handles matrices
 * and grids differently, gets its column counts from the two counting helpers, and leaves items of
 * any other type unchanged. Unlike the other initializers, it takes its application from
 * ConnectionHolder rather than from a constructor argument.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.UI.Forms.Custom.LicensePlate
{
    [Log]
    class LicensePlateForm : AbstractFormInitializer
    {
        public LicensePlateForm() : base(ConnectionHolder.Application) { }

        public override void InitializeForm(Form form)
        {
           // Freezing here and unfreezing at the end lets the column changes and the loaded data
           // appear in one redraw.
           form.Freeze(true);
            var matrix = form.Items.Item("batchNum").Specific as Matrix;
            List<SAPbouiCOM.Item> itemsWithColumns = new List<SAPbouiCOM.Item>();
            SAPbouiCOM.Item matrixItem = form.Items.Item("Items");
            itemsWithColumns.Add(matrixItem);
            SAPbouiCOM.Item batchNumItem = form.Items.Item("batchNum");
            itemsWithColumns.Add(batchNumItem);
            SAPbouiCOM.Item serialNumItem = form.Items.Item("serialNum");
            itemsWithColumns.Add(serialNumItem);
            ResizeColumns(itemsWithColumns);

            (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.LicencePlate) as API.Documents.LicencePlate.ILicencePlate).LoadToForm(form, "header");

            form.Freeze(false);

        }

        private void ResizeColumns(List<Item> itemsWithColumns)
        {
            foreach (var item in itemsWithColumns)
            {
                int itemWidth = item.Width;
                if (item.Type == BoFormItemTypes.it_MATRIX)
                {
                    Matrix specific = item.Specific as Matrix;
                    Column lockColumn = specific.Columns.Item("col_f");
                    // The width of "col_f" is taken off first, and only the rest is shared among
                    // the counted columns.
                    itemWidth -= lockColumn.Width;
                    int visibleColumnNumbers = GetMatrixVisibleColumnCount(specific);
                    // Widths are integers, so the remainder is cut off to give every column the
                    // same share; for example, a matrix 500 wide with a 40-wide "col_f" and three
                    // counted columns gives 460 % 3 = 1, is trimmed to 459, and sets each column
                    // to 153.
                    int reminder = itemWidth % visibleColumnNumbers;
                    int columnWidth = 0;
                    if (reminder > 0)
                    {
                        itemWidth -= reminder;
                    }
                    columnWidth = itemWidth / visibleColumnNumbers;
                    foreach (Column column in specific.Columns)
                    {
                        // Skips the row number column titled "#", the same rule
                        // GetMatrixVisibleColumnCount uses when counting.
                        if (column.Title != "#" && column.Visible)
                        {
                            column.Width = columnWidth;
                        }
                    }
                }
                // Grids get no lock-column deduction, so the whole item width is shared across
                // every visible column.
                if (item.Type == BoFormItemTypes.it_GRID)
                {
                    Grid specific = item.Specific as Grid;
                    int visibleColumnNumbers = GetGridVisibleColumnsCount(specific);
                    int reminder = itemWidth % visibleColumnNumbers;
                    int columnWidth = 0;
                    if (reminder > 0)
                    {
                        itemWidth -= reminder;
                    }
                    columnWidth = itemWidth / visibleColumnNumbers;
                    foreach (GridColumn column in specific.Columns)
                    {
                        if (column.Visible)
                        {
                            column.Width = columnWidth;
                        }
                    }
                }
            }
        }

        private int GetGridVisibleColumnsCount(Grid itemSpecific)
        {
            int count = 0;
            foreach (var item in itemSpecific.Columns)
            {
                if (((GridColumn)item).Visible)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts exactly the columns that ResizeColumns resizes: those that are visible and not
        /// titled "#".
        /// </summary>
        private int GetMatrixVisibleColumnCount(Matrix itemSpecific)
        {
            int count = 0;
            foreach (Column item in itemSpecific.Columns)
            {
                if (item.Title != "#" && item.Visible)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
