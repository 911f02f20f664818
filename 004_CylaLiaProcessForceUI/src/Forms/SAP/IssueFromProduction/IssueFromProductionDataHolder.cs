/*
 * Keeps process-wide static state for SAP form type "721" (form UID, an adding flag, per-key lists
 * of row holders, rows from the OMOR list grid, a CFL row count and per-key quantity info), plus
 * per-row instances that record one matrix row's document entry, line id, type and item code.
 * Instances also read quantity, item code and description cells from matrix "13" of a form passed
 * in. All static members are shared by every instance and every open form, and none of the code
 * shown clears them. The second class only holds constant UIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
namespace CylaLia.ProcessForce.UI.Forms.SAP.IssueFromProduction
{
    class IssueFromProductionDataHolder
    { 
        private static bool isFormFiredForAdding = false;
        public static bool IsFormFiredForAdding {
            get
            {
                return isFormFiredForAdding;
            }
            set
            {
                isFormFiredForAdding = value;
            }
        }

        /// <summary>
        /// Starts empty and changes only when a caller sets it.
        /// </summary>
        private static string _formUID = "";
        public static string FormUID {
            get
            {
                return _formUID;
            }
            set
            {
                _formUID = value;
            }
        }

        /// <summary>
        /// Read-only and equal to IssueFromProductionForm.ISSUE_FROM_PRODUCTION_FORM_TYPE, so both
        /// can be compared with a form's type string.
        /// </summary>
        private static string _formType = "721";
        public static string FormType
        {
            get
            {
                return _formType;
            }
        }


        #region IGN1_controls_UIDs
        /// <summary>
        /// These UIDs name columns inside the matrix "13". The quantity column UID stays private
        /// and is read only through GetIGN1Quantity.
        /// </summary>
        private const string IGN1_QUANTITY_COLUMN_UID = "9";
        public const string IGN1_ITEMCODE_COLUMN_UID = "1";
        public const string IGN1_DESCRIPTION_COLUMN_UID = "2";
        private const string _ing1MatrixUID = "13";
        /// <summary>
        /// This is an instance property over a constant, so reading it needs an instance, even the
        /// empty one from the parameterless constructor.
        /// </summary>
        public string IGN1MatrixUID
        {
            get
            {
                return _ing1MatrixUID;
            }
        }
        #endregion


        #region IssueFromProduction_Table_record_ColumnIndexFields
        /// <summary>
        /// Stays -1 when the constructor rejects the type, so -1 tells such an instance apart from
        /// a stored row.
        /// </summary>
        private int _row = -1;
        public int Row
        {
            get
            {
                return _row;
            }
        }

        private int _omorDocEntry;
        public int OMORDocEntry
        {
            get
            {
                return _omorDocEntry;
            }
        }

        private int _morLineId;
        public int MORLineId
        {
            get
            {
                return _morLineId;
            }
        }

        private string _itemCode;
        public string ItemCode
        {
            get
            {
                return _itemCode;
            }
        }

        private string _morType;
        public string MORType
        {
            get
            {
                return _morType;
            }
        }

        /// <summary>
        /// The list includes null, so a null type is accepted. Any other value outside the four
        /// letters leaves every field at its default.
        /// </summary>
        List<string> _morTypeList = new List<string>() { "H" , "I" , "C" , "S" , null};
        #endregion

        /// <summary>
        /// The setter allows no replacement, so callers change this dictionary's contents in place.
        /// </summary>
        private static Dictionary<string, List<IssueFromProductionDataHolder>> _oignFormList = new Dictionary<string, List<IssueFromProductionDataHolder>>();
        public static Dictionary<string, List<IssueFromProductionDataHolder>> OIGNFormsList
        {
            get
            {
                return _oignFormList;
            }
        }

        /// <summary>
        /// Assigning a new list replaces the shared reference. Code that kept the old list goes on
        /// seeing it.
        /// </summary>
        private static List<IUDOChildBean> _rowsFromOMORListGrid = new List<IUDOChildBean>();
        public static List<IUDOChildBean> RowsFromOMORListGrid
        {
            get
            {
                return _rowsFromOMORListGrid;
            }
            set
            {
                _rowsFromOMORListGrid = value;
            }
        }

        private static int _cflRows = 0;
        public static int CFLRows
        {
            get
            {
                return _cflRows;
            }
            set
            {
                _cflRows = value;
            }
        }

        /// <summary>
        /// Like the grid rows, this can be replaced wholesale. A reference read earlier does not
        /// follow the change.
        /// </summary>
        private static Dictionary<string, List<ManufacturingOrderQuantityInfo>> _issueFromProdQtyCollection = new Dictionary<string, List<ManufacturingOrderQuantityInfo>>();
        public static Dictionary<string, List<ManufacturingOrderQuantityInfo>> QuantityInfoCollection
        {
            get
            {
                return _issueFromProdQtyCollection;
            }
            set
            {
                _issueFromProdQtyCollection = value;
            }

        }

        #region Methods
        public IssueFromProductionDataHolder() { }

        /// <summary>
        /// Example: a type of "X" sets nothing, so Row is -1, OMORDocEntry is 0 and ItemCode is
        /// null. A type of "H" copies all five arguments.
        /// </summary>
        public IssueFromProductionDataHolder(int row ,int omorDocEntry, int morLineId, string morType, string itemCode) {
            if (_morTypeList.Contains(morType))
            {
                this._row = row;
                this._omorDocEntry = omorDocEntry;
                this._morLineId = morLineId;
                this._morType = morType;
                this._itemCode = itemCode;
            }
        }

        /// <summary>
        /// The row is passed straight to GetCellSpecific. If item "13" is not a Matrix, or the cell
        /// is not an EditText, the "as" casts yield null and the call throws a
        /// NullReferenceException.
        /// </summary>
        public double GetIGN1Quantity(Form oForm, int row)
        {
            double cellValue = 0;

            // Swaps every "," for "." before parsing with the invariant culture, so "2,5" and
            // "2.5" both read as 2.5 whatever the current culture is. An empty
            // cell or any other non-numeric text throws instead of returning 0.
            cellValue = double.Parse(((oForm.Items.Item(_ing1MatrixUID).Specific as Matrix).GetCellSpecific(IGN1_QUANTITY_COLUMN_UID, row) as EditText).Value.Replace(",", "."), CultureInfo.InvariantCulture);

            return cellValue;
        }

        public string GetIGN1ItemCode(Form oForm, int row) 
        {
            string cellValue = "";

            // Returns the cell text exactly as the matrix holds it, with no trimming or
            // conversion.
            cellValue = ((oForm.Items.Item(_ing1MatrixUID).Specific as Matrix).GetCellSpecific(IGN1_ITEMCODE_COLUMN_UID, row) as EditText).Value;

            return cellValue;
        }

        public string GetIGN1Description(Form oForm, int row)
        {
            string cellValue = "";

            cellValue = ((oForm.Items.Item(_ing1MatrixUID).Specific as Matrix).GetCellSpecific(IGN1_DESCRIPTION_COLUMN_UID, row) as EditText).Value;

            return cellValue;
        }

        public static bool RemoveAllFromList (IssueFromProductionDataHolder list)
        {
            return true;
        }

        public static bool RemoveAllFromList(ManufacturingOrderQuantityInfo list)
        {
            return true;
        }
        #endregion
    }

    /// <summary>
    /// These constants are used with the shared holder state above, and the form type matches
    /// FormType.
    /// </summary>
    class IssueFromProductionForm 
    {
        public const string ISSUE_FROM_PRODUCTION_FORM_TYPE = "721";
        public const string TO_PRODUCTION_BUTTON_ID = "fromProd";
        public const string CFL_UNIQUE_ID = "CFL_ISSUE_FROM_PRODUCTION";
        public const string OK_BUTTON_UID = "1";
    }
}
