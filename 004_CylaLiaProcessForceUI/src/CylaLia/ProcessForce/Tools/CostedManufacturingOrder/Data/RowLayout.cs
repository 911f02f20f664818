/*
 * Collects the formatting for one grid row: a row number, a font style for the whole row and a
 * list of per-cell layouts, which AddCellLayut appends one at a time.
 */
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    class RowLayout
    {
        /// <summary>
        /// Row No
        /// </summary>
        public int RowNo { get; set; }
        /// <summary>
        /// Font style of the row
        /// </summary>
        public SAPbouiCOM.BoFontStyle FontStyle { get; set; }
        /// <summary>
        /// List of custom cell layout
        /// </summary>
        public List<CellLayout> Cells { get; set; }

        public RowLayout()
        {
            RowNo = 0;
            FontStyle = SAPbouiCOM.BoFontStyle.fs_Plain;
            // A new row has no cells; the list grows as cells are added.
            Cells = new List<CellLayout>(1);
        }

        [Log(AttributeExclude = true)]
        public void AddCellLayut(int columnNo, int backColor, int fontColor, SAPbouiCOM.BoFontStyle fontStyle)
        {
            try
            {
                CellLayout layout = new CellLayout();
                layout.ColumnNo = columnNo;
                layout.BackgroundColor = backColor;
                layout.FontColor = fontColor;
                layout.FontStyle = fontStyle;

                // Cells are appended in call order; a repeated column number adds a second entry
                // instead of replacing the first.
                Cells.Add(layout);
            }
            catch (Exception)
            {
                throw;
            }
        }



    }
}
