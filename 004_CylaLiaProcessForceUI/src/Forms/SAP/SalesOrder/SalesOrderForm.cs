/*
 * Carries sales order row data and the UIDs used on the sales order form. RowData is a mutable
 * record of one order line: its keys, item, quantity, warehouse, project and OcrCode, ship,
 * delivery and receive times, and an internal lead time, with ExistedQuantity starting at 0.
 * SalesOrderForm keeps one static Data slot that starts as a shared Empty row, built by the static
 * constructor, and any caller may replace it. The rest is constants: added controls for an
 * assigned manufacturing orders tab and matrix, delivery and receive time fields, built-in SAP
 * control UIDs, and a data table whose column names match the added matrix columns.
 */
using System;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder
{
    public class RowData
    {
        public int DocNum;
        public int DocEntry;
        public int LineNum;
        public DateTime ShipDate;
        public string Revision;
        public double Quantity;
        public string ItemCode;
        public string WarehouseCode;
        public string ProjectCode;
        public string OcrCode;
        public DateTime DeliveryDateTime;
        public DateTime ReceiveDateTime;
        public TimeSpan InternalLeadTime;


        /// <summary>
        /// Parameters are positional and their order differs from the fields: docEntry, lineNum and
        /// docnumber come in that order. Since all three are int, passing them in the wrong order
        /// still compiles. ExistedQuantity is not a parameter and is set to 0 here.
        /// </summary>
        public RowData(string itemCode, double quantity, string whsCode, string _revision,
            DateTime _shipDate, int docEntry, int lineNum, int docnumber, string projectCode, string ocrCode,
            DateTime deliveryDateTime, DateTime receiveDateTime, TimeSpan internalLeadTime)
        {
            this.ItemCode = itemCode;
            this.Quantity = quantity;
            this.ExistedQuantity = 0;
            this.WarehouseCode = whsCode;
            this.ShipDate = _shipDate;
            this.Revision = _revision;
            this.DocEntry = docEntry;
            this.LineNum = lineNum;
            this.DocNum = docnumber;
            this.ProjectCode = projectCode;
            this.OcrCode = ocrCode;
            this.DeliveryDateTime = deliveryDateTime;
            this.ReceiveDateTime = receiveDateTime;
            InternalLeadTime = internalLeadTime;
        }

        /// <summary>
        /// The constructor sets it to 0; any other value comes from callers through the public
        /// setter.
        /// </summary>
        public Double ExistedQuantity { get; set; }
    }

    class SalesOrderForm
    {
        /// <summary>
        /// readonly fixes the reference only. RowData's fields are public and writable, so a write
        /// through Empty, or through Data while it still points at Empty, changes the shared
        /// instance for every reader.
        /// </summary>
        public static readonly RowData Empty;
        private static RowData data;
        public static RowData Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// Runs once, before the first use of SalesOrderForm. Empty gets blank strings, zero
        /// numbers, DateTime.MinValue for delivery and receive, a TimeSpan.Zero lead time, and a
        /// ship date from ConnectionHolder.GetCompanyDate, so that call happens at type
        /// initialisation. If it throws, the type fails to initialise and every later access to
        /// SalesOrderForm throws TypeInitializationException.
        /// </summary>
        static SalesOrderForm()
        {
            Empty = new RowData("", 0, "", string.Empty, ConnectionHolder.GetCompanyDate(""), 0, 0, 0, "", "",
                DateTime.MinValue, DateTime.MinValue, TimeSpan.Zero);
            // Data starts out as the same object as Empty, not a copy.
            data = Empty;
        }

        #region Controls

        internal class Controls
        {
            public const string AssignedManufacturingOrdersTab = "asgMorTab";

            public const string AssignedManufacturingOrdersMatrix = "asgMorMtx";
            public const string DeliveryTimeStaticText = "delTimeL";
            public const string DeliveryTimeEditText = "delTimeE";

            public const string ReceiveDateStaticText = "recDateL";
            public const string ReceiveDateEditText = "recDateE";
            public const string ReceiveTimeStaticText = "recTimeL";
            public const string ReceiveTimeEditText = "recTimeE";

            /// <summary>
            /// These UIDs are the same strings as the column names in
            /// DataSources.DataTables.AssignedManufacturingOrdersColumns; keep the two lists
            /// identical so matrix columns and table columns match by name.
            /// </summary>
            internal class AssignedManufacturingOrderMatrixColumns
            {
                public const string RowNo = "rowNoCol";
                public const string DocEntry = "morDcECol";
                public const string DocNum = "morDcNCol";
                public const string LineNo = "sOrLnNCol";
                /// <summary>
                /// LineNo ("sOrLnNCol") and LineNumber ("sOrLnCol") are two different columns
                /// despite their similar names; the data table calls the second one SalesOrderLine.
                /// </summary>
                public const string LineNumber = "sOrLnCol";
                public const string ItemCode = "morItCCol";
                public const string ItemName = "morItDCol";
                public const string MORStatus = "morStatCol";
                public const string MORReqDate = "morReqDCol";
                public const string MORPlanQty = "morPQtyCol";
                public const string MORfromMRP = "morFMRPCol";
            }
        }
        /// <summary>
        /// UIDs of built-in sales order items. The header ones are numeric, while the matrix
        /// columns for delivery and receive times use U_ names.
        /// </summary>
        internal class SAPControls
        {
            public const string DocumentDate_label = "86";
            public const string DocumentDate_editText = "46";

            public const string DeliveryDate_label = "13";
            public const string DeliveryDate_editText = "12";

            public const string Customer_editText = "4";

            public const string ShipTo_comboBox = "40";

            internal struct SalesOrderMatrix
            {
                public const string uid = "38";
                internal struct Columns
                {
                    public const string DeliveryDate = "25";
                    public const string DeliveryTime = "U_DelTime";
                    public const string ReceiveDate = "U_RecDate";
                    public const string ReceiveTime = "U_RecTime";
                }
            }
        }

        #endregion

        #region Data Sources

        internal class DataSources
        {
            public DataSources()
            {

            }
            internal class DataTables
            {
                /// <summary>
                /// Data table id for the assigned manufacturing orders; its column names below
                /// repeat the matrix column UIDs in Controls.
                /// </summary>
                public const string AssignedManufacturingOrders = "asgMorDt";


                public DataTables()
                {

                }

                internal class AssignedManufacturingOrdersColumns
                {
                    public const string RowNo = "rowNoCol";
                    public const string DocEntry = "morDcECol";
                    public const string DocNum = "morDcNCol";
                    public const string LineNo = "sOrLnNCol";
                    public const string SalesOrderLine = "sOrLnCol";
                    public const string ItemCode = "morItCCol";
                    public const string ItemName = "morItDCol";
                    public const string MORStatus = "morStatCol";
                    public const string MORReqDate = "morReqDCol";
                    public const string MORPlanQty = "morPQtyCol";
                    public const string MORfromMRP = "morFMRPCol";
                }

                /// <summary>
                /// Repeats SAPControls.SalesOrderMatrix, with the same uid and the same four date
                /// and time columns, and adds the item code, warehouse and ship-to description
                /// columns; keep the two copies in step.
                /// </summary>
                internal struct SalesOrderMatrix
                {
                    public const string uid = "38";
                    internal struct Columns
                    {
                        public const string ItemCode = "1";
                        public const string Warehouses = "24";
                        public const string DeliveryDate = "25";
                        public const string DeliveryTime = "U_DelTime";
                        public const string ReceiveDate = "U_RecDate";
                        public const string ReceiveTime = "U_RecTime";
                        public const string ShipToDescription = "276";
                    }
                }
            }
        }

        #endregion
    }
}
