/*
 * Prepares the licence plate form. While the form is frozen, it spreads the width of the three
 * list controls evenly across their visible columns, then fills the form from a licence plate
 * document limited to "header". ResizeColumns handles matrix and grid items and uses the two
 * counting helpers to get the number of columns that share the width. Items of any other type are
 * left unchanged.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using CylaLia.ProcessForce.API.Exceptions;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.LicensePlate
{
    internal class LicensePlateForm : AbstractFormInitializer
    {

        /// <summary>
        /// Unlike the sibling forms, this constructor takes the application from ConnectionHolder
        /// instead of a parameter.
        /// </summary>
        public LicensePlateForm() : base(ConnectionHolder.Application) { }

        public override void InitializeForm(Form form)
        {

            // Freezing suspends redraws while the widths change and the data loads. The matching
            // unfreeze is the last step of this method.
            form.Freeze(true);

            List<SAPbouiCOM.Item> itemsWithColumns = new List<SAPbouiCOM.Item>();

            SAPbouiCOM.Item licensePlateItemsMatrixAsItem = form.Items.Item("Items");
            itemsWithColumns.Add(licensePlateItemsMatrixAsItem);

            SAPbouiCOM.Item batchNumberMatrixAsItem = form.Items.Item("batchNum");
            itemsWithColumns.Add(batchNumberMatrixAsItem);

            SAPbouiCOM.Item serialNumberMatrixAsItem = form.Items.Item("serialNum");
            itemsWithColumns.Add(serialNumberMatrixAsItem);

            // Widths are set before the data load, so the loaded rows appear in the final layout.
            ResizeColumns(itemsWithColumns);
            // The factory is called with an empty string and the licence plate object type. The
            // result is cast twice so the UIUDOBean loader can fill the form.
            ILicencePlate UiUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.LicencePlate) as ILicencePlate;
            var baseUdo = (UiUdo as UIUDOBean);
            baseUdo.LoadToForm(form, new string[] { "header" });

            form.Freeze(false);
        }

        private void ResizeColumns(List<SAPbouiCOM.Item> itemsWithColumns)
        {

            foreach (SAPbouiCOM.Item req in itemsWithColumns)
            {
                // For a grid this is the whole width to share. The matrix branch first takes the
                // row-number column out of it.
                int itemWidth = req.Width;

                if (req.Type == SAPbouiCOM.BoFormItemTypes.it_MATRIX)
                {
                    SAPbouiCOM.Matrix mtx = (SAPbouiCOM.Matrix)req.Specific;
                    SAPbouiCOM.Column rowNumberColumn = mtx.Columns.Item("col_f");   //column with no
                    // The column with ID "col_f" keeps its width and is subtracted from the width
                    // to share. It is also skipped below, because both that loop and the count
                    // skip the column titled "#".
                    itemWidth = itemWidth - rowNumberColumn.Width;
                    int visibleColumnsCount = GetMatrixVisibleColumnCount(mtx);
                    // The remainder is removed so the columns divide the width exactly. Example:
                    // 500 wide, minus 20 for "col_f" leaves 480. With 7 visible columns, 480 % 7 =
                    // 4, so 476 / 7 = 68 each.
                    int divisionRest = itemWidth % visibleColumnsCount;
                    int newColumnWidth = 0;

                    if (divisionRest > 0)
                    {
                        itemWidth -= divisionRest;
                    }

                    newColumnWidth = itemWidth / visibleColumnsCount;

                    foreach (SAPbouiCOM.Column col in mtx.Columns)
                    {
                        // This filter must match GetMatrixVisibleColumnCount, or the widths would
                        // no longer add up to the width being shared.
                        if (col.Title != "#" && col.Visible == true)
                        {
                            col.Width = newColumnWidth;
                        }
                    }
                }

                if (req.Type == SAPbouiCOM.BoFormItemTypes.it_GRID)
                {
                    SAPbouiCOM.Grid grd = (SAPbouiCOM.Grid)req.Specific;
                    int visibleColumnsCount = GetGridVisibleColumnsCount(grd);
                    // Grid columns have no row-number exclusion, so every visible column shares
                    // the full item width.
                    int divisionRest = itemWidth % visibleColumnsCount;
                    int newColumnWidth = 0;

                    if (divisionRest > 0)
                    {
                        itemWidth -= divisionRest;
                    }

                    newColumnWidth = itemWidth / visibleColumnsCount;

                    foreach (SAPbouiCOM.GridColumn col in grd.Columns)
                    {
                        if (col.Visible == true)
                        {
                            col.Width = newColumnWidth;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the grid columns whose Visible flag is true. ResizeColumns divides by this count.
        /// </summary>
        private int GetGridVisibleColumnsCount(SAPbouiCOM.Grid itemSpecific)
        {
            int visibleColumnsCount = 0;

            foreach (SAPbouiCOM.GridColumn col in itemSpecific.Columns)
            {

                if (col.Visible == true)
                {
                    visibleColumnsCount++;
                }
            }

            return visibleColumnsCount;
        }

        /// <summary>
        /// Counts visible matrix columns except the one titled "#". This keeps the divisor equal to
        /// the number of columns that ResizeColumns resizes.
        /// </summary>
        private int GetMatrixVisibleColumnCount(SAPbouiCOM.Matrix itemSpecific)
        {
            int visibleColumnsCount = 0;

            foreach (SAPbouiCOM.Column col in itemSpecific.Columns)
            {

                if (col.Title != "#" && col.Visible == true)
                {
                    visibleColumnsCount++;
                }
            }

            return visibleColumnsCount;
        }
    }
}
