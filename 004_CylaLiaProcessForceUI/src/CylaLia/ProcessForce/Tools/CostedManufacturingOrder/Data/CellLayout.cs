/*
 * Holds a column number plus background colour, font colour and SAP Business One UI font style, as
 * settings for laying out one column's cells.
 */
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    class CellLayout
    {
        public int ColumnNo { get; set; }
        public int BackgroundColor { get; set; }
        public int FontColor { get; set; }
        public SAPbouiCOM.BoFontStyle FontStyle { get; set; }

        /// <summary>
        /// Starts at column 0, both colours at -1 and a plain font.
        /// </summary>
        public CellLayout()
        {
            ColumnNo = 0;
            BackgroundColor = -1;
            FontColor = -1;
            FontStyle = SAPbouiCOM.BoFontStyle.fs_Plain;
        }
    }
}
