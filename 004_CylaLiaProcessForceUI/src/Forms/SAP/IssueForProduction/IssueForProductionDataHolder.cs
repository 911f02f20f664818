/*
 * Keeps process-wide static state for the SAP issue for production screen: the chosen
 * manufacturing order entries, quantity lists and run flags grouped by string key, the current
 * form UID, rows read from an order list matrix, and a count of choose-from-list rows. Each
 * instance describes one matrix row tied to an order line, and reads the quantity and item code
 * cells from the form's row matrix through fixed item and column UIDs. All static members are
 * shared by every form, so a value written while handling one form is what the next reader sees
 * until it is overwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.SAP.IssueForProduction
{
    class IssueForProductionDataHolder
    {        
        /// <summary>
        /// Two separate order entries are kept, one general and one for the value coming from the
        /// selection form; both read 0 until their setter runs.
        /// </summary>
        private static int manufacturingOrderDocEntry = 0;
        private static int manufacturingOrderDocEntryFromSelectionForm = 0;

        public static int ManufacturingOrderDocEntry
        {
            get { return IssueForProductionDataHolder.manufacturingOrderDocEntry; }
            set { IssueForProductionDataHolder.manufacturingOrderDocEntry = value; }
        }

        public static int ManufacturingOrderDocEntryFromSelectionForm
        {
            get { return IssueForProductionDataHolder.manufacturingOrderDocEntryFromSelectionForm; }
            set { IssueForProductionDataHolder.manufacturingOrderDocEntryFromSelectionForm = value; }
        }

        /// <summary>
        /// The setter swaps the whole dictionary, so references taken earlier still point at the
        /// old one.
        /// </summary>
        private static Dictionary<string, List<IssueForProductionQuantityHolder>> issueForProductionActualQuantityValues = new Dictionary<string, List<IssueForProductionQuantityHolder>>();

        public static Dictionary<string, List<IssueForProductionQuantityHolder>> IssueForProductionActualQuantityValues
        {
            get { return IssueForProductionDataHolder.issueForProductionActualQuantityValues; }
            set { IssueForProductionDataHolder.issueForProductionActualQuantityValues = value; }
        }

        /// <summary>
        /// Reading a key that was never added through the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, bool> issueForProductionRunState = new Dictionary<string, bool>();

        public static Dictionary<string, bool> IssueForProductionRunState
        {
            get { return IssueForProductionDataHolder.issueForProductionRunState; }
            set { IssueForProductionDataHolder.issueForProductionRunState = value; }
        }

        private static bool isFormFiredForAdding = false;

        public static bool IsFormFiredForAdding
        {
            get { return isFormFiredForAdding; }
            set { isFormFiredForAdding = value; }
        }

        private static string _formUID;

        public static string FormUID
        {
            get { return _formUID; }
            set { _formUID = value; }
        }

        /// <summary>
        /// Read-only through FormType, and the same value as ISSUE_FOR_PRODUCTION_FORM_TYPE in
        /// IssueForProductionForm.
        /// </summary>
        private static string _formType = "720"; // SAP issue for production system form

        public static string FormType
        {
            get => _formType;
        }

        /// <summary>
        /// Exposed only through the OIGEFormsList getter, but the dictionary it returns can still
        /// be changed by callers.
        /// </summary>
        private static Dictionary<String, List<IssueForProductionDataHolder>> _oigeFormList = new Dictionary<string, List<IssueForProductionDataHolder>>();
        /// <summary>
        /// Column and matrix UIDs that GetIGE1Quantity and GetIGE1ItemCode use to find cells in the
        /// form's row matrix.
        /// </summary>
        private const string IGE1_QUANTITY_COLUMN_UID = "9";
        public const string IGE1_ITEMCODE_COLUMN_UID = "1";
        private const string _ing1MatrixUID = "13";
        public string IGN1MatrixUID { get => _ing1MatrixUID; }
        /// <summary>
        /// Stays -1 for a holder whose fields were never set, as with the parameterless constructor
        /// or a rejected type.
        /// </summary>
        private int _row = -1;
        public int Row { get => _row; }
        private int _omorDocEntry;
        public int OMORDocEntry { get => _omorDocEntry; }
        private int _morLineId;
        public int MORLineId { get => _morLineId; }
        private string _itemCode;
        public string ItemCode { get => _itemCode; }
        private string _morType;
        public string MORType { get => _morType; }
        /// <summary>
        /// Allowed values for the type passed to the constructor; null is in the list, so a null
        /// type is accepted.
        /// </summary>
        private List<string> _morTypeList = new List<string>() { "H", "I", "C", "S", null };

        public static Dictionary<String, List<IssueForProductionDataHolder>> OIGEFormsList
        {
            get { return _oigeFormList; }
        }

        /// <summary>
        /// Each inner list holds the string cell values of one row.
        /// </summary>
        private static List<List<String>> _rowsFromOMORListMatrix = new List<List<String>>();
        public static List<List<String>> RowsFromOMORListMatrix
        {
            get => _rowsFromOMORListMatrix; set => _rowsFromOMORListMatrix = value;
        }

        private static int _cflRows = 0;

        public static int CFLRows { get => _cflRows; set => _cflRows = value; }

        public IssueForProductionDataHolder() { }

        /// <summary>
        /// Fields are set only when morType is in _morTypeList; otherwise the whole call has no
        /// effect. For example, morType "X" with row 3 leaves Row at -1, both entries at 0 and both
        /// strings null.
        /// </summary>
        public IssueForProductionDataHolder(int row, int omorDocEntry, int morLineId, string morType, string itemCode)
        {
            if (_morTypeList.Contains(morType))
            {
                _row = row;
                _omorDocEntry = omorDocEntry;
                _morLineId = morLineId;
                _morType = morType;
                _itemCode = itemCode;
            }
        }

        /// <summary>
        /// The comma is swapped for a dot before parsing with the invariant culture, so "2,5" and
        /// "2.5" both read as 2.5 whatever the current culture is. Throws if the cell is empty or
        /// not numeric.
        /// </summary>
        public Double GetIGE1Quantity(SAPbouiCOM.Form oForm, int row)
        {
            // Looks up matrix item "13" and takes its column "9" cell at the given row as an edit
            // text; if either cast gives null, the member access throws NullReferenceException.
            return Double.Parse(((oForm.Items.Item(_ing1MatrixUID).Specific as SAPbouiCOM.Matrix).GetCellSpecific(IGE1_QUANTITY_COLUMN_UID, row) as SAPbouiCOM.EditText).Value.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
        }

        public String GetIGE1ItemCode(SAPbouiCOM.Form oForm, int row)
        {
            // Same lookup as GetIGE1Quantity but on column "1", and the text is returned as it is,
            // without parsing.
            return ((oForm.Items.Item(_ing1MatrixUID).Specific as SAPbouiCOM.Matrix).GetCellSpecific(IGE1_ITEMCODE_COLUMN_UID, row) as SAPbouiCOM.EditText).Value;
        }

        public static bool RemoveAllFromList(IssueForProductionDataHolder list)
        {
            return true;
        }

        public static bool RemoveAllFromList(ProcessForce.UI.Events.Helpers.ManufacturingOrderQuantityInfo list)
        {
            return true;
        }

    }
}
