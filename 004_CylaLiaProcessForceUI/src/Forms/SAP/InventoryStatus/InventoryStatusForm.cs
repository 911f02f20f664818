/*
 * Gathers the item UIDs for the inventory status form: the item, warehouse and display-orders
 * controls, the form's own report matrix, and a custom report matrix. It also holds the column
 * names of a data table named for the custom report. The custom matrix reuses the original
 * matrix's column UIDs and adds two manufacturing order columns. Its data table carries every
 * custom column plus two more. Only constants are declared, so the shape of the form and its table
 * is fixed by these strings.
 */
using CylaLia.Core.Callbacks;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Forms.SAP.Common;
using CylaLia.ProcessForce.UI.Forms.SAP.Forms;

namespace CylaLia.ProcessForce.UI.Forms.SAP.InventoryStatus
{
    class InventoryStatusForm
    {
        /// <summary>
        /// This class names its form type FormType, while the other form classes here use
        /// FormTypeEx.
        /// </summary>
        public const string FormType = "154";

        internal class Controls
        {
            public const string ItemNo = "5";
            public const string WarehouseStaticText = "10000056";
            public const string WarehouseComboBox = "540000059";
            public const string DisplayOrdersCheckBox = "10000055";

            /// <summary>
            /// These are the column UIDs of the report matrix already on the form.
            /// </summary>
            internal class OriginalReport
            {
                public const string Matrix = "10000054";

                internal class Columns
                {
                    public const string RowNo = "10000000";
                    public const string Document = "10000001";
                    public const string BusinessPartner = "10000003";
                    public const string OrderDate = "10000005";
                    public const string DeliveryDate = "10000007";
                    public const string Ordered = "10000009";
                    public const string Commited = "10000011";
                    public const string Available = "10000013";
                    public const string UnitOfMeasure = "10000015";
                    public const string ItemsPerUnit = "10000017";
                    public const string WarehouseName = "1810000029";
                }
            }

            /// <summary>
            /// The matrix has the text UID CustomMtx. Its columns repeat the original matrix's
            /// UIDs, so a shared column has one UID in both matrices. MorId and MorNo are the only
            /// columns it adds.
            /// </summary>
            internal class CustomReport
            {
                public const string Matrix = "CustomMtx";

                internal class Columns
                {
                    public const string RowNo = "10000000";
                    public const string ManufacturingOrderId = "MorId";
                    public const string ManufacturingOrderNo = "MorNo";
                    public const string Document = "10000001";
                    public const string BusinessPartner = "10000003";
                    public const string OrderDate = "10000005";
                    public const string DeliveryDate = "10000007";
                    public const string Ordered = "10000009";
                    public const string Commited = "10000011";
                    public const string Available = "10000013";
                    public const string UnitOfMeasure = "10000015";
                    public const string ItemsPerUnit = "10000017";
                    public const string WarehouseName = "1810000029";
                }
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class CustomReport
                {
                    public const string DataTable = "Data";

                    /// <summary>
                    /// Each name matches the CustomReport matrix column UID of the same meaning.
                    /// ProductionOrderId and DocType are extra data table columns with no matrix
                    /// column constant above.
                    /// </summary>
                    internal class Columns
                    {
                        public const string RowNo = "10000000";
                        public const string ManufacturingOrderId = "MorId";
                        public const string ManufacturingOrderNo = "MorNo";
                        public const string Document = "10000001";
                        public const string BusinessPartner = "10000003";
                        public const string OrderDate = "10000005";
                        public const string DeliveryDate = "10000007";
                        public const string Ordered = "10000009";
                        public const string Commited = "10000011";
                        public const string Available = "10000013";
                        public const string UnitOfMeasure = "10000015";
                        public const string ItemsPerUnit = "10000017";
                        public const string ProductionOrderId = "10000021";
                        public const string WarehouseName = "1810000029";
                        public const string DocType = "10000019";
                    }
                }
            }
        }
    }
}
